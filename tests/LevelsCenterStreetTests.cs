/*
 * Exercises the Bridge, Cemetery and CenterStreet level scripts on scenes built by hand. Each test
 * makes bare sprites with box colliders, assigns them to the script's fields and lets a few frames
 * run so the script starts. It then drives the script by setting triggers, clicking a Target
 * object, or calling the script's event methods by name with SendMessage. Assertions read triggers
 * through IsTrue, objects' active states and alphas, pass types and the current player's save, and
 * every test ends by asserting EngineHost recorded no exception.
 */
using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// The Bridge, Cemetery and CenterStreet location scripts: what a click, an item used or an animation's end does there.
	public class LevelsCenterStreetTests : EngineTest
	{
		public LevelsCenterStreetTests()
		{
			GlobalsBridge.Instance = null;
			GamePrefabs.Register();
		}

		// the location loaded with its camera
		static Camera Location(string level)
		{
			// Returns the scene camera so a test can click through it.
			InLevel(level);
			return SceneCamera();
		}

		static GameObject Sprite(string name, Transform parent = null, params System.Type[] more)
		{
			// Every such sprite gets a BoxCollider, so it can be clicked and its collider switched
			// on or off; the extra types are added after creation, in the order given.
			GameObject go = new GameObject(name, typeof(tk2dSprite), typeof(BoxCollider));
			go.transform.parent = parent;
			foreach (System.Type t in more)
				go.AddComponent(t);
			return go;
		}

		// ---- CenterStreet ----

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void TheManAppearsOnceThePhoneRoomIsOpenAndTheNumberPickedDeadAfterTheCraneGame(bool cranePassed)
		{
			Location("CenterStreet");
			GameObject man = Sprite("Man");
			GameObject deadMan = Sprite("DeadMan");
			man.SetActive(false);
			deadMan.SetActive(false);
			CenterStreetScript street = new GameObject("CenterStreetScript").AddComponent<CenterStreetScript>();
			street.man = man;
			street.deadMan = deadMan;
			// Run both ways: with the crane game passed, the dead man should appear instead of the
			// man.
			if (cranePassed)
				Triggers.SetTriggerTrue("AntiquaryShop_MG_ToyCraneMachinePassed");
			EngineHost.RunFrames(2);

			Triggers.SetLevelTriggerTrue("CenterStreet", "PhoneRoomWasOpened");
			// The phone room alone shows neither figure; the picked number is also needed.
			Assert.False(man.activeSelf || deadMan.activeSelf);
			Triggers.SetTriggerTrue("Pub_HO_PhoneNumberPicked");
			Assert.Equal(!cranePassed, man.activeSelf);
			Assert.Equal(cranePassed, deadMan.activeSelf);
			// Each shown figure has its own visibility trigger, set to match.
			Assert.Equal(!cranePassed, IsTrue("CenterStreet_ManVisible"));
			Assert.Equal(cranePassed, IsTrue("CenterStreet_DeadManVisible"));
			// Picking the number also moves the player's hint stage to CenterStreet.
			Assert.Equal("CenterStreet", GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.hintCurrentStage);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void TheBikeWindowGoesInactiveWhenThePuffAndThePinAreBothTaken()
		{
			Location("CenterStreet");
			ObjectPassType bike = Sprite("Bike").AddComponent<ObjectPassType>();
			bike.Type = ObjectPassType.PassType.Window;
			BikeWindow script = new GameObject("BikeScript").AddComponent<BikeWindow>();
			script.puffTrigger = "CenterStreet_PuffPicked";
			script.pinTrigger = "CenterStreet_PinPicked";
			script.bikeWindow = bike;
			EngineHost.RunFrames(2);

			Triggers.SetTriggerTrue("CenterStreet_PuffPicked");
			// The puff alone leaves the window as it is; only the second trigger changes it.
			Assert.Equal(ObjectPassType.PassType.Window, bike.Type);
			Triggers.SetTriggerTrue("CenterStreet_PinPicked");
			Assert.Equal(ObjectPassType.PassType.InactiveWindow, bike.Type);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void TheBrickOnThePhoneReturnsTheCoinToTake()
		{
			Location("CenterStreet");
			Triggers.SetTriggerTrue("CenterStreet_LampPicked");
			// The window is shown later, after the phone's parts are built inside its Root.
			Window phoneWindow = PopupWindow("PhoneRoomWindow", active: true, z: 0f);
			Transform root = phoneWindow.transform.Find("Root");
			GameObject phone = Sprite("Phone", root, typeof(ObjectPassType));
			PhoneController controller = phone.AddComponent<PhoneController>();
			controller.phoneDisc = Sprite("Disc", root);
			controller.coinReturned = Sprite("CoinReturned", root, typeof(Animation));
			controller.coinReturnedInvent = Sprite("CoinToTake", root, typeof(InventoryToPanelObject));
			controller.coinReturnedInvent.SetActive(false);
			GameObject brick = Sprite("Brick", root);
			// The brick is seen through the window's own camera, found under Root, not the scene
			// camera.
			brick.GetComponent<tk2dSprite>().viewCamera = root.GetComponentInChildren<Camera>();
			brick.AddComponent<PhoneBrickAnimation>().controller = controller;
			controller.coinReturned.AddComponent<ReturnedCoin>().controller = controller;
			GlobalsBridge.Instance.WindowsManager.ShowWindow(phoneWindow);
			EngineHost.RunFrames(2);

			brick.SendMessage("StopAnimation");		// the brick's fall ends on the phone
			// Either outcome passes, since the coin's Animation has no clip added.
			Assert.True(controller.coinReturned.animation.isPlaying || controller.coinReturned.activeSelf);
			// 1.2 s is long enough for the brick to fade to alpha 0.
			EngineHost.RunSeconds(1.2f);
			Assert.Equal(0f, Alpha(brick));
			controller.coinReturned.SendMessage("StopAnimation");	// the coin has rolled out
			// The coin's end swaps the rolling coin for the takeable one and shuts the phone off:
			// no collider, pass type None.
			Assert.True(IsTrue("CenterStreet_CoinReturned"));
			Assert.False(controller.coinReturned.activeSelf);
			Assert.True(controller.coinReturnedInvent.activeSelf);
			Assert.False(phone.collider.enabled);
			Assert.Equal(ObjectPassType.PassType.None, phone.GetComponent<ObjectPassType>().Type);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void TheBrickThrownAtTheLampBreaksItsGlassAndFreesTheLampToTake()
		{
			Camera cam = Location("CenterStreet");
			Panel();
			GameObject lamp = Sprite("Lamp", null, typeof(ObjectPassType), typeof(InventoryToPanelObject));
			lamp.GetComponent<tk2dSprite>().viewCamera = cam;
			GameObject glass = Sprite("Glass");
			LampAnimation throwing = Sprite("BrickThrow", null, typeof(Animation)).AddComponent<LampAnimation>();
			// A one-second clip named Throw is added and made the default, so the Animation has
			// something to play.
			throwing.animation.AddClip(new AnimationClip { name = "Throw", length = 1f }, "Throw");
			throwing.animation.clip = throwing.animation.GetClip("Throw");
			throwing.glass = glass;
			throwing.brokenGlass = Sprite("BrokenGlass");
			throwing.lamp = lamp;
			throwing.brokenLampLight = Sprite("LampLight");
			throwing.particles = new GameObject("Sparks").AddComponent<ParticleSystem>();
			GameObject post = Target(null, "LampPost", new Vector3(2f, 0f, 0f), "BrickThrow", "StartAnimation");
			EngineHost.RunFrames(2);
			// Before the throw, the lamp can't be clicked or taken.
			Assert.False(lamp.collider.enabled);
			Assert.Equal(ObjectPassType.PassType.None, lamp.GetComponent<ObjectPassType>().Type);

			Click(cam, post);
			Assert.True(IsTrue("CenterStreet_BrickWasThrown"));
			Assert.True(throwing.animation.isPlaying);
			Assert.False(throwing.collider.enabled);
			// The glass breaking, not the click, is what frees the lamp: collider on, pass type
			// Item, pick-up component on and sparks playing.
			throwing.SendMessage("ShowBrokenGlass");	// the brick hits the glass
			Assert.True(lamp.collider.enabled);
			Assert.Equal(ObjectPassType.PassType.Item, lamp.GetComponent<ObjectPassType>().Type);
			Assert.True(lamp.GetComponent<InventoryToPanelObject>().enabled);
			Assert.True(throwing.particles.isPlaying);
			// After 0.7 s, the whole glass has faded out and the broken light is fully shown.
			EngineHost.RunSeconds(0.7f);
			Assert.Equal(0f, Alpha(glass));
			Assert.Equal(1f, Alpha(throwing.brokenLampLight));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void TheCarLockWithPinAndCorkscrewSetIsOpened()
		{
			Location("CenterStreet");
			CarLockStarter carLock = new GameObject("CarLock").AddComponent<CarLockStarter>();
			carLock.pin = Sprite("Pin").GetComponent<tk2dSprite>();
			carLock.screwdriver = Sprite("Corkscrew").GetComponent<tk2dSprite>();
			carLock.level = "CenterStreet";
			carLock.trigger = "CarLockOpened";
			carLock.wayToLoad = string.Empty;
			SaveGame save = GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save;
			EngineHost.RunFrames(2);

			carLock.SendMessage("PinDropped");
			// Each drop is given 1.5 s before its save flag is read.
			EngineHost.RunSeconds(1.5f);
			Assert.True(save.CenterStreetLockWindowPin);
			Assert.False(IsTrue("CenterStreet_CarLockOpened"));
			carLock.SendMessage("ScrewdriverDropped");
			EngineHost.RunSeconds(1.5f);
			Assert.True(save.CenterStreetLockWindowCorkcrew);
			// Only the CenterStreet flags change; the OutDoors lock's screwdriver flag stays
			// false.
			Assert.False(save.OutDoorsLockWindowScrewdriver);
			// The lock opens only with both the pin and the corkscrew in place.
			Assert.True(IsTrue("CenterStreet_CarLockOpened"));
			Assert.Equal(1f, carLock.screwdriver.color.a);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void TheKeyTurnsInTheAntiquaryDoorAndTheDoorOpens()
		{
			Location("CenterStreet");
			AntiquaryDoorLock door = new GameObject("DoorLock").AddComponent<AntiquaryDoorLock>();
			door.state1 = Sprite("KeyUp");
			door.state2 = Sprite("KeyTurned");
			// With a swap time of 0.2 s, 0.3 s is still too early for DoorOpened; up to 2 s more
			// is allowed.
			door.time = 0.2f;
			EngineHost.RunFrames(2);

			door.SendMessage("StartSwapping");
			Assert.True(IsTrue("CenterStreet_DoorOpening"));
			EngineHost.RunSeconds(0.3f);
			Assert.False(IsTrue("CenterStreet_DoorOpened"));
			Assert.True(EngineHost.RunUntil(() => IsTrue("CenterStreet_DoorOpened"), 2f));
			// The first state ends fully visible.
			Assert.Equal(1f, Alpha(door.state1));
			Assert.Empty(EngineHost.Exceptions);
		}

		// ---- Cemetery ----

		[Fact]
		public void TheShovelDigsTheGraveOpenAndShowsItsWindow()
		{
			Camera cam = Location("Cemetery");
			Window graveWindow = PopupWindow("GraveWindow", active: true, z: 0f);
			GameObject ground = Sprite("GraveGround");
			GameObject shovelObject = Sprite("Shovel", null, typeof(Animation));
			shovelObject.transform.position = new Vector3(3f, 0f, 0f);
			// The shovel starts fully transparent at x = 3, away from the grave at x = -2.
			shovelObject.GetComponent<tk2dSprite>().color = new Color(1, 1, 1, 0);
			shovelObject.animation.AddClip(new AnimationClip { name = "Dig", length = 1f }, "Dig");
			shovelObject.animation.clip = shovelObject.animation.GetClip("Dig");
			Shovel shovel = shovelObject.AddComponent<Shovel>();
			shovel.graveGround = ground;
			shovel.graveWindow = graveWindow;
			shovel.particles = new GameObject("Earth").AddComponent<ParticleSystem>();
			shovel.particles2 = new GameObject("Earth2").AddComponent<ParticleSystem>();
			GameObject grave = Target(null, "Grave", new Vector3(-2f, 0f, 0f), "Shovel", "StartAnimation");
			EngineHost.RunFrames(2);
			// Expected true before any click.
			Assert.True(IsTrue("Cemetery_Open"));

			Click(cam, grave);
			Assert.True(IsTrue("Cemetery_Digging"));
			EngineHost.RunSeconds(1.2f);
			// Within 1.2 s, the shovel has faded in and its Dig clip is playing.
			Assert.Equal(1f, Alpha(shovelObject));
			Assert.True(shovelObject.animation.isPlaying);
			shovelObject.SendMessage("StartParticles");
			Assert.True(shovel.particles.isPlaying);
			shovelObject.SendMessage("AnimationEnded");
			// One AnimationEnded is not enough; the grave opens and its window shows on the
			// second.
			Assert.False(IsTrue("Cemetery_GraveOpen"));
			shovelObject.SendMessage("AnimationEnded");
			Assert.True(IsTrue("Cemetery_GraveOpen"));
			Assert.True(graveWindow.visible);
			// Another 1.2 s fades out both the ground and the shovel.
			EngineHost.RunSeconds(1.2f);
			Assert.Equal(0f, Alpha(ground));
			Assert.Equal(0f, Alpha(shovelObject));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void TheGraveWithAllHelmetPiecesSetsItsTriggerAndGoesToTheHelmetGame()
		{
			Location("Cemetery");
			// Five saved helmet pieces match the five objects to show, so the fifth is already
			// active once the window is shown.
			GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.CemeteryGravePiecesOfHelmet = 5;
			Window graveWindow = PopupWindow("GraveWindow", active: true, z: 0f);
			GraveHelmetStarter starter = new GameObject("Helmet").AddComponent<GraveHelmetStarter>();
			starter.transform.parent = graveWindow.transform.Find("Root");
			starter.showText = false;
			starter.objectsToShow = new GameObject[5];
			for (int i = 0; i < 5; i++)
				starter.objectsToShow[i] = Sprite("Piece" + i, starter.transform);
			GlobalsBridge.Instance.WindowsManager.ShowWindow(graveWindow);
			Assert.True(starter.objectsToShow[4].activeSelf);
			Assert.False(IsTrue("Cemetery_AllHelmetsWereInstalled"));

			// The trigger comes within 2 s of the window showing, then within 2 s more the helmet
			// mini-game level loads.
			Assert.True(EngineHost.RunUntil(() => IsTrue("Cemetery_AllHelmetsWereInstalled"), 2f));
			EngineHost.RunSeconds(2f);
			Assert.Equal("Cemetery_MG_Helmet", Application.loadedLevelName);
			Assert.Empty(EngineHost.Exceptions);
		}

		// ---- Bridge ----

		[Fact]
		public void LawrencesFirstTalkEndsWithTheCrossbowWindow()
		{
			Location("Bridge");
			Panel();
			Window arbaletWindow = PopupWindow("ArbaletWindow", active: true, z: 0f);
			GameObject first = Sprite("Lowerence1");
			GameObject second = Sprite("Lowerence2");
			BridgeLowerence lowerence = new GameObject("Lowerence").AddComponent<BridgeLowerence>();
			lowerence.ArbaletWindow = arbaletWindow;
			lowerence.Lourance1 = first;
			lowerence.Lourance2 = second;
			EngineHost.RunFrames(2);
			Assert.True(first.activeSelf);
			// Only the first Lawrence is shown at start.
			Assert.False(second.activeSelf);

			EngineHost.RunSeconds(0.3f);
			// Closing the dialog after 0.3 s completes the first talk and shows the crossbow
			// window and the second Lawrence.
			CloseDialog();
			Assert.True(IsTrue("Bridge_FirstLowerenceDialogComplete"));
			Assert.True(arbaletWindow.visible);
			Assert.True(second.activeSelf);
			EngineHost.RunSeconds(1.5f);
			// Unity's bool check is false for a destroyed object: the first Lawrence is gone 1.5 s
			// later, while the second has faded fully in.
			Assert.False(first);
			Assert.Equal(1f, Alpha(second));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void AfterTheBloodRingTheBridgeTalkRunsAndOpensThePassToCenterStreet()
		{
			Location("Bridge");
			Panel();
			// Set before BridgeLevel is created, so it is already true when the script starts.
			Triggers.SetTriggerTrue("BloodRing_1_DrinkAmpula");
			GameObject pass = Sprite("PassControlToCenterStreet");
			GameObject heart = Sprite("BloodHeart");
			new GameObject("BridgeLevel").AddComponent<BridgeLevel>();
			EngineHost.RunFrames(2);
			Assert.False(pass.activeSelf);
			// The heart is destroyed at start, while the pass stays hidden until the talk.
			Assert.False(heart);

			EngineHost.RunSeconds(0.2f);
			// Within 0.2 s, the second talk's trigger is set and the pass to CenterStreet is
			// active; the dialog is then closed.
			Assert.True(IsTrue("Bridge_TalkDialog_2"));
			Assert.True(pass.activeSelf);
			CloseDialog();
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
