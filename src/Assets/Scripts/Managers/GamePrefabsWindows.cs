using pumpkin.movieclips;
using pumpkin.swf;
using UnityEngine;

/// <summary>
/// The pop-up windows and effects the code loads by path: the pause and skip dialogs, the rate-it dialog, Jess on the hand,
/// the blood ring's flash, the windows of the unfinished inventory items, the windows' dark background and the FPS text.
/// Each is the game's window script with the objects and fields its code reads; art stays blank.
/// </summary>
public static partial class GamePrefabs
{
	// the side of a collider over all the screen a window's camera shows (a pop-up's dark background, the dialog's blocker)
	const float ScreenCover = 2000f;

	// the items whose window swaps them for a finished item (SwapItems) when the item the inventory list names for them is
	// applied: item, the finished item
	static readonly string[] SwapItemWindows = {
		"FlashLight_uncompleted FlashLight",
		"FishingRod_uncompleted FishingRodReel_uncompleted",
		"FishingRodReel_uncompleted FishingRod",
		"TorchStick_uncompleted Torch",
		"Monocle_uncompleted Monocle",
		"Branch Catapult",
		"Spear Shovel",
	};

	static partial void RegisterWindows()
	{
		EngineHost.RegisterPrefab("Prefabs/Interface/FPS", () => new GameObject("FPS", typeof(tk2dTextMesh), typeof(FPS)));
		EngineHost.RegisterPrefab("Prefabs/Interface/PauseMenuWindow", PauseMenuWindow);
		EngineHost.RegisterPrefab("Prefabs/Interface/PauseMenuSkipMiniGame", SkipMiniGameWindow);
		EngineHost.RegisterPrefab("Prefabs/Interface/RateItDialog", RateItDialogWindow);
		EngineHost.RegisterPrefab("Prefabs/Interface/MainInterfaceJessWindow", JessWindow);
		EngineHost.RegisterPrefab("Prefabs/Interface/BloodRingWindow", BloodRingWindow);
		// the dark background behind a pop-up window, over all the screen its camera shows: a tap on it (or the back button)
		// closes the window, and reaches nothing behind it
		EngineHost.RegisterPrefab("Prefabs/Effects/Shadow/BlackBackgoundSimple", () =>
		{
			GameObject go = new GameObject("BlackBackgoundSimple", typeof(tk2dSprite), typeof(BoxCollider), typeof(DeviceInput), typeof(BackgroundFilter));
			go.GetComponent<tk2dSprite>().scale = new Vector3(ScreenCover, ScreenCover, 1f);
			return go;
		});
		MovieClipLibrary.Register("FlashRing", 70, new FrameLabel("Start_0", 1), new FrameLabel("Start_1", 10), new FrameLabel("Start_2", 20),
			new FrameLabel("Start_3", 30), new FrameLabel("Start_4", 40), new FrameLabel("Start_5", 50), new FrameLabel("End", 60));
		MovieClipLibrary.Register("AmpulaDrink", 40, new FrameLabel("Start", 1), new FrameLabel("End", 30));
		MovieClipLibrary.Register("MapMarker", 40, new FrameLabel("start", 1), new FrameLabel("end", 40));
		ItemWindow("NoteWithSittingRoomCode", NoteWindow);
		ItemWindow("Hacksaw_uncompleted", HacksawWindow);
		ItemWindow("Ampula_uncompleted", AmpulaWindow);
		ItemWindow("Map", MapWindow);
		ItemWindow("Monocle", root => ItemWindowSprite(root, "Prism").AddComponent<Prism>());
		foreach (string line in SwapItemWindows)
		{
			string[] names = line.Split(' ');
			ItemWindow(names[0], wnd => SwapWindow(wnd, names[1]));
		}
	}

	// a preloaded window of the style, its camera on Root (its objects go 5 units in front of it); hidden until shown
	static Camera PopupWindowRoot(GameObject go, Window.WindowStyle style)
	{
		Window wnd = go.AddComponent<Window>();
		wnd.style = style;
		wnd.preloaded = true;
		Camera cam = Child(go, "Root", typeof(Camera)).GetComponent<Camera>();
		cam.isOrthoGraphic = true;
		cam.orthographicSize = 100f;
		cam.farClipPlane = 10f;
		cam.clearFlags = CameraClearFlags.Depth;
		return cam;
	}

	// the window appears and hides animated, moving from and to the object it was opened from, over its dark background
	static void PopupAppearance(GameObject go, Camera cam)
	{
		go.AddComponent<WindowAppearance>().moveCamera = cam;
	}

	// the pause: game time stops while it is shown (its PauseMenu hears of the showing before the appearance starts),
	// Resume (or a tap beside it) closes it, the other button leaves for the main menu
	static GameObject PauseMenuWindow()
	{
		GameObject go = new GameObject("PauseMenuWindow");
		Camera cam = PopupWindowRoot(go, Window.WindowStyle.Normal);
		go.AddComponent<PauseMenu>();
		PopupAppearance(go, cam);
		DialogButton(cam.gameObject, "Resume", 0f).gameObject.AddComponent<CloseButton>();
		DialogButton(cam.gameObject, "ExitToMainMenu", 60f).gameObject.AddComponent<ExitToMainMenu>();
		return go;
	}

	// the mini-game's hint asks whether to skip the game: Skip solves it, Cancel (or the device's back button) gives the hint
	// back; behind them a collider over the screen takes the taps beside them
	static GameObject SkipMiniGameWindow()
	{
		GameObject go = new GameObject("PauseMenuSkipMiniGame");
		Camera cam = PopupWindowRoot(go, Window.WindowStyle.TopMost);
		go.AddComponent<PauseMenu>();
		Blocker(cam);
		DialogButton(cam.gameObject, "Skip", -60f).gameObject.AddComponent<SkipMGButton>();
		GameObject cancel = DialogButton(cam.gameObject, "Cancel", 60f).gameObject;
		cancel.AddComponent<SkipMGButton>().cancel = true;
		cancel.AddComponent<KeyParserSimulateBackButton>().SimulateBackButtonObject = cancel;
		return go;
	}

	// the rate-it dialog: its title, the rate button (the dialog itself) and the later button
	static GameObject RateItDialogWindow()
	{
		GameObject go = new GameObject("RateItDialog");
		Camera cam = PopupWindowRoot(go, Window.WindowStyle.Normal);
		PopupAppearance(go, cam);
		RateItDialog dialog = DialogButton(cam.gameObject, "Rate", -60f).gameObject.AddComponent<RateItDialog>();
		dialog.titleText = Child(cam.gameObject, "Title", typeof(tk2dTextMesh)).GetComponent<tk2dTextMesh>();
		dialog.titleText.transform.localPosition = new Vector3(0f, 40f, 5f);
		dialog.laterButton = DialogButton(cam.gameObject, "Later", 60f).gameObject;
		return go;
	}

	// Jess on the hand: a window of the interface with her sprite, which fades in when it is shown
	static GameObject JessWindow()
	{
		GameObject go = new GameObject("MainInterfaceJessWindow");
		Camera cam = PopupWindowRoot(go, Window.WindowStyle.Interface);
		JessicaWnd jess = Child(cam.gameObject, "Jess").AddComponent<JessicaWnd>();
		jess.window = go.GetComponent<Window>();
		jess.JessCamera = cam;
		jess.Sprite = Child(jess.gameObject, "Sprite", typeof(tk2dSprite));
		jess.transform.localPosition = new Vector3(-80f, -40f, 5f);
		return go;
	}

	// the blood ring's window: the ring's flash clip, a label per stone; a click on it (in the window, or where the ring
	// shows it once taken out of it) is the ring's (SpriteRing, on the interface's inventory desk)
	static GameObject BloodRingWindow()
	{
		GameObject go = new GameObject("BloodRingWindow");
		Camera cam = PopupWindowRoot(go, Window.WindowStyle.Normal);
		GameObject flash = Child(cam.gameObject, "FlashRing", typeof(BoxCollider), typeof(MovieClipBehaviour), typeof(DeviceInput), typeof(MiniGame));
		flash.transform.localPosition = new Vector3(0f, 0f, 5f);
		flash.AddComponent<ControlMiniGameObject>().enableFromUp = true;
		flash.GetComponent<MiniGame>().Actions.Add(OnRelease(null, new ActionHelper("MethodCaller", "CallMethodGlobal") { paramValues = new[] { "SpriteRing", "OnRingMouseUp" } }));
		return go;
	}

	// an action that runs on a release on its object (with the item TAKES active, if given)
	static Action OnRelease(string takes, ActionHelper helper)
	{
		Action action = new Action();
		action.helper = helper;
		action.Conditions.Add(new Condition { helper = new ConditionHelper("ControlEvent", "ControlUpEvent") });
		if (takes != null)
		{
			action.ConditionSigns.Add(SIGN_LOGIC.AND);
			action.Conditions.Add(new Condition { helper = new ConditionHelper("Inventory", "GetActiveObject") { valueValues = new[] { takes } } });
		}
		return action;
	}

	// the window an unfinished inventory item opens, named after the item: its objects, which its appearance puts under
	// Root/Objects as the window is made, the part that takes an item named "Item"
	static void ItemWindow(string item, System.Action<GameObject> objects)
	{
		EngineHost.RegisterPrefab("Prefabs/Inventory/ItemsWindows/" + item, () =>
		{
			GameObject go = new GameObject(item);
			Camera cam = PopupWindowRoot(go, Window.WindowStyle.Normal);
			PopupAppearance(go, cam);
			objects(cam.gameObject);
			return go;
		});
	}

	// a blank sprite among the window's objects, in front of its camera
	static GameObject ItemWindowSprite(GameObject root, string name, params System.Type[] components)
	{
		GameObject go = Child(root, name, components);
		go.AddComponent<tk2dSprite>().Collection = tk2dSpriteCollectionData.Get("ItemsWindows");
		go.transform.localPosition = new Vector3(0f, 0f, 5f);
		return go;
	}

	// the note with the sitting room's code: its four digits
	static void NoteWindow(GameObject root)
	{
		GameObject note = ItemWindowSprite(root, "Note");
		for (int i = 0; i < 4; i++)
			ItemWindowSprite(note, "Digit" + i).transform.localPosition = new Vector3(-30f + 20f * i, 0f, 0f);
		note.AddComponent<NoteWithSittingRoomCode>().window = root.transform.parent.GetComponent<Window>();
	}

	// the unfinished item: released on it, the item the inventory list names for it (the game sets the item's
	// worksWithObject from it as the window opens) starts the window's script
	static GameObject ItemWindowTarget(GameObject root)
	{
		GameObject go = ItemWindowSprite(root, "Item", typeof(BoxCollider), typeof(DeviceInput), typeof(MiniGame), typeof(ObjectPassType));
		go.GetComponent<BoxCollider>().size = new Vector3(60f, 60f, 1f);
		go.AddComponent<ControlMiniGameObject>().enableFromUp = true;
		go.GetComponent<MiniGame>().Actions.Add(OnRelease(Takes(root), new ActionHelper("MethodCaller", "CallMethod") { paramValues = new[] { string.Empty, "StartAnimation" } }));
		return go;
	}

	// the item the inventory list names for the window's unfinished item
	static string Takes(GameObject root)
	{
		return new SaveGame(true).Inventory[root.transform.parent.name].modifierObjectName;
	}

	// the finished item, hidden until the swap, which then flies to the inventory and the window closes
	static tk2dSprite FinishedItem(GameObject item, string name)
	{
		GameObject go = ItemWindowSprite(item, name, typeof(BoxCollider));
		go.transform.localPosition = Vector3.zero;
		tk2dSprite sprite = go.GetComponent<tk2dSprite>();
		sprite.color = new Color(1f, 1f, 1f, 0f);
		sprite.viewCamera = item.transform.parent.GetComponent<Camera>();
		InventoryToPanelObject fly = go.AddComponent<InventoryToPanelObject>();
		fly.info = new InventoryPanel.InventoryInfo(name, 1);
		fly.isRemoveWindow = true;
		return sprite;
	}

	static void SwapWindow(GameObject root, string finished)
	{
		GameObject item = ItemWindowTarget(root);
		SwapItems swap = item.AddComponent<SwapItems>();
		swap.uncompletedItem = item.GetComponent<tk2dSprite>();
		swap.completedItem = FinishedItem(item, finished);
	}

	// the saw and the rasp: Tod's remark when it opens, the rasping (two seconds) swaps it for the hacksaw; the rasp's
	// release also starts the saw's fading as a named tween, at whose end the hacksaw is taken
	static void HacksawWindow(GameObject root)
	{
		GameObject item = ItemWindowTarget(root);
		Animation rasping = item.AddComponent<Animation>();
		rasping.playAutomatically = false;
		rasping.AddClip(new AnimationClip { name = "Rasping", length = 2f }, "Rasping");
		rasping.clip = rasping["Rasping"].clip;
		RaspAnimation rasp = item.AddComponent<RaspAnimation>();
		rasp.uncompleted = item.GetComponent<tk2dSprite>();
		rasp.completed = FinishedItem(item, "Hacksaw");
		iTweenEvent fading = item.AddComponent<iTweenEvent>();
		fading.tweenName = "Rasping";
		fading.type = iTweenEvent.TweenType.ColorTo;
		fading.values = iTween.Hash("a", 0f, "time", 2f, "easetype", iTween.EaseType.linear, "includechildren", false, "oncomplete", "AquireItem");
		item.GetComponent<MiniGame>().Actions.Add(OnRelease(Takes(root), new ActionHelper("EffectStarter", "StartNamedTween") { paramValues = new[] { "Rasping" } }));
	}

	// the ampula of blood, which the ring drinks
	static void AmpulaWindow(GameObject root)
	{
		Ampula ampula = ItemWindowSprite(root, "Ampula").AddComponent<Ampula>();
		ampula.ampulaWindow = root.transform.parent.GetComponent<Window>();
		ampula.MCB = Child(ampula.gameObject, "AmpulaDrink", typeof(BoxCollider), typeof(MovieClipBehaviour)).GetComponent<MovieClipBehaviour>();
	}

	// the map, with the marker Konstantine draws on it
	static void MapWindow(GameObject root)
	{
		MapMarker marker = ItemWindowSprite(root, "Map").AddComponent<MapMarker>();
		marker.window = root.transform.parent.GetComponent<Window>();
		marker.mcb = Child(marker.gameObject, "MapMarker", typeof(MovieClipBehaviour)).GetComponent<MovieClipBehaviour>();
	}
}
