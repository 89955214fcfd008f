/*
 * Builds the main menu, the options window and the tutorial messages by hand, then drives them
 * with simulated clicks, touches and keyboard text. The tests check PlayersManager, the volume
 * settings and the tutorial phases. The constructor resets the static globals, registers prefabs,
 * sets the touch input and creates the globals, so Players is usable without loading a level.
 * Dispose puts AudioListener's static volume and pause back, because the settings test changes
 * them. The menu and window objects are built while inactive and switched on at the end, so their
 * components start with every field set.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// The game's core systems as the player drives them: main menu profiles, settings, journal and map, the tutorial.
	public class MenuJournalTutorialTests : EngineTest, System.IDisposable
	{
		public MenuJournalTutorialTests()
		{
			GlobalsBridge.Instance = null;
			GamePrefabs.Register();
			Input.SetTouches();
			GlobalsBridge.CreateGlobals();
		}

		// the listener's volume is the engine's own static state: the next test starts from full volume
		public new void Dispose()
		{
			AudioListener.volume = 1f;
			AudioListener.pause = false;
			// The class lists IDisposable again, so xUnit calls this hiding method instead of the
			// base one, and the base cleanup only runs through this call.
			base.Dispose();
		}

		static PlayersManager Players { get { return GlobalsBridge.Instance.PlayersManager; } }
		/// <summary>
		/// A tap is a Began touch followed by an Ended touch at the same point.
		/// </summary>
		static void Tap(Vector2 at)
		{
			Touch(TouchPhase.Began, at);
			Touch(TouchPhase.Ended, at);
		}

		#region Main menu profiles

		// The main menu as its scene holds it: the list of three player notes, the welcome line, and the pop-up windows to
		// enter a new name and to confirm deleting.
		internal static MainMenuChoosePlayerController MainMenu(out Window enter, out Window delete)
		{
			GameObject menu = new GameObject("MainMenuNode");
			// The menu stays inactive while it is built and is activated last, after both windows.
			menu.SetActive(false);
			GameObject enterWnd = PopupWindow("EnterNewPlayerWindow", animated: true).gameObject;
			GameObject deleteWnd = PopupWindow("AreYouSureDeleteWindow", animated: true).gameObject;
			enter = enterWnd.GetComponent<Window>();
			delete = deleteWnd.GetComponent<Window>();
			GameObject enterRoot = enterWnd.transform.Find("Root").gameObject, deleteRoot = deleteWnd.transform.Find("Root").gameObject;

			GameObject parser = Child(enterRoot, "KeyParser");
			GameObject cursor = Child(parser, "Cursor", typeof(tk2dTextMesh));
			cursor.AddComponent<LocalizationStyleStringMounter>().Style = "MainMenu";
			KeyParserEnterNewName kp = parser.AddComponent<KeyParserEnterNewName>();
			kp.window = enter;
			kp.Cursor = cursor;
			kp.ShadowOfWord = Child(parser, "Shadow", typeof(tk2dSprite), typeof(tk2dSpritePositioner));
			kp.focusControl = Child(parser, "Focus", typeof(BoxCollider));
			kp.focusControl.collider.enabled = false;
			GameObject ok = Child(Child(enterRoot, "OKButton"), "Button", typeof(tk2dSprite), typeof(BoxCollider), typeof(DeviceInput));
			// Both windows put their OK button at (0, -3), which is where the test clicks to
			// confirm.
			ok.transform.parent.localPosition = new Vector3(0, -3, 0);
			MainMenuEnterNewPlayer okButton = ok.AddComponent<MainMenuEnterNewPlayer>();
			okButton.KeyParserConcreate = parser;
			okButton.window = enter;
			kp.mainMenuEnterNewPlayerButton = okButton;

			GameObject shadowText = Child(deleteRoot, "ShadowText", typeof(tk2dTextMesh));
			shadowText.transform.localPosition = new Vector3(0, 1, 0);
			GameObject sure = Child(Child(deleteRoot, "OKButton"), "Button", typeof(tk2dSprite), typeof(BoxCollider), typeof(DeviceInput), typeof(MainMenuAreYouSureDelete));
			sure.transform.parent.localPosition = new Vector3(0, -3, 0);
			sure.GetComponent<MainMenuAreYouSureDelete>().window = delete;

			GameObject list = Child(menu, "PlayersList");
			for (int i = 0; i < 3; i++)
			{
				GameObject note = Child(list, "Player" + i, typeof(BoxCollider), typeof(DeviceInput));
				// Notes sit at y = 2, 0.5 and -1 on x = -2, and each delete mark is 2 units to the
				// right, so clicking (-2, 0.5) hits Player1 and clicking (0, 0.5) hits Player1's
				// delete mark.
				note.transform.localPosition = new Vector3(-2, 2 - 1.5f * i, 0);
				// Every note starts with this placeholder text; the test expects it back after a
				// player is deleted.
				Child(note, "Name", typeof(tk2dTextMesh)).GetComponent<tk2dTextMesh>().text = "Create new player";
				MainMenuChoosePlayer choose = note.AddComponent<MainMenuChoosePlayer>();
				choose.devInput = note.GetComponent<DeviceInput>();
				choose.substrateHalf = Child(note, "Half");
				choose.checkCurrent = Child(note, "Check");
				choose.deleteCurrent = Child(note, "Delete", typeof(BoxCollider), typeof(DeviceInput));
				choose.deleteCurrent.transform.localPosition = new Vector3(2, 0, 0);
				MainMenuChoosePlayerDeleter deleter = choose.deleteCurrent.AddComponent<MainMenuChoosePlayerDeleter>();
				deleter.window = delete;
				deleter.ShadowText = shadowText;
				choose.window = enter;
			}
			MainMenuChoosePlayerController controller = list.AddComponent<MainMenuChoosePlayerController>();
			GameObject welcome = Child(menu, "Welcome");
			welcome.transform.localPosition = new Vector3(0, 4, 0);
			FreemiumArtController art = welcome.AddComponent<FreemiumArtController>();
			// The same two welcome objects are given to both the art controller and the players
			// controller.
			art.Freemium = controller.WelcomMessageFreemium = Welcome(welcome, "WelcomeFreemium");
			art.NotFreemium = controller.WelcomMessageNotFreemium = Welcome(welcome, "WelcomeNotFreemium");
			enterWnd.SetActive(true);
			deleteWnd.SetActive(true);
			menu.SetActive(true);
			return controller;
		}

		static GameObject Welcome(GameObject parent, string name)
		{
			GameObject go = Child(parent, name);
			Child(go, "Text", typeof(tk2dTextMesh));
			MainMenuChangePlayerButton button = go.AddComponent<MainMenuChangePlayerButton>();
			button.TextSubstrateTexture = Child(go, "Substrate", typeof(tk2dSprite));
			button.TextCamera = Camera.main;
			return go;
		}

		[Fact]
		public void PlayersAreCreatedChosenAndDeletedFromTheMainMenu()
		{
			RefreshedCamera();
			MainMenuChoosePlayerController menu = MainMenu(out Window enter, out Window delete);
			EngineHost.RunFrames(2);
			// A first player already exists once the globals are created, and the first note shows
			// that player's name.
			string first = Players.Players.CurrentPlayer.name;
			Assert.Equal(first, menu.transform.Find("Player0/Name").GetComponent<tk2dTextMesh>().text);

			// a free note opens the new name window; the player types a name on the keyboard and presses OK
			Click(Camera.main, new Vector3(-2, 0.5f, 0f));
			EngineHost.RunSeconds(1f);
			Assert.True(enter.visible);
			// Setting the text of the last opened on-screen keyboard stands in for typing the
			// name.
			TouchScreenKeyboard.lastOpened.text = "Anna";
			EngineHost.RunFrames(2);
			Click(Camera.main, new Vector3(0, -3, 0f));
			EngineHost.RunSeconds(1f);
			Assert.False(enter.visible);
			Assert.Equal("Anna", Players.Players.CurrentPlayer.name);
			Assert.Equal("Anna", menu.transform.Find("Player1/Name").GetComponent<tk2dTextMesh>().text);
			// Creating a player also gives it a save.
			Assert.NotNull(Players.Players.CurrentPlayer.save);

			// choosing the first player again
			Click(Camera.main, new Vector3(-2, 2, 0f));
			Assert.Equal(first, Players.Players.CurrentPlayer.name);
			Assert.True(menu.transform.Find("Player0/Check").gameObject.activeSelf);

			// Anna's delete mark, then OK in the question window
			Click(Camera.main, new Vector3(0, 0.5f, 0f));
			EngineHost.RunSeconds(1f);
			Assert.True(delete.visible);
			Click(Camera.main, new Vector3(0, -3, 0f));
			EngineHost.RunSeconds(1f);
			Assert.False(delete.visible);
			Assert.Equal(first, Players.Players.CurrentPlayer.name);
			Assert.Equal("Create new player", menu.transform.Find("Player1/Name").GetComponent<tk2dTextMesh>().text);

			// what PlayersManager wrote is what it reads back
			Players.Load();
			// After the deletion, reloading from disk finds only the first player.
			Assert.Equal(new[] { first }, Players.Players.Players.ConvertAll(p => p.name));
			Assert.Empty(EngineHost.Exceptions);
		}

		#endregion

		#region Settings

		// a slider of the options window: its track (2 units wide), and the fill that reports to the settings
		static Slider OptionsSlider<T>(GameObject window, string name, float y) where T : MainMenuSliderBarReceiver
		{
			GameObject track = new GameObject(name, typeof(tk2dSlicedSprite), typeof(BoxCollider), typeof(DeviceInput));
			track.transform.parent = window.transform.Find("Root");
			track.transform.localPosition = new Vector3(0, y, 0);
			// The track's collider is 2 units wide and centred on x = 0, so a click at x maps to
			// (x + 1) / 2 of the range.
			track.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(640, 20);
			track.GetComponent<BoxCollider>().size = new Vector3(2, 0.2f, 1);
			Slider slider = track.AddComponent<Slider>();
			slider.viewCamera = window.GetComponentInChildren<Camera>();
			GameObject fill = new GameObject("Fill", typeof(tk2dSlicedSprite));
			fill.transform.parent = track.transform;
			// The fill's receiver type decides which volume this slider reports to.
			fill.AddComponent<T>().slider = slider;
			return slider;
		}

		[Fact]
		public void OptionsSlidersStoreTheVolumesInThePlayersSaveAndApplyThem()
		{
			RefreshedCamera();
			AudioSource theme = GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Music", "Intro").audio;
			GameObject options = PopupWindow("OptionsWindow").gameObject;
			Slider musicSlider = OptionsSlider<MainMenuMusicSliderBarReceiver>(options, "MusicSlider", 1);
			Slider soundSlider = OptionsSlider<MainMenuSoundFXSliderBarReciever>(options, "SoundSlider", -1);
			options.SetActive(true);
			EngineHost.Step();
			GlobalsBridge.Instance.WindowsManager.ShowWindow(options.GetComponent<Window>());
			EngineHost.Step();
			// A new player's music starts at the middle, 50.
			Assert.Equal(50, musicSlider.position);

			Click(Camera.main, new Vector3(0.5f, 1, 0f));
			// Worked numbers: x = 0.5 gives (0.5 + 1) / 2 = 0.75, so music is 75; x = -0.6 gives
			// 0.2, so sound is 0.2.
			Click(Camera.main, new Vector3(-0.6f, -1, 0f));

			Settings settings = Players.Players.CurrentPlayer.save.gameSettings;
			Assert.Equal(75, musicSlider.position);
			Assert.Equal(0.75f, settings.musicVolume, 3);
			Assert.Equal(0.2f, settings.soundVolume, 3);
			Assert.Equal(0.75f, theme.volume, 3);
			// Music volume lands on the playing theme, while the sound volume lands on
			// AudioListener.volume.
			Assert.Equal(0.2f, AudioListener.volume, 3);

			// another player brings his own settings; coming back applies these again
			PlayersManager.Player first = Players.Players.CurrentPlayer;
			PlayersManager.Player other = Players.Players.AddPlayer("Other");
			other.Load();
			Players.Players.CurrentPlayer = other;
			// A fresh player's default sound volume of 0.5 is applied as soon as that player
			// becomes current.
			Assert.Equal(0.5f, AudioListener.volume, 3);
			Players.Players.CurrentPlayer = first;
			Assert.Equal(0.2f, AudioListener.volume, 3);

			// quitting writes them to the player's save file
			Application.Quit();
			PlayersManager.Player back = new PlayersManager.Player(first.name, first.id);
			back.Load();
			Assert.Equal(0.75f, back.save.gameSettings.musicVolume, 3);
			Assert.Equal(0.2f, back.save.gameSettings.soundVolume, 3);
			Assert.Empty(EngineHost.Exceptions);
		}

		#endregion

		#region Tutorial

		// a tutorial message of one phase, as the location's scene holds it: a text in it, pointing at a target
		static TutorialMessage Message(string phase, GameObject target, bool tapToContinue)
		{
			GameObject go = new GameObject("Tutorial" + phase);
			new GameObject("Text", typeof(tk2dTextMesh)).transform.parent = go.transform;
			TutorialMessage msg = go.AddComponent<TutorialMessage>();
			msg.phaseName = phase;
			msg.target = target;
			// A tap-to-continue message also moves on to the next phase by itself.
			msg.tapToContinue = msg.showNextPhase = tapToContinue;
			return msg;
		}

		[Fact]
		public void TutorialAdvancesItsPhasesAsThePlayerDoesTheSteps()
		{
			RefreshedCamera();
			GameObject door = new GameObject("Door", typeof(BoxCollider), typeof(DeviceInput), typeof(MiniGame), typeof(ControlMiniGameObject));
			// The door reacts on the control's up event, which the action below turns into
			// ShowNextPhase.
			door.GetComponent<ControlMiniGameObject>().enableFromUp = true;
			// the door's scene action: clicking it finishes the step and shows the next phase
			door.GetComponent<MiniGame>().Actions.Add(InputTests.On("ControlUpEvent", "Tutorial", "ShowNextPhase"));
			BoxCollider chest = new GameObject("Chest", typeof(BoxCollider)).GetComponent<BoxCollider>();
			// The chest is not the target of any phase; the test expects its collider to be
			// disabled during the Dialog phase.
			chest.transform.position = new Vector3(3, 0, 0);
			TutorialMessage tap = Message("TapTap", null, true);
			TutorialMessage dialog = Message("Dialog", door, false);
			TutorialMessage ho = Message("HO", null, false);
			EngineHost.Step();

			// The tutorial must be marked active in the save before a phase is shown.
			Players.Players.CurrentPlayer.save.isTutorialActive = true;
			StrategyVampiresTutorial.ShowPhase(TutorialMessage.Phases.TapTap);
			EngineHost.RunSeconds(1f);
			// Each message is expected to build a TutorialRoot child, and only the current phase's
			// root is active.
			Assert.True(tap.transform.Find("TutorialRoot").gameObject.activeSelf);
			Assert.False(dialog.transform.Find("TutorialRoot").gameObject.activeSelf);

			// a tap anywhere continues
			Tap(new Vector2(100, 100));
			EngineHost.RunSeconds(1f);
			Assert.Equal(TutorialMessage.Phases.Dialog, StrategyVampiresTutorial.GetCurrentPhase());
			Assert.True(StrategyVampiresTutorial.IsPhaseCompleted(TutorialMessage.Phases.TapTap));
			Assert.False(tap.transform.Find("TutorialRoot").gameObject.activeSelf);
			Assert.True(dialog.transform.Find("TutorialRoot").gameObject.activeSelf);
			// only the step's target answers now
			Assert.False(chest.enabled);
			Assert.True(door.collider.enabled);

			// Tapping the screen centre is expected to hit the door at the origin, which finishes
			// the Dialog phase and shows HO.
			Tap(Center);
			EngineHost.RunSeconds(1f);
			Assert.Equal(TutorialMessage.Phases.HO, StrategyVampiresTutorial.GetCurrentPhase());
			Assert.True(ho.transform.Find("TutorialRoot").gameObject.activeSelf);
			Assert.Empty(EngineHost.Exceptions);
		}

		#endregion
	}
}
