using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	public class ITweenTests : EngineTest
	{
		[Fact]
		public void TheSplashFadesOutAndItsOnCompleteShowsTheNextScreen()
		{
			Start.Program.Boot(Application.persistentDataPath);
			Splash splash = Object.FindObjectOfType<Splash>();
			GameObject next = new GameObject("Menu");
			next.SetActive(false);
			splash.next = next;
			EngineHost.RunSeconds(1.1f);
			Assert.Equal(1f, splash.GetComponent<tk2dSprite>().color.a, 3);
			EngineHost.RunSeconds(2.7f);	// Hide at 3 s fades for 1 s
			Assert.True(splash != null && !next.activeSelf);
			Assert.True(EngineHost.RunUntil(() => next.activeSelf, 0.4f));
			Assert.True(splash == null);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void ARotationAtASpeedTakesItsAngleOverTheSpeedThenCallsOnComplete()
		{
			GamePrefabs.Register();
			PhoneDiscController disc = new GameObject("Disc").AddComponent<PhoneDiscController>();
			EngineHost.Step();
			disc.ShowPhoneNumberAnimation();	// 3: -90 degrees in 0.6 s after 0.25 s; back at 180 degrees/s after 0.25 s
			EngineHost.RunSeconds(0.9f);
			Assert.Equal(270f, disc.transform.eulerAngles.z, 0);
			EngineHost.RunSeconds(0.85f);
			Assert.InRange(Mathf.DeltaAngle(disc.transform.eulerAngles.z, 0f), -1f, 1f);
			EngineHost.RunSeconds(0.8f);	// RollDiskNext dials 6
			Assert.Equal(180f, disc.transform.eulerAngles.z, 0);
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
