using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// The game's core systems: dialogs and audio (the inventory: GameInterfaceTests).
	public class InventoryDialogAudioTests : EngineTest
	{
		public InventoryDialogAudioTests()
		{
			GlobalsBridge.Instance = null;
			GamePrefabs.Register();
		}

		#region Dialogs

		// a two-speaker dialog: Tod's replica, then Lawrence's; a click on the projector beside its window starts no other
		// dialog; Next, then Done ends it, or Skip at once
		[Theory]
		[InlineData("Done")]
		[InlineData("Skip")]
		public void ADialogShowsItsHeroesLocalizedReplicasInTurnTakesNoTapBesideAndEndsOnDoneOrSkip(string end)
		{
			InLevel("JessRoom");
			SceneCamera();
			Panel();
			// The projector carries a ShowDialog action for another dialog. Clicking it while this
			// dialog shows must leave the current dialog in place.
			GameObject projector = Target(null, "Projector", new Vector3(3f, 0f, 0f), null, null);
			projector.GetComponent<MiniGame>().Actions[0].helper = new ActionHelper("DialogSystem", "ShowDialog") { paramValues = new[] { "Pub_Tod_Bar_2" } };
			int finished = 0;

			// the shipped dialog, its texts the EN strings D_JessRoom_Tod_Law_1 and D_JessRoom_Tod_Law_1_2
			DialogHelper.DialogProcess("JessRoom_Tod_Law_1", () => finished++);
			Window window = GlobalsBridge.Instance.WindowsManager.GetWindow("DialogWindow");
			Camera cam = window.GetComponentInChildren<Camera>();
			// 4 s lets the window open and the heroes appear before their Hidden flags are read.
			EngineHost.RunSeconds(4f);
			HeroController tod = window.transform.Find("Root/Tod(Clone)").GetComponent<HeroController>();
			HeroController lawrence = window.transform.Find("Root/Lawrence(Clone)").GetComponent<HeroController>();
			// the first of two steps: Lawrence speaks, Next answers and Done does not yet
			Assert.Equal((false, true), (tod.Hidden, lawrence.Hidden));
			Assert.True(window.transform.Find("Root/Next").collider.enabled);
			Assert.False(window.transform.Find("Root/Done").collider.enabled);
			Click(Camera.main, projector);
			Assert.Equal("JessRoom_Tod_Law_1", GlobalsBridge.Instance.DialogsManager.CurrentDialog.Name);

			if (end == "Done")
			{
				Click(cam, window.transform.Find("Root/Next").gameObject);
				EngineHost.RunSeconds(3f);
				Assert.Equal((true, false), (tod.Hidden, lawrence.Hidden));
				Assert.False(window.transform.Find("Root/Next").collider.enabled);
			}
			// Neither Next nor the wait may end the dialog. Only the Done or Skip click fires the
			// callback.
			Assert.Equal(0, finished);
			Click(cam, window.transform.Find("Root/" + end).gameObject);
			Assert.True(EngineHost.RunUntil(() => finished == 1, 5f));
			EngineHost.Step();
			// A destroyed Unity object converts to false, so this asserts the dialog window is
			// gone.
			Assert.False(window);
			Assert.Empty(EngineHost.Exceptions);
		}

		#endregion

		#region Audio

		/// <summary>
		/// Returns the sound object named "Sound" plus the name, or null when there is none.
		/// </summary>
		static AudioSource Track(string name)
		{
			GameObject go = GameObject.Find("Sound" + name);
			return go != null ? go.GetComponent<AudioSource>() : null;
		}

		[Fact]
		public void TheLevelsPlaylistPlaysItsTracksInTurnAsTheSettingsSay()
		{
			Settings settings = GlobalsBridge.Instance.Settings;
			settings.musicVolume = 0.8f;
			new GameObject("Music").AddComponent<PlaylistStarter>().playlistName = "Emotional";
			EngineHost.RunSeconds(3f);
			AudioSource first = Track("Emotional");
			Assert.True(first.isPlaying);
			Assert.Equal(0.8f, first.volume, 3);

			// the options window's sliders: music quieter, then off; effects at their own volume
			settings.musicVolume = 0.4f;
			settings.soundVolume = 0.3f;
			settings.Apply();
			Assert.Equal(0.4f, first.volume, 3);
			// The sound volume goes to AudioListener.volume, which is global. It is set back to 1
			// at the end so later tests do not start quieter.
			Assert.Equal(0.3f, AudioListener.volume, 3);
			settings.musicEnabled = false;
			settings.Apply();
			Assert.True(first.mute);

			// the playlist's one track ended: the looping playlist starts its next turn, still muted
			Assert.True(EngineHost.RunUntil(() => !first && Track("Emotional") != null, 12f));
			// The ended track's object is destroyed and a new one with the same name takes its
			// place, still muted as the settings say.
			Assert.True(Track("Emotional").isPlaying);
			Assert.True(Track("Emotional").mute);

			SoundObject effect = GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Sounds", "ItemsToInventory");
			Assert.True(effect.audio.isPlaying);
			// A one-shot effect destroys its object once it has finished playing.
			Assert.True(EngineHost.RunUntil(() => !effect, 2f));
			Assert.Empty(EngineHost.Exceptions);
			AudioListener.volume = 1f;
		}

		#endregion
	}
}
