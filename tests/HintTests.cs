/*
 * These tests cover the game mode menu and the hint visuals. GameModeMenu builds the menu panel by
 * hand, and the tests drive it by direct calls and SendMessage, reading the mode from its label,
 * the player's save and HintSettingsManager. ShowHintOnKey starts the location hint's particle
 * effect on a key and works out where the key appears in the hint FX camera. Interactive returns
 * the sparkle an interactive object gains after a step, which the sparkle tests watch frame by
 * frame.
 */
using System.Collections.Generic;
using HintSettings;
using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// Game mode, hint recharge, hint particles and interactive sparkles.
	public class HintTests : EngineTest
	{
		public HintTests()
		{
			GamePrefabs.Register();
			GlobalsBridge.Instance = null;
		}

		// the menu's game mode panel: two buttons (each a "Sprite9" sliced button), the crown and the mode label
		static MainMenuGameMode GameModeMenu()
		{
			GameObject root = new GameObject("GameMode");
			MainMenuGameMode menu = root.AddComponent<MainMenuGameMode>();
			menu.NormalMode = Child(root, "NormalMode");
			menu.AdvanceMode = Child(root, "AdvanceMode");
			foreach (GameObject mode in new[] { menu.NormalMode, menu.AdvanceMode })
				Child(mode, "Sprite9", typeof(tk2dSlicedSprite), typeof(BoxCollider), typeof(DeviceInput), typeof(SlicedSpriteButton));
			menu.Crown = Child(root, "Crown", typeof(tk2dSprite));
			menu.DifficultyLevel = Child(root, "Difficulty", typeof(DifficultyLevel)).GetComponent<DifficultyLevel>();
			// Label reads the mode name from this text mesh.
			Child(menu.DifficultyLevel.gameObject, "Label", typeof(tk2dTextMesh));
			return menu;
		}

		// the location hint of the game's interface, in a location
		static LocationHint Hint()
		{
			// The cast throws if the interface's hint is another kind.
			InLevel("Prison");
			Panel();
			return (LocationHint)AHint.instance;
		}

		[Fact]
		public void ExpertModeChosenInMenuIsSavedAndTheLocationHintRechargesWithTheExpertTime()
		{
			LocationHint hint = Hint();
			MainMenuGameMode menu = GameModeMenu();
			EngineHost.Step();

			// SendMessage calls the method by name. The save and load that follow must both
			// succeed, and the loaded save still holds ADVANCE.
			menu.SendMessage("SetAdvanceModeType");
			EngineHost.Step();
			PlayersManager.Player player = GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer;
			Assert.True(player.Save() && player.Load());
			Assert.Equal(TYPE_OF_GAME.ADVANCE, player.save.gameModeType);
			Assert.Equal("Expert", Label(menu));

			hint.ToDown();
			EngineHost.RunSeconds(45f);
			Assert.True(hint.IsProcess);
			Assert.True(EngineHost.RunUntil(() => !hint.IsProcess, 20f));
			Assert.InRange(Time.time, 60f, 63f);
			Assert.Empty(EngineHost.Exceptions);
		}

		static string Label(MainMenuGameMode menu)
		{
			return menu.DifficultyLevel.GetComponentInChildren<tk2dTextMesh>().text;
		}

		[Fact]
		public void TheMenuShowsEachPlayersModeAndCancelRestoresTheModeItOpenedWith()
		{
			PlayersManager.PlayersData players = GlobalsBridge.Instance.PlayersManager.Players;
			players.CurrentPlayer.save.gameModeType = TYPE_OF_GAME.ADVANCE;
			MainMenuGameMode menu = GameModeMenu();
			EngineHost.Step();
			Assert.Equal("Expert", Label(menu));

			// Choosing Casual sets NormalModeWasUsed at once. ReconstructionOfModeType then
			// restores the ADVANCE the menu opened with, in both HintSettingsManager and the
			// label.
			menu.SetNormalModeType();
			Assert.Equal("Casual", Label(menu));
			Assert.Equal(TriggerManager.TriggerState.TrueState, GlobalsBridge.Instance.TriggerManager.GetTriggerState("NormalModeWasUsed"));
			menu.SendMessage("ReconstructionOfModeType");
			Assert.Equal(TYPE_OF_GAME.ADVANCE, HintSettingsManager.Instance.CurrentType);
			Assert.Equal("Expert", Label(menu));

			// A freshly loaded player is NORMAL, and the show event makes the menu read the mode
			// of the now current player.
			PlayersManager.Player other = players.AddPlayer("Other");
			other.Load();
			players.CurrentPlayer = other;
			menu.SendMessage("OnAnimatedWindowShowStarted");
			Assert.Equal(TYPE_OF_GAME.NORMAL, HintSettingsManager.Instance.CurrentType);
			Assert.Equal("Casual", Label(menu));
			Assert.Empty(EngineHost.Exceptions);
		}

		// a key in the scene's camera, hinted by the location hint: its effect (prefabs: the effecter and the sparkle
		// it copies four times) plays in the hint FX camera the windows manager makes as the levels manager loads the level
		static LocationHintParticleEffecter ShowHintOnKey(out Vector3 target)
		{
			Camera scene = null;
			GoTo("Prison", () => { scene = SceneCamera(1f); LocationScripting(); });
			LocationHint hint = (LocationHint)AHint.instance;
			GameObject key = new GameObject("Key", typeof(BoxCollider));
			key.transform.position = new Vector3(0.5f, -0.25f, 0f);
			// The key sits right of and below the scene camera's centre. Target maps its position
			// to the screen through the scene camera and back into the hint FX camera's world.
			key.GetComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
			EngineHost.Step();

			hint.ShowEffect(key, 0);
			target = LocationHint.HintFXCamera.ScreenToWorldPoint(scene.WorldToScreenPoint(key.transform.position));
			return LocationHintParticleEffecter.CreateEffect(0);
		}

		[Fact]
		public void HintParticlesFlyToTheHintedObjectAndComplete()
		{
			Vector3 target;
			LocationHintParticleEffecter effect = ShowHintOnKey(out target);
			GameObject key = GameObject.Find("Key");
			Assert.True(effect.IsPlaying());
			Assert.Same(key, effect.DestinationObject);
			// Vector2.Distance drops z, so only x and y are compared with the target.
			Assert.InRange(Vector2.Distance(effect.transform.position, target), 0f, 0.01f);
			ParticleSystem[] sparkles = effect.GetComponentsInChildren<ParticleSystem>();
			Assert.Equal(4, sparkles.Length);
			Assert.All(sparkles, p => Assert.True(p.isPlaying));

			EngineHost.RunSeconds(1f);
			// After one second the effect has turned to between 100 and 125 degrees. Within two
			// more seconds it ends, losing its destination and stopping all four sparkles.
			Assert.InRange(effect.transform.eulerAngles.z, 100f, 125f);
			Assert.True(EngineHost.RunUntil(() => !effect.IsPlaying(), 2f));
			Assert.Null(effect.DestinationObject);
			Assert.All(sparkles, p => Assert.False(p.isPlaying));
			Assert.Empty(EngineHost.Exceptions);
		}

		// a sparkle burst of about a second (emitting for 1 s, each particle living 0.5 s)
		static ParticleSystem Interactive(string name, float x, Transform parent = null)
		{
			GameObject go = new GameObject(name, typeof(BoxCollider));
			go.transform.parent = parent;
			go.transform.position = new Vector3(x, 0f, 0f);
			go.AddComponent<ObjectPassType>().Type = ObjectPassType.PassType.InteractiveObject;
			EngineHost.Step();
			// This is null when no sparkle was added, as in expert mode.
			return go.GetComponentInChildren<ParticleSystem>();
		}

		static int Playing(ParticleSystem[] sparkles)
		{
			// This returns the index of the first live, playing sparkle, or -1 if none is playing;
			// the null check skips sparkles destroyed with their object.
			return System.Array.FindIndex(sparkles, p => p != null && p.isPlaying);
		}

		[Fact]
		public void InteractiveSparklesOfAScenePlayOneAfterAnother()
		{
			ParticleSystem[] sparkles = { Interactive("Door", -1f), Interactive("Lamp", 0f), Interactive("Chest", 1f) };

			List<int> order = new List<int>();
			// Over 480 steps at most one sparkle plays at a time. Each change of index is
			// recorded, skipping steps where none plays, so 0, 1, 2, 0, 1 means they take turns in
			// array order and wrap around.
			for (int frame = 0; frame < 60 * 8; frame++)
			{
				EngineHost.Step();
				Assert.InRange(System.Array.FindAll(sparkles, p => p.isPlaying).Length, 0, 1);
				int now = Playing(sparkles);
				if (now >= 0 && (order.Count == 0 || order[order.Count - 1] != now))
					order.Add(now);
			}
			Assert.Equal(new[] { 0, 1, 2, 0, 1 }, order.GetRange(0, 5));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void InExpertModeInteractiveObjectsGetNoSparkles()
		{
			HintSettingsManager.Instance.CurrentType = TYPE_OF_GAME.ADVANCE;
			Assert.Null(Interactive("Door", 0f));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void ASparkleWhoseObjectIsDestroyedLeavesItsGroupAndTheNextOneStarts()
		{
			ParticleSystem[] sparkles = { Interactive("Door", -1f), Interactive("Lamp", 0f), Interactive("Chest", 1f) };
			EngineHost.RunSeconds(0.2f);
			Assert.Equal(0, Playing(sparkles));

			// Destroying the door's object ends its sparkle. The lamp's sparkle plays next, then
			// the chest's, and the turn wraps to the lamp because the door is gone.
			Object.Destroy(sparkles[0].transform.parent.gameObject);
			EngineHost.Step();
			Assert.Equal(1, Playing(sparkles));
			Assert.True(EngineHost.RunUntil(() => Playing(sparkles) == 2, 3f));
			Assert.True(EngineHost.RunUntil(() => Playing(sparkles) == 1, 3f));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void WindowSparklesStopAsTheirWindowHidesAndPlayAgainAsItShows()
		{
			Window window = PopupWindow("SafeWindow", animated: true);
			window.gameObject.SetActive(true);
			ParticleSystem scene = Interactive("Door", -1f);
			ParticleSystem inWindow = Interactive("Lock", 0f, window.transform.Find("Root/Objects"));
			WindowsManager windows = GlobalsBridge.Instance.WindowsManager;
			windows.ShowWindow(window);
			EngineHost.RunSeconds(2f);
			// Two seconds after removal only the window's sparkle has stopped, and showing the
			// window again restarts it within half a second.
			windows.RemoveWindow(window, 0f);
			EngineHost.RunSeconds(2f);
			Assert.False(inWindow.isPlaying);
			Assert.True(scene.isPlaying);

			windows.ShowWindow(window);
			EngineHost.RunSeconds(0.5f);
			Assert.True(inWindow.isPlaying);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void HintParticlesStopWhereTheyAreWhenTheLevelStartsEnding()
		{
			LocationHintParticleEffecter effect = ShowHintOnKey(out _);
			EngineHost.RunSeconds(0.5f);

			// Once the level ending is signalled on the hint, the effect stops within a second,
			// its rotation stays exactly where it was and no particles remain.
			Object.FindObjectOfType<LocationHint>().OnLevelStartEnding();
			float angle = effect.transform.eulerAngles.z;
			EngineHost.RunSeconds(1f);
			Assert.False(effect.IsPlaying());
			Assert.Equal(angle, effect.transform.eulerAngles.z);
			Assert.All(effect.GetComponentsInChildren<ParticleSystem>(), p => Assert.Equal(0, p.particleCount));
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
