/*
 * Drives LevelsManager through level changes and checks what it records. StartIn resets the static
 * globals and interface state, registers a one-object scene for the beer-bar mini-game, loads the
 * start level and returns the manager. Each test then calls GoByWay, GoTo or Escape and runs the
 * engine for two seconds so the load can finish. It then checks the loaded level name, CurLevel
 * and PrevLevel, the static loading state, and the level id stored in the current player's save.
 */
using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// LevelsManager: ways between levels, "#GoBack#", GoTo, the resume id and the back button's way out of a mini-game.
	public class LevelsTests : EngineTest
	{
		static LevelsManager StartIn(string level)
		{
			GlobalsBridge.Instance = null;
			GameInterfaceManager.CurrentState = GameInterfaceManager.InterfaceState.None;
			GamePrefabs.Register();
			// The mini-game scene holds only an MGLevel; after moving there the test expects the
			// MiniGame interface state.
			EngineHost.RegisterScene("Pub_MG_BeerBar", () => new GameObject("MiniGame").AddComponent<MGLevel>());
			InLevel(level);
			return GlobalsBridge.Instance.LevelsManager;
		}

		static int SavedLevelID
		{
			// The id read here is the one kept in the current player's save, not the one in the
			// manager.
			get { return GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.curLevelID; }
		}

		[Fact]
		public void WayIntoMiniGameAndEscapeBackToItsLocation()
		{
			LevelsManager lm = StartIn("Pub");
			Assert.Equal("Pub", lm.CurLevel.GetName());

			Assert.True(lm.GoByWay("Pub_To_Pub_MG_BeerBar"));
			EngineHost.RunSeconds(2f);
			Assert.Equal("Pub_MG_BeerBar", Application.loadedLevelName);
			Assert.Equal("Pub_MG_BeerBar", lm.CurLevel.GetName());
			Assert.Equal("Pub", lm.PrevLevel.GetName());
			Assert.Equal(GameInterfaceManager.InterfaceState.MiniGame, GameInterfaceManager.CurrentState);
			// The saved id follows the move: 112 in the mini-game, then 26 after escaping back to
			// Pub.
			Assert.Equal(112, SavedLevelID);

			// Escape stands in for the back button, which leaves the mini-game for its location.
			Escape();
			EngineHost.RunSeconds(2f);
			Assert.Equal("Pub", Application.loadedLevelName);
			Assert.Equal(26, SavedLevelID);
			Assert.Equal(LevelsManager.LoadingState.None, LevelsManager.levelLoadingState);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void GoBackReturnsToThePreviousLevel()
		{
			LevelsManager lm = StartIn("DarkForest1");
			GameObject music = new GameObject("Music", typeof(DontDestroyLoader));
			GameObject sound = new GameObject("Sound");
			// The music object only has the loader, while the sound object is also flagged to go
			// when the next level loads.
			sound.AddComponent<DontDestroyLoader>().destroyOnLevelWasLoaded = true;
			EngineHost.Step();
			Assert.True(lm.GoByWay("Go_To_DarkForest_Next"));
			EngineHost.RunSeconds(2f);
			Assert.Equal("DarkForest2", Application.loadedLevelName);
			Assert.True(music != null && sound == null);	// kept across the move unless it goes with the next level

			Assert.True(lm.GoByWay(LevelsManager.GoBackWay));
			EngineHost.RunSeconds(2f);
			Assert.Equal("DarkForest1", Application.loadedLevelName);
			Assert.Equal("DarkForest2", lm.PrevLevel.GetName());
			Assert.Empty(EngineHost.Exceptions);
		}

		[Theory]
		[InlineData("")]
		[InlineData("Vault_To_Vault_MG_Puzzle")]
		[InlineData("#GoBack#")]
		public void UnknownWayReturnsFalseAndStays(string way)
		{
			LevelsManager lm = StartIn("Pub");
			Assert.False(lm.GoByWay(way));
			Assert.Equal(LevelsManager.LoadingState.None, LevelsManager.levelLoadingState);
			EngineHost.RunSeconds(2f);
			Assert.Equal("Pub", Application.loadedLevelName);
			Assert.Equal("Pub", lm.CurLevel.GetName());
		}

		[Fact]
		public void DelayedWayWaitsAndRefusesAnotherMoveMeanwhile()
		{
			LevelsManager lm = StartIn("Parking");
			// With a 1 s delay the move is pending at 0.9 s: PrevLevel is still null and any other
			// GoByWay is refused until the load happens.
			Assert.True(lm.GoByWay("Parking_To_TheLake", 1f));
			EngineHost.RunSeconds(0.9f);
			Assert.Equal(LevelsManager.LoadingState.LevelWillBeLoaded, LevelsManager.levelLoadingState);
			Assert.Null(lm.PrevLevel);
			Assert.False(lm.GoByWay("Parking_To_MG_GearEngine"));
			EngineHost.RunSeconds(2f);
			Assert.Equal("TheLake", Application.loadedLevelName);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void MainMenuIsNotSavedAsTheLevelToResume()
		{
			LevelsManager lm = StartIn("JessHouse");
			Assert.True(lm.GoByWay("JessHouse_To_JessHouse_HO_Money"));
			EngineHost.RunSeconds(2f);
			Assert.Equal(120, SavedLevelID);

			// Going to MainMenu changes CurLevel but leaves the saved id at 120.
			Assert.True(StrategyLevelSystemType.GoTo("MainMenu"));
			EngineHost.RunSeconds(2f);
			Assert.Equal("MainMenu", lm.CurLevel.GetName());
			Assert.Equal(120, SavedLevelID);
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
