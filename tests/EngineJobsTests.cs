using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// Jobs that rest on the engine's part, from the start program's boot: a coroutine Start, a finger tap as the mouse,
	/// bodies resting on what they lie on, the profiling snapshot.
	public class EngineJobsTests : BootedGameTest
	{
		// the level loaded by the levels manager, with the objects its scene held
		static void Level(string name, System.Action scene)
		{
			EngineHost.RegisterScene(name, scene);
			Assert.True(GlobalsBridge.Instance.LevelsManager.GoTo(name));
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == name && !Loading.Instance.gameObject.activeSelf, 10));
		}

		static GameObject Box(string name, Vector3 at, Vector3 size, params System.Type[] more)
		{
			GameObject go = new GameObject(name, typeof(tk2dSprite));
			go.transform.position = at;
			go.AddComponent<BoxCollider>().size = size;
			foreach (System.Type t in more)
				go.AddComponent(t);
			return go;
		}

		[Fact]
		public void TutorialWindowPassageTurnsInactiveOnceBothItsTriggersAreSet()
		{
			ObjectPassType window = null;
			Level("Prison", () =>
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

		[Fact]
		public void FingerTapClosesTheXpromoLandingPage()
		{
			Application.platform = RuntimePlatform.Android;
			GameObject globals = GameObject.Find("Globals");
			// the player leaves the game for a minute and comes back
			globals.SendMessage("OnApplicationPause", true);
			EngineHost.FrameTime = 61f;
			try { EngineHost.Step(); }
			finally { EngineHost.FrameTime = 1f / 60f; }
			globals.SendMessage("OnApplicationPause", false);
			EngineHost.RunFrames(2);
			XpromoLandingPage page = globals.GetComponent<XpromoLandingPage>();
			Assert.True(page.IsShow());

			Touch(TouchPhase.Began, new Vector2(100, 100));
			Touch(TouchPhase.Ended, new Vector2(100, 100));
			EngineHost.RunFrames(2);
			Assert.True(page == null);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void JessRoomPapersRestOnTheTableAndDraggingThemUncoversTheKeyWhichWins()
		{
			GameObject key = null, paper = null;
			Level("JessRoom", () =>
			{
				SceneCamera(320, -100);
				MiniGameLevel();
				Box("Table", new Vector3(0, 0, 10), new Vector3(640, 640, 10));
				GameObject handler = new GameObject("MGHandler");
				// the key lies on the table; the newspaper is dropped over it
				key = Box("Key", new Vector3(-40, 0, 4), new Vector3(40, 40, 2), typeof(ObjectPassType), typeof(Rigidbody));
				key.rigidbody.isKinematic = true;
				paper = Box("Newspaper", new Vector3(-40, 0, 0), new Vector3(100, 100, 2), typeof(Rigidbody));
				paper.rigidbody.drag = 10;
				foreach (GameObject go in new[] { key, paper })
				{
					go.transform.parent = handler.transform;
					go.AddComponent<DragObject>().isTargetObject = go == key;
				}
				handler.AddComponent<DragObjectHandler>();
			});
			EngineHost.RunSeconds(1);
			Assert.Equal(2f, paper.transform.position.z, 1);
			Assert.Equal(ObjectPassType.PassType.None, key.GetComponent<ObjectPassType>().Type);

			// the newspaper pushed aside, held there a moment: it falls onto the table
			Vector3 from = paper.transform.position, to = from + new Vector3(160, 0, 0);
			Camera cam = Camera.main;
			Mouse(cam, from, true);
			for (int i = 1; i <= 20; i++)
				Mouse(cam, Vector3.Lerp(from, to, i / 20f), true);
			EngineHost.RunSeconds(2);
			Mouse(cam, to, false);
			EngineHost.RunSeconds(1);
			Assert.Equal(4f, paper.transform.position.z, 1);
			Assert.Equal(ObjectPassType.PassType.Item, key.GetComponent<ObjectPassType>().Type);

			Click(cam, key);
			Assert.True(MGMainHandler.instance.isCompleted);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void ProfilingSnapshotLogsTexturesMaterialsSoundsAndObjects()
		{
			List<string> log = new List<string>();
			Debug.Output = (text, type) => log.Add(text);
			Profiling.LogTextures();
			Profiling.LogMaterials();
			Profiling.LogSounds();
			Profiling.LogGOs();
			Profiling.LogTexturesDifference();
			Profiling.LogMaterialsDifference();
			Profiling.LogSoundsDifference();
			Profiling.LogGOsDifference();

			foreach (string kind in new[] { "Textures: ", "Materials: ", "Sounds: ", "GameObjects: " })
				Assert.Contains(log, line => line.StartsWith(kind));
			Assert.Contains("\nClick\n", log.Single(line => line.StartsWith("***Sounds***")));
			Assert.Contains("\nGlobals\n", log.Single(line => line.StartsWith("***GameObjects***")));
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
