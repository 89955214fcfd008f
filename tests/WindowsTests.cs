/*
 * Enters levels of a booted game through GoTo, with callbacks that build each scene. It then uses
 * items from the inventory panel and clicks window buttons and scene objects. The tests check the
 * windows these open and the triggers, inventory and time scale left afterwards. Press and
 * OpenItem both go through Click on a camera, so each hits its object as that camera sees it.
 * Every test ends by asserting that EngineHost recorded no exception.
 */
using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// The windows and effects the code loads by path, as the program ships them: run from the start program's boot, the
	/// level's scene objects built by the level's scene.
	public class WindowsTests : BootedGameTest
	{
		/// <summary>
		/// A shortcut to the booted globals' windows manager, looked up on each use.
		/// </summary>
		static WindowsManager Windows { get { return GlobalsBridge.Instance.WindowsManager; } }

		// the window's button clicked through the window's camera
		static void Press(Window window, string button)
		{
			// Array.Find returns null when no button has the given name, so a wrong name fails
			// here with a null reference rather than as a missed click.
			Click(window.GetComponentInChildren<Camera>(), System.Array.Find(window.GetComponentsInChildren<AButton>(), b => b.name == button).gameObject);
		}

		// the item clicked on the interface's inventory panel: the window named after it, which shows at the frame's end
		static Window OpenItem(InventoryPanel panel, string item)
		{
			// A second runs first, then the item's Picture child is clicked through the interface
			// camera, and the window is looked up by the item's own name.
			EngineHost.RunSeconds(1f);
			Click(GameInterfaceManager.Instance.mainInterfaceCamera, panel.Slider.GetSubstrateItem(item).transform.Find("Picture").gameObject);
			return Windows.GetWindow(item);
		}

		[Fact]
		public void JessOnTheHandShowsInHerLevelsAndLaidOnTheSofaSheHidesAndTheRoomAnswersAgain()
		{
			// Set before the first level is entered, so Jess's window is already visible there and
			// stays visible into LawrenceRoom.
			JessicaOnTheHand.SetJessicaOnHandTrigger(true);
			GoTo("TheLakeBoat", () => SceneCamera());
			Window jess = JessicaOnTheHand.instance.Window;
			Assert.True(jess.visible);

			GameObject sofa = null, book = null;
			// The book's collider starts disabled while Jess is held and is enabled once she is
			// dropped on the sofa.
			GoTo("LawrenceRoom", () => { SceneCamera(); sofa = Child(null, "Jessica", typeof(tk2dSprite), typeof(Jessica)); book = Child(null, "Book", typeof(BoxCollider), typeof(ObjectPassType)); });
			Assert.True(jess.visible);
			Assert.False(book.collider.enabled);
			sofa.SendMessage("JessicaDropped");	// the room's action for Jess released on the sofa
			EngineHost.RunSeconds(1f);
			Assert.False(jess.visible);
			Assert.True(book.collider.enabled);
			Assert.False(JessicaOnTheHand.GetJessicaOnHandTrigger());
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void TheNoteShowsTheCodesDigitsAndAtTheOpenLockPinsItThere()
		{
			// The code is put in the save before the level is built, so the note's digit sprites
			// read 2, 4, 6, 8.
			Save.SittingRoomSecretCode = "2468";
			Window lockWindow = null;
			GoTo("SittingRoom", () =>
			{
				SceneCamera();
				lockWindow = PopupWindow("CodeLockWindow");
				GameObject lockObj = Child(lockWindow.transform.Find("Root").gameObject, "Lock");
				lockObj.AddComponent<SittingRoomButtonsController>().Note = Child(lockObj, "Note", typeof(tk2dSprite));
				// The window is activated only after the lock and its note have been added under
				// Root.
				lockWindow.gameObject.SetActive(true);
			});
			Items("NoteWithSittingRoomCode");
			InventoryPanel panel = Panel();
			Windows.ShowWindow(lockWindow);

			Window note = OpenItem(panel, "NoteWithSittingRoomCode");
			Assert.Equal("NoteDigits/2 NoteDigits/4 NoteDigits/6 NoteDigits/8", string.Join(" ",
				System.Array.ConvertAll(note.GetComponentInChildren<NoteWithSittingRoomCode>().GetComponentsInChildren<tk2dSprite>()[1..], d => d.GetSpriteTextureName())));
			// After a second with the lock window open, the note has been used: the trigger is
			// true, the item is gone from the panel, the lock's note shows at alpha 1 and the note
			// window is destroyed.
			EngineHost.RunSeconds(1f);
			Assert.True(IsTrue("SittingRoomSecretCode"));
			Assert.False(panel.InventoryObjects.ContainsKey("NoteWithSittingRoomCode"));
			Assert.Equal(1f, Alpha(SittingRoomButtonsController.instance.Note), 2);
			Assert.False(note);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void EscapeClosesTheSawsWindowAndTheRaspReleasedOnTheSawFilesItIntoTheHacksawAndClosesIt()
		{
			GoTo("OutDoors", () => SceneCamera());
			// Counts per item: one unfinished hacksaw, one rasp and a Hacksaw entry at zero, which
			// is later expected to be the only key left.
			Items(("Hacksaw_uncompleted", 1), ("Rasp", 1), ("Hacksaw", 0));
			InventoryPanel panel = Panel();
			Window window = OpenItem(panel, "Hacksaw_uncompleted");
			EngineHost.RunSeconds(1f);
			Assert.True(window.visible);
			Assert.Equal("Rasp", window.transform.Find("Root/Objects/Item").GetComponent<ObjectPassType>().worksWithObject);
			// Opening the saw window starts the first replica of the InventorySaw dialog as a
			// quick replica.
			Assert.Same(GlobalsBridge.Instance.DialogsManager.GetDialog("InventorySaw").Replicas[0], Object.FindObjectOfType<QuickReplicaController>().curReplica);
			Escape();
			Assert.True(EngineHost.RunUntil(() => !window.visible, 2f));

			// The same window object comes back on the second opening, so Escape hid it without
			// destroying it.
			Assert.Same(window, OpenItem(panel, "Hacksaw_uncompleted"));
			RaspAnimation rasp = window.GetComponentInChildren<RaspAnimation>();
			UseItemOn(panel, "Rasp", rasp.uncompleted.gameObject);
			Assert.False(window.activated);
			Assert.True(EngineHost.RunUntil(() => !window.visible, 5f));
			Assert.Equal(0f, rasp.uncompleted.color.a, 2);
			Assert.Equal(new[] { "Hacksaw" }, panel.InventoryObjects.Keys);
			// The panel's desk is given its own wait time plus three seconds to go down.
			Assert.True(EngineHost.RunUntil(() => panel.DeskShowState == InventoryPanel.InventoryDeskShowState.HIDE, panel.WaitTimeForDown + 3f));
			Assert.Empty(EngineHost.Exceptions);
		}

		// the ampula lying in SideStreet: picked, its scene action leaves the ring's next stone pending; the stone stays
		// pending through the way to the Pub, where the ampula drunk from the inventory lights it
		[Fact]
		public void AnAmpulaPickedInOneLevelAndDrunkInTheNextLightsTheRingsPendingStone()
		{
			// The ring is found and its first stone lit before the walk, so the ampula deals with
			// stone 1.
			foreach (string trigger in new[] { "BloodRing_Found", "BloodRing_0" })
				Triggers.SetTriggerTrue(trigger);
			GoTo("SideStreet", () =>
			{
				Camera cam = SceneCamera();
				LocationScripting();
				GameObject ampula = Child(null, "Ampula", typeof(tk2dSprite), typeof(BoxCollider), typeof(DeviceInput), typeof(MiniGame));
				ampula.GetComponent<tk2dSprite>().viewCamera = cam;
				ampula.AddComponent<InventoryToPanelObject>().info = new InventoryPanel.InventoryInfo("Ampula_uncompleted", 1);
				ampula.AddComponent<ControlMiniGameObject>().enableFromUp = true;
				// The scene action on release calls SetTriggerlFalse for BloodRing_1, setting the
				// pending false state that drinking later turns true.
				Action pending = new Action { helper = new ActionHelper("TriggerSystem", "SetTriggerlFalse") { paramValues = new[] { "BloodRing_1" } } };
				pending.Conditions.Add(When("ControlEvent", "ControlUpEvent"));
				ampula.GetComponent<MiniGame>().Actions.Add(pending);
			});
			EngineHost.RunSeconds(1f);
			Click(Camera.main, GameObject.Find("Ampula"));
			Assert.True(EngineHost.RunUntil(() => InventoryPanel.Instance.InventoryObjects.ContainsKey("Ampula_uncompleted"), 5f));
			Assert.Equal(TriggerManager.TriggerState.FalseState, Triggers.GetTriggerState("BloodRing_1"));

			GoTo("Pub", () => { SceneCamera(); LocationScripting(); });
			EngineHost.RunSeconds(1f);
			// Checked again after the level change: the stone is still pending in the Pub.
			Assert.Equal(TriggerManager.TriggerState.FalseState, Triggers.GetTriggerState("BloodRing_1"));
			InventoryPanel panel = InventoryPanel.Instance;
			BloodRing ring = panel.GetComponentInChildren<BloodRing>();
			OpenItem(panel, "Ampula_uncompleted");
			// Opening the ampula from the panel drinks it. Within six seconds stone 1 turns true,
			// the ring shows that stone's sprite and the item leaves the panel.
			Assert.True(EngineHost.RunUntil(() => IsTrue("BloodRing_1"), 6f));
			Assert.Equal("BloodRing_1", ring.GetComponent<tk2dSprite>().CurrentSprite.name);
			Assert.True(IsTrue("BloodRing_1_DrinkAmpula"));
			Assert.False(panel.InventoryObjects.ContainsKey("Ampula_uncompleted"));
			EngineHost.RunSeconds(1f);
			Assert.Equal("Start_2", ring.FlashRing.movieClip.currentLabel);

			// the lit stone shown, a click on the ring: it goes back to the panel and the window closes
			Click(GameInterfaceManager.Instance.mainInterfaceCamera, ring.FlashRing.gameObject);
			// !ring.FlashRing is Unity's destroyed-object test: the flash object is gone and no
			// window named after the ampula remains.
			Assert.True(EngineHost.RunUntil(() => !ring.FlashRing && Windows.GetWindow("Ampula_uncompleted") == null, 5f));
			Assert.Equal(1f, Alpha(ring.gameObject), 2);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void TheMapInJessRoomShowsKonstantinesMarkerAndIsUsedUp()
		{
			GoTo("JessRoom", () => SceneCamera());
			// The trigger is set after entering the level and before the map is opened. Opening
			// the map then starts the JessRoom_Tod_Const_3 dialog on the next step.
			Triggers.SetTriggerTrue("JessRoom_KonstantineDialogMapShowCoplete");
			Items(("Map", 1));
			InventoryPanel panel = Panel();

			Window window = OpenItem(panel, "Map");
			EngineHost.Step();
			Assert.Equal("JessRoom_Tod_Const_3", GlobalsBridge.Instance.DialogsManager.CurrentDialog.Name);
			Assert.True(EngineHost.RunUntil(() => IsTrue("JessRoom_MapIsShowed"), 4f));
			Assert.Equal("end", window.GetComponentInChildren<MapMarker>().mcb.movieClip.currentLabel);
			Assert.False(panel.InventoryObjects.ContainsKey("Map"));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Theory]
		[InlineData("Later")]
		[InlineData("Rate")]
		public void TheRateItDialogComesUpInLawrenceHouseAndItsButtonsAnswer(string button)
		{
			// A FlowersWindow object is built in the scene, and one second later the RateItDialog
			// is up.
			GoTo("LawrenceHouse", () => { SceneCamera(); Child(null, "FlowersWindow").AddComponent<FlowersWindow>(); });
			EngineHost.RunSeconds(1f);
			Window dialog = Windows.GetWindow("RateItDialog");
			Assert.True(dialog.visible);

			Press(dialog, button);
			// Later records its press at index 3 of the save's array, and Rate marks the settings
			// as rated. Each button leaves the other value false.
			Assert.Equal(button == "Later", Save.rateItDialogLaterPressed[3]);
			Assert.Equal(button == "Rate", GlobalsBridge.Instance.Settings.wasRated);
			Assert.True(EngineHost.RunUntil(() => !dialog.visible, 2f));
			Assert.Empty(EngineHost.Exceptions);
		}

		// in a mini-game with a lever beside the pause window: Resume, a tap on the lever or on the interface's back button (in
		// front of the window, yet neither takes it) and Escape each close the window and time runs again, in the mini-game;
		// then the back button leaves
		[Fact]
		public void ThePauseWindowStopsTimeAndResumeATapBesideItOrEscapeStartsItAgain()
		{
			GameObject lever = null;
			GoTo("Vault_MG_Puzzle", () =>
			{
				SceneCamera();
				MiniGameLevel();
				lever = Target(null, "Lever", new Vector3(3f, 0f, 0f), null, null);
				lever.GetComponent<MiniGame>().Actions[0].helper = new ActionHelper("TriggerSystem", "SetTriggerTrue") { paramValues = new[] { "LeverPulled" } };
				BackWay("PassControlBack", "Vault_MG_Puzzle_To_Vault");
			});
			Camera interfaceCamera = GameInterfaceManager.Instance.mainInterfaceCamera;
			GameObject back = GameInterfaceManager.Instance.GetObjectsOfState(GameInterfaceManager.InterfaceState.MiniGame).objectsGroup.transform.Find("BackButtons/BackButton").gameObject;
			// Four ways to close, each tried on a freshly shown pause window. Each must bring
			// timeScale back from 0 to 1, and neither the lever nor the back button may act while
			// the window is up, as the checks after the loop show.
			foreach (System.Action close in new System.Action[] { () => Press(Windows.GetWindow("PauseMenuWindow"), "Resume"), () => Click(Camera.main, lever), () => Click(interfaceCamera, back), Escape })
			{
				// as the interface's pause button opens it
				Window pause = StrategyVampiresWindowsMgrType.ShowWindowFromPrefab("PauseMenuWindow", "Prefabs/Interface/PauseMenuWindow");
				EngineHost.RunSeconds(1f);
				Assert.True(pause.visible);
				Assert.Equal(0f, Time.timeScale);

				close();
				Assert.True(EngineHost.RunUntil(() => !pause.visible, 2f));
				Assert.Equal(1f, Time.timeScale);
			}
			// After all four closings the level has not changed and the lever trigger is still
			// unset. Only now do the lever and the back button act.
			Assert.Equal("Vault_MG_Puzzle", Application.loadedLevelName);
			Assert.False(IsTrue("LeverPulled"));
			Click(Camera.main, lever);
			Assert.True(IsTrue("LeverPulled"));
			Click(interfaceCamera, back);
			// The back button follows the way built by BackWay, out of the mini-game into Vault,
			// with time still running.
			Reached(true, "Vault");
			Assert.Equal(1f, Time.timeScale);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void TheFpsTextShowsForTheDevelopersPlayer()
		{
			GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.name = Settings.cheatName;
			EngineHost.RunSeconds(1f);
			tk2dTextMesh fps = Object.FindObjectOfType<FPS>().GetComponent<tk2dTextMesh>();
			Assert.Same(Windows.guiCamera.transform, fps.transform.parent);
			Assert.Contains(" FPS\n1024x768", fps.text);
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
