using System.Collections.Generic;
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
		public void ADialogShowsItsLocalizedReplicasInOrderAndEnds()
		{
			InLevel("JessRoom");
			SceneCamera();
			GameInterfaceManager.LoadInterface();
			GameInterfaceManager.CurrentState = GameInterfaceManager.InterfaceState.Inventory;
			DialogsManager.Dialog dialog = new DialogsManager.Dialog("JessRoom_Tod_Law_1");
			dialog.Replicas.Add(new DialogsManager.Replica("Lawrence", "I_Key", 1f));
			dialog.Replicas.Add(new DialogsManager.Replica("Jess", "I_Amulet", 1f));
			Dialogs().Dialogs.Insert(0, dialog);
			int finished = 0;

			DialogHelper.DialogProcess("JessRoom_Tod_Law_1", () => finished++);
			Window window = GlobalsBridge.Instance.WindowsManager.GetWindow("DialogWindow");
			Camera cam = window.GetComponentInChildren<Camera>();
			Transform panel = window.transform.Find("Root/Panel");
			List<string> shown = new List<string>();
			System.Action watch = () => { foreach (tk2dTextMesh text in panel.GetComponentsInChildren<tk2dTextMesh>())
				if (text.text != string.Empty && text.text != "Template" && (shown.Count == 0 || shown[shown.Count - 1] != text.text)) shown.Add(text.text); };
			EngineHost.OnEngineFrame += watch;
			EngineHost.RunSeconds(4f);
			Assert.Equal(new[] { "Key" }, shown);

			Click(cam, window.transform.Find("Root/Next").gameObject);
			EngineHost.RunSeconds(3f);
			Assert.Equal(new[] { "Key", "Amulet" }, shown);
			Assert.Equal(0, finished);

			Click(cam, window.transform.Find("Root/Done").gameObject);
			Assert.True(EngineHost.RunUntil(() => finished == 1, 5f));
			EngineHost.Step();
			Assert.False(window);
			Assert.Empty(EngineHost.Exceptions);
		}

		#endregion

		#region Audio

		static AudioManager.Sound Sound(string name, AudioManager.SoundType type, string path, float seconds)
		{
			EngineHost.RegisterAsset(path, AudioClip.Create(name, (int)(seconds * 44100), 2, 44100, false));
			return new AudioManager.Sound(name, type) { path = path };
		}

		// the audio manager as its prefab holds it: the level music, a sound effect and the level's playlist
		static GameObject AudioManagerPrefab()
		{
			GameObject go = new GameObject("AudioManager", typeof(PlaylistContainer), typeof(SceneToPlaylistLinker));
			AudioManager.SoundGroup music = new AudioManager.SoundGroup("Music");
			music.AddSound(Sound("JessRoom1", AudioManager.SoundType.Music, "Music/JessRoom1", 10f));
			music.AddSound(Sound("JessRoom2", AudioManager.SoundType.Music, "Music/JessRoom2", 10f));
			AudioManager.SoundGroup sounds = new AudioManager.SoundGroup("Sounds");
			sounds.AddSound(Sound("ItemsToInventory", AudioManager.SoundType.SoundFX, "Sounds/ItemsToInventory", 1f));
			PlaylistContainer.Playlist playlist = new PlaylistContainer.Playlist { Name = "JessRoom" };
			foreach (string track in new[] { "JessRoom1", "JessRoom2" })
				playlist.Tracks.Add(new PlaylistContainer.Sound { Name = track, Group = "Music" });
			go.GetComponent<PlaylistContainer>().PlaylistsData = new List<PlaylistContainer.Playlist> { playlist };
			go.AddComponent<AudioManager>().soundGroups = new[] { music, sounds };
			return go;
		}

		static AudioSource Track(string name)
		{
			GameObject go = GameObject.Find("Sound" + name);
			return go != null ? go.GetComponent<AudioSource>() : null;
		}

		[Fact]
		public void TheLevelsPlaylistPlaysItsTracksInTurnAsTheSettingsSay()
		{
			EngineHost.RegisterPrefab("Globals/AudioManager", AudioManagerPrefab);
			Settings settings = GlobalsBridge.Instance.Settings;
			settings.musicVolume = 0.8f;
			new GameObject("JessRoomMusic").AddComponent<PlaylistStarter>().playlistName = "JessRoom";
			EngineHost.RunSeconds(3f);
			AudioSource first = Track("JessRoom1");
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

			Assert.True(EngineHost.RunUntil(() => Track("JessRoom2") != null, 10f));
			EngineHost.Step();
			Assert.False(first);
			Assert.True(Track("JessRoom2").isPlaying);
			Assert.True(Track("JessRoom2").mute);

			SoundObject effect = GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Sounds", "ItemsToInventory");
			Assert.True(effect.audio.isPlaying);
			Assert.True(EngineHost.RunUntil(() => !effect, 2f));
			Assert.Empty(EngineHost.Exceptions);
			AudioListener.volume = 1f;
		}

		#endregion
	}
}