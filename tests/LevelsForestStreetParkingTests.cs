/*
 * Tests level scripts that react to a click or to an item used on a scene object. Each test builds
 * its scene from named children, fills in the script's fields, and drives input through Click and
 * UseItemOn and time through EngineHost. On a second call within a test, Location reloads the
 * level and camera but keeps the panel already found and adds no items. Checks follow triggers,
 * Save fields, sprite alpha, animation state and the name Loaded reports, and each test ends with
 * Clean.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// Level scripts of the dark forest, the corridor, the vault, the side street, the parking and the outdoors lock:
	/// an item used on a scene object, the animations it runs and the way or trigger it leaves.
	public class LevelsForestStreetParkingTests : EngineTest
	{
		/// <summary>
		/// cam is replaced on every Location call, while panel is kept from the first call.
		/// </summary>
		Camera cam;
		InventoryPanel panel;

		public LevelsForestStreetParkingTests()
		{
			// The globals are static, so they are cleared here and each test starts without those
			// of the test before.
			GlobalsBridge.Instance = null;
			GamePrefabs.Register();
		}

		// the location loaded with its camera and the game interface's inventory panel holding the given items (name, count;
		// count 0: an item to pick up, not held yet); loaded again, the interface stays as it was)
		void Location(string level, params (string name, int count)[] items)
		{
			InLevel(level);
			// again is read before anything else changes. Unity's bool conversion makes it false
			// when panel is null or destroyed.
			bool again = panel;
			cam = SceneCamera();
			if (again)
				return;
			Items(items);
			panel = Panel();
		}

		[Fact]
		public void CorridorTheOilerOilsTheKnightAndOpensItsMiniGame()
		{
			Location("Corridor", ("Oiler", 1));
			GameObject corridor = Child(null, "Corridor");
			corridor.AddComponent<CorridorScript>();
			GameObject knight = Target(null, "Knight", new Vector3(2f, 0f, 0f), "Corridor", "TryToPlayMGKnight");
			Window window = Popup("KnightPreviewWindow", out GameObject objects);
			GameObject oiler = Child(objects, "Oiler");
			Clips(oiler, "Oiling");
			Child(oiler, "OilDrops", typeof(ParticleSystem));
			oiler.AddComponent<Oiler>();
			GameObject knightInWindow = Target(objects, "KnightJoints", Vector3.zero, "Corridor", "GetOilerFromInventory", "Oiler");
			// Ten frames let the corridor script and the window start before the first click.
			EngineHost.RunFrames(10);

			Click(cam, knight);
			// Clicking the knight keeps the player in Corridor; Loaded waits up to 1 s for that
			// name. The window is then shown by hand with the knight as its source.
			Assert.Equal("Corridor", Loaded(1f));
			GlobalsBridge.Instance.WindowsManager.ShowWindow(window, knight);
			UseItemOn(panel, "Oiler", knightInWindow);
			Assert.True(IsTrue("Corridor_KnightOiling"));
			Assert.True(oiler.animation.isPlaying);
			// This passes if the oiler is gone from the inventory or left with a count of zero.
			Assert.False(panel.InventoryObjects.ContainsKey("Oiler") && panel.InventoryObjects["Oiler"].count > 0);
			oiler.SendMessage("DropOil");		// the oiling animation's events
			Assert.True(oiler.GetComponentInChildren<ParticleSystem>().isPlaying);
			// OilingFinish alone sets Corridor_KnightOiled and loads Corridor_MG_Knight, with no
			// frames run in between.
			oiler.SendMessage("OilingFinish");
			Assert.True(IsTrue("Corridor_KnightOiled"));
			Assert.Equal("Corridor_MG_Knight", Loaded());
			Clean();
		}

		[Fact]
		public void CorridorAfterTheirMiniGamesTheChestOpensAndTheSpearGoesToTheInventory()
		{
			// With both mini games passed before the level loads, the script opens the chest and
			// hands over the spear by itself.
			Triggers.SetTriggerTrue("Corridor_MG_SymbolsPassed");
			Triggers.SetTriggerTrue("Corridor_MG_KnightPassed");
			Location("Corridor", ("Spear", 0));
			CorridorScript corridor = Child(null, "Corridor").AddComponent<CorridorScript>();
			corridor.chestAnimation = Child(null, "Chest").AddComponent<SmoothSpritesSequencer>();
			corridor.chestAnimation.phases = new[] { Child(null, "Closed").AddComponent<tk2dSprite>(), Child(null, "Opened").AddComponent<tk2dSprite>() };
			corridor.spear = Child(null, "Spear", typeof(tk2dSprite));
			// The take clip lasts 2 s. It is playing at 1 s and has faded the spear to zero by 2.5
			// s.
			Clips(corridor.spear, "TakeSpear").clip.length = 2f;
			GameObject toItem = Child(corridor.spear, "SpearToItem", typeof(tk2dSprite), typeof(BoxCollider));
			toItem.AddComponent<InventoryToPanelObject>().info = new InventoryPanel.InventoryInfo("Spear", "I_Spear", 1, 1, true, string.Empty, 0);
			// The pickup sprite starts clear and draws through the test camera.
			toItem.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);
			toItem.GetComponent<tk2dSprite>().viewCamera = cam;

			EngineHost.RunSeconds(1f);
			Assert.True(corridor.spear.animation.isPlaying);
			EngineHost.RunSeconds(1.5f);
			Assert.Equal(0f, corridor.spear.GetComponent<tk2dSprite>().color.a);
			Assert.False(IsTrue("Corridor_ChestOpen"));
			// The chest only opens between 2.5 s and 6.5 s. It ends on the opened phase at full
			// alpha, with the spear in the inventory.
			EngineHost.RunSeconds(4f);
			Assert.True(IsTrue("Corridor_ChestOpen"));
			Assert.Equal(1f, corridor.chestAnimation.phases[1].color.a);
			Assert.True(panel.InventoryObjects.ContainsKey("Spear"));
			Clean();
		}

		[Fact]
		public void VaultThePiecesOfGlassCountUpToThePuzzleAndOpenIt()
		{
			// One piece is already placed and two are held. The window shows "Pieces left: 2", and
			// a single drop adds both held pieces, so the count goes from 1 to 3.
			Save.MGPuzzleActivePiecesCount = 1;
			Location("Vault", ("PieceOfGlass", 2));
			GameObject spiritus = Child(null, "Spiritus", typeof(tk2dSprite));
			foreach (string name in new[] { "ColumnRebuldAnimation", "Column_Stand", "Column_Broken", "Door" })
				Child(null, name, typeof(tk2dSprite));
			Window window = Popup("PuzzlePreviewWindow", out GameObject objects);
			GameObject header = Child(Child(Child(objects, "Background"), "WindowBorder"), "Header");
			tk2dTextMesh message = Child(header, "MessageText", typeof(tk2dTextMesh)).GetComponent<tk2dTextMesh>();
			tk2dSprite[] elems = new tk2dSprite[3];
			// All three slots start grey and clear. After the click, only slot 0, the piece
			// already placed, turns white.
			for (int i = 0; i < 3; i++)
			{
				elems[i] = Child(objects, "Elem" + i, typeof(tk2dSprite)).GetComponent<tk2dSprite>();
				elems[i].color = new Color(0.3f, 0.3f, 0.3f, 0f);
			}
			VaultScript vault = Child(null, "Vault").AddComponent<VaultScript>();
			vault.polyhedral = Child(null, "Polyhedral", typeof(BoxCollider));
			vault.blocker = Child(null, "Blocker");
			GameObject puzzle = Target(null, "Puzzle", new Vector3(2f, 0f, 0f), "Vault", "TryToPlayMGPuzzle");
			GameObject frame = Target(objects, "Frame", Vector3.zero, "Vault", "GetPieceOfGlassFromInventory", "PieceOfGlass");
			EngineHost.RunFrames(2);
			// Before the puzzle is passed, the spiritus is hidden and the polyhedral's collider is
			// off.
			Assert.False(spiritus.activeSelf);
			Assert.False(vault.polyhedral.collider.enabled);

			Click(cam, puzzle);
			Assert.Equal("Pieces left: 2", message.text);
			Assert.Equal(Color.white, elems[0].color);
			Assert.Equal(0f, elems[1].color.a);
			GlobalsBridge.Instance.WindowsManager.ShowWindow(window, puzzle);
			UseItemOn(panel, "PieceOfGlass", frame);
			Assert.Equal(3, Save.MGPuzzleActivePiecesCount);
			EngineHost.RunSeconds(1.05f);
			Assert.Equal(1f, elems[2].color.a);
			// Once the count is full and about a second has passed, the last slot is lit,
			// Vault_MG_Puzzle loads and Vault_MG_PuzzleReady is set.
			Assert.Equal("Vault_MG_Puzzle", Loaded());
			Assert.True(IsTrue("Vault_MG_PuzzleReady"));
			Clean();
		}

		[Fact]
		public void VaultThePolyhedralCanStillBeTakenOnAReturnAfterTheTombOpened()
		{
			Location("Vault");
			// The triggers are set after the level loads but before the script is added. With the
			// tomb opened, the script turns the polyhedral's collider back on.
			foreach (string trigger in new[] { "Vault_MG_PuzzlePassed", "Vault_TombOpened", "Vault_SpiritusShown" })
				Triggers.SetTriggerTrue(trigger);
			foreach (string name in new[] { "Spiritus", "ColumnRebuldAnimation", "Column_Stand", "Column_Broken", "Door" })
				Child(null, name, typeof(tk2dSprite));
			Popup("PuzzlePreviewWindow", out GameObject objects);
			VaultScript vault = Child(null, "Vault").AddComponent<VaultScript>();
			vault.polyhedral = Child(null, "Polyhedral", typeof(BoxCollider));
			vault.blocker = Child(null, "Blocker");
			EngineHost.RunFrames(2);
			Assert.True(vault.polyhedral.collider.enabled);
			Clean();
		}

		[Fact]
		public void OutDoorsLockOpensItsMiniGameOnceThePinAndTheScrewdriverAreSet()
		{
			Location("OutDoors", ("Pin", 1), ("Screwdriver", 1));
			Window window = Popup("LockWindow", out GameObject objects);
			LockStarter starter = Child(objects, "Lock").AddComponent<LockStarter>();
			starter.pin = Child(objects, "PinSet").AddComponent<tk2dSprite>();
			starter.screwdriver = Child(objects, "ScrewdriverSet").AddComponent<tk2dSprite>();
			// Both set sprites start clear. Each drop fades its sprite in within 1.5 s.
			starter.pin.color = starter.screwdriver.color = new Color(1f, 1f, 1f, 0f);
			GameObject keyhole = Target(objects, "Keyhole", Vector3.zero, "Lock", "PinDropped", "Pin", true);
			GameObject screw = Target(objects, "Screw", new Vector3(2f, 0f, 0f), "Lock", "ScrewdriverDropped", "Screwdriver", true);
			GlobalsBridge.Instance.WindowsManager.ShowWindow(window, null);

			UseItemOn(panel, "Pin", keyhole);
			Assert.True(Save.OutDoorsLockWindowPin);
			EngineHost.RunSeconds(1.5f);
			Assert.Equal(1f, starter.pin.color.a);
			// With only the pin set the level stays OutDoors. The screwdriver completes the lock,
			// sets both level triggers and loads OutDoors_MG_Lock within 1.5 s.
			Assert.Equal("OutDoors", Application.loadedLevelName);
			UseItemOn(panel, "Screwdriver", screw);
			Assert.True(Save.OutDoorsLockWindowScrewdriver);
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetLevelTriggerState("OutDoors", "ScrewdriverWasUsed"));
			EngineHost.RunSeconds(1.5f);
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetLevelTriggerState("OutDoors", "MGLockOpened"));
			Assert.Equal("OutDoors_MG_Lock", Loaded());
			Clean();
		}

		[Fact]
		public void ParkingTheGearSetInTheGearBoxOpensTheEngineMiniGame()
		{
			Location("Parking", ("Gear", 1));
			Window window = Popup("GearBoxWindow", out GameObject objects);
			GearBoxWindow box = objects.AddComponent<GearBoxWindow>();
			box.gear = Child(objects, "Gear", typeof(tk2dSprite));
			box.gear.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);
			GameObject axle = Target(objects, "Axle", Vector3.zero, "Objects", "InstallGear", "Gear", true);
			GlobalsBridge.Instance.WindowsManager.ShowWindow(window, null);
			EngineHost.RunFrames(2);
			// Showing the window is enough to set GearBoxWindowWasShown within two frames.
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetLevelTriggerState("Parking", "GearBoxWindowWasShown"));

			UseItemOn(panel, "Gear", axle);
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetLevelTriggerState("Parking", "GearInstalled"));
			// As with the oiler, this passes if the gear is gone from the inventory or left at
			// zero.
			Assert.False(panel.InventoryObjects.ContainsKey("Gear") && panel.InventoryObjects["Gear"].count > 0);
			EngineHost.RunSeconds(1.1f);
			Assert.Equal(1f, box.gear.GetComponent<tk2dSprite>().color.a);
			Assert.Equal("Parking_MG_GearEngine", Loaded());
			Clean();
		}

		// the side street as its scene holds it: the ToD and pipes preview windows and the objects the script is given
		SideStreetScript SideStreet(params (string name, int count)[] items)
		{
			// Location keeps the panel on a repeat call, so a second SideStreet call reloads the
			// level and rebuilds the script without adding items again.
			Location("SideStreet", items);
			Popup("MGTodPreviewWindow", out GameObject tod);
			Child(tod, "Brush", typeof(tk2dSprite));
			Child(tod, "PuffBox", typeof(tk2dSprite));
			GameObject street = Child(null, "SideStreet");
			SideStreetScript script = street.AddComponent<SideStreetScript>();
			script.pipesWnd = Popup("PipesPreviewWindow", out GameObject pipes);
			// These seven fields are set by name through reflection. If a field is renamed,
			// GetField returns null and SetValue throws.
			foreach (string name in new[] { "key", "keyFake", "pipesWater", "pipesPreviewPipe", "pipeInMGPreview", "pipeInMGPreviewBW", "sunFX" })
				typeof(SideStreetScript).GetField(name).SetValue(script, Child(pipes, name, typeof(tk2dSprite)));
			script.pipes = Child(pipes, "Pipes", typeof(tk2dSprite), typeof(BoxCollider)).GetComponent<tk2dSprite>();
			script.pipesCompleted = Child(pipes, "PipesCompleted", typeof(tk2dSprite)).GetComponent<tk2dSprite>();
			script.pipesSmoke = Child(pipes, "Smoke").AddComponent<ParticleSystem>();
			script.ampula = Child(pipes, "Ampula", typeof(tk2dSprite), typeof(BoxCollider), typeof(ObjectPassType), typeof(InventoryToPanelObject));
			// The ampula's sprite draws through the first camera found under the parent of the
			// pipes objects.
			script.ampula.GetComponent<tk2dSprite>().viewCamera = pipes.transform.parent.GetComponentInChildren<Camera>();
			script.bullets = Child(street, "Bullets").AddComponent<tk2dSprite>();
			script.catapulte = Child(street, "Catapult").AddComponent<tk2dSprite>();
			// All three sprites start clear so the tests can watch them fade in.
			script.bullets.color = script.catapulte.color = script.pipesCompleted.color = new Color(1f, 1f, 1f, 0f);
			return script;
		}

		[Fact]
		public void SideStreetTheCatapultAndItsBulletsSetTakeThePlayerToTheGarlicShooting()
		{
			SideStreetScript street = SideStreet(("Catapult", 1), ("Bullets", 1));
			// Both targets call GetCatapultFromInventory: one takes the catapult, the other the
			// bullets.
			GameObject stand = Target(null, "CatapultStand", new Vector3(2f, 0f, 0f), "SideStreet", "GetCatapultFromInventory", "Catapult");
			GameObject box = Target(null, "BulletsBox", new Vector3(-2f, 0f, 0f), "SideStreet", "GetCatapultFromInventory", "Bullets");
			EngineHost.RunFrames(2);
			// Before anything is set, the key is hidden and the ampula's collider is off.
			Assert.False(street.key.activeSelf);
			Assert.False(street.ampula.collider.enabled);

			UseItemOn(panel, "Catapult", stand);
			Assert.True(IsTrue("SideStreet_CatapultActive"));
			// Two seconds fade the catapult in to white while the level stays SideStreet. The
			// bullets then set 15 shots for the garlic game and hand control to
			// Pub_MG_GarlicShoot.
			EngineHost.RunSeconds(2f);
			Assert.Equal(Color.white, street.catapulte.color);
			Assert.Equal("SideStreet", Application.loadedLevelName);
			UseItemOn(panel, "Bullets", box);
			Assert.Equal(15, Save.CountOfBulletsToGarlicShootGame);
			Assert.True(IsTrue("SideStreet_PassControlToPubIsWorked"));
			Assert.Equal("Pub_MG_GarlicShoot", Loaded());
			Clean();
		}

		[Fact]
		public void SideStreetThePipeSetOpensThePipesGameAndOnceItIsPassedTheKeyAndTheAmpulaAreFree()
		{
			SideStreetScript street = SideStreet();
			EngineHost.RunFrames(2);
			street.SendMessage("PipeDropped");		// the pipe was released on its place in the pipes window
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetLevelTriggerState("SideStreet", "PipeDropped"));
			Assert.Equal("SideStreet_MG_WaterPipes", Loaded());

			// Calling SideStreet again with the passed trigger set rebuilds the street in its
			// after-game state: key shown, fake key hidden, pipes window visible, and the ampula
			// an item that must be picked.
			Triggers.SetTriggerTrue("SideStreet_MG_WaterPipesPassed");
			street = SideStreet();
			EngineHost.RunFrames(2);
			Assert.True(street.key.activeSelf);
			Assert.False(street.keyFake.activeSelf);
			Assert.True(street.pipesWnd.visible);
			Assert.True(street.ampula.GetComponent<InventoryToPanelObject>().mustBePicked);
			Assert.Equal(ObjectPassType.PassType.Item, street.ampula.GetComponent<ObjectPassType>().Type);
			// After 2.5 s the pipes sprite is clear and its collider is off, while the completed
			// pipes and the ampula are fully shown.
			EngineHost.RunSeconds(2.5f);
			Assert.False(street.pipes.collider.enabled);
			Assert.Equal(0f, street.pipes.color.a);
			Assert.Equal(1f, street.pipesCompleted.color.a);
			Assert.Equal(1f, street.ampula.GetComponent<tk2dSprite>().color.a);
			Clean();
		}

		[Fact]
		public void ParkingAfterTheTubesGameTheHoodClosesLawrenceTalksAndTheCarDrivesToTheLake()
		{
			Location("Parking");
			CarHoodAnimation hood = Child(null, "CarScript").AddComponent<CarHoodAnimation>();
			hood.car = Child(null, "Car", typeof(tk2dSprite));
			Clips(hood.car, "CarHood", "CarHoodOpened", "CarHoodClosing", "C4D Animation Take");
			hood.carLights = Child(hood.car, "Lights", typeof(tk2dSprite));
			hood.lawrence = Child(null, "LawrenceAtTheCar", typeof(tk2dSprite));
			hood.passengers = Child(hood.car, "Passengers", typeof(tk2dSprite));
			// The passengers start inactive and must be active 3 s after the hood has opened.
			hood.passengers.SetActive(false);
			GameObject handle = Target(null, "HoodHandle", new Vector3(2f, 0f, 0f), "CarScript", "OpenHood");
			EngineHost.RunFrames(2);

			Click(cam, handle);
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetLevelTriggerState("Parking", "CarHoodOpened"));
			Assert.True(hood.car.animation.IsPlaying("CarHood"));

			Triggers.SetTriggerTrue("Parking_MG_TubesUnderHoodPassed");	// back from the tubes game: the scene starts again
			// Start has already run in the first frames, so it is sent again by hand. With the
			// tubes passed, it now plays CarHoodOpened.
			hood.SendMessage("Start");
			Assert.True(hood.car.animation.IsPlaying("CarHoodOpened"));
			EngineHost.RunSeconds(3f);
			Assert.True(hood.passengers.activeSelf);
			Assert.Equal(0f, hood.lawrence.GetComponent<tk2dSprite>().color.a);
			// The dialog window is fetched early. ReadDialog goes through it, and the loop waits
			// until the window is destroyed.
			Window window = GlobalsBridge.Instance.WindowsManager.GetWindow("DialogWindow");
			EngineHost.RunSeconds(3f);
			ReadDialog(window);
			Assert.True(EngineHost.RunUntil(() => !window, 5f));
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetLevelTriggerState("Parking", "CarDriveStarted"));
			Assert.True(hood.car.animation.IsPlaying("C4D Animation Take"));
			// Once the drive starts, the handle no longer takes clicks and TheLake is the level
			// loaded.
			Assert.False(handle.collider.enabled);
			Assert.Equal("TheLake", Loaded());
			Clean();
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void DarkForestTheRightWayLeadsToTheBogOnlyOnceTheSpiderNestsAreCleared(bool nestsCleared)
		{
			Location("DarkForest1");
			// This test sets the field of view to 60° for its clicks.
			cam.fieldOfView = 60f;
			GameObject crow = Child(null, "Crow", typeof(tk2dSprite), typeof(BoxCollider), typeof(Animation));
			crow.transform.position = new Vector3(-4f, 3f, 0f);
			GameObject flashlight = Child(null, "Flashlight", typeof(Light));
			Child(flashlight, "Collider");
			Child(null, "FlashLightActivationControl", typeof(BoxCollider));
			Child(null, "Rain", typeof(ParticleSystem));
			GameObject paralax = Child(null, "Paralax", typeof(iTweenPath), typeof(Paralax));
			paralax.GetComponent<iTweenPath>().nodes = new List<Vector3> { Vector3.zero, new Vector3(0f, 0f, 5f) };
			paralax.GetComponent<iTweenPath>().nodeCount = 2;
			// The parallax tween follows the two path nodes over 1 s.
			paralax.AddComponent<iTweenEvent>().values = new System.Collections.Hashtable { { "path", paralax.GetComponent<iTweenPath>().nodes.ToArray() }, { "time", 1f } };
			GameObject forest = Child(null, "DarkForest");
			// The forest is activated only after forwardControl is set, so the script's start-up
			// sees it filled. Just starting it sets DarkForest_Passed, and the flashlight stays
			// off.
			forest.SetActive(false);
			forest.AddComponent<DarkForestLevel>().forwardControl = Child(null, "Forward", typeof(ObjectPassType)).GetComponent<ObjectPassType>();
			forest.SetActive(true);
			Assert.True(IsTrue("DarkForest_Passed"));
			Assert.False(flashlight.activeSelf);
			// bits is the nest mask as the level left it. It is also the base for the expected
			// mask after a single clear.
			int bits = Save.DarkForestNestsData;
			List<GameObject> nests = new List<GameObject>();
			for (int id = 4; id < 16; id++)
			{
				// Nests with ids 4 to 15 are spread along x from -6 to 5 at y = -3. Exactly five
				// must stay active after their SpiderNest starts, and only those are clicked.
				GameObject nest = Target(null, "Nest" + id, new Vector3(id - 10f, -3f, 0f), "-", "-");
				nest.SetActive(false);
				nest.AddComponent<SpiderNest>().nestId = id;
				nest.SetActive(true);
				if (nest.activeSelf)
					nests.Add(nest);
			}
			Assert.Equal(5, nests.Count);
			GameObject way = Target(null, "WayForward", new Vector3(0f, 2f, 0f), "DarkForest", "GoToForward");
			EngineHost.RunFrames(2);

			if (nestsCleared)
				foreach (GameObject nest in nests)
					Click(cam, nest);
			else
				Click(cam, nests[0]);
			// Clicking one nest clears only its bit; if nests[0] had id 6, the mask would become
			// bits & ~64. Clicking all five leaves 0.
			Assert.Equal(nestsCleared ? 0 : bits & ~(1 << nests[0].GetComponent<SpiderNest>().nestId), Save.DarkForestNestsData);
			Click(cam, way);
			// The way's collider turns off on the click in both cases. Only a cleared forest sets
			// DarkForest_Completed and loads Bog; otherwise DarkForest2 loads.
			Assert.False(way.collider.enabled);
			Assert.Equal(nestsCleared, IsTrue("DarkForest_Completed"));
			Assert.Equal(nestsCleared ? "Bog" : "DarkForest2", Loaded());
			Clean();
		}

		[Fact]
		public void TheValveTurnedStopsTheWaterAndFreesThePrismAndTheSecurityDoorOpenedClosesItsWindow()
		{
			Location("SideStreet");
			Window valveWindow = Popup("ValveWindow", out GameObject valveObjects);
			ValveAnimation valve = Child(valveObjects, "Valve").AddComponent<ValveAnimation>();
			valve.state1 = Child(valveObjects, "Turned1", typeof(tk2dSprite));
			valve.state2 = Child(valveObjects, "Turned2", typeof(tk2dSprite));
			// Start and end triggers are plain fields. The test expects the end trigger to be set
			// when the turn finishes.
			valve.startTrigger = "SideStreet_ValveTurning";
			valve.endTrigger = "SideStreet_ValveTurned";
			valve.water = Child(valveObjects, "Water", typeof(tk2dSprite));
			// The drops are started here so the test can see the valve stop them.
			Child(valve.water, "Drops", typeof(ParticleSystem)).GetComponent<ParticleSystem>().Play();
			valve.prism = Child(valveObjects, "Prism", typeof(tk2dSprite), typeof(BoxCollider));
			Window doorWindow = Popup("SecurityDoorWindow", out GameObject doorObjects);
			SecurityDoorOpeningAnimation door = Child(doorObjects, "Lock").AddComponent<SecurityDoorOpeningAnimation>();
			door.state1 = Child(doorObjects, "Open1", typeof(tk2dSprite));
			door.state2 = Child(doorObjects, "Open2", typeof(tk2dSprite));
			door.startTrigger = "Parking_SecurityDoorOpening";
			door.endTrigger = "Parking_SecurityDoorOpened";
			EngineHost.RunFrames(2);
			Assert.False(valve.prism.collider.enabled);

			GlobalsBridge.Instance.WindowsManager.ShowWindow(valveWindow, null);
			valve.SendMessage("StartSwapping");		// the wrench was used on the valve
			// By 2 s the valve is turned and the drops have stopped. By 5.5 s the water is clear,
			// and the prism is opaque with its collider on.
			EngineHost.RunSeconds(2f);
			Assert.True(IsTrue("SideStreet_ValveTurned"));
			Assert.False(valve.water.GetComponentInChildren<ParticleSystem>().isPlaying);
			EngineHost.RunSeconds(3.5f);
			Assert.Equal(0f, valve.water.GetComponent<tk2dSprite>().color.a);
			Assert.Equal(1f, valve.prism.GetComponent<tk2dSprite>().color.a);
			Assert.True(valve.prism.collider.enabled);

			GlobalsBridge.Instance.WindowsManager.ShowWindow(doorWindow, null);
			EngineHost.RunSeconds(1f);
			Assert.True(doorWindow.visible);
			door.SendMessage("StartSwapping");		// the key card was used on the lock
			EngineHost.RunSeconds(3f);
			Assert.True(IsTrue("Parking_SecurityDoorOpened"));
			// This passes whether the door window was destroyed or only hidden.
			Assert.False(doorWindow && doorWindow.visible);
			Clean();
		}
	}
}
