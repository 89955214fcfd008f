using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// The game interface's state groups, the back button (Escape) and the pause window; Platformer's screen class.
	public class InterfaceTests : EngineTest, IDisposable
	{
		/// Records the interface messages its group receives, with the state current at that time.
		public class InterfaceProbe : MonoBehaviour, ISimulateBackButton
		{
			public List<string> got = new List<string>();
			void OnEnableInterface() { got.Add("enable " + GameInterfaceManager.CurrentState); }
			void OnDisableInterface() { got.Add("disable"); }
			void OnGameInterfaceDestroy() { got.Add("destroy"); }
			public void SimulateBackButton() { got.Add("back"); }
		}

		readonly RuntimePlatform platform = Application.platform;
		readonly int width = Screen.width, height = Screen.height;
		int loaded, enabled;
		void Loaded() { loaded++; }
		void Enabled() { enabled++; }

		public InterfaceTests()
		{
			GlobalsBridge.Instance = null;
			GameInterfaceManager.CurrentState = GameInterfaceManager.InterfaceState.None;
			LevelsManager.levelLoadingState = LevelsManager.LoadingState.None;
			GamePrefabs.Register();
			GameInterfaceManager.OnMainInterfaceLoaded += Loaded;
			GameInterfaceManager.OnInterfaceEnabled += Enabled;
		}

		public new void Dispose()
		{
			GameInterfaceManager.OnMainInterfaceLoaded -= Loaded;
			GameInterfaceManager.OnInterfaceEnabled -= Enabled;
			Application.platform = platform;
			Screen.width = width;
			Screen.height = height;
			base.Dispose();
		}

		static GameObject Group(GameInterfaceManager.InterfaceState state)
		{
			return GameInterfaceManager.Instance.GetObjectsOfState(state).objectsGroup;
		}

		static InterfaceProbe Probe(GameInterfaceManager.InterfaceState state)
		{
			return Group(state).AddComponent<InterfaceProbe>();
		}

		[Fact]
		public void StateSwitchShowsOneGroupAndFiresTheEvents()
		{
			Scenes.InLevel("Prison");
			GameInterfaceManager.LoadInterface();
			Assert.Equal(1, loaded);
			InterfaceProbe inventory = Probe(GameInterfaceManager.InterfaceState.Inventory);
			InterfaceProbe miniGame = Probe(GameInterfaceManager.InterfaceState.MiniGame);

			GameInterfaceManager.CurrentState = GameInterfaceManager.InterfaceState.Inventory;
			Assert.True(Group(GameInterfaceManager.InterfaceState.Inventory).activeSelf);
			Assert.Equal(new[] { "enable Inventory" }, inventory.got);
			Assert.Equal(1, enabled);

			GameInterfaceManager.CurrentState = GameInterfaceManager.InterfaceState.MiniGame;
			Assert.False(Group(GameInterfaceManager.InterfaceState.Inventory).activeSelf);
			Assert.True(Group(GameInterfaceManager.InterfaceState.MiniGame).activeSelf);
			Assert.Equal(new[] { "enable Inventory", "disable" }, inventory.got);
			Assert.Equal(new[] { "enable MiniGame" }, miniGame.got);
			Assert.Equal(2, enabled);

			GameInterfaceManager.Instance.DestroyAllGameInterface();
			Assert.Equal("destroy", miniGame.got[1]);
			Assert.Null(GameInterfaceManager.Instance);
			EngineHost.Step();
			Assert.Null(GameObject.Find("GameInterface"));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void StateSetBeforeLoadIsAppliedAndNoneHidesAll()
		{
			GameInterfaceManager.CurrentState = GameInterfaceManager.InterfaceState.HiddenObject;
			GameInterfaceManager.LoadInterface();
			Assert.True(Group(GameInterfaceManager.InterfaceState.HiddenObject).activeSelf);
			Assert.False(Group(GameInterfaceManager.InterfaceState.Inventory).activeSelf);

			GameInterfaceManager.CurrentState = GameInterfaceManager.GameInterfaceState.Hidden;
			foreach (GameInterfaceManager.InterfaceStateObjects objects in GameInterfaceManager.Instance.statesObjects)
				Assert.False(objects.objectsGroup.activeSelf);
			Assert.Equal(1, enabled);
		}

		static void Escape()
		{
			Input.SetKey(KeyCode.Escape, true);
			EngineHost.Step();
			Input.SetKey(KeyCode.Escape, false);
			EngineHost.Step();
		}

		[Fact]
		public void EscapeReachesTheNewestLiveBackButtonNode()
		{
			InputManager input = GlobalsBridge.Instance.InputManager;
			InterfaceProbe older = new GameObject("Older").AddComponent<InterfaceProbe>();
			InterfaceProbe newer = new GameObject("Newer").AddComponent<InterfaceProbe>();
			BackButtonController.Instance.AddNode(older);
			BackButtonController.Instance.AddNode(newer);
			BackButtonController.Instance.AddNode(older);

			Escape();
			Assert.Equal(new[] { "back" }, newer.got);
			Assert.Empty(older.got);

			UnityEngine.Object.Destroy(newer.gameObject);
			EngineHost.Step();
			Escape();
			Assert.Equal(new[] { "back" }, older.got);

			BackButtonController.Instance.RemoveNode(older);
			BackButtonController.Instance.RemoveNode(older);
			Escape();
			Assert.Single(older.got);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void PauseWindowStopsAndRestartsGameTime()
		{
			GamePrefabs.Register();
			Window wnd = StrategyVampiresWindowsMgrType.GetWindowFromPrefab("Prefabs/Interface/PauseMenuWindow");
			GameObject wheel = new GameObject("Wheel");
			wheel.AddComponent<Rotate>();

			wnd.Show();
			Assert.True(PauseMenu.Instance.GetPause());
			EngineHost.RunSeconds(1f);
			Assert.Equal(0f, wheel.transform.localEulerAngles.z);

			wnd.Hide();
			Assert.False(PauseMenu.Instance.GetPause());
			EngineHost.RunSeconds(1f);
			Assert.InRange(wheel.transform.localEulerAngles.z, 0.9f, 1.1f);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Theory]
		[InlineData(960, 640, RuntimePlatform.IPhonePlayer, "1x", true)]
		[InlineData(2048, 1536, RuntimePlatform.IPhonePlayer, "2x", false)]
		[InlineData(1920, 1080, RuntimePlatform.Android, "2x", true)]
		[InlineData(1024, 768, RuntimePlatform.WindowsPlayer, "1x", false)]
		public void PlatformerClassifiesTheScreen(int width, int height, RuntimePlatform platform, string retina, bool phone)
		{
			Screen.width = width;
			Screen.height = height;
			Application.platform = platform;
			Assert.Equal(retina, Platformer.CurRetinaType);
			Assert.Equal(phone, Platformer.IsPhone);
		}
	}
}
