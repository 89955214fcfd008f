/*
 * Pauses and resumes the Globals object with a chosen length of absence, on Android or not, and
 * checks whether the cross-promotion landing page is added and shown. A last test reads the push
 * tags and the analytics events sent at start and at quit.
 */
using System;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// The cross-promotion module as GlobalsBridge drives it on Android, and what the game reports to analytics and push.
	public class XpromoTests : BootedGameTest
	{
		static GameObject globals
		{
			get { return GameObject.Find("Globals"); }
		}

		// The player leaves the game for a while and comes back to it.
		void Suspend(float seconds)
		{
			// One Step is stretched to the given seconds so the pause lasts that long in engine
			// time. The finally restores the frame time even if the step throws, and two frames
			// run after resuming.
			globals.SendMessage("OnApplicationPause", true);
			float frame = EngineHost.FrameTime;
			EngineHost.FrameTime = seconds;
			try
			{
				EngineHost.Step();
			}
			finally
			{
				EngineHost.FrameTime = frame;
			}
			globals.SendMessage("OnApplicationPause", false);
			EngineHost.RunFrames(2);
		}

		[Fact]
		public void LandingPageAfterALongPauseIsShown()
		{
			Application.platform = RuntimePlatform.Android;
			Suspend(61f);

			XpromoLandingPage page = globals.GetComponent<XpromoLandingPage>();
			Assert.NotNull(page);
			Assert.True(XpromoDemo.Initialized);
			Assert.True(page.IsShow());
			Assert.False(GlobalsBridge.Instance.InputManager.BlockInputManager);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void NoLandingPageAfterAShortPause()
		{
			Application.platform = RuntimePlatform.Android;
			// 30 seconds give no page while 61 give one, so the threshold lies between the two.
			Suspend(30f);

			Assert.Null(globals.GetComponent<XpromoLandingPage>());
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void OffAndroidTheModuleStaysOff()
		{
			// The platform is left at its default: the page component exists but is disabled, and
			// the module stays uninitialized.
			Suspend(61f);

			XpromoLandingPage page = globals.GetComponent<XpromoLandingPage>();
			Assert.False(page.enabled);
			Assert.False(XpromoDemo.Initialized);
			Assert.False(page.IsShow());
		}

		[Fact]
		public void StartAndQuitAreReportedToAnalyticsAndPushTagsAreSet()
		{
			Assert.Equal("Full", PushNotificationsAndroid.Tags["SalesModel"]);
			Assert.Equal(Platformer.IsPhone ? "Phone" : "Tablet", PushNotificationsAndroid.Tags["Subplatform"]);
			Assert.True(PushNotificationsAndroid.Tags.ContainsKey("Store"));
			Assert.False(PushNotificationsAndroid.Tags.ContainsKey("Stage"));
			Assert.Equal(new[] { "Start" }, Apsalar.SentEvents);

			Application.Quit();

			Assert.Equal(new[] { "Start", "Exit" }, Apsalar.SentEvents);
		}
	}
}
