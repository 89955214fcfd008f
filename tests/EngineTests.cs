using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// Each test starts from a fresh engine.
	public abstract class EngineTest : IDisposable
	{
		protected EngineTest()
		{
			EngineHost.Reset();
			Debug.Output = null;
		}

		public void Dispose()
		{
			EngineHost.Reset();
		}
	}

	public class EngineTests : EngineTest
	{
		[Fact]
		public void FramesDriveAGameScriptsUpdate()
		{
			GameObject go = new GameObject("Wheel");
			go.AddComponent<Rotate>();
			EngineHost.RunSeconds(1f);
			Assert.InRange(go.transform.localEulerAngles.z, 0.9f, 1.1f);
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
