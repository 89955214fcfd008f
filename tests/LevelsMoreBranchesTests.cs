/*
 * Tests more branches of the level scripts, with scenes built by hand and driven through Click,
 * UseItemOn, Pinch and the engine host. Location loads the level with a camera fixed at a 60°
 * field of view; the HO window test loads no level and takes the scene camera. Helpers find the
 * quick replica bar and a dialog's first replica, so a test can check which line the bar shows.
 * Theories run a branch both ways, such as a first visit against a return with triggers set
 * beforehand, and each test ends with Clean.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// More level-script branches: the side street's way to Jess's house (sun burn, ToD game, cut scene), its wrench, the
	/// dark forest's flashlight and crow, the prison's first visit and the sitting room's HO window.
	public class LevelsMoreBranchesTests : EngineTest
	{
		Camera cam;
		InventoryPanel panel;

		public LevelsMoreBranchesTests()
		{
			GlobalsBridge.Instance = null;
			GamePrefabs.Register();
		}

		// the location loaded with its camera (known to the windows manager) and the interface's inventory panel with the items
		void Location(string level, params (string name, int count)[] items)
		{
			InLevel(level);
			cam = RefreshedCamera();
			cam.fieldOfView = 60f;
			Items(items);
			panel = Panel();
		}

		// the interface's quick replica bar
		static QuickReplicaController QuickReplicas() { return Object.FindObjectOfType<QuickReplicaController>(); }

		/// <summary>
		/// Tests compare this replica by reference with the bar's current one, so GetDialog must
		/// hand back the same replica objects each time.
		/// </summary>
		static DialogsManager.Replica Replica(string name) { return GlobalsBridge.Instance.DialogsManager.GetDialog(name).Replicas[0]; }

		#region Side street

		// the side street with its zoomer, the ToD preview window and the objects the script is given
		SideStreetScript SideStreet(out Window tod, params (string name, int count)[] items)
		{
			Location("SideStreet", items);
			cam.gameObject.AddComponent<OrthoCameraZoomer>();
			LocationHintParticleEffecter.HintDestroyedAll();	// no hint effects left from an earlier run
			tod = Popup("MGTodPreviewWindow", out GameObject objects);
			Child(objects, "Brush", typeof(tk2dSprite)).GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);
			Child(objects, "PuffBox", typeof(tk2dSprite)).GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);
			GameObject street = Child(null, "SideStreet");
			// The street stays inactive until the key, ampula and sunFX fields are set, so the
			// script's start-up finds them.
			street.SetActive(false);
			SideStreetScript script = street.AddComponent<SideStreetScript>();
			script.key = Child(street, "Key", typeof(tk2dSprite));
			script.ampula = Child(street, "Ampula", typeof(tk2dSprite), typeof(BoxCollider), typeof(ObjectPassType), typeof(InventoryToPanelObject));
			script.ampula.GetComponent<tk2dSprite>().viewCamera = cam;
			script.sunFX = Child(street, "SunFX", typeof(tk2dSprite));
			Clips(script.sunFX, "SunFXPass", "SunFXFail");
			// sunFX starts inactive; the tests expect the script to turn it on with one of its two
			// clips.
			script.sunFX.SetActive(false);
			street.SetActive(true);
			return script;
		}

		[Fact]
		public void SideStreetBeforeTheTodGameTheSunBurnsJessBackAndHerPowderThingsStartTheGame()
		{
			SideStreetScript street = SideStreet(out Window tod, ("PuffBrush", 1), ("PuffBox", 1));
			QuickReplicaController quick = QuickReplicas();
			GameObject way = Target(null, "WayToJessHouse", new Vector3(0f, 3f, 0f), "SideStreet", "TryGoToJessHouse");
			GameObject todFace = Target(tod.transform.Find("Root/Objects").gameObject, "Tod", Vector3.zero, "SideStreet", "GetWifeStuffFromInventory");
			// Two ObjectPassType components on the same target let it take both the brush and the
			// box.
			todFace.AddComponent<ObjectPassType>().worksWithObject = "PuffBrush";
			todFace.AddComponent<ObjectPassType>().worksWithObject = "PuffBox";
			EngineHost.RunFrames(2);

			// The click sets FirstClick, plays SunFXFail and disables the way. At 2.3 s the zoom
			// is past 150 and the ToD window is still hidden. By 3.8 s the zoom is back at 100,
			// the window shows, the way is clickable again and the bar shows SideStreet_SunBurn.
			Click(cam, way);
			Assert.True(IsTrue("SideStreet_FirstClick"));
			Assert.True(street.sunFX.activeSelf && street.sunFX.animation.IsPlaying("SunFXFail"));
			Assert.False(way.collider.enabled);
			EngineHost.RunSeconds(2.3f);
			Assert.True(CameraZoomer.instance.CurrentZoom > 150f);
			Assert.False(tod.visible);
			EngineHost.RunSeconds(1.5f);
			Assert.Equal(100f, CameraZoomer.instance.CurrentZoom, 1);
			Assert.True(tod.visible);
			Assert.True(way.collider.enabled);
			Assert.Same(Replica("SideStreet_SunBurn"), quick.curReplica);

			UseItemOn(panel, "PuffBrush", todFace);
			Assert.True(IsTrue("SideStreet_BrushActive"));
			// One powder item alone keeps the player in SideStreet for 2 s. The second starts the
			// ScaredTod game.
			Assert.Equal("SideStreet", Loaded(2f));
			UseItemOn(panel, "PuffBox", todFace);
			Assert.True(IsTrue("SideStreet_PuffboxActive"));
			Assert.Equal("SideStreet_MG_ScaredTod", Loaded());
			Assert.True(IsTrue("SideStreet_MGTodStarted"));
			Clean();
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void SideStreetOnceTodIsCuredTheWayLeadsToTheCutSceneOnceThenToJessHouse(bool cutScenePlayed)
		{
			Triggers.SetTriggerTrue("SideStreet_MGTod_Passed");
			// On a first pass, without CutScene2Played, the script plays SunFXPass, sets
			// FirstPassed and goes to CutScene2 with no click. Once the cut scene has played, the
			// way must be clicked and leads to JessHouse.
			if (cutScenePlayed)
				Triggers.SetTriggerTrue("CutScene2Played");
			SideStreetScript street = SideStreet(out Window tod);
			GameObject way = Target(null, "WayToJessHouse", new Vector3(0f, 3f, 0f), "SideStreet", "TryGoToJessHouse");
			EngineHost.RunSeconds(1f);
			Assert.Equal(!cutScenePlayed, street.sunFX.activeSelf && street.sunFX.animation.IsPlaying("SunFXPass"));
			Assert.Equal(!cutScenePlayed, Triggers.GetLevelTriggerState("SideStreet", "FirstPassed") == TriggerManager.TriggerState.TrueState);
			if (cutScenePlayed)
				Click(cam, way);
			Assert.Equal(cutScenePlayed ? "JessHouse" : "CutScene2", Loaded());
			Clean();
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void SideStreetTheWrenchUnscrewsThePipeAndAnUnfinishedTurnRestartsOnReturn(bool returning)
		{
			if (returning)
			{
				// A return is set up by leaving WrenchAnimationStarted already true, as an
				// unfinished turn does.
				Triggers.SetLevelTriggerTrue("SideStreet", "WrenchAnimationStarted");
				Triggers.SetTriggerFalse("SideStreet_PipePicked");	// as the window's action list left it when the wrench was used
			}
			Location("SideStreet", ("Wrench", 1), ("Pipe", 0));
			Window window = PopupWindow("PipeWindow", animated: true);
			GameObject objects = Child(window.transform.Find("Root").gameObject, "Objects");
			GameObject nut = Target(objects, "Nut", Vector3.zero, "WrenchScene", "StartAnimation", "Wrench");
			GameObject scene = Child(objects, "WrenchScene");
			WrenchAnimation wrench = scene.AddComponent<WrenchAnimation>();
			wrench.wrench = Child(scene, "Wrench", typeof(tk2dSprite), typeof(BoxCollider));
			wrench.pipe = Child(objects, "Pipe", typeof(tk2dSprite), typeof(BoxCollider), typeof(InventoryToPanelObject));
			wrench.pipe.GetComponent<tk2dSprite>().viewCamera = window.transform.Find("Root/Camera").camera;
			wrench.pipe.GetComponent<InventoryToPanelObject>().info = new InventoryPanel.InventoryInfo("Pipe", 1);
			wrench.pipe.GetComponent<InventoryToPanelObject>().isPickedTrigger = "SideStreet_PipePicked";
			SmoothSpritesSequencer turn = Child(scene, "Turn").AddComponent<SmoothSpritesSequencer>();
			// There are two turn phases, the second one clear, crossed over 10 s. Half a second
			// in, its alpha lies strictly between 0.01 and 0.99.
			turn.phases = System.Array.ConvertAll(new[] { Child(turn.gameObject, "Turn0", typeof(tk2dSprite)), Child(turn.gameObject, "Turn1", typeof(tk2dSprite)) },
				go => go.GetComponent<tk2dSprite>());
			turn.phases[1].color = new Color(1f, 1f, 1f, 0f);
			turn.animationTime = 10f;
			// The window is activated only after every object and field is in place. Two seconds
			// later, the wrench's collider and the pipe's pickup are both off.
			window.gameObject.SetActive(true);
			EngineHost.RunSeconds(2f);
			Assert.False(wrench.wrench.collider.enabled);
			Assert.False(wrench.pipe.GetComponent<InventoryToPanelObject>().enabled);
			// On a return the window shows by itself. On a first visit it is shown by hand and the
			// wrench is dropped on the nut.
			Assert.Equal(returning, window.visible);

			if (!returning)
			{
				GlobalsBridge.Instance.WindowsManager.ShowWindow(window, null);
				EngineHost.RunSeconds(1f);
				UseItemOn(panel, "Wrench", nut);
			}
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetLevelTriggerState("SideStreet", "WrenchAnimationStarted"));
			EngineHost.RunSeconds(0.5f);
			Assert.InRange(turn.phases[1].color.a, 0.01f, 0.99f);	// the turn is playing
			// The window is deactivated first so the test can see StopWrenchAnimation activate it
			// again. The pipe then reaches the inventory within 3 s and sets SideStreet_PipePicked
			// again.
			window.DeactivateWindow();
			wrench.SendMessage("StopWrenchAnimation");		// the clip's end
			Assert.True(window.activated);
			Assert.True(EngineHost.RunUntil(() => panel.InventoryObjects.ContainsKey("Pipe"), 3f));
			Assert.True(IsTrue("SideStreet_PipePicked"));
			Clean();
		}

		#endregion
		#region Dark forest, prison

		[Fact]
		public void DarkForestTheFlashlightEndsTheDarkAndTheLitCrowFliesOffAlongTheRightWay()
		{
			Location("DarkForest1", ("FlashLight", 1));
			QuickReplicaController quick = QuickReplicas();
			OrthoCameraZoomer zoomer = cam.gameObject.AddComponent<OrthoCameraZoomer>();
			GameObject crow = Child(null, "Crow", typeof(tk2dSprite), typeof(BoxCollider));
			crow.transform.position = new Vector3(0f, 0.5f, 0f);
			Clips(crow, "Idle", "StartFly", "Fly");
			GameObject flashlight = Child(null, "Flashlight", typeof(Light));
			// The spotlight sits at z = -5 with a 30° cone and first looks along (4, -3, 5), away
			// from the crow at (0, 0.5, 0).
			flashlight.light.spotAngle = 30f;
			flashlight.transform.position = new Vector3(0f, 0f, -5f);
			flashlight.transform.rotation = Quaternion.LookRotation(new Vector3(4f, -3f, 5f));
			Child(flashlight, "Collider").transform.localPosition = new Vector3(0f, 0f, 5f);	// where the beam falls
			GameObject control = Target(null, "FlashLightActivationControl", new Vector3(3f, -3f, 0f), "DarkForest", "TryToActivateFlashLight");
			control.AddComponent<ObjectPassType>().worksWithObject = "FlashLight";
			Child(null, "Rain", typeof(ParticleSystem));
			iTweenPath path = Child(null, "CrowPathForward", typeof(iTweenPath)).GetComponent<iTweenPath>();
			// The crow's path runs from its own position through (0, 6, 0) to (6, 9, 0), and it is
			// expected to end on the last node.
			path.nodes = new List<Vector3> { crow.transform.position, new Vector3(0f, 6f, 0f), new Vector3(6f, 9f, 0f) };
			path.nodeCount = 3;
			GameObject forest = Child(null, "DarkForest");
			forest.SetActive(false);
			forest.AddComponent<DarkForestLevel>().forwardControl = Child(null, "Forward", typeof(ObjectPassType)).GetComponent<ObjectPassType>();
			forest.SetActive(true);
			Assert.False(flashlight.activeSelf);
			EngineHost.RunSeconds(1.5f);
			Assert.Same(Replica("DarkForest_SoDark"), quick.curReplica);
			Pinch();
			Assert.Equal(100f, zoomer.CurrentZoom);		// no zoom in the dark

			// The flashlight turns on, its control object goes away and the item leaves the
			// inventory within 3 s. After that a pinch zooms and the crow takes clicks.
			UseItemOn(panel, "FlashLight", control);
			Assert.True(flashlight.activeSelf);
			Assert.False(control.activeSelf);
			Assert.True(IsTrue("DarkForest_FlashLightIsActive"));
			Assert.True(EngineHost.RunUntil(() => !panel.InventoryObjects.ContainsKey("FlashLight"), 3f));
			Pinch();
			Assert.True(zoomer.IsZoom);
			Assert.True(crow.collider.enabled);

			// the player's touch turns the beam onto the crow
			flashlight.transform.rotation = Quaternion.LookRotation(crow.transform.position - flashlight.transform.position);
			// A single step with the beam aimed straight at the crow is enough to turn off its
			// collider and start StartFly.
			EngineHost.Step();
			Assert.False(crow.collider.enabled);
			Assert.True(crow.animation.IsPlaying("StartFly"));
			EngineHost.RunSeconds(1f);
			// A second later the camera is zooming out or is already out of zoom, and it settles
			// back at 100 after the flight.
			Assert.True(zoomer.IsZoomingOut || !zoomer.IsZoom);
			Assert.True(EngineHost.RunUntil(() => Vector3.Distance(crow.transform.position, path.nodes[2]) < 0.01f, 3f));
			EngineHost.RunSeconds(1f);
			Assert.Equal(100f, zoomer.CurrentZoom, 1);
			Clean();
		}

		[Fact]
		public void PrisonFirstVisitPlaysToddsEyesWithTheZoomStoppedThenOffersTheTutorialAndFreesTheScene()
		{
			Location("Prison");
			// The ToddEyes symbol is registered with 40 frames before the behaviour that plays it
			// is created.
			pumpkin.swf.MovieClipLibrary.Register("ToddEyes", 40);
			OrthoCameraZoomer zoomer = cam.gameObject.AddComponent<OrthoCameraZoomer>();
			Window tutorial = Popup("TutorialWindow", out GameObject _);
			GameObject grates = Child(null, "Grates");
			// The grates are activated only after the prison script's fields are set, so its
			// start-up finds them.
			grates.SetActive(false);
			Child(grates, "GrateClose", typeof(tk2dSprite), typeof(BoxCollider));
			Child(grates, "GrateOpen", typeof(tk2dSprite));
			PrisonScript prison = grates.AddComponent<PrisonScript>();
			prison.toddEyes = Child(null, "ToddEyes", typeof(MovieClipBehaviour));
			prison.blocker = Child(grates, "Blocker", typeof(BoxCollider)).collider;
			grates.SetActive(true);
			// A single step after activation sets the level trigger Eyes, raises the blocker and
			// leaves the tutorial hidden.
			EngineHost.Step();
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetLevelTriggerState("Prison", "Eyes"));
			Assert.True(prison.blocker.gameObject.activeSelf);
			Assert.False(tutorial.visible);
			Pinch();
			Assert.Equal(100f, zoomer.CurrentZoom);		// no zoom while the eyes open

			// The eyes object is destroyed within 2 s, which brings up the tutorial. The blocker
			// stays about 1.1 s longer.
			Assert.True(EngineHost.RunUntil(() => !prison.toddEyes, 2f));
			Assert.True(tutorial.visible);
			Assert.True(prison.blocker.gameObject.activeSelf);
			EngineHost.RunSeconds(1.1f);
			Assert.False(prison.blocker.gameObject.activeSelf);
			// After the tutorial is removed and a second has passed, a pinch zooms again.
			GlobalsBridge.Instance.WindowsManager.RemoveWindow(tutorial, false);
			EngineHost.RunSeconds(1f);
			Pinch();
			Assert.True(zoomer.IsZoom);
			Clean();
		}

		#endregion

		#region HO windows

		[Fact]
		public void SittingRoomHOWindowOpensAndClosesThroughItsSpriteSequences()
		{
			// No level is loaded; only the scene camera is taken for the clicks.
			cam = SceneCamera();
			GameObject ho = Child(null, "HOWindow");
			ho.SetActive(false);
			SittingRoomHOWindow window = ho.AddComponent<SittingRoomHOWindow>();
			GameObject closed = Target(ho, "Closed", Vector3.zero, "HOWindow", "OpenProcess");
			GameObject half = Child(ho, "Half", typeof(tk2dSprite));
			GameObject open = Target(ho, "Open", Vector3.zero, "HOWindow", "CloseProcess");
			tk2dSprite[] phases = System.Array.ConvertAll(new[] { closed, half, open }, go => go.GetComponent<tk2dSprite>());
			window.OpenSeq = Child(ho, "OpenSeq").AddComponent<SmoothSpritesSequencer>();
			window.OpenSeq.phases = phases;
			window.CloseSeq = Child(ho, "CloseSeq").AddComponent<SmoothSpritesSequencer>();
			// CloseSeq plays the same three sprites in reverse order.
			window.CloseSeq.phases = new[] { phases[2], phases[1], phases[0] };
			// Only the closed sprite starts opaque, which is why only its collider takes clicks at
			// first.
			half.GetComponent<tk2dSprite>().color = open.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);
			ho.SetActive(true);
			EngineHost.Step();
			Assert.True(closed.collider.enabled);
			Assert.False(open.collider.enabled);

			Click(cam, closed);
			Assert.True(window.isOpen);
			EngineHost.RunSeconds(1.2f);
			// The alphas are rounded to whole numbers. After opening, only the open sprite is at
			// 1; after closing, only the closed one. The colliders switch along with them.
			Assert.Equal(new[] { 0f, 0f, 1f }, System.Array.ConvertAll(phases, p => Mathf.Round(p.color.a)));
			Assert.False(closed.collider.enabled);
			Assert.True(open.collider.enabled);

			Click(cam, open);
			Assert.True(window.isClose);
			EngineHost.RunSeconds(1.2f);
			Assert.Equal(new[] { 1f, 0f, 0f }, System.Array.ConvertAll(phases, p => Mathf.Round(p.color.a)));
			Assert.True(closed.collider.enabled);
			Assert.False(open.collider.enabled);
			Clean();
		}

		#endregion
	}
}
