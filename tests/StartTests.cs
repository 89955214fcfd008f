/*
 * Boots the start program into the persistent data path and hooks four LevelsManager events, each
 * of which appends a line to a shared list. The tests then drive the engine either by a scripted
 * command reader or by direct stepping and input. They check that list for the order of level
 * events, the dumps printed by the script for the splash and the Globals managers, and the saved
 * players file. Dispose unhooks the same four handlers before the base cleanup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// The start program: Globals and the splash, the loading screen, "StartGame" into the first level, save on quit.
	public class StartTests : EngineTest, IDisposable
	{
		/// <summary>
		/// Shared by the four handlers, and compared as a whole, so its order is the order in which
		/// the events fired.
		/// </summary>
		readonly List<string> events = new List<string>();

		void Boot()
		{
			Start.Program.Boot(Application.persistentDataPath);
			// The events are static, so each handler added here has to be removed in Dispose, or a
			// later test's level events would still write into this instance's list.
			LevelsManager.OnLevelStartEnding += StartEnding;
			LevelsManager.OnLevelEnding += Ending;
			LevelsManager.OnLevelLoaded += Loaded;
			LevelsManager.OnLevelLoadedAndFadeWasHiden += FadeHidden;
		}

		void StartEnding() { events.Add("StartEnding"); }
		/// <summary>
		/// Records whether the loading screen's sprite is fully opaque at the moment the level
		/// ends, so "shown=True" means the fade had reached alpha 1.
		/// </summary>
		void Ending() { events.Add("Ending shown=" + (Loading.Instance.gameObject.Sprite().color.a == 1f)); }
		void Loaded(LevelsManager.Level level) { events.Add("Loaded " + level.GetName()); }
		void FadeHidden() { events.Add("FadeHidden"); }

		public new void Dispose()
		{
			LevelsManager.OnLevelStartEnding -= StartEnding;
			LevelsManager.OnLevelEnding -= Ending;
			LevelsManager.OnLevelLoaded -= Loaded;
			LevelsManager.OnLevelLoadedAndFadeWasHiden -= FadeHidden;
			base.Dispose();
		}

		[Fact]
		public void StartRunFadesSplashLoadsFirstLevelAndSavesPlayersOnQuit()
		{
			Boot();
			StringWriter output = new StringWriter();
			// The script waits one second and dumps, then waits eight more and dumps again before
			// quitting. Splitting on "> dump" leaves the text before the first dump at index 0, so
			// dumps[1] holds the splash state and dumps[2] the state after MainMenu loaded.
			Start.Program.Run(new StringReader("wait 1\ndump\nwait 8\ndump\nquit\n"), output);
			string[] dumps = output.ToString().Split("> dump");

			Assert.Contains("Splash (0.0, 0.0, 9.0) sprite=", dumps[1]);
			Assert.Contains("a=1.00", dumps[1]);
			Assert.DoesNotContain("Splash", dumps[2]);
			Assert.Contains("level: MainMenu", dumps[2]);
			foreach (string manager in new[] { "Input", "Windows", "Audio", "Levels", "Players", "Localization", "Freemium", "Dialogs", "Journal", "Locator" })
				Assert.Contains("Globals/" + manager + "Manager ", dumps[2]);
			// The expected order: the ending starts, the ending runs with the loading screen
			// opaque, MainMenu loads, then the fade is hidden.
			Assert.Equal(new[] { "StartEnding", "Ending shown=True", "Loaded MainMenu", "FadeHidden" }, events);
			Assert.False(Loading.Instance.gameObject.activeSelf);
			Assert.Equal("MainMenu", GlobalsBridge.Instance.LevelsManager.CurLevel.GetName());
			Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "G5", "Saves", "players.dat")));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void ClickOnSplashSkipsItsShowTime()
		{
			Boot();
			EngineHost.RunSeconds(0.2f);
			// The press goes at the screen's centre and is held for exactly one Step before
			// release, making a single click.
			Input.SetMousePosition(new Vector3(Screen.width / 2, Screen.height / 2, 0));
			Input.SetMouseButton(0, true);
			EngineHost.Step();
			Input.SetMouseButton(0, false);
			Assert.True(EngineHost.RunUntil(() => events.Contains("FadeHidden"), 2.5f));
			Assert.Equal("MainMenu", Application.loadedLevelName);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void EscapeOnSplashHidesIt()
		{
			Boot();
			EngineHost.RunSeconds(0.2f);
			Escape();
			Assert.True(EngineHost.RunUntil(() => events.Contains("FadeHidden"), 2.5f));
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
