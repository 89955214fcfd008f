using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// Jobs that rest on the engine's part, from the start program's boot: a coroutine Start.
	public class EngineJobsTests : BootedGameTest
	{
		static GameObject Box(string name, Vector3 at, Vector3 size, params System.Type[] more)
		{
			GameObject go = new GameObject(name, typeof(tk2dSprite));
			go.transform.position = at;
			go.AddComponent<BoxCollider>().size = size;
			foreach (System.Type t in more)
				go.AddComponent(t);
			return go;
		}

		/// <summary>
		/// The Window type holds after the first trigger and turns InactiveWindow only after the
		/// second, so the listener needs both triggers, not either one.
		/// </summary>
		[Fact]
		public void TutorialWindowPassageTurnsInactiveOnceBothItsTriggersAreSet()
		{
			ObjectPassType window = null;
			GoTo("Prison", () =>
			{
				window = Box("Window", Vector3.zero, Vector3.one, typeof(ObjectPassType)).GetComponent<ObjectPassType>();
				window.Type = ObjectPassType.PassType.Window;
				WindowTriggersListener listener = new GameObject("WindowListener").AddComponent<WindowTriggersListener>();
				listener.triggers = new[] { "Prison_HO_PliersPicked", "Prison_Zack_Tod" };
				listener.windowPassType = window;
				listener.destinationType = ObjectPassType.PassType.InactiveWindow;
			});

			Triggers.SetTriggerTrue("Prison_HO_PliersPicked");
			Assert.Equal(ObjectPassType.PassType.Window, window.Type);
			Triggers.SetTriggerTrue("Prison_Zack_Tod");
			Assert.Equal(ObjectPassType.PassType.InactiveWindow, window.Type);
			Assert.Empty(EngineHost.Exceptions);
		}
	}

	/// A first run, booted as the start program boots, with the main menu's scene objects.
	public class FirstRunTests : EngineTest
	{
		[Fact]
		public void FirstRunAsksForTheNameAndTypedTextCreatesThePlayer()
		{
			Start.Program.Boot(Application.persistentDataPath);
			EngineHost.RegisterScene("MainMenu", () =>
			{
				SceneCamera();
				MenuJournalTutorialTests.MainMenu(out Window enter, out Window delete);
				enter.name = "MainMenuEnterNewPlayer";
				new GameObject("MainMenu").AddComponent<MainMenuScene>();
			});
			// the keyboard shows the default name "Player": the player erases it, types, and presses OK
			string typing = string.Concat(Enumerable.Repeat("key Backspace\n", 6)) + "type Mira\nkey Backspace\n";
			Start.Program.Run(new StringReader("wait 10\n" + typing + "click 512 154\nwait 1\n"), new StringWriter());

			Assert.Equal("Mir", GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.name);
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
