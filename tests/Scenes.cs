using System.Collections.Generic;
using UnityEngine;

namespace Tests
{
	/// The scene-building helpers the test files share: the objects a job needs, built as the game's scenes and prefabs hold them.
	static class Scenes
	{
		public static TriggerManager Triggers { get { return GlobalsBridge.Instance.TriggerManager; } }

		public static SaveGame Save { get { return GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save; } }

		public static bool IsTrue(string trigger) { return Triggers.GetTriggerState(trigger) == TriggerManager.TriggerState.TrueState; }

		// a child at its parent's origin (a root object when PARENT is null), attached before its components, so that under an
		// inactive parent they wake once their fields are set
		public static GameObject Child(GameObject parent, string name, params System.Type[] components)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent != null ? parent.transform : null;
			// Reset after parenting, so the child sits at its parent's origin.
			go.transform.localPosition = Vector3.zero;
			foreach (System.Type type in components)
				go.AddComponent(type);
			return go;
		}

		// the mouse moved to the world point (or object) as the camera shows it, then pressed and released there
		public static void Click(Camera camera, Vector3 world)
		{
			Mouse(camera, world, false);
			Mouse(camera, world, true);
			Mouse(camera, world, false);
		}

		public static void Click(Camera camera, GameObject target) { Click(camera, target.transform.position); }

		// the mouse at a screen point, its left button down or up, for a frame
		public static void Mouse(Vector3 screen, bool down)
		{
			Input.SetMousePosition(screen);
			Input.SetMouseButton(0, down);
			EngineHost.Step();
		}

		public static void Mouse(Camera cam, Vector3 world, bool down) { Mouse(cam.WorldToScreenPoint(world), down); }

		// the scene's main camera, orthographic, looking down +z from (0, 0, Z)
		public static Camera SceneCamera(float size = 5f, float z = -10f, string name = "Main Camera")
		{
			Camera cam = new GameObject(name).AddComponent<Camera>();
			// The tag is what makes Camera.main return this camera.
			cam.tag = "MainCamera";
			cam.orthographic = true;
			cam.orthographicSize = size;
			cam.transform.position = new Vector3(0f, 0f, z);
			return cam;
		}

		// the device's back button (Escape) pressed for a frame
		public static void Escape()
		{
			Input.SetKey(KeyCode.Escape, true);
			EngineHost.Step();
			Input.SetKey(KeyCode.Escape, false);
			EngineHost.Step();
		}

		// the scene's way back: a passage under its scripting object NAME, which the interface's back button takes over
		public static void BackWay(string name, string way)
		{
			// On a release the action takes WAY through LevelSystem.GoByWay, and the Passage child
			// is marked as a way back.
			MiniGame back = Child(null, name).AddComponent<MiniGame>();
			Action action = new Action { helper = new ActionHelper("LevelSystem", "GoByWay") { paramValues = new[] { way } } };
			action.Conditions.Add(When("ControlEvent", "ControlUpEvent"));
			back.Actions.Add(action);
			Child(back.gameObject, "Passage", typeof(BoxCollider)).AddComponent<ObjectPassType>().Type = ObjectPassType.PassType.LevelBackward;
		}

		// the screen's center, in pixels
		public static readonly Vector2 Center = new Vector2(512, 384);

		// one frame of touches at these positions
		public static void Touch(TouchPhase phase, params Vector2[] fingers)
		{
			Touch[] touches = new Touch[fingers.Length];
			for (int i = 0; i < fingers.Length; i++)
				touches[i] = new Touch { fingerId = i, position = fingers[i], phase = phase };
			Input.SetTouches(touches);
			EngineHost.Step();
			Input.SetTouches();
		}

		// two fingers spreading from 100 to 900 pixels apart around the screen's center
		public static void Pinch()
		{
			Touch(TouchPhase.Began, Center - new Vector2(50, 0), Center + new Vector2(50, 0));
			for (int i = 1; i <= 40; i++)
				Touch(TouchPhase.Moved, Center - new Vector2(50 + 10 * i, 0), Center + new Vector2(50 + 10 * i, 0));
			Touch(TouchPhase.Ended, Center - new Vector2(450, 0), Center + new Vector2(450, 0));
		}

		// the scene camera as the windows manager knows it (after a refresh of its scene cameras)
		public static Camera RefreshedCamera()
		{
			Camera cam = SceneCamera(name: "Camera");
			GlobalsBridge.Instance.WindowsManager.RefreshSceneCameras();
			return cam;
		}

		// the mini-game level's own scene object: as the level starts it puts the game's interface in its mini-game state
		public static MGLevel MiniGameLevel()
		{
			return Child(null, "MGLevel", typeof(MGLevel)).GetComponent<MGLevel>();
		}

		// the way to LEVEL taken through the levels manager (its scene, if given, holds what SCENE builds), the loading screen gone
		public static void GoTo(string level, System.Action scene = null)
		{
			if (scene != null)
				EngineHost.RegisterScene(level, () => scene());
			Reached(GlobalsBridge.Instance.LevelsManager.GoTo(level), level);
		}

		// a move under way (MOVED) that ends in LEVEL, the loading screen gone
		public static void Reached(bool moved, string level)
		{
			Xunit.Assert.True(moved);
			Xunit.Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == level && !Loading.Instance.gameObject.activeSelf, 15f));
		}

		// the level loaded after SECONDS
		public static string Loaded(float seconds = 3f)
		{
			EngineHost.RunSeconds(seconds);
			return Application.loadedLevelName;
		}

		// the main menu's Continue: its action goes by the "StartGame" way to the player's level
		public static void Continue(string level)
		{
			GoTo("MainMenu");
			GameObject button = Child(null, "Continue", typeof(tk2dSprite), typeof(BoxCollider), typeof(DeviceInput), typeof(MiniGame));
			button.AddComponent<ControlMiniGameObject>().enableFromUp = true;
			Action action = new Action();
			action.helper = new ActionHelper("LevelSystem", "GoToCurrentLevel") { paramValues = new[] { "StartGame" } };
			action.Conditions.Add(When("ControlEvent", "ControlUpEvent"));
			button.GetComponent<MiniGame>().Actions = new List<Action> { action };
			Click(SceneCamera(), button);
			Reached(true, level);
		}

		// no exception so far (the exceptions listed otherwise)
		public static void Clean()
		{
			Xunit.Assert.True(EngineHost.Exceptions.Count == 0, string.Join("\n", EngineHost.Exceptions));
		}

		// the level loaded (as the game loads it, with its scene empty)
		public static void InLevel(string level)
		{
			Application.LoadLevel(level);
			EngineHost.Step();
		}

		// the saved inventory holding the items (count 0: none held)
		public static void Items(params (string name, int count)[] items)
		{
			foreach ((string item, int count) in items)
				if (count > 0)
					Save.InventoryObjects.Add(item, new InventoryPanel.InternalInventoryInfo(Save.Inventory[item], count));
		}

		public static void Items(params string[] items)
		{
			// Each item is held once.
			Items(System.Array.ConvertAll(items, item => (item, 1)));
		}

		// a location's scripting object, as its scene holds it: as the level starts, its action brings in the game's interface
		// in its inventory state
		public static MiniGame LocationScripting()
		{
			MiniGame level = Child(null, "Level").AddComponent<MiniGame>();
			level.Actions.Add(new Action { helper = new ActionHelper("LevelSystem", "AddInventoryLevelToHOLevel") { paramValues = new string[0] } });
			return level;
		}

		// the location's scripting started: the game's interface in its inventory state, its inventory panel
		public static InventoryPanel Panel()
		{
			// One step starts the scripting, so the panel exists.
			LocationScripting();
			EngineHost.Step();
			return InventoryPanel.Instance;
		}

		// the player takes the item from the panel and releases it on the target
		public static void UseItemOn(InventoryPanel panel, string item, GameObject target)
		{
			// The item is picked from its Picture on the interface camera and must become the
			// active one, then it is released on the target through the camera that shows it.
			EngineHost.RunSeconds(1f);
			Click(GameInterfaceManager.Instance.mainInterfaceCamera, panel.Slider.GetSubstrateItem(item).transform.Find("Picture").gameObject);
			Xunit.Assert.Equal(item, panel.ActiveObject.name);
			EngineHost.RunSeconds(1f);
			Click(ViewCamera(target), target);
		}

		// the player reads the open dialog: Next after the first of two speakers' replicas, then Done
		public static void ReadDialog(Window dialog)
		{
			Camera cam = dialog.GetComponentInChildren<Camera>();
			GameObject next = dialog.transform.Find("Root/Next").gameObject;
			// Next is clicked only when it is shown and clickable, as it is when one replica
			// follows.
			if (next.activeSelf && next.collider.enabled)
				Click(cam, next);
			Click(cam, dialog.transform.Find("Root/Done").gameObject);
		}

		// the player reads the dialog that the game opened (named DIALOG, if given) to its end and closes it
		public static void CloseDialog(string dialog = null)
		{
			// Three seconds let the dialog window open, and two more after it closes.
			if (dialog != null)
				Xunit.Assert.Equal(dialog, GlobalsBridge.Instance.DialogsManager.CurrentDialog.Name);
			EngineHost.RunSeconds(3f);
			Window window = GlobalsBridge.Instance.WindowsManager.GetWindow("DialogWindow");
			Xunit.Assert.NotNull(window);
			ReadDialog(window);
			EngineHost.RunSeconds(2f);
		}

		public static Condition When(string strategy, string operation, params string[] values)
		{
			Condition condition = new Condition();
			condition.helper = new ConditionHelper(strategy, operation) { valueValues = values };
			return condition;
		}

		// a scene object whose action list, on a release on it (with ITEM active, if given), calls METHOD on the object named
		// RECEIVER (MethodCaller's CallMethodGlobal) or, with no receiver, on its own scripts (CallMethod); USE also uses
		// the active item up
		public static GameObject Target(GameObject parent, string name, Vector3 at, string receiver, string method, string item = null, bool use = false)
		{
			GameObject go = Child(parent, name, typeof(tk2dSprite), typeof(BoxCollider), typeof(DeviceInput), typeof(MiniGame));
			go.transform.position = at;
			go.GetComponent<tk2dSprite>().viewCamera = ViewCamera(go);
			go.AddComponent<ControlMiniGameObject>().enableFromUp = true;
			Action action = new Action();
			// Without a receiver the method is called through CallMethod with an empty receiver
			// name.
			action.helper = receiver == null ? new ActionHelper("MethodCaller", "CallMethod") { paramValues = new[] { string.Empty, method } }
				: new ActionHelper("MethodCaller", "CallMethodGlobal") { paramValues = new[] { receiver, method } };
			action.Conditions.Add(When("ControlEvent", "ControlUpEvent"));
			if (item != null)
			{
				// With an item the release counts only while that item is the active one.
				go.AddComponent<ObjectPassType>().worksWithObject = item;
				action.ConditionSigns.Add(SIGN_LOGIC.AND);
				action.Conditions.Add(When("Inventory", "GetActiveObject", item));
			}
			go.GetComponent<MiniGame>().Actions = new List<Action> { action };
			if (use)
			{
				// The item is used up on the same release.
				Action useItem = new Action();
				useItem.helper = new ActionHelper("Inventory", "UseActiveObject");
				useItem.Conditions.Add(When("ControlEvent", "ControlUpEvent"));
				go.GetComponent<MiniGame>().Actions.Add(useItem);
			}
			return go;
		}

		// the camera that shows a scene object: its popup window's camera or the scene camera
		public static Camera ViewCamera(GameObject go)
		{
			// A popup is found by the Window on the object's root.
			Window window = go.transform.root.GetComponent<Window>();
			return window != null ? window.GetComponentInChildren<Camera>() : Camera.main;
		}

		// a popup window of the scene (preloaded, its objects under Root/Objects)
		public static Window Popup(string name, out GameObject objects)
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

		// a preloaded pop-up window as its prefab holds it, at (X, 0, 0): Window, and under Root its camera (at local z Z);
		// built inactive unless ACTIVE (then it loads its Root and hides itself at once); ANIMATED adds its appearance (and so the shipped dark background behind it)
		public static Window PopupWindow(string name, bool active = false, float x = 0f, float z = -10f, float size = 5f, bool animated = false)
		{
			GameObject go = new GameObject(name);
			// Deactivated before the Window is added, so its Awake waits until the object is
			// activated.
			if (!active)
				go.SetActive(false);
			go.transform.position = new Vector3(x, 0f, 0f);
			GameObject root = new GameObject("Root");
			root.transform.parent = go.transform;
			root.transform.position = new Vector3(x, 0f, 0f);
			Camera cam = new GameObject("Camera", typeof(Camera)).camera;
			cam.transform.parent = root.transform;
			cam.transform.localPosition = new Vector3(0f, 0f, z);
			cam.orthographic = true;
			cam.orthographicSize = size;
			Window wnd = go.AddComponent<Window>();
			wnd.preloaded = true;
			// Hidden only when built inactive.
			if (!active)
				wnd.visible = false;
			if (animated)
				go.AddComponent<WindowAppearance>().moveCamera = cam;
			return wnd;
		}

		// an animation of one-second clips with these names, the first its default, not played until asked
		public static Animation Clips(GameObject go, params string[] names)
		{
			// NAMES must hold at least one clip, since the first becomes the default.
			Animation animation = go.AddComponent<Animation>();
			animation.playAutomatically = false;
			foreach (string clip in names)
				animation.AddClip(new AnimationClip { name = clip, length = 1f }, clip);
			animation.clip = animation[names[0]].clip;
			return animation;
		}

		public static float Alpha(GameObject go) { return go.GetComponent<tk2dSprite>().color.a; }
	}
}
