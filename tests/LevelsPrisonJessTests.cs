/*
 * Checks the level scripts of the Prison, Jess's room and Jess's house. Each test builds its scene
 * by hand from bare GameObjects, wires the script's public fields to them and steps the engine
 * once so start-up code runs. It then uses an inventory item on a target or clicks it. Time is
 * advanced with EngineHost.RunSeconds or RunUntil, and the tests assert trigger states, sprite
 * alphas, collider flags, window activation, inventory contents and the loaded level. Triggers
 * that start-up code reads are set before the first step, and every test ends by requiring that no
 * engine exception was recorded.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// Level scripts of the Prison, Jess's room and Jess's house: an item used on a scene object, the animations and
	/// windows it runs, and the triggers it leaves for the next visit.
	public class LevelsPrisonJessTests : EngineTest
	{
		/// <summary>
		/// Filled by SceneWithInventory at the start of each test; xUnit builds a new class
		/// instance for every test, so nothing carries over between tests through these fields.
		/// </summary>
		Camera cam;
		InventoryPanel panel;

		public LevelsPrisonJessTests()
		{
			// The global singleton is cleared before prefabs are registered, so no windows or
			// dialogs manager from an earlier test survives; the tests read GlobalsBridge.Instance
			// only after the scene helpers have run.
			GlobalsBridge.Instance = null;
			GamePrefabs.Register();
		}

		// the scene camera and the game interface's inventory panel with the saved items in it
		void SceneWithInventory(params string[] items)
		{
			cam = SceneCamera();
			// Items runs before Panel, so the panel is built with these items already saved; later
			// asserts look them up in panel.InventoryObjects by the same names.
			Items(items);
			panel = Panel();
		}

		[Fact]
		public void PrisonPliersCutTheGrateLockAndTheGrateOpens()
		{
			// Both triggers are true before the level starts, so the prison's start-up code
			// already sees them on the first step.
			Triggers.SetLevelTriggerTrue("Prison", "Eyes");
			Triggers.SetTriggerTrue("Tutorial_Was_Choosed");
			InLevel("Prison");
			SceneWithInventory("Pliers");
			GameObject grates = Child(null, "Grates");
			// Only the closed grate gets a BoxCollider, and the end of the test checks that this
			// collider has been turned off.
			GameObject closed = Child(grates, "GrateClose", typeof(tk2dSprite), typeof(BoxCollider));
			GameObject opened = Child(grates, "GrateOpen", typeof(tk2dSprite));
			PrisonScript prison = grates.AddComponent<PrisonScript>();
			prison.blocker = Child(grates, "Blocker", typeof(BoxCollider)).collider;

			Window window = Popup("GrateWindow", out GameObject objects);
			GameObject grateLock = Child(objects, "GrateLock", typeof(tk2dSprite));
			// The Grate target takes the Pliers item and names ActivateByPliers as its message;
			// its collider is the one asserted disabled right after the pliers are used.
			GameObject grate = Target(objects, "Grate", Vector3.zero, null, "ActivateByPliers", "Pliers");
			GameObject nippers = Child(objects, "Nippers");
			Child(nippers, "Blades", typeof(tk2dSprite));
			Clips(nippers, "NippersMovement", "Nippers");
			nippers.AddComponent<Nippers>();
			// The nippers start inactive; using the pliers must activate them and start their
			// clip.
			nippers.SetActive(false);
			GameObject moving = Child(objects, "MovingGrate", typeof(tk2dSprite));
			Clips(moving, "GrateOpening");
			PrisonMovingGrate movingGrate = moving.AddComponent<PrisonMovingGrate>();
			movingGrate.grateClosed = closed;
			movingGrate.grateLock = grateLock;
			movingGrate.grateOpened = opened;
			// The pieces reference each other: the grate script holds the nippers; the nippers
			// hold the grate, the lock and the moving grate; the moving grate holds the scene's
			// closed and opened sprites and the lock. All of them are wired before the first step.
			grate.AddComponent<PrisonGrateScript>().nippers = nippers;
			Nippers cutter = nippers.GetComponent<Nippers>();
			cutter.grate = grate;
			cutter.grateLock = grateLock;
			cutter.movingGrate = moving;
			// One step runs start-up code, after which the opened grate is still hidden and the
			// blocker inactive.
			EngineHost.Step();
			Assert.False(opened.activeSelf);
			Assert.False(prison.blocker.gameObject.activeSelf);
			GlobalsBridge.Instance.WindowsManager.ShowWindow(window, closed);

			// Using the pliers flips the level triggers at once, GrateOpen to true and GrateClose
			// to false, before any animation has run; the pliers leave the inventory within 3
			// seconds of simulated time.
			UseItemOn(panel, "Pliers", grate);
			Assert.True(nippers.activeSelf);
			Assert.True(nippers.animation.isPlaying);
			Assert.False(grate.collider.enabled);
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetLevelTriggerState("Prison", "GrateOpen"));
			Assert.Equal(TriggerManager.TriggerState.FalseState, Triggers.GetLevelTriggerState("Prison", "GrateClose"));
			Assert.True(EngineHost.RunUntil(() => !panel.InventoryObjects.ContainsKey("Pliers"), 3f));

			// the cutting clip's events, then the moving grate's clip end
			foreach (string clipEvent in new[] { "CrossStart", "PlayCrossSound", "CrossEnd", "Hide" })
			{
				// The cutting clip's events are sent by name in order, 0.3 seconds apart, 1.2
				// seconds in all.
				nippers.SendMessage(clipEvent);
				EngineHost.RunSeconds(0.3f);
			}
			Assert.True(EngineHost.RunUntil(() => moving.animation.isPlaying, 3f));
			// A destroyed UnityEngine.Object compares as false, so this asserts that the nippers
			// were destroyed; by then the opened grate has fully faded in and the closed one out.
			Assert.False(nippers);
			Assert.True(opened.activeSelf);
			Assert.Equal(1f, Alpha(opened), 2);
			Assert.Equal(0f, Alpha(closed), 2);
			// Ending the moving grate's clip keeps the opened grate visible, turns off the closed
			// grate's collider and leaves the window activated but no longer visible.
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
			InLevel("JessRoom");
			SceneWithInventory("Machete", "SpiritBoard", "SpiritSphere");
			DialogsManager dialogs = GlobalsBridge.Instance.DialogsManager;
			Window window = Popup("PillowWindow", out GameObject objects);
			// The pillow's message goes to the object called Main Camera, which is where
			// JessRoomScript is added below; the board and sphere targets name the same receiver.
			Target(objects, "Pillow", Vector3.zero, "Main Camera", "StartMacheteAnimation", "Machete");
			GameObject machete = Child(objects, "Machete", typeof(tk2dSprite));
			Clips(machete, "MacheteCut");
			GameObject hole = Child(objects, "PillowHole", typeof(tk2dSprite), typeof(BoxCollider));
			// Board and sphere are placed apart on x, at -2 and 2, so each use is aimed at a
			// separate target.
			GameObject board = Target(null, "SpiritBoardOnTheTable", new Vector3(-2f, 0f, 0f), "Main Camera", "InstallSpiritismBoard", "SpiritBoard");
			GameObject sphere = Target(null, "SpiritSphereOnTheTable", new Vector3(2f, 0f, 0f), "Main Camera", "InstallSpiritismSphere", "SpiritSphere");
			JessRoomScript room = cam.gameObject.AddComponent<JessRoomScript>();
			room.Machete = machete;
			room.PillowHole = hole;
			room.SpiritBoardOnTheTable = board;
			room.SpiritSphereOnTheTable = sphere;
			// The placeholders are then looked up with GameObject.Find, which depends on each name
			// being unique in the scene.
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
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetTriggerState("JessRoom_FirstEntrance"));
			Assert.False(hole.collider.enabled);
			Assert.Equal(0f, Alpha(board));
			CloseDialog();

			GlobalsBridge.Instance.WindowsManager.ShowWindow(window);
			// Using the machete sets SpiritismDeskIsPreOpened at once and deactivates the window
			// while the cut clip plays. 2.5 seconds later the machete is hidden, the window is
			// active again, the hole is clickable at full alpha and the machete is gone from the
			// inventory.
			UseItemOn(panel, "Machete", GameObject.Find("Pillow"));
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetTriggerState("JessRoom_SpiritismDeskIsPreOpened"));
			Assert.True(machete.animation.isPlaying);
			Assert.False(window.activated);
			EngineHost.RunSeconds(2.5f);
			Assert.False(machete.activeSelf);
			Assert.True(window.activated);
			Assert.True(hole.collider.enabled);
			Assert.Equal(1f, Alpha(hole), 2);
			Assert.False(panel.InventoryObjects.ContainsKey("Machete"));
			// The window is removed before the table items are used, since board and sphere lie in
			// the room rather than in the window.
			GlobalsBridge.Instance.WindowsManager.RemoveWindow(window, false);

			// the sphere needs the board under it
			UseItemOn(panel, "SpiritSphere", sphere);
			// NotEqual passes whether the trigger is unset or false; the sphere is still held for
			// the second attempt below.
			Assert.NotEqual(TriggerManager.TriggerState.TrueState, Triggers.GetTriggerState("JessRoom_SpiritSphereIsInstalled"));
			UseItemOn(panel, "SpiritBoard", board);
			// With the board installed the same sphere use succeeds. One second later both
			// installed triggers are true, both sprites are opaque, PassToSpiritism is inactive
			// and all three items are used up.
			UseItemOn(panel, "SpiritSphere", sphere);
			EngineHost.RunSeconds(1f);
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetTriggerState("JessRoom_SpiritBoardIsInstalled"));
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetTriggerState("JessRoom_SpiritSphereIsInstalled"));
			Assert.Equal(1f, Alpha(board), 2);
			Assert.Equal(1f, Alpha(sphere), 2);
			Assert.False(room.PassToSpiritism.activeSelf);
			Assert.Empty(panel.InventoryObjects);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void JessRoomSwineCombedThenFedGivesUpItsCoin()
		{
			// The eating clip is registered with start and end labels before the level loads, so
			// the test can later read which label the clip has reached.
			pumpkin.swf.MovieClipLibrary.Register("SwineEating", 30, new pumpkin.movieclips.FrameLabel("start", 1), new pumpkin.movieclips.FrameLabel("end", 20));
			InLevel("JessRoom");
			SceneWithInventory("Comb", "Carrot");
			Window window = Popup("SwineWindow", out GameObject objects);
			GameObject scene = Child(objects, "SwineScene");
			// Comb on the swine body and Carrot on its mouth both send their messages to
			// SwineScene, the object that carries JessRoomSwine.
			GameObject body = Target(scene, "Swine", Vector3.zero, "SwineScene", "RunCombedSwine", "Comb");
			Target(scene, "SwineMouth", new Vector3(2f, 0f, 0f), "SwineScene", "SwineCarrot", "Carrot");
			JessRoomSwine swine = scene.AddComponent<JessRoomSwine>();
			swine.SwineAnimation = Clips(body, "SwineCombing");
			swine.Comb = Child(objects, "Comb", typeof(tk2dSprite));
			swine.SwineCombed = Child(objects, "SwineCombed", typeof(MovieClipBehaviour));
			swine.SwineUnCombed = Child(objects, "SwineUnCombed", typeof(MovieClipBehaviour));
			swine.SwineEating = Child(objects, "SwineEating", typeof(MovieClipBehaviour));
			swine.SwineGoOut = Child(objects, "SwineGoOut", typeof(tk2dSprite));
			swine.SwineCoin = Child(objects, "SwineCoin", typeof(tk2dSprite), typeof(BoxCollider));
			// The coin is moved to x -2, away from the body at 0 and the mouth at 2.
			swine.SwineCoin.transform.position = new Vector3(-2f, 0f, 0f);
			// After start-up the coin is not yet clickable and the combed look is transparent;
			// showing the window sets the first-sighting trigger.
			EngineHost.Step();
			Assert.False(swine.SwineCoin.collider.enabled);
			Assert.Equal(0f, swine.SwineCombed.FlashSprite().movieClip.alpha);
			GlobalsBridge.Instance.WindowsManager.ShowWindow(window);
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetTriggerState("JessRoom_FirstSeaSwineWasSaw"));

			// Combing sets SwineIsCombed, plays the combing animation and deactivates the window.
			// After 3.5 seconds the hungry-replica trigger is set and the window is active again,
			// ready for the carrot.
			UseItemOn(panel, "Comb", body);
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetTriggerState("JessRoom_SwineIsCombed"));
			Assert.True(swine.SwineAnimation.isPlaying);
			Assert.False(window.activated);
			EngineHost.RunSeconds(3.5f);
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetTriggerState("JessRoom_StartSwineHungryReplicaFinish"));
			Assert.True(window.activated);

			// Feeding sets SwineFinishFeeded and deactivates the window until the eating clip
			// reaches its end label. 1.5 seconds later the coin is clickable, the coin and the
			// leaving swine are fully shown, and both items are gone.
			UseItemOn(panel, "Carrot", GameObject.Find("SwineMouth"));
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetTriggerState("JessRoom_SwineFinishFeeded"));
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

		[Fact]
		public void JessHouseVampireLockOpensOnlyWithEverySymbolDroppedAndLeadsOn()
		{
			InLevel("JessHouse");
			SceneWithInventory("HiddenSymbol");
			Window window = Popup("LockWindow", out GameObject objects);
			GameObject lockObject = Target(objects, "VampireLock", Vector3.zero, null, "SymbolsDropped", "HiddenSymbol");
			VampireLockStarter vampireLock = lockObject.AddComponent<VampireLockStarter>();
			// wayToLoad names the route the lock loads once it opens; the end of the test waits
			// for JessHouse_HO_Money to be the loaded level.
			vampireLock.wayToLoad = "JessHouse_To_JessHouse_HO_Money";
			vampireLock.symbols = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				vampireLock.symbols[i] = Child(objects, "Symbol" + i, typeof(tk2dSprite));
				// The symbols sit at x -1, 0 and 1 on y 2; with two of the three picked,
				// symbols[0] and symbols[1] are the ones expected to show.
				vampireLock.symbols[i].transform.position = new Vector3(i - 1f, 2f, 0f);
			}
			// Two of the three symbols count as picked before the lock starts. 0.2 seconds later
			// the first symbol is still transparent, so picking alone does not show it.
			Triggers.SetTriggerTrue("HiddenSymbol1_Picked");
			Triggers.SetTriggerTrue("HiddenSymbol2_Picked");
			EngineHost.RunSeconds(0.2f);
			Assert.Equal(0f, Alpha(vampireLock.symbols[0]));
			GlobalsBridge.Instance.WindowsManager.ShowWindow(window);
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetLevelTriggerState("JessHouse", "LockWindowWasShown"));

			// two symbols found of three: they go in, the lock stays shut
			UseItemOn(panel, "HiddenSymbol", lockObject);
			EngineHost.RunSeconds(2f);
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetTriggerState("HiddenSymbol2_Dropped"));
			Assert.Equal(new[] { 1f, 1f, 0f }, System.Array.ConvertAll(vampireLock.symbols, s => Mathf.Round(Alpha(s))));
			Assert.NotEqual(TriggerManager.TriggerState.TrueState, Triggers.GetLevelTriggerState("JessHouse", "VampireLockOpened"));
			Assert.Equal("JessHouse", Application.loadedLevelName);

			// the third found; the player still holds the symbols and drops them again
			Triggers.SetTriggerTrue("HiddenSymbol3_Picked");
			Assert.Equal("HiddenSymbol", panel.ActiveObject.name);
			Click(ViewCamera(lockObject), lockObject);
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetLevelTriggerState("JessHouse", "VampireLockOpened"));
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "JessHouse_HO_Money", 5f));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void JessHouseLawrenceCallsBackAndHisMonocleTalkLeadsIntoTheHiddenObjectScene()
		{
			InLevel("JessHouse");
			SceneWithInventory();
			DialogsManager dialogs = GlobalsBridge.Instance.DialogsManager;
			// A trigger of the CenterStreet level is set before anything in JessHouse starts.
			Triggers.SetLevelTriggerTrue("CenterStreet", "PhoneNumberWasDialed");
			Child(null, "LawrenceDialog").AddComponent<LawrenceDialogStarter>();
			// Lawrence takes no item; a click sends StartDialog, and his sprite gets the scene
			// camera so Click can hit him through it.
			GameObject lawrence = Target(null, "Lawrence", new Vector3(1f, 0f, 0f), null, "StartDialog");
			lawrence.GetComponent<tk2dSprite>().viewCamera = cam;
			lawrence.AddComponent<HOStarter>();
			// Within 1.5 seconds the dialog starter opens JessHouse_Tod_Law_1 without any click,
			// and closing that dialog sets JessHouse_LawrenceDlg_HO_Opened.
			EngineHost.RunSeconds(1.5f);
			Assert.Equal("JessHouse_Tod_Law_1", dialogs.CurrentDialog.Name);
			CloseDialog();
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetTriggerState("JessHouse_LawrenceDlg_HO_Opened"));

			// The click opens the monocle dialog and sets its trigger, but the level changes only
			// after that dialog is closed.
			Click(cam, lawrence);
			Assert.Equal("JessHouse_Tod_Law_4", dialogs.CurrentDialog.Name);
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetTriggerState("JessHouse_MonocleDialog"));
			Assert.Equal("JessHouse", Application.loadedLevelName);
			CloseDialog();
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "JessHouse_HO_Money", 5f));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void JessHouseMacheteClearsTheBushesPhaseByPhase()
		{
			InLevel("JessHouse");
			SceneWithInventory("Machete");
			GameObject bushes = Target(null, "Bushes", Vector3.zero, null, "StartAnimation", "Machete");
			bushes.GetComponent<tk2dSprite>().viewCamera = cam;
			BushesAnimation animation = bushes.AddComponent<BushesAnimation>();
			// There are three phases, and only phase 0 is opaque at first because phases 1 and 2
			// get a zero-alpha colour.
			animation.phases = new tk2dSprite[3];
			for (int i = 0; i < 3; i++)
				animation.phases[i] = Child(bushes, "Phase" + i, typeof(tk2dSprite)).GetComponent<tk2dSprite>();
			animation.phases[1].color = animation.phases[2].color = new Color(1f, 1f, 1f, 0f);
			animation.leaves = Child(bushes, "Leaves", typeof(ParticleSystem)).GetComponent<ParticleSystem>();

			// The machete sets BushesOpening at once. After 1.5 + 2.5 + 0.2 = 4.2 seconds only
			// phase 1 is opaque and the bushes can still be clicked. After 2.6 more, 6.8 seconds
			// in all, only phase 2 is opaque, BushesOpened is set and the collider is off.
			UseItemOn(panel, "Machete", bushes);
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetLevelTriggerState("JessHouse", "BushesOpening"));
			EngineHost.RunSeconds(1.5f + 2.5f + 0.2f);
			Assert.Equal(new[] { 0f, 1f, 0f }, System.Array.ConvertAll(animation.phases, p => Mathf.Round(p.color.a)));
			Assert.True(bushes.collider.enabled);
			EngineHost.RunSeconds(2.6f);
			Assert.Equal(new[] { 0f, 0f, 1f }, System.Array.ConvertAll(animation.phases, p => Mathf.Round(p.color.a)));
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetLevelTriggerState("JessHouse", "BushesOpened"));
			Assert.False(bushes.collider.enabled);
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
