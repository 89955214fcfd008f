/*
 * Exercises location scripts by building each scene's objects by hand, using an inventory item on
 * a target with UseItemOn, and stepping the engine host. Scene must run first in each test because
 * it loads the level, fills the inventory and stores the camera and panel that the rest of the
 * test reads. Script fields are wired before the first Step so that the scripts' start-up code
 * sees them. Animation events that the clips would fire are sent by hand with SendMessage. Results
 * are read from triggers, inventory contents, collider states and sprite alpha, and every test
 * finishes by requiring that EngineHost logged no exceptions.
 */
using UnityEngine;
using Xunit;
using pumpkin.movieclips;
using pumpkin.swf;
using static Tests.Scenes;

namespace Tests
{
	/// More location scripts of the Cemetery, the Bridge, CenterStreet's old man and Jess's house hidden-object scene:
	/// an item used on a scene object, the animations, dialogs and windows it runs, the item it brings.
	public class LevelsStreetHouseMoreTests : EngineTest
	{
		/// <summary>
		/// Set by Scene, and set again inside the GoTo callback so that the sprite positioner built
		/// there gets the camera looked up after the scene change.
		/// </summary>
		Camera cam;
		/// <summary>
		/// Every UseItemOn call and every inventory check in these tests goes through this panel.
		/// </summary>
		InventoryPanel panel;

		public LevelsStreetHouseMoreTests()
		{
			// The bridge instance is static, and xUnit builds a new class instance for each test,
			// so clearing it here keeps one test's globals from leaking into the next.
			GlobalsBridge.Instance = null;
			GamePrefabs.Register();
		}

		// the loaded location, its camera and the interface's inventory panel holding the items (count 0: not held yet)
		void Scene(string level, params (string name, int count)[] items)
		{
			// A null level keeps whichever scene is already loaded and only refreshes the camera,
			// the items and the panel.
			if (level != null)
			{
				InLevel(level);
			}
			cam = SceneCamera();
			Items(items);
			// The panel is looked up last, after Items has put the listed items in place.
			panel = Panel();
		}

		// a scene object the player picks up into the inventory
		static InventoryToPanelObject Pickable(GameObject parent, string name, string item, string trigger = "")
		{
			// The sprite, collider and DeviceInput together make the object clickable through its
			// view camera.
			GameObject go = Child(parent, name, typeof(tk2dSprite), typeof(BoxCollider), typeof(DeviceInput));
			go.GetComponent<tk2dSprite>().viewCamera = ViewCamera(go);
			InventoryToPanelObject pick = go.AddComponent<InventoryToPanelObject>();
			// A pick always carries a count of 1 of the named item.
			pick.info = new InventoryPanel.InventoryInfo(item, 1);
			pick.isPickedTrigger = trigger;
			return pick;
		}

		// ---- Cemetery ----

		[Fact]
		public void CemeteryScrewdriverUnscrewsTheMonumentPlateThatFliesIntoTheInventory()
		{
			// The plate is listed with count 0, so it is known to the panel but not held until the
			// unscrewing gives it.
			Scene("Cemetery", ("Screwdriver", 1), ("MonumentPlate", 0));
			Window window = Popup("MonumentWindow", out GameObject objects);
			InventoryToPanelObject plate = Pickable(objects, "MonumentPlate", "MonumentPlate", "Cemetery_MonumentPlatePicked");
			GameObject tool = Child(objects, "ScrewdriverAnimation", typeof(tk2dSprite));
			// The screwdriver starts fully transparent; after 1.1 s the test expects its alpha to
			// be 1, which shows the fade-in ran.
			tool.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);
			Clips(tool, "Unscrewing");
			Screwdriver screwdriver = tool.AddComponent<Screwdriver>();
			screwdriver.screwdriver = tool;
			screwdriver.plate = plate.gameObject;
			// The screws target is placed at x = 1 and wired by name to ScrewdriverAnimation with
			// StartAnimation and the Screwdriver item.
			GameObject screws = Target(objects, "Screws", new Vector3(1f, 0f, 0f), "ScrewdriverAnimation", "StartAnimation", "Screwdriver");
			EngineHost.Step();
			// After one step the plate's collider is off, so the plate cannot be picked before it
			// is unscrewed.
			Assert.False(plate.collider.enabled);
			GlobalsBridge.Instance.WindowsManager.ShowWindow(window);

			// Using the screwdriver sets the trigger and adds the plate to the inventory at once,
			// and it disables the screws' collider while the tool animates.
			UseItemOn(panel, "Screwdriver", screws);
			Assert.True(IsTrue("Cemetery_MonumentPlatePicked"));
			Assert.True(panel.InventoryObjects.ContainsKey("MonumentPlate"));
			Assert.False(screws.collider.enabled);
			Assert.True(tool.animation.isPlaying);
			EngineHost.RunSeconds(1.1f);
			Assert.Equal(1f, Alpha(tool));
			tool.SendMessage("AnimationEnded");		// the unscrewing's last frame
			// Unity's overloaded bool makes !tool true once the object is destroyed; the screws
			// are clickable again only after the tool is gone.
			Assert.True(EngineHost.RunUntil(() => !tool, 5f));
			Assert.True(screws.collider.enabled);
			// The plate object is destroyed within 3 s, and its slider item becomes visible, which
			// means it reached the inventory.
			Assert.True(EngineHost.RunUntil(() => !plate, 3f));
			Assert.True(panel.Slider.GetSubstrateItem("MonumentPlate").isVisible);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void CemeteryThrownPlateKnocksThePinAndTheCrowFliesOff()
		{
			Scene("Cemetery", ("MonumentPlate", 1));
			GameObject plate = Child(null, "FlyingPlate", typeof(tk2dSprite));
			Clips(plate, "FlyingPlate", "FlyingPlateRotation");
			FlyingPlate flying = plate.AddComponent<FlyingPlate>();
			flying.pin = Child(null, "Pin", typeof(tk2dSprite));
			Clips(flying.pin, "PinFalling");
			// The crow is placed at x = 2 and receives the plate item; its tween is added below.
			flying.crow = Target(null, "Crow", new Vector3(2f, 0f, 0f), "FlyingPlate", "StartAnimation", "MonumentPlate", true);
			Clips(flying.crow, "Sitting", "StartFly");
			iTweenEvent fly = flying.crow.AddComponent<iTweenEvent>();
			fly.tweenName = "Fly";
			// The tween moves the crow to (6, 4, 0) over 1 s, so after the 1.1 s run the crow sits
			// exactly at that position.
			fly.values = new System.Collections.Hashtable { { "position", new Vector3(6f, 4f, 0f) }, { "time", 1f } };
			EngineHost.RunFrames(2);
			// Two frames after start the rotation clip is on layer 1, so it can play over the
			// flight clip on the base layer.
			Assert.Equal(1, plate.animation["FlyingPlateRotation"].layer);

			// Throwing the plate at the crow starts the plate's flight clip; the pin and the crow
			// react only when SwapBats arrives.
			UseItemOn(panel, "MonumentPlate", flying.crow);
			Assert.True(plate.animation.IsPlaying("FlyingPlate"));
			plate.SendMessage("SwapBats");		// the plate reaches the crow
			Assert.True(flying.pin.animation.isPlaying);
			Assert.True(flying.crow.animation.IsPlaying("StartFly"));
			EngineHost.RunSeconds(1.1f);
			Assert.Equal(new Vector3(6f, 4f, 0f), flying.crow.transform.position);
			plate.SendMessage("EndAnimation");
			// Unity applies Destroy at the end of a frame, so one Step is needed before the plate
			// reads as destroyed.
			EngineHost.Step();
			Assert.False(plate);
			Assert.Empty(EngineHost.Exceptions);
		}

		// ---- Bridge ----

		[Fact]
		public void BridgeLawrenceFillsTheAmpulaWithHisBloodAndItFliesIntoTheInventory()
		{
			Scene("Bridge", ("Knife", 1), ("Ampula_uncompleted", 0));
			GameObject lawrence = Target(null, "Lowerence", new Vector3(2f, 0f, 0f), null, "GiveMeBlood", "Knife");
			BridgeLowerence2 script = lawrence.AddComponent<BridgeLowerence2>();
			script.LowerenceArm = Child(lawrence, "Arm", typeof(tk2dSprite));
			InventoryToPanelObject ampula = Pickable(lawrence, "Ampula", "Ampula_uncompleted");
			// At start, after two frames, the ampula is hidden and the arm is transparent.
			EngineHost.RunFrames(2);
			Assert.False(ampula.gameObject.activeSelf);
			Assert.Equal(0f, Alpha(script.LowerenceArm));

			// The knife is used up, and the ampula appears with its collider off because it flies
			// to the inventory by itself; both triggers are set and the item is already listed.
			UseItemOn(panel, "Knife", lawrence);
			Assert.True(ampula.gameObject.activeSelf);
			Assert.False(ampula.collider.enabled);
			Assert.True(IsTrue("Ampula_1_Completed"));
			Assert.True(IsTrue("Bridge_AmpulaPicked"));
			Assert.True(panel.InventoryObjects.ContainsKey("Ampula_uncompleted"));
			Assert.False(panel.InventoryObjects.ContainsKey("Knife"));
			// After 1.1 s both the arm and the ampula have faded in to alpha 1.
			EngineHost.RunSeconds(1.1f);
			Assert.Equal(1f, Alpha(script.LowerenceArm));
			Assert.Equal(1f, Alpha(ampula.gameObject));

			// Closing the blood dialog sends the ampula away (destroyed within 5 s) and fades the
			// arm back out to 0.
			CloseDialog("Bridge_LawrenceBlood_2");
			Assert.True(EngineHost.RunUntil(() => !ampula, 5f));
			Assert.Equal(0f, Alpha(script.LowerenceArm));
			Assert.True(panel.Slider.GetSubstrateItem("Ampula_uncompleted").isVisible);
			Assert.Empty(EngineHost.Exceptions);
		}

		// ---- CenterStreet: the old man's window ----

		// the old man behind his newspaper in his window (CLICKED: he talks on a click) with his speaking self and his arm
		OldmanWindow OldMan(GameObject objects, bool clicked)
		{
			// A clickable old man is a Target that answers with StartSpeaking and needs no item;
			// otherwise he is a plain sprite that the window itself drives.
			GameObject man = clicked ? Target(objects, "ManWithNewspaper", Vector3.zero, null, "StartSpeaking")
				: Child(objects, "ManWithNewspaper", typeof(tk2dSprite));
			OldmanWindow old = man.AddComponent<OldmanWindow>();
			old.manSpeakingWnd = Child(objects, "ManSpeaking", typeof(tk2dSprite));
			// The speaking sprite starts transparent so that the cross-fade can be checked later.
			old.manSpeakingWnd.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);
			old.arm = Child(objects, "Arm", typeof(tk2dSprite));
			// The arm stays hidden until the coin dialog shows it.
			old.arm.SetActive(false);
			// This man lives outside the window's objects and is passed to ShowWindow as the
			// object the window opens from.
			old.man = Child(null, "OldMan", typeof(tk2dSprite));
			return old;
		}

		[Fact]
		public void CenterStreetOldManTalksOnAClickAndSendsThePlayerToTheThimblerig()
		{
			Scene("CenterStreet");
			Window window = Popup("OldmanWindow", out GameObject objects);
			OldmanWindow old = OldMan(objects, true);
			// One step lets OldmanWindow start before the window is shown.
			EngineHost.Step();
			GlobalsBridge.Instance.WindowsManager.ShowWindow(window, old.man);
			EngineHost.RunSeconds(1f);

			Click(ViewCamera(old.gameObject), old.gameObject);
			// After 1.1 s the newspaper sprite has faded out to 0 and the speaking sprite has
			// faded in to 1.
			EngineHost.RunSeconds(1.1f);
			Assert.Equal(0f, Alpha(old.gameObject));
			Assert.Equal(1f, Alpha(old.manSpeakingWnd));
			// Closing the first dialog sets the finished trigger, and the level then loads the
			// thimblerig mini-game within 5 s.
			CloseDialog("CenterStreet_Tod_Old_1");
			Assert.True(IsTrue("CenterStreet_OldmanFirstDialogFinished"));
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "CenterStreet_MG_Thimblerig", 5f));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void CenterStreetOldManAfterTheThimblerigHoldsOutTheCoinAndLeavesOnceCoinAndStickAreTaken()
		{
			// The trigger is set before the scene loads so that the window finds the mini-game
			// already passed when it starts.
			Triggers.SetTriggerTrue("CenterStreet_MG_ThimblerigPassed");
			Scene("CenterStreet");
			Window window = PopupWindow("OldmanWindow", animated: true);
			OldmanWindow old = OldMan(window.transform.Find("Root").gameObject, false);
			window.gameObject.SetActive(true);	// the location's scene is loaded: the window shows itself
			// No click is needed: the coin dialog opens by itself within 3 s.
			Assert.True(EngineHost.RunUntil(() => GlobalsBridge.Instance.DialogsManager.CurrentDialog != null, 3f));
			Assert.True(IsTrue("CenterStreet_CoinDialog"));
			CloseDialog("CenterStreet_Tod_Old_3");
			Assert.True(old.arm.activeSelf);
			Assert.Equal(1f, Alpha(old.manSpeakingWnd));

			Triggers.SetTriggerTrue("CenterStreet_ManCoinPicked");
			// With only the coin taken, the arm is gone within 0.6 s but the window stays open.
			EngineHost.RunSeconds(0.6f);
			Assert.False(old.arm.activeSelf);
			Assert.True(window.visible);
			Triggers.SetTriggerTrue("CenterStreet_WalkingStickPicked");
			// The check accepts either a destroyed window or a hidden one, since both count as the
			// man leaving.
			Assert.True(EngineHost.RunUntil(() => !window || !window.visible, 3f));
			Assert.Empty(EngineHost.Exceptions);
		}

		// ---- Jess's house ----

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void JessHouseHookOpensTheAmuletAndIsKeptWhileTheManholeStillNeedsIt(bool holeOpened)
		{
			if (holeOpened)
				Triggers.SetLevelTriggerTrue("SideStreet", "HoleOpening");
			Scene("JessHouse", ("Gaff", 1));
			GameObject place = Target(null, "AmuletPlace", Vector3.zero, null, "StartAnimation", "Gaff");
			AmuletAnimation opening = place.AddComponent<AmuletAnimation>();
			opening.amulet = Child(place, "Amulet", typeof(tk2dSprite), typeof(BoxCollider));
			// The amulet's collider is off until the opening finishes.
			EngineHost.Step();
			Assert.False(opening.amulet.collider.enabled);

			UseItemOn(panel, "Gaff", place);
			Assert.True(IsTrue("JessHouse_AmuletOpening"));
			// Right after use no item is active in the panel.
			Assert.Null(panel.ActiveObject);
			place.SendMessage("StopAmuletAnimation");	// the opening's last frame
			Assert.True(IsTrue("JessHouse_AmuletOpened"));
			EngineHost.RunSeconds(1f);
			// Worked case: with holeOpened false the Gaff stays and its slider item is visible;
			// with holeOpened true the Gaff is removed.
			Assert.Equal(!holeOpened, panel.InventoryObjects.ContainsKey("Gaff"));
			if (!holeOpened)
				Assert.True(panel.Slider.GetSubstrateItem("Gaff").isVisible);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void JessHouseHiddenObjectsSceneRevisitedWithTheScoopDigsUpTheMonocle()
		{
			// Marking the scoop as already picked makes this a revisit of the scene.
			Triggers.SetTriggerTrue("JessHouse_HO_ScoopPicked");
			Scene("JessHouse", ("Scoop", 1));
			// The digging clip is 30 frames long, with labels at frames 1 and 30; later the test
			// expects at least frame 26 to have been reached.
			MovieClipLibrary.Register("ScoopDigging", 30, new FrameLabel("dig", 1), new FrameLabel("stop", 30));
			CameraZoomer first = null;
			HiddenObjectGame ho = null;
			GameObject book = null, ground = null;
			MonocleControl control = null;
			HODeactivator deactivator = null;

			// the hidden-object scene, reached by its way: the deactivator wakes with its fields set, before the scene's first frame
			GoTo("JessHouse_HO_Scoop", () =>
			{
				cam = SceneCamera();
				// The test expects this zoomer to be gone after entry, while CameraZoomer.instance
				// is still an OrthoCameraZoomer.
				first = cam.gameObject.AddComponent<OrthoCameraZoomer>();
				ho = Child(null, "HiddenObjects").AddComponent<HiddenObjectGame>();
				book = Child(ho.gameObject, "Book_1", typeof(tk2dSprite), typeof(BoxCollider));
				book.AddComponent<tk2dSpritePositioner>().RepresentCamera = cam;
				book.AddComponent<HiddenObject>().LocalName = "I_Book";
				ground = Target(null, "Ground", new Vector3(1f, 0f, 0f), null, "StartAnimation", "Scoop");
				control = ground.AddComponent<MonocleControl>();
				control.scoopDigging = Child(null, "ScoopDigging").AddComponent<MovieClipBehaviour>();
				// The digging clip stays inactive until the scoop is used.
				control.scoopDigging.gameObject.SetActive(false);
				control.monocle = Child(null, "Monocle", typeof(tk2dSprite));
				GameObject level = new GameObject("Level");
				level.SetActive(false);
				deactivator = Child(level, "HODeactivator").AddComponent<HODeactivator>();
				deactivator.ho = ho;
				deactivator.antiClick = Child(null, "AntiClick").AddComponent<HOAntiClick>();
				deactivator.scoop = Child(null, "Scoop_1", typeof(tk2dSprite), typeof(BoxCollider));
				level.SetActive(true);
			});
			// On a revisit the scene starts disabled: the game and anti-click are off, the scoop
			// pickable is destroyed, the book cannot be clicked, and the interface is in Inventory
			// state.
			Assert.False(ho.enabled);
			Assert.False(deactivator.antiClick.enabled);
			Assert.False(deactivator.scoop);
			Assert.False(book.collider.enabled);
			Assert.Equal(GameInterfaceManager.InterfaceState.Inventory, GameInterfaceManager.CurrentState);
			Assert.False(first);
			Assert.IsType<OrthoCameraZoomer>(CameraZoomer.instance);
			Assert.False(control.monocle.activeSelf);

			// Using the scoop sets ScoopDigged and shows the digging clip; the scoop leaves the
			// inventory within 3 s and the monocle appears within 2 s more.
			UseItemOn(panel, "Scoop", ground);
			Assert.True(IsTrue("ScoopDigged"));
			Assert.True(control.scoopDigging.gameObject.activeSelf);
			Assert.True(EngineHost.RunUntil(() => !panel.InventoryObjects.ContainsKey("Scoop"), 3f));
			Assert.True(EngineHost.RunUntil(() => control.monocle.activeSelf, 2f));
			Assert.True(control.scoopDigging.movieClip.getCurrentFrame() >= 26);
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
