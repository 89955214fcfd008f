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

		[Fact]
		public void ADialogShowsItsHeroAndLocalizedReplicaAndEndsOnDone()
		{
			InLevel("JessRoom");
			SceneCamera();
			Panel();
			int finished = 0;

			// the shipped dialog: one replica said by Lawrence, its text the EN string D_JessRoom_Tod_Law_1
			DialogHelper.DialogProcess("JessRoom_Tod_Law_1", () => finished++);
			Window window = GlobalsBridge.Instance.WindowsManager.GetWindow("DialogWindow");
			Camera cam = window.GetComponentInChildren<Camera>();
			Transform panel = window.transform.Find("Root/Panel");
			EngineHost.RunSeconds(4f);
			Assert.NotNull(window.transform.Find("Root/Lawrence(Clone)"));
			Assert.Contains(panel.GetComponentsInChildren<tk2dTextMesh>(), text => text.text == "I see.");
			Assert.False(window.transform.Find("Root/Next").gameObject.activeSelf);
			Assert.Equal(0, finished);

			Click(cam, window.transform.Find("Root/Done").gameObject);
			Assert.True(EngineHost.RunUntil(() => finished == 1, 5f));
			EngineHost.Step();
			Assert.False(window);
			Assert.Empty(EngineHost.Exceptions);
		}

		#endregion

		#region Audio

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
			Assert.Equal(0.3f, AudioListener.volume, 3);
			settings.musicEnabled = false;
			settings.Apply();
			Assert.True(first.mute);

			// the playlist's one track ended: the looping playlist starts its next turn, still muted
			Assert.True(EngineHost.RunUntil(() => !first && Track("Emotional") != null, 12f));
			Assert.True(Track("Emotional").isPlaying);
			Assert.True(Track("Emotional").mute);

			SoundObject effect = GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Sounds", "ItemsToInventory");
			Assert.True(effect.audio.isPlaying);
			Assert.True(EngineHost.RunUntil(() => !effect, 2f));
			Assert.Empty(EngineHost.Exceptions);
			AudioListener.volume = 1f;
		}

		#endregion
	}
}