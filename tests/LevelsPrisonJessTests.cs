using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// Level scripts of the Prison, Jess's room and Jess's house: an item used on a scene object, the animations and
	/// windows it runs, and the triggers it leaves for the next visit.
	public class LevelsPrisonJessTests : EngineTest
	{
		Camera cam;
		InventoryPanel panel;

		public LevelsPrisonJessTests()
		{
			GlobalsBridge.Instance = null;
			GamePrefabs.Register();
		}

		static TriggerManager TM { get { return GlobalsBridge.Instance.TriggerManager; } }

		static GameObject Child(GameObject parent, string name, params System.Type[] components)
		{
			GameObject go = new GameObject(name, components);
			go.transform.parent = parent != null ? parent.transform : null;
			go.transform.localPosition = Vector3.zero;
			return go;
		}

		void Click(Camera camera, GameObject target)
		{
			Input.SetMousePosition(camera.WorldToScreenPoint(target.transform.position));
			EngineHost.Step();
			Input.SetMouseButton(0, true);
			EngineHost.Step();
			Input.SetMouseButton(0, false);
			EngineHost.Step();
		}

		// the scene camera and the game interface's inventory panel (as its prefab holds it) with the saved items in it
		void SceneWithInventory(params string[] items)
		{
			cam = Child(null, "Main Camera", typeof(Camera)).GetComponent<Camera>();
			cam.tag = "MainCamera";
			cam.orthographic = true;
			cam.orthographicSize = 5f;
			cam.transform.position = new Vector3(0f, 0f, -10f);
			SaveGame save = GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save;
			List<tk2dSpriteDefinition> art = new List<tk2dSpriteDefinition>();
			foreach (string item in items)
			{
				save.InventoryObjects.Add(item, new InventoryPanel.InternalInventoryInfo(save.Inventory[item], 1));
				tk2dSpriteDefinition small = new tk2dSpriteDefinition(item + "_small", 64, 64, tk2dSpriteDefinition.DefaultTexel);
				small.colliderType = tk2dSpriteDefinition.ColliderType.Box;
				art.Add(small);
				art.Add(new tk2dSpriteDefinition(item, 96, 96, tk2dSpriteDefinition.DefaultTexel));
			}
			tk2dSpriteCollectionData.Register(new tk2dSpriteCollectionData("InventoryItems", art.ToArray()));
			InventoryFromPanelObject.InventoryTemplateObject = null;
			GameInterfaceManager.LoadInterface();
			GameObject group = GameInterfaceManager.Instance.GetObjectsOfState(GameInterfaceManager.InterfaceState.Inventory).objectsGroup;
			GameObject desk = Child(group, "InventoryPanel", typeof(tk2dSprite));
			desk.transform.localPosition = new Vector3(0f, -85f, 0f);
			panel = desk.AddComponent<InventoryPanel>();
			panel.InventoryTapButton = Child(desk, "TapButton", typeof(tk2dSprite), typeof(BoxCollider), typeof(DeviceInput), typeof(SpriteButton));
			panel.UpArrow = Child(desk, "UpArrow", typeof(tk2dSprite));
			panel.DownArrow = Child(desk, "DownArrow", typeof(tk2dSprite));
			panel.InventoryPreCuttingCamera = GameInterfaceManager.Instance.mainInterfaceCamera;
			InventorySlider slider = Child(desk, "Slider").AddComponent<InventorySlider>();
			slider.SubstrateVisual = Child(slider.gameObject, "Substrate", typeof(BoxCollider), typeof(DeviceInput));
			slider.SubstrateVisual.GetComponent<BoxCollider>().size = new Vector3(120f, 20f, 1f);
			slider.SubstrateVisual.transform.localPosition = new Vector3(0f, 0f, 1f);
			slider.SubstrateContainer = Child(slider.gameObject, "Container");
			foreach (string side in new[] { "Left", "Right" })
			{
				GameObject button = Child(slider.gameObject, side + "Button", typeof(tk2dSprite), typeof(BoxCollider), typeof(DeviceInput), typeof(SpriteInventoryButton));
				button.transform.localPosition = new Vector3(side == "Left" ? -70f : 70f, 0f, 0f);
				if (side == "Left") slider.leftButton = button.AddComponent<InventoryButtonSenderMessage>();
				else slider.rightButton = button.AddComponent<InventoryButtonSenderMessage>();
			}
			slider.pageIndicator = Child(slider.gameObject, "Page", typeof(tk2dSprite));
			slider.subBlocker = Child(slider.gameObject, "Blocker");
			panel.Slider = slider;
			Child(Child(desk, "ToolTip", typeof(tk2dSlicedSprite)), "Text", typeof(tk2dTextMesh)).transform.parent.gameObject.AddComponent<ToolTip>();
			GameInterfaceManager.CurrentState = GameInterfaceManager.InterfaceState.Inventory;
		}

		static Condition When(string strategy, string operation, params string[] values)
		{
			Condition condition = new Condition();
			condition.helper = new ConditionHelper(strategy, operation) { valueValues = values };
			return condition;
		}

		// a scene object that works with an item (or a plain click when none): released on it with the item active, its
		// scripting calls the level script's method on it or on the named object (MethodCaller), as the scene's actions do
		static GameObject Target(GameObject parent, string name, string item, string method, Vector3 at, string receiver = null)
		{
			GameObject go = Child(parent, name, typeof(tk2dSprite), typeof(BoxCollider), typeof(DeviceInput), typeof(MiniGame));
			go.transform.position = at;
			go.GetComponent<tk2dSprite>().viewCamera = ViewCamera(go);
			go.AddComponent<ControlMiniGameObject>().enableFromUp = true;
			Action action = new Action();
			action.helper = receiver == null ? new ActionHelper("MethodCaller", "CallMethod") { paramValues = new[] { string.Empty, method } }
				: new ActionHelper("MethodCaller", "CallMethodGlobal") { paramValues = new[] { receiver, method } };
			action.Conditions.Add(When("ControlEvent", "ControlUpEvent"));
			if (item != null)
			{
				go.AddComponent<ObjectPassType>().worksWithObject = item;
				action.ConditionSigns.Add(SIGN_LOGIC.AND);
				action.Conditions.Add(When("Inventory", "GetActiveObject", item));
			}
			go.GetComponent<MiniGame>().Actions = new List<Action> { action };
			return go;
		}

		// the player takes the item from the panel and releases it on the target
		void UseItemOn(string item, GameObject target)
		{
			EngineHost.RunSeconds(1f);
			Click(GameInterfaceManager.Instance.mainInterfaceCamera, panel.Slider.GetSubstrateItem(item).transform.Find("Picture").gameObject);
			Assert.Equal(item, panel.ActiveObject.name);
			EngineHost.RunSeconds(1f);
			Click(ViewCamera(target), target);
		}

		// a popup window of the scene (preloaded, its objects under Root) shown over the location
		static Window Popup(string name, out GameObject objects)
		{
			Window window = Child(null, name, typeof(Window)).GetComponent<Window>();
			window.preloaded = true;
			GameObject root = Child(window.gameObject, "Root");
			Camera view = Child(root, "Camera", typeof(Camera)).GetComponent<Camera>();
			view.orthographic = true;
			view.orthographicSize = 5f;
			view.transform.localPosition = new Vector3(0f, 0f, -10f);
			objects = Child(root, "Objects");
			return window;
		}

		// the camera that shows a scene object: its popup window's camera or the scene camera
		static Camera ViewCamera(GameObject go)
		{
			Window window = go.transform.root.GetComponent<Window>();
			return window != null ? window.GetComponentInChildren<Camera>() : Camera.main;
		}

		static Animation Clips(GameObject go, params string[] names)
		{
			Animation animation = go.AddComponent<Animation>();
			animation.playAutomatically = false;
			foreach (string clip in names)
				animation.AddClip(new AnimationClip { name = clip, length = 1f }, clip);
			animation.clip = animation[names[0]].clip;
			return animation;
		}

		// the dialogs the level starts (one Lawrence replica each) and the heroes that speak them
		static DialogsManager Dialogs(params string[] names)
		{
			DialogsManager dialogs = GlobalsBridge.Instance.DialogsManager;
			foreach (string hero in new[] { "Jess", "Lawrence" })
			{
				string path = "Prefabs/Dialogs/Heroes/" + hero;
				EngineHost.RegisterPrefab(path, () => new GameObject(hero, typeof(tk2dSprite), typeof(BoxCollider), typeof(HeroController)));
				dialogs.Heroes.Add(new DialogsManager.Hero(hero, null, hero == "Jess") { visualRepresentationPath = path });
			}
			foreach (string name in names)
			{
				DialogsManager.Dialog dialog = new DialogsManager.Dialog(name);
				dialog.Replicas.Add(new DialogsManager.Replica("Lawrence", "I_Key", 1f));
				dialogs.Dialogs.Add(dialog);
			}
			return dialogs;
		}

		// the player reads the dialog's replica and closes it
		void CloseDialog()
		{
			EngineHost.RunSeconds(3f);
			Window window = GlobalsBridge.Instance.WindowsManager.GetWindow("DialogWindow");
			Click(window.GetComponentInChildren<Camera>(), window.transform.Find("Root/Done").gameObject);
			EngineHost.RunSeconds(2f);
		}

		static float Alpha(GameObject go) { return go.GetComponent<tk2dSprite>().color.a; }

		[Fact]
		public void PrisonPliersCutTheGrateLockAndTheGrateOpens()
		{
			TM.SetLevelTriggerTrue("Prison", "Eyes");
			TM.SetTriggerTrue("Tutorial_Was_Choosed");
			SceneWithInventory("Pliers");
			GameObject grates = Child(null, "Grates");
			GameObject closed = Child(grates, "GrateClose", typeof(tk2dSprite), typeof(BoxCollider));
			GameObject opened = Child(grates, "GrateOpen", typeof(tk2dSprite));
			PrisonScript prison = grates.AddComponent<PrisonScript>();
			prison.blocker = Child(grates, "Blocker", typeof(BoxCollider)).collider;

			Window window = Popup("GrateWindow", out GameObject objects);
			GameObject grateLock = Child(objects, "GrateLock", typeof(tk2dSprite));
			GameObject grate = Target(objects, "Grate", "Pliers", "ActivateByPliers", Vector3.zero);
			GameObject nippers = Child(objects, "Nippers");
			Child(nippers, "Blades", typeof(tk2dSprite));
			Clips(nippers, "NippersMovement", "Nippers");
			nippers.AddComponent<Nippers>();
			nippers.SetActive(false);
			GameObject moving = Child(objects, "MovingGrate", typeof(tk2dSprite));
			Clips(moving, "GrateOpening");
			PrisonMovingGrate movingGrate = moving.AddComponent<PrisonMovingGrate>();
			movingGrate.grateClosed = closed;
			movingGrate.grateLock = grateLock;
			movingGrate.grateOpened = opened;
			grate.AddComponent<PrisonGrateScript>().nippers = nippers;
			Nippers cutter = nippers.GetComponent<Nippers>();
			cutter.grate = grate;
			cutter.grateLock = grateLock;
			cutter.movingGrate = moving;
			EngineHost.Step();
			Assert.False(opened.activeSelf);
			Assert.False(prison.blocker.gameObject.activeSelf);
			GlobalsBridge.Instance.WindowsManager.ShowWindow(window, closed);

			UseItemOn("Pliers", grate);
			Assert.True(nippers.activeSelf);
			Assert.True(nippers.animation.isPlaying);
			Assert.False(grate.collider.enabled);
			Assert.Equal(TriggerManager.TriggerState.TrueState, TM.GetLevelTriggerState("Prison", "GrateOpen"));
			Assert.Equal(TriggerManager.TriggerState.FalseState, TM.GetLevelTriggerState("Prison", "GrateClose"));
			Assert.True(EngineHost.RunUntil(() => !panel.InventoryObjects.ContainsKey("Pliers"), 3f));

			// the cutting clip's events, then the moving grate's clip end
			foreach (string clipEvent in new[] { "CrossStart", "PlayCrossSound", "CrossEnd", "Hide" })
			{
				nippers.SendMessage(clipEvent);
				EngineHost.RunSeconds(0.3f);
			}
			Assert.True(EngineHost.RunUntil(() => moving.animation.isPlaying, 3f));
			Assert.False(nippers);
			Assert.True(opened.activeSelf);
			Assert.Equal(1f, Alpha(opened), 2);
			Assert.Equal(0f, Alpha(closed), 2);
			moving.SendMessage("AnimationEnded");
			EngineHost.RunSeconds(3f);
			Assert.Equal(1f, Alpha(opened), 2);
			Assert.False(closed.collider.enabled);
			Assert.True(window.activated);
			Assert.False(window.visible);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void JessRoomMacheteCutsThePillowAndTheSphereGoesOnTheTableOnlyAfterTheBoard()
		{
			SceneWithInventory("Machete", "SpiritBoard", "SpiritSphere");
			DialogsManager dialogs = Dialogs("JessRoom_Tod_Law_1");
			Window window = Popup("PillowWindow", out GameObject objects);
			Target(objects, "Pillow", "Machete", "StartMacheteAnimation", Vector3.zero, "Main Camera");
			GameObject machete = Child(objects, "Machete", typeof(tk2dSprite));
			Clips(machete, "MacheteCut");
			GameObject hole = Child(objects, "PillowHole", typeof(tk2dSprite), typeof(BoxCollider));
			GameObject board = Target(null, "SpiritBoardOnTheTable", "SpiritBoard", "InstallSpiritismBoard", new Vector3(-2f, 0f, 0f), "Main Camera");
			GameObject sphere = Target(null, "SpiritSphereOnTheTable", "SpiritSphere", "InstallSpiritismSphere", new Vector3(2f, 0f, 0f), "Main Camera");
			JessRoomScript room = cam.gameObject.AddComponent<JessRoomScript>();
			room.Machete = machete;
			room.PillowHole = hole;
			room.SpiritBoardOnTheTable = board;
			room.SpiritSphereOnTheTable = sphere;
			foreach (string name in new[] { "WhiteBackground", "WhiteLawrence", "BlackBackground", "Konstantin", "SpiritAmulete", "Blocker", "PassToSpiritism" })
				Child(null, name, typeof(tk2dSprite));
			room.WhiteBackground = GameObject.Find("WhiteBackground");
			room.WhiteLawrence = GameObject.Find("WhiteLawrence");
			room.BlackBackground = GameObject.Find("BlackBackground");
			room.Konstantin = GameObject.Find("Konstantin");
			room.SpiritAmuleteOnTheTable = GameObject.Find("SpiritAmulete");
			room.SpiritFlashSphereOnTheTableBlocker = GameObject.Find("Blocker");
			room.PassToSpiritism = GameObject.Find("PassToSpiritism");
			EngineHost.Step();
			// the first entrance: Lawrence's dialog once, the hole and the table's things not there yet
			Assert.Equal("JessRoom_Tod_Law_1", dialogs.CurrentDialog.Name);
			Assert.Equal(TriggerManager.TriggerState.TrueState, TM.GetTriggerState("JessRoom_FirstEntrance"));
			Assert.False(hole.collider.enabled);
			Assert.Equal(0f, Alpha(board));
			CloseDialog();

			GlobalsBridge.Instance.WindowsManager.ShowWindow(window);
			UseItemOn("Machete", GameObject.Find("Pillow"));
			Assert.Equal(TriggerManager.TriggerState.TrueState, TM.GetTriggerState("JessRoom_SpiritismDeskIsPreOpened"));
			Assert.True(machete.animation.isPlaying);
			Assert.False(window.activated);
			EngineHost.RunSeconds(2.5f);
			Assert.False(machete.activeSelf);
			Assert.True(window.activated);
			Assert.True(hole.collider.enabled);
			Assert.Equal(1f, Alpha(hole), 2);
			Assert.False(panel.InventoryObjects.ContainsKey("Machete"));
			GlobalsBridge.Instance.WindowsManager.RemoveWindow(window, false);

			// the sphere needs the board under it
			UseItemOn("SpiritSphere", sphere);
			Assert.NotEqual(TriggerManager.TriggerState.TrueState, TM.GetTriggerState("JessRoom_SpiritSphereIsInstalled"));
			UseItemOn("SpiritBoard", board);
			UseItemOn("SpiritSphere", sphere);
			EngineHost.RunSeconds(1f);
			Assert.Equal(TriggerManager.TriggerState.TrueState, TM.GetTriggerState("JessRoom_SpiritBoardIsInstalled"));
			Assert.Equal(TriggerManager.TriggerState.TrueState, TM.GetTriggerState("JessRoom_SpiritSphereIsInstalled"));
			Assert.Equal(1f, Alpha(board), 2);
			Assert.Equal(1f, Alpha(sphere), 2);
			Assert.False(room.PassToSpiritism.activeSelf);
			Assert.Empty(panel.InventoryObjects);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void JessRoomSwineCombedThenFedGivesUpItsCoin()
		{
			pumpkin.swf.MovieClipLibrary.Register("SwineEating", 30, new pumpkin.movieclips.FrameLabel("start", 1), new pumpkin.movieclips.FrameLabel("end", 20));
			SceneWithInventory("Comb", "Carrot");
			Window window = Popup("SwineWindow", out GameObject objects);
			GameObject scene = Child(objects, "SwineScene");
			GameObject body = Target(scene, "Swine", "Comb", "RunCombedSwine", Vector3.zero, "SwineScene");
			Target(scene, "SwineMouth", "Carrot", "SwineCarrot", new Vector3(2f, 0f, 0f), "SwineScene");
			JessRoomSwine swine = scene.AddComponent<JessRoomSwine>();
			swine.SwineAnimation = Clips(body, "SwineCombing");
			swine.Comb = Child(objects, "Comb", typeof(tk2dSprite));
			swine.SwineCombed = Child(objects, "SwineCombed", typeof(MovieClipBehaviour));
			swine.SwineUnCombed = Child(objects, "SwineUnCombed", typeof(MovieClipBehaviour));
			swine.SwineEating = Child(objects, "SwineEating", typeof(MovieClipBehaviour));
			swine.SwineGoOut = Child(objects, "SwineGoOut", typeof(tk2dSprite));
			swine.SwineCoin = Child(objects, "SwineCoin", typeof(tk2dSprite), typeof(BoxCollider));
			swine.SwineCoin.transform.position = new Vector3(-2f, 0f, 0f);
			EngineHost.Step();
			Assert.False(swine.SwineCoin.collider.enabled);
			Assert.Equal(0f, swine.SwineCombed.FlashSprite().movieClip.alpha);
			GlobalsBridge.Instance.WindowsManager.ShowWindow(window);
			Assert.Equal(TriggerManager.TriggerState.TrueState, TM.GetTriggerState("JessRoom_FirstSeaSwineWasSaw"));

			UseItemOn("Comb", body);
			Assert.Equal(TriggerManager.TriggerState.TrueState, TM.GetTriggerState("JessRoom_SwineIsCombed"));
			Assert.True(swine.SwineAnimation.isPlaying);
			Assert.False(window.activated);
			EngineHost.RunSeconds(3.5f);
			Assert.Equal(TriggerManager.TriggerState.TrueState, TM.GetTriggerState("JessRoom_StartSwineHungryReplicaFinish"));
			Assert.True(window.activated);

			UseItemOn("Carrot", GameObject.Find("SwineMouth"));
			Assert.Equal(TriggerManager.TriggerState.TrueState, TM.GetTriggerState("JessRoom_SwineFinishFeeded"));
			Assert.False(window.activated);
			Assert.True(EngineHost.RunUntil(() => window.activated, 3f));
			Assert.Equal("end", swine.SwineEating.FlashSprite().movieClip.currentLabel);
			EngineHost.RunSeconds(1.5f);
			Assert.True(swine.SwineCoin.collider.enabled);
			Assert.Equal(1f, Alpha(swine.SwineCoin), 2);
			Assert.Equal(1f, Alpha(swine.SwineGoOut), 2);
			Assert.Empty(panel.InventoryObjects);
			Assert.Empty(EngineHost.Exceptions);
		}

		static void InLevel(string level)
		{
			Application.LoadLevel(level);
			EngineHost.Step();
		}

		[Fact]
		public void JessHouseVampireLockOpensOnlyWithEverySymbolDroppedAndLeadsOn()
		{
			InLevel("JessHouse");
			SceneWithInventory("HiddenSymbol");
			Window window = Popup("LockWindow", out GameObject objects);
			GameObject lockObject = Target(objects, "VampireLock", "HiddenSymbol", "SymbolsDropped", Vector3.zero);
			VampireLockStarter vampireLock = lockObject.AddComponent<VampireLockStarter>();
			vampireLock.wayToLoad = "JessHouse_To_JessHouse_HO_Money";
			vampireLock.symbols = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				vampireLock.symbols[i] = Child(objects, "Symbol" + i, typeof(tk2dSprite));
				vampireLock.symbols[i].transform.position = new Vector3(i - 1f, 2f, 0f);
			}
			TM.SetTriggerTrue("HiddenSymbol1_Picked");
			TM.SetTriggerTrue("HiddenSymbol2_Picked");
			EngineHost.RunSeconds(0.2f);
			Assert.Equal(0f, Alpha(vampireLock.symbols[0]));
			GlobalsBridge.Instance.WindowsManager.ShowWindow(window);
			Assert.Equal(TriggerManager.TriggerState.TrueState, TM.GetLevelTriggerState("JessHouse", "LockWindowWasShown"));

			// two symbols found of three: they go in, the lock stays shut
			UseItemOn("HiddenSymbol", lockObject);
			EngineHost.RunSeconds(2f);
			Assert.Equal(TriggerManager.TriggerState.TrueState, TM.GetTriggerState("HiddenSymbol2_Dropped"));
			Assert.Equal(new[] { 1f, 1f, 0f }, System.Array.ConvertAll(vampireLock.symbols, s => Mathf.Round(Alpha(s))));
			Assert.NotEqual(TriggerManager.TriggerState.TrueState, TM.GetLevelTriggerState("JessHouse", "VampireLockOpened"));
			Assert.Equal("JessHouse", Application.loadedLevelName);

			// the third found; the player still holds the symbols and drops them again
			TM.SetTriggerTrue("HiddenSymbol3_Picked");
			Assert.Equal("HiddenSymbol", panel.ActiveObject.name);
			Click(ViewCamera(lockObject), lockObject);
			Assert.Equal(TriggerManager.TriggerState.TrueState, TM.GetLevelTriggerState("JessHouse", "VampireLockOpened"));
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "JessHouse_HO_Money", 5f));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void JessHouseLawrenceCallsBackAndHisMonocleTalkLeadsIntoTheHiddenObjectScene()
		{
			InLevel("JessHouse");
			SceneWithInventory();
			DialogsManager dialogs = Dialogs("JessHouse_Tod_Law_1", "JessHouse_Tod_Law_4");
			TM.SetLevelTriggerTrue("CenterStreet", "PhoneNumberWasDialed");
			Child(null, "LawrenceDialog").AddComponent<LawrenceDialogStarter>();
			GameObject lawrence = Target(null, "Lawrence", null, "StartDialog", new Vector3(1f, 0f, 0f));
			lawrence.GetComponent<tk2dSprite>().viewCamera = cam;
			lawrence.AddComponent<HOStarter>();
			EngineHost.RunSeconds(1.5f);
			Assert.Equal("JessHouse_Tod_Law_1", dialogs.CurrentDialog.Name);
			CloseDialog();
			Assert.Equal(TriggerManager.TriggerState.TrueState, TM.GetTriggerState("JessHouse_LawrenceDlg_HO_Opened"));

			Click(cam, lawrence);
			Assert.Equal("JessHouse_Tod_Law_4", dialogs.CurrentDialog.Name);
			Assert.Equal(TriggerManager.TriggerState.TrueState, TM.GetTriggerState("JessHouse_MonocleDialog"));
			Assert.Equal("JessHouse", Application.loadedLevelName);
			CloseDialog();
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "JessHouse_HO_Money", 5f));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void JessHouseMacheteClearsTheBushesPhaseByPhase()
		{
			SceneWithInventory("Machete");
			GameObject bushes = Target(null, "Bushes", "Machete", "StartAnimation", Vector3.zero);
			bushes.GetComponent<tk2dSprite>().viewCamera = cam;
			BushesAnimation animation = bushes.AddComponent<BushesAnimation>();
			animation.phases = new tk2dSprite[3];
			for (int i = 0; i < 3; i++)
				animation.phases[i] = Child(bushes, "Phase" + i, typeof(tk2dSprite)).GetComponent<tk2dSprite>();
			animation.phases[1].color = animation.phases[2].color = new Color(1f, 1f, 1f, 0f);
			animation.leaves = Child(bushes, "Leaves", typeof(ParticleSystem)).GetComponent<ParticleSystem>();

			UseItemOn("Machete", bushes);
			Assert.Equal(TriggerManager.TriggerState.TrueState, TM.GetLevelTriggerState("JessHouse", "BushesOpening"));
			EngineHost.RunSeconds(1.5f + 2.5f + 0.2f);
			Assert.Equal(new[] { 0f, 1f, 0f }, System.Array.ConvertAll(animation.phases, p => Mathf.Round(p.color.a)));
			Assert.True(bushes.collider.enabled);
			EngineHost.RunSeconds(2.6f);
			Assert.Equal(new[] { 0f, 0f, 1f }, System.Array.ConvertAll(animation.phases, p => Mathf.Round(p.color.a)));
			Assert.Equal(TriggerManager.TriggerState.TrueState, TM.GetLevelTriggerState("JessHouse", "BushesOpened"));
			Assert.False(bushes.collider.enabled);
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
