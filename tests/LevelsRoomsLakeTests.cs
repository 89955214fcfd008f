/*
 * Checks the location scripts of the sitting room, the lake with its barn and boat, and Zack's
 * room. Each scene is built from bare GameObjects with the local helpers Obj, Sprite, Anim and
 * Panel, and the script's public fields are wired to them. Objects whose scripts read their fields
 * on start are often kept inactive until wired, because Unity runs a component's start-up only
 * once its object is active. Each test then clicks, sends messages or shows a window and advances
 * simulated time through EngineHost. It asserts trigger states, alphas, colliders, positions and
 * the loaded level, and ends with no recorded engine exception.
 */
using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// Location scripts of the sitting room, Zack's room, the lake (table, boat, barn).
	public class LevelsRoomsLakeTests : EngineTest
	{
		public LevelsRoomsLakeTests()
		{
			// The two static instances are cleared so that a SittingRoomLevel or buttons
			// controller from an earlier test is not found in place of the one built here.
			GamePrefabs.Register();
			SittingRoomLevel.instance = null;
			SittingRoomButtonsController.instance = null;
		}

		/// <summary>
		/// The parent is set before the position, so x is a world coordinate whatever the parent's
		/// offset; y and z start at 0.
		/// </summary>
		static GameObject Obj(string name, float x, Transform parent = null, params System.Type[] components)
		{
			GameObject go = new GameObject(name, components);
			go.transform.parent = parent;
			go.transform.position = new Vector3(x, 0f, 0f);
			return go;
		}

		/// <summary>
		/// Every sprite also gets a BoxCollider so it can be clicked; the sprite is picked by name
		/// from the LevelArt collection and defaults to Art/0.
		/// </summary>
		static tk2dSprite Sprite(string name, float x, Transform parent = null, string sprite = "Art/" + "0")
		{
			GameObject go = Obj(name, x, parent, typeof(BoxCollider));
			tk2dSpriteCollectionData art = tk2dSpriteCollectionData.Get("LevelArt");
			return tk2dSprite.AddComponent(go, art, art.GetSpriteIdByName(sprite));
		}

		/// <summary>
		/// Builds a bare object whose Animation has a default clip of the given length; the tests
		/// only check whether such animations are playing or have been destroyed.
		/// </summary>
		static Animation Anim(string name, float seconds)
		{
			Animation anim = new GameObject(name).AddComponent<Animation>();
			anim.clip = new AnimationClip { length = seconds };
			return anim;
		}

		// the inventory panel of the game interface holding the given items
		static InventoryPanel Panel(params string[] items)
		{
			Items(items);
			InventoryPanel panel = Scenes.Panel();
			EngineHost.RunFrames(2);
			return panel;
		}

		#region Sitting room

		[Fact]
		public void CodeLockOpensOnlyWithTheNotesFourDigitsAndBringsOutTheCabinet()
		{
			InLevel("SittingRoom");
			Camera cam = SceneCamera(320f, -100f);
			// The secret code is saved before start-up, and the note item is the one expected to
			// leave the inventory once the lock opens.
			Save.SittingRoomSecretCode = "1357";
			InventoryPanel panel = Panel("NoteWithSittingRoomCode");
			SittingRoomLevel level = new GameObject("SittingRoom").AddComponent<SittingRoomLevel>();
			level.Cabinet2D = Sprite("Cabinet2D", 0f).gameObject;
			level.Cabinet3D = Anim("Cabinet3D", 2f).gameObject;
			level.FloorSkew = Anim("FloorSkew", 2f).gameObject;
			level.FloorStreaks = Anim("FloorStreaks", 2f).gameObject;
			level.FloorDust = Anim("FloorDust", 2f).gameObject;
			level.Picture = Obj("Picture", 0f);
			GameObject passToLock = Obj("PassControlToLock", 0f);

			// The window sits at x 2000, away from the scene, and clicks go through its own
			// camera, which is found below.
			Window window = PopupWindow("CodeLockWindow", x: 2000f, z: -100f, size: 320f, animated: true);
			GameObject lockObj = Obj("Lock", 2000f, window.transform.Find("Root"));
			tk2dSprite[] buttons = new tk2dSprite[10];
			for (int i = 0; i < 10; i++)
			{
				// Buttons 0 to 9 are spaced 60 apart around x 2000, so button 0 is at 1730 and
				// button 9 at 2270; each button is named after its digit.
				buttons[i] = Sprite(i.ToString(), 2000f - 270f + 60f * i, lockObj.transform, "CodeButtons/0");
				buttons[i].gameObject.AddComponent<SittingRoomButton>();
			}
			SittingRoomButtonsController controller = lockObj.AddComponent<SittingRoomButtonsController>();
			controller.window = window;
			controller.Note = Sprite("Note", 2000f, lockObj.transform, "CodeButtons/Note").gameObject;
			window.gameObject.SetActive(true);
			EngineHost.Step();
			GlobalsBridge.Instance.WindowsManager.ShowWindow(window);
			EngineHost.RunSeconds(1f);
			Assert.Equal("CodeButtons/0", buttons[0].GetSpriteTextureName());
			Camera wndCam = window.GetComponentInChildren<Camera>();

			// A wrong set of four digits, 1, 3, 5, 8, resets every button to unpressed and leaves
			// the lock shut.
			foreach (int digit in new[] { 1, 3, 5, 8 })
				Click(wndCam, buttons[digit].gameObject);
			Assert.All(buttons, b => Assert.False(b.GetComponent<SittingRoomButton>().state));
			Assert.NotEqual(TriggerManager.TriggerState.TrueState, Triggers.GetLevelTriggerState("SittingRoom", "CodeLockOpen"));

			// The right digits entered as 7, 3, 1, 5 rather than in the saved order still open the
			// lock; a pressed button shows a different sprite, which is checked on button 7.
			foreach (int digit in new[] { 7, 3, 1 })
				Click(wndCam, buttons[digit].gameObject);
			Assert.Equal("CodeButtons/15", buttons[7].GetSpriteTextureName());
			Click(wndCam, buttons[5].gameObject);
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetLevelTriggerState("SittingRoom", "CodeLockOpen"));
			// The note leaves the inventory within a second. 1.5 seconds later the lock passage is
			// off and the 3D cabinet plays. 5 seconds after that the window and the 3D cabinet are
			// destroyed, the 2D cabinet is opaque and the picture is at y -400.
			Assert.True(EngineHost.RunUntil(() => !panel.InventoryObjects.ContainsKey("NoteWithSittingRoomCode"), 1f));
			EngineHost.RunSeconds(1.5f);
			Assert.False(passToLock.activeSelf);
			Assert.True(level.Cabinet3D.animation.isPlaying);
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetLevelTriggerState("SittingRoom", "CabinetAppereance"));
			EngineHost.RunSeconds(5f);
			Assert.False(window);
			Assert.False(level.Cabinet3D);
			Assert.Equal(1f, level.Cabinet2D.GetComponent<tk2dSprite>().color.a, 2);
			Assert.Equal(-400f, level.Picture.transform.position.y, 1);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void ClickOnThePillowOpensItAndFreesThePieceOfHelmet()
		{
			Camera cam = SceneCamera(320f, -100f);
			// The pillow object itself holds the clicked BoxCollider. PillowOpen starts inactive
			// and PillowClose's own collider is destroyed, so neither sprite at x 0 takes the
			// click from the pillow.
			SittingRoom_Pillow pillow = Obj("Pillow", 0f, null, typeof(BoxCollider)).AddComponent<SittingRoom_Pillow>();
			pillow.PillowOpen = Sprite("PillowOpen", 0f).gameObject;
			pillow.PillowOpen.SetActive(false);
			pillow.PillowClose = Sprite("PillowClose", 0f).gameObject;
			Object.Destroy(pillow.PillowClose.collider);
			// The helmet piece sits at x 200, clear of the pillow, and starts with its collider
			// disabled.
			pillow.PieceOfHelmet = Sprite("PieceOfHelmet", 200f).gameObject;
			EngineHost.Step();
			Assert.False(pillow.PieceOfHelmet.collider.enabled);

			// The click opens the pillow and frees the piece at once; after 1.5 seconds the closed
			// sprite is destroyed and the open one is fully opaque.
			Click(cam, pillow.gameObject);
			Assert.True(pillow.PillowOpen.activeSelf);
			Assert.True(pillow.PieceOfHelmet.collider.enabled);
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetLevelTriggerState("SittingRoom", "PillowOpen"));
			EngineHost.RunSeconds(1.5f);
			Assert.False(pillow.PillowClose);
			Assert.Equal(1f, pillow.PillowOpen.GetComponent<tk2dSprite>().color.a, 2);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void PicturePassedInTheStonesGameFallsAndOpensTheWayToTheLock()
		{
			// The mini-game result is set before the wall becomes active, and the wall stays
			// inactive while its fields are filled, so the picture script starts only once they
			// are wired.
			Triggers.SetTriggerTrue("SittingRoom_MG_PictureStonesPassed");
			GameObject wall = Obj("PictureWall", 0f);
			wall.SetActive(false);
			SittingRoomPicture picture = wall.AddComponent<SittingRoomPicture>();
			picture.internalAnim = Anim("Fall", 2f);
			picture.internalAnim.transform.parent = wall.transform;
			picture.picture = Sprite("Picture", 0f, wall.transform).gameObject;
			// The sparkles are a child of the picture and are expected to be destroyed once the
			// picture falls.
			ParticleSystem sparkles = Obj("Sparkles", 0f, picture.picture.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			ObjectPassType pass = picture.picture.AddComponent<ObjectPassType>();
			pass.Type = ObjectPassType.PassType.MiniGame;
			picture.passControlToLock = Obj("PassControlToLock", 0f);
			wall.SetActive(true);
			EngineHost.Step();
			Assert.False(picture.passControlToLock.activeSelf);
			Assert.False(picture.picture.collider.enabled);

			// Within 1.5 seconds the picture falls: the fall trigger is set, its animation plays,
			// the sparkles are gone and the picture no longer counts as a mini-game passage.
			EngineHost.RunSeconds(1.5f);
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetLevelTriggerState("SittingRoom", "PictureTookAFall"));
			Assert.True(picture.internalAnim.isPlaying);
			Assert.False(sparkles);
			Assert.Equal(ObjectPassType.PassType.None, pass.Type);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void HiddenObjectBoxOpensOnAClickToFreeItsItemAndClosesOnTheNext()
		{
			Camera cam = SceneCamera(320f, -100f);
			GameObject box = Sprite("Drawer", 0f).gameObject;
			// The collider is enlarged to 100 by 100 so that clicks on the box land on it.
			box.GetComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
			ObjectPassType pass = box.AddComponent<ObjectPassType>();
			pass.Type = ObjectPassType.PassType.HiddenObject;
			SittingRoomHOBox drawer = box.AddComponent<SittingRoomHOBox>();
			// The open and close tweens move the box to x 100 or back to 0 over 0.5 seconds and
			// call OpenComplete or CloseComplete at the end.
			drawer.toOpen = box.AddComponent<iTweenEvent>();
			drawer.toOpen.values = iTween.Hash("x", 100f, "time", 0.5f, "oncomplete", "OpenComplete");
			drawer.toClose = box.AddComponent<iTweenEvent>();
			drawer.toClose.values = iTween.Hash("x", 0f, "time", 0.5f, "oncomplete", "CloseComplete");
			GameObject item = Sprite("Battaries", 0f, box.transform).gameObject;
			// The item is a child placed 30 units right of the box origin, so it moves with the
			// box.
			item.transform.localPosition = new Vector3(30f, 0f, -1f);
			item.AddComponent<tk2dSpritePositioner>().RepresentCamera = cam;
			item.AddComponent<HiddenObject>();
			// After start-up the item inside the closed box cannot be clicked.
			EngineHost.RunSeconds(1.5f);
			Assert.False(item.collider.enabled);

			Click(cam, box);	// the first tap on a passage shows its cursor icon, the second passes
			Click(cam, box);
			Assert.Equal(ObjectPassType.PassType.None, pass.Type);
			Click(cam, box);	// refused while it moves
			// One second covers the 0.5-second tween, so the box is open at x 100 and the item is
			// clickable.
			EngineHost.RunSeconds(1f);
			Assert.True(drawer.isOpen);
			Assert.Equal(100f, box.transform.position.x, 1);
			Assert.True(item.collider.enabled);

			// The next click closes the box, disables the item again and restores the HiddenObject
			// passage type.
			Click(cam, box);
			EngineHost.RunSeconds(1f);
			Assert.True(drawer.isClose);
			Assert.Equal(0f, box.transform.position.x, 1);
			Assert.False(item.collider.enabled);
			Assert.Equal(ObjectPassType.PassType.HiddenObject, pass.Type);
			Assert.Empty(EngineHost.Exceptions);
		}

		#endregion

		#region The lake

		[Fact]
		public void AxeBreaksBothGlassesOfTheFireTableAndFreesTheGaff()
		{
			// GlassIsBreakBegin is set first, so showing the window starts the axe right away and
			// sets GlassIsBroken.
			Triggers.SetLevelTriggerTrue("TheLake", "GlassIsBreakBegin");
			Window window = PopupWindow("FireTableWindow", z: -100f, size: 320f, animated: true);
			TheLakeFireTable table = Obj("FireTable", 0f, window.transform.Find("Root")).AddComponent<TheLakeFireTable>();
			table.LeftGlass = Sprite("LeftGlass", -100f, table.transform);
			table.LeftGlassBroken = Sprite("LeftGlassBroken", -100f, table.transform);
			table.RightGlass = Sprite("RightGlass", 100f, table.transform);
			table.RightGlassBroken = Sprite("RightGlassBroken", 100f, table.transform);
			table.FragmentsLeft = Obj("FragmentsLeft", -100f, table.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			table.FragmentsRight = Obj("FragmentsRight", 100f, table.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			table.Gaff = Sprite("Gaff", 0f, table.transform).gameObject;
			// The axe clip lasts 7 seconds. At 3 seconds only the right glass is broken and the
			// gaff is still locked; at 7.5 seconds both glasses are broken and the gaff can be
			// picked up.
			table.AxeAnimation = Anim("Axe", 7f);
			table.AxeAnimation.transform.parent = table.transform;
			window.gameObject.SetActive(true);
			EngineHost.Step();
			Assert.False(table.Gaff.collider.enabled);

			GlobalsBridge.Instance.WindowsManager.ShowWindow(window);
			EngineHost.Step();
			Assert.True(table.AxeAnimation.isPlaying);
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetLevelTriggerState("TheLake", "GlassIsBroken"));
			EngineHost.RunSeconds(3f);
			Assert.False(table.RightGlass.gameObject.activeSelf);
			Assert.Equal(1f, table.RightGlassBroken.color.a, 2);
			Assert.True(table.LeftGlass.gameObject.activeSelf);
			Assert.False(table.Gaff.collider.enabled);
			EngineHost.RunSeconds(4.5f);
			Assert.False(table.LeftGlass.gameObject.activeSelf);
			Assert.Equal(1f, table.LeftGlassBroken.color.a, 2);
			Assert.True(table.Gaff.collider.enabled);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void AfterTheFishingRodGameTheLakeShowsTheOpenedDoorOnce()
		{
			InLevel("TheLake");
			// The rated flag and both fishing-rod triggers are set before start-up, and the lake
			// script is expected to open the door window on its first step.
			Save.gameSettings.wasRated = true;
			Triggers.SetTriggerTrue("TheLake_FishingRodGameFirstEntrance");
			Triggers.SetTriggerTrue("TheLake_MG_FishingRodPassed");
			InventoryPanel panel = Panel("FishingRod");
			Window doorWindow = PopupWindow("DoorWindow", z: -100f, size: 320f, animated: true);
			TheLakeScript lake = new GameObject("TheLake").AddComponent<TheLakeScript>();
			lake.OpenDoor = Sprite("OpenDoor", 0f, doorWindow.transform.Find("Root")).gameObject;
			doorWindow.gameObject.SetActive(true);
			// The first step shows the door window with the open door, records that it was shown
			// and sets the hint stage to TheLake. Within 2 seconds it takes the rod from the
			// inventory, and 3.5 seconds later the door is opaque.
			EngineHost.Step();
			Assert.True(doorWindow.visible);
			Assert.True(lake.OpenDoor.activeSelf);
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetTriggerState("TheLake_DoorWindowIsShowAfterFishingRodGame"));
			Assert.Equal("TheLake", Save.hintCurrentStage);
			Assert.True(EngineHost.RunUntil(() => !panel.InventoryObjects.ContainsKey("FishingRod"), 2f));
			EngineHost.RunSeconds(3.5f);
			Assert.Equal(1f, lake.OpenDoor.GetComponent<tk2dSprite>().color.a, 2);

			// A second lake script built after that trigger is set hides its open door on start,
			// so the door window is shown once.
			TheLakeScript again = new GameObject("TheLake").AddComponent<TheLakeScript>();
			again.OpenDoor = Obj("OpenDoor", 0f);
			EngineHost.Step();
			Assert.False(again.OpenDoor.activeSelf);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void GoingDownTheTunnelMovesTheTutorialPastItsGoDownPhase()
		{
			// The tutorial is active and in its GoDown phase before the tunnel starts; the tunnel
			// advances it by one phase and sets the trigger named after the new phase, which the
			// assert builds from the updated value.
			Save.isTutorialActive = true;
			Save.tutorialCurPhase = TutorialMessage.Phases.GoDown;
			new GameObject("Tunnel").AddComponent<TunnelScript>();
			EngineHost.Step();
			Assert.Equal(TutorialMessage.Phases.GoDown + 1, Save.tutorialCurPhase);
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetTriggerState("Tutorial_Phase_" + Save.tutorialCurPhase.ToString()));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void BarnDoorCutByTheAxeGoesIntoTheInventoryAndTheAxeComesBack()
		{
			InLevel("TheLakeBarn");
			Camera cam = SceneCamera(320f, -100f);
			InventoryPanel panel = Panel("Axe");
			GameObject barn = Obj("BarnDoorWindow", 0f);
			// The barn stays inactive while its fields are set, so DoorAnimation starts only once
			// the axe and door are wired; on start the axe is not clickable.
			barn.SetActive(false);
			DoorAnimation cut = barn.AddComponent<DoorAnimation>();
			cut.axe = Sprite("Axe", 0f, barn.transform).gameObject;
			GameObject door = Sprite("Door", 0f, barn.transform).gameObject;
			door.GetComponent<tk2dSprite>().viewCamera = cam;
			cut.door = door.AddComponent<InventoryToPanelObject>();
			// The door carries inventory info for one Door item, which is what the panel gains
			// after the cut.
			cut.door.info = new InventoryPanel.InventoryInfo("Door", 1);
			barn.SetActive(true);
			EngineHost.Step();
			Assert.False(cut.axe.collider.enabled);

			// The axe is made the held item first; starting the animation sets DoorOpening and
			// releases it, leaving no active panel object.
			panel.ActivateObjectFromPanel("Axe");
			barn.BroadcastMessage("StartAnimation");	// the axe used on the door starts the cutting animation
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetLevelTriggerState("TheLakeBarn", "DoorOpening"));
			Assert.Null(panel.ActiveObject);
			barn.SendMessage("StopDoorAnimation");	// the animation's end event
			// After the animation ends the Door is added and the Axe is still held in the
			// inventory, and DoorWasInstalled turns true within 3 seconds.
			Assert.True(EngineHost.RunUntil(() => panel.InventoryObjects.ContainsKey("Door"), 3f));
			Assert.True(panel.InventoryObjects.ContainsKey("Axe"));
			Assert.True(EngineHost.RunUntil(() => Triggers.GetLevelTriggerState("TheLakeBarn", "DoorWasInstalled") == TriggerManager.TriggerState.TrueState, 3f));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void BoatSailsOnlyWithBothJessicaAndThePaddleAboard()
		{
			// The game is booted with the persistent data path and the boat level is entered
			// through GoTo before the boat is built.
			BootedGameTest.Boot(Application.persistentDataPath);
			GoTo("TheLakeBoat");
			Boat boat = Obj("Boat", 0f).AddComponent<Boat>();
			boat.jessica = Sprite("JessicaInBoat", 0f).gameObject;
			// Jessica in the boat starts fully transparent.
			boat.jessica.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);
			EngineHost.Step();

			boat.SendMessage("JessicaDropped");	// sent by the scene's action for Jessica released on the boat
			// Jessica alone fades in within 3 seconds and clears the Jessica-on-hand trigger, but
			// the boat does not leave.
			EngineHost.RunSeconds(3f);
			Assert.Equal(1f, boat.jessica.GetComponent<tk2dSprite>().color.a, 2);
			Assert.False(JessicaOnTheHand.GetJessicaOnHandTrigger());
			Assert.Equal("TheLakeBoat", Application.loadedLevelName);

			// With the paddle also aboard, the sailing cut scene loads within 4 seconds and the
			// Jessica-on-hand trigger is true again.
			boat.SendMessage("PaddleDropped");
			EngineHost.RunSeconds(4f);
			Assert.Equal("CutSceneSailing", Application.loadedLevelName);
			Assert.True(JessicaOnTheHand.GetJessicaOnHandTrigger());
			Assert.Empty(EngineHost.Exceptions);
		}

		#endregion

		#region Zack's room

		[Fact]
		public void FallingBeamsHitTheFloorFadeAndReturnToTheirPool()
		{
			// The floor is a flat collider 100 wide at y -20, below the creator at the origin.
			GameObject floor = Obj("DownWall", 0f, null, typeof(BoxCollider));
			floor.transform.position = new Vector3(0f, -20f, 0f);
			floor.GetComponent<BoxCollider>().size = new Vector3(100f, 2f, 10f);
			// The template is kept inactive and far off at x 5000 while its components are added;
			// its rigidbody is fully frozen and it carries the Down and Alpha materials.
			GameObject template = Obj("Beam", 5000f);
			template.SetActive(false);
			template.AddComponent<MeshRenderer>();
			template.AddComponent<BoxCollider>();
			template.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
			template.AddComponent<MeshFader>();
			ZackBeamConcreate beamTemplate = template.AddComponent<ZackBeamConcreate>();
			beamTemplate.Down = new Material(Shader.Find("Diffuse"));
			beamTemplate.Alpha = new Material(Shader.Find("Transparent/Diffuse"));
			template.SetActive(true);
			ZackBeamCreator creator = Obj("Beams", 0f).AddComponent<ZackBeamCreator>();
			creator.TemplateBeam = beamTemplate;
			// A pool of 2 gives exactly two beam copies under the creator after the first step,
			// each with its collider off.
			creator.PoolOfBeams = 2;
			EngineHost.Step();
			ZackBeamConcreate[] beams = creator.GetComponentsInChildren<ZackBeamConcreate>();
			Assert.Equal(2, beams.Length);
			Assert.All(beams, b => Assert.False(b.collider.enabled));

			// Starting extraction enables the first beam's collider at once; it switches to the
			// Alpha material within 5 seconds, by which time the second beam's collider is on as
			// well.
			creator.StartExtractMulti();
			Assert.True(beams[0].collider.enabled);
			Assert.True(EngineHost.RunUntil(() => beams[0].renderer.sharedMaterial == beamTemplate.Alpha, 5f));
			Assert.True(beams[1].collider.enabled);
			// After stopping, the first beam returns within 2 seconds: its collider is off, it is
			// back at the creator's origin and its fader is reset to alpha 1.
			creator.StopExtractMulti();
			Assert.True(EngineHost.RunUntil(() => !beams[0].collider.enabled, 2f));
			Assert.Equal(Vector3.zero, beams[0].transform.localPosition);
			Assert.Equal(1f, beams[0].GetComponent<MeshFader>().alpha);
			Assert.Empty(EngineHost.Exceptions);
		}

		#endregion
	}
}
