using UnityEngine;
using Xunit;

namespace Tests
{
	/// The pause window of the game interface.
	public class InterfaceTests : EngineTest
	{
		public InterfaceTests()
		{
			GlobalsBridge.Instance = null;
			GameInterfaceManager.CurrentState = GameInterfaceManager.InterfaceState.None;
			LevelsManager.levelLoadingState = LevelsManager.LoadingState.None;
			GamePrefabs.Register();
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
	}
}
