/*
 * Loads audio clips from Resources on demand and gives each playback its own GameObject with an
 * AudioSource and a SoundObject. Each Sound keeps a list of those objects so volume, mute and
 * cleanup can reach them. Sounds are grouped in SoundGroups, and a Playlist steps through a list
 * of Sounds, reacting to the SoundFinished event that Sound.Play wires to both the manager and the
 * Sound itself. The manager forwards every finished sound to its current playlist, which ignores
 * sounds it neither holds nor is playing. Music volume and mute are stored per Sound and pushed to
 * live sources, while effect volume and pause go through the global AudioListener.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : GlobalManager {

	public enum SoundType {
		Music,
		SoundFX,
	}

	/// <summary>
	/// Phases a SoundObject moves through: curState holds the present phase and nextState the phase
	/// a running fade leads to.
	/// </summary>
	public enum SoundState {
		None,
		FadeIn,
		Playing,
		Paused,
		FadeOut,
	}

	/// <summary>
	/// Inspector-edited description of one clip: a Resources path plus playback flags. Each Play
	/// call spawns a separate object, and playingSources tracks those objects.
	/// </summary>
	[Serializable]
	public class Sound : IComparable<Sound> {
		public string name = "NewSound";
		public SoundType soundType = SoundType.SoundFX;
		public string path = string.Empty;
		public bool loop = false;
		/// <summary>
		/// When true, Play refuses to start while any tracked source of this sound is still
		/// playing.
		/// </summary>
		public bool singleton = false;
		protected bool _muted = false;
		/// <summary>
		/// Not serialized, so it can be null after deserialization; OnDeserialized recreates it.
		/// </summary>
		[NonSerialized]
		[HideInInspector]
		public List<GameObject> playingSources = new List<GameObject>();
		protected float _volume = 1.0f;

		public Sound(string sname, SoundType stype) {
			name = sname;
			soundType = stype;
		}

		/// <summary>
		/// Music reads its own stored value, while effects report the global listener volume, which
		/// is where AudioManager.SetVolume puts effect volume.
		/// </summary>
		public float volume {
			get {
				if (soundType == SoundType.Music)
					return _volume;
				else
					return AudioListener.volume;
			}
			set {
				// Applies only on change. For music, every live source is updated along with its
				// SoundObject's toVolume, so later fade-ins aim at the new level.
				if (_volume != value) {
					if (soundType == SoundType.Music) {
						for (int i = 0; i < playingSources.Count; i++) {
							if (playingSources[i].audio != null) {
								playingSources[i].audio.volume = value;
								playingSources[i].GetComponent<SoundObject>().toVolume = value;
							}
						}
					}
					_volume = value;
				}
			}
		}

		/// <summary>
		/// Music reads its own flag, while effects report the global listener pause that
		/// EnableSound sets.
		/// </summary>
		public bool muted {
			get {
				if (soundType == SoundType.Music)
					return _muted;
				else
					return AudioListener.pause;
			}
			set {
				if (_muted != value) {
					if (soundType == SoundType.Music) {
						for (int i = 0; i < playingSources.Count; i++) {
							if (playingSources[i].audio != null) {
								playingSources[i].audio.mute = value;
							}
						}
					}
					_muted = value;
				}
			}
		}

		/// <summary>
		/// Returns null when a singleton is already playing or the clip cannot be loaded from path;
		/// Playlist.Next and Prev treat null as a track to skip.
		/// </summary>
		public SoundObject Play(bool fade, float fadeTime) {
			if (singleton && isAnyPlaying())
				return null;
			AudioClip clip = Resources.Load(path, typeof(AudioClip)) as AudioClip;
			if (clip == null)
				return null;
			GameObject go = new GameObject("Sound" + name);
			go.transform.position = GlobalsBridge.Instance.AudioManager.transform.position;
			AudioSource asource = go.AddComponent<AudioSource>();
			asource.clip = clip;
			asource.loop = loop;
			// Music ignores the listener volume, so the effect volume set through AudioListener
			// does not scale it; it uses the settings volume and top priority 0.
			if (soundType == SoundType.Music) {
				asource.ignoreListenerVolume = true;
				asource.volume = GlobalsBridge.Instance.Settings.musicVolume;
				asource.priority = 0;
				if (GlobalsBridge.Instance.Settings.musicEnabled == false) {
					asource.mute = true;
				}
				// Music outlives scene loads so a track can continue across levels; effect objects
				// go with the scene and are pruned by CleanUp on the next level load.
				MonoBehaviour.DontDestroyOnLoad(go);
			} else {
				asource.volume = 1.0f;
			}
			SoundObject soundObj = go.AddComponent<SoundObject>();
			soundObj.sound = this;
			soundObj.useFading = fade;
			soundObj.fadeTime = fadeTime;
			// With fading, the target volume moves into toVolume and the source starts silent, so
			// FadeIn can tween it up; for example, music at 0.8 starts at 0 and rises to 0.8.
			if (fade) {
				soundObj.toVolume = asource.volume;
				asource.volume = 0.0f;
			}
			// Delegates run in subscription order, so the manager's playlist sees the end before
			// this Sound untracks and destroys the object.
			soundObj.SoundFinished += new SoundObject.SoundFinishedDelegate(GlobalsBridge.Instance.AudioManager.OnSoundFinished);
			soundObj.SoundFinished += new SoundObject.SoundFinishedDelegate(OnSoundFinished);
			// The source must already be playing before Init, because FadeIn only starts a tween
			// on a playing source.
			asource.Play();
			playingSources.Add(go);
			soundObj.Init();
			return soundObj;
		}

		/// <summary>
		/// A paused source does not count as playing.
		/// </summary>
		public bool isAnyPlaying() {
			for (int i = 0; i < playingSources.Count; i++) {
				if (playingSources[i].audio.isPlaying)
					return true;
			}
			return false;
		}

		public void PauseAll() {
			for (int i = 0; i < playingSources.Count; i++) {
				if (playingSources[i].audio != null && playingSources[i].audio.isPlaying) {
					playingSources[i].audio.Pause();
				}
			}
		}

		/// <summary>
		/// Drops entries whose object was destroyed, since Unity's overloaded == makes a destroyed
		/// object equal null. The index advances only when nothing is removed, so no entry is
		/// skipped after a removal.
		/// </summary>
		public void CleanUp() {
			int i = 0;
			while (i < playingSources.Count) {
				if (playingSources[i] == null) {
					playingSources.RemoveAt(i);
				} else {
					i++;
				}
			}
			while (i < playingSources.Count) {
				if (playingSources[i].audio != null && playingSources[i].audio.isPlaying == false) {
					MonoBehaviour.Destroy(playingSources[i]);
					playingSources.RemoveAt(i);
				} else {
					i++;
				}
			}
		}

		/// <summary>
		/// Extra listeners raised before the finished object is untracked and destroyed;
		/// AudioManager uses it to resume paused music after an accent.
		/// </summary>
		public event SoundObject.SoundFinishedDelegate OnSoundFinishedExternal;

		public void OnSoundFinished(SoundObject sender, Sound sound) {
			if (OnSoundFinishedExternal != null)
				OnSoundFinishedExternal(sender, sound);
			playingSources.Remove(sender.gameObject);
			Destroy(sender.gameObject);
		}

		/// <summary>
		/// AudioManager.Init calls this for every sound, because NonSerialized fields come back
		/// empty from serialization.
		/// </summary>
		public void OnDeserialized() {
			if (playingSources == null) {
				playingSources = new List<GameObject>();
			}
		}

		public void ClearCallbacks() {
			OnSoundFinishedExternal = null;
		}

		// IComparable //

		public int CompareTo(Sound other) {
			// Orders by name; Array.Sort in GetSortedSoundsByName relies on this.
			return name.CompareTo(other.name);
		}
	}

	/// <summary>
	/// Named array of Sounds that fans per-sound operations out over its members. Apart from
	/// AddSound, its methods expect sounds to be non-null.
	/// </summary>
	[Serializable]
	public class SoundGroup {
		public string name = "NewGroup";
		public Sound[] sounds;

		public SoundGroup(string grname) {
			name = grname;
		}

		public void AddSound(Sound snd) {
			// Grows by one on each call; for example, 3 sounds are copied into a new array of 4
			// with snd last.
			int arrLen = sounds != null ? sounds.Length : 0;
			Sound[] other = new Sound[arrLen + 1];
			if (arrLen > 0)
				sounds.CopyTo(other, 0);
			other[other.Length - 1] = snd;
			sounds = other;
		}

		/// <summary>
		/// The first exact name match wins; returns null when there is none.
		/// </summary>
		public Sound GetSound(string soundName) {
			for (int i = 0; i < sounds.Length; i++) {
				if (sounds[i].name == soundName)
					return sounds[i];
			}
			return null;
		}

		public bool isAnyPlaying() {
			for (int i = 0; i < sounds.Length; i++) {
				if (sounds[i].isAnyPlaying())
					return true;
			}
			return false;
		}

		public void CleanUp() {
			for (int i = 0; i < sounds.Length; i++) {
				sounds[i].CleanUp();
			}
		}

		public void SetVolume(SoundType stype, float volume) {
			for (int i = 0; i < sounds.Length; i++) {
				if (sounds[i].soundType == stype) {
					sounds[i].volume = volume;
				}
			}
		}

		public void Mute(bool mute) {
			for (int i = 0; i < sounds.Length; i++) {
				sounds[i].muted = mute;
			}
		}

		public Playlist CreatePlaylist(SoundType stype) {
			Playlist list = new Playlist();
			for (int i = 0; i < sounds.Length; i++) {
				if (sounds[i].soundType == stype)
					list.Tracks.Add(sounds[i]);
			}
			return list;
		}
		
		public Playlist CreatePlaylist() {
			Playlist list = new Playlist();
			list.Tracks.AddRange(sounds);
			return list;
		}

		/// <summary>
		/// Draws random indices and keeps only sounds not yet taken until every matching sound is
		/// in, which gives a random order. The matching sounds must be distinct objects for the
		/// count to be reached.
		/// </summary>
		public Playlist CreateRandomPlaylist(SoundType stype) {
			List<Sound> soundsToAdd = new List<Sound>();
			for (int i = 0; i < sounds.Length; i++) {
				if (sounds[i].soundType == stype)
					soundsToAdd.Add(sounds[i]);
			}
			Playlist curList = new Playlist();
			while (curList.Tracks.Count < soundsToAdd.Count) {
				// add sounds randomly
				Sound snd = soundsToAdd[UnityEngine.Random.Range(0, soundsToAdd.Count)];
				if (!curList.Tracks.Contains(snd))
					curList.Tracks.Add(snd);
			}
			return curList;
		}
		
		public Playlist CreateRandomPlaylist() {
			Playlist curList = new Playlist();
			while (curList.Tracks.Count < sounds.Length) {
				// add sounds randomly
				Sound snd = sounds[UnityEngine.Random.Range(0, sounds.Length)];
				if (!curList.Tracks.Contains(snd))
					curList.Tracks.Add(snd);
			}
			return curList;
		}

		/// <summary>
		/// Sorts a copy so the group's own order stays as authored.
		/// </summary>
		public Sound[] GetSortedSoundsByName() {
			Sound[] arr = new Sound[sounds.Length];
			sounds.CopyTo(arr, 0);
			Array.Sort(arr);
			return arr;
		}
	}

	public SoundGroup[] soundGroups;

	/// <summary>
	/// Ordered Sounds with one current SoundObject. state records what should happen when that
	/// object reports it has finished, so faded stops and track changes complete later in
	/// OnTrackFinished.
	/// </summary>
	public class Playlist {
		public enum PlaylistState {
			None,
			Playing,
			Paused,
			Stopped,
			WaitingForStop,
			ChangingNextTrack,
			ChangingPrevTrack,
		}

		protected List<Sound> tracks;
		/// <summary>
		/// Set by ChangeTrack; Next plays it before falling back to the following index.
		/// </summary>
		protected Sound nextTrackToChange;
		protected SoundObject curPlaying;
		public bool Shuffling;
		protected PlaylistState state = PlaylistState.Stopped;
		public bool UseFading = true;
		public float FadingTime = 2.0f;
		public bool Repeat = true;

		public Playlist() {
			tracks = new List<Sound>();
		}

		public List<Sound> Tracks {
			get {
				return tracks;
			}
		}

		public PlaylistState State {
			get {
				return state;
			}
		}

		public SoundObject CurPlaying {
			get {
				return curPlaying;
			}
		}

		/// <summary>
		/// Resumes a paused track. Otherwise it starts from the first track, after reshuffling when
		/// Shuffling, and leaves state unchanged if that track fails to play.
		/// </summary>
		public void Play() {
			if (state == PlaylistState.Paused && CurPlaying != null) {
				CurPlaying.UnPause();
				state = PlaylistState.Playing;
				return;
			}
			if (tracks.Count > 0) {
				if (Shuffling)
					Shuffle();
				curPlaying = tracks[0].Play(UseFading, FadingTime);
				if (curPlaying != null)
					state = PlaylistState.Playing;
			}
		}

		public void Stop() {
			if (curPlaying != null) {
				if (UseFading) {
					// State is set before stopping because a source that has already stopped
					// finishes at once, and OnTrackFinished must then see WaitingForStop.
					state = PlaylistState.WaitingForStop;
					curPlaying.Stop(FadingTime);
				} else {
					curPlaying.Stop();
					state = PlaylistState.Stopped;
				}
			} else {
				state = PlaylistState.Stopped;
			}
		}

		public void Pause() {
			Pause(false);
		}

		/// <summary>
		/// Only acts while Playing; immediate uses a zero fade, which pauses the source on the
		/// spot.
		/// </summary>
		public void Pause(bool immediate) {
			if (CurPlaying != null && state == PlaylistState.Playing) {
				if (immediate) {
					CurPlaying.Pause(0f);
				} else {
					CurPlaying.Pause();
				}
				state = PlaylistState.Paused;
			}
		}

		public void Next() {
			if (state == PlaylistState.Playing && curPlaying != null) {
				// With fading, the current track fades out and OnTrackFinished calls Next again
				// under ChangingNextTrack. On that second call state is no longer Playing, so it
				// skips this branch and picks a track.
				if (UseFading) {
					curPlaying.Stop(FadingTime);
					state = PlaylistState.ChangingNextTrack;
					return;
				} else {
					curPlaying.Stop();
				}
			}
			if (nextTrackToChange != null) {
				curPlaying = nextTrackToChange.Play(UseFading, FadingTime);
				if (curPlaying != null) {
					state = PlaylistState.Playing;
					nextTrackToChange = null;
					return;
				}
			}
			// Tries each later track in order until one plays; for example, current index 2 of 5
			// tries 3, then 4.
			if (curPlaying != null && tracks.Contains(curPlaying.sound)) {
				// search all next tracks
				int curIndex = tracks.IndexOf(curPlaying.sound);
				for (int i = 1; curIndex + i < tracks.Count; i++) {
					Sound nextSnd = tracks[curIndex + i];
					curPlaying = nextSnd.Play(UseFading, FadingTime);
					if (curPlaying != null) {
						state = PlaylistState.Playing;
						return;
					}
				}
				// Past the end, Repeat restarts from the first track through Play, which also
				// reshuffles when Shuffling.
				if (Repeat)
					Play();
			} else {
				// When the current sound is not in the list, as after ChangePlaylist, Play starts
				// the new list even without Repeat.
				if (Repeat || (curPlaying != null && !tracks.Contains(curPlaying.sound)))
					Play();
			}
		}

		public void Prev() {
			if (state == PlaylistState.Playing && curPlaying != null) {
				if (UseFading) {
					curPlaying.Stop(FadingTime);
					state = PlaylistState.ChangingPrevTrack;
					return;
				} else {
					curPlaying.Stop();
				}
			}
			if (curPlaying != null && tracks.Contains(curPlaying.sound)) {
				// search all previous tracks
				int curIndex = tracks.IndexOf(curPlaying.sound);
				// Walks backwards from the current index. At the first track nothing new plays,
				// because there is no wrap-around.
				for (int i = 1; curIndex - i >= 0; i++) {
					Sound nextSnd = tracks[curIndex - i];
					curPlaying = nextSnd.Play(UseFading, FadingTime);
					if (curPlaying != null) {
						state = PlaylistState.Playing;
						break;
					}
				}
			}
		}

		public void AddPlaylist(Playlist list) {
		}

		/// <summary>
		/// Ignores sounds outside the list and the sound already playing. With fading, the chosen
		/// track starts only after the current one has faded out.
		/// </summary>
		public void ChangeTrack(Sound next) {
			if (tracks.Contains(next)) {
				if ((curPlaying != null && curPlaying.sound != next) || curPlaying == null) {
					nextTrackToChange = next;
					Next();
				}
			}
		}

		/// <summary>
		/// Copies the track references, Repeat and Shuffling. A paused track is stopped so it
		/// cannot resume. From Stopped the new list starts at its first track; otherwise Next ends
		/// the current track and then, because that track is usually absent from the new list,
		/// starts from the first.
		/// </summary>
		public void ChangePlaylist(Playlist list) {
			tracks.Clear();
			tracks.AddRange(list.Tracks);
			Repeat = list.Repeat;
			Shuffling = list.Shuffling;
			if (state == PlaylistState.Paused && curPlaying != null) {
				curPlaying.Stop();
				state = PlaylistState.Stopped;
			}
			if (state == PlaylistState.Stopped) {
				Play();
			} else {
				Next();
			}
		}

		/// <summary>
		/// True when every track of list is also here; an empty list gives true, since 0 equals 0.
		/// </summary>
		public bool ContainsPlaylist(Playlist list) {
			int count = 0;
			for (int i = 0; i < list.Tracks.Count;i++) {
				if (tracks.Contains(list.Tracks[i]))
					count++;
			}
			return count == list.Tracks.Count;
		}

		public bool IsPlaying(Playlist list) {
			if (curPlaying != null)
				return list.Tracks.Contains(curPlaying.sound);
			return false;
		}

		/// <summary>
		/// Builds a random permutation by redrawing indices until an unused track turns up, so the
		/// tracks must be distinct objects. A List obtained earlier through Tracks is left cleared,
		/// because the field now points to a new list.
		/// </summary>
		public void Shuffle() {
			List<Sound> shuffledTracks = new List<Sound>();
			int track = 0;
			while (shuffledTracks.Count < tracks.Count) {
				// add sounds randomly
				track = UnityEngine.Random.Range(0, tracks.Count);
				while (shuffledTracks.Contains(tracks[track])) {
					track = UnityEngine.Random.Range(0, tracks.Count);
				}
				if (!shuffledTracks.Contains(tracks[track]))
					shuffledTracks.Add(tracks[track]);
			}
			tracks.Clear();
			tracks = shuffledTracks;
		}

		/// <summary>
		/// WaitingForStop ends the stop. ChangingNextTrack and ChangingPrevTrack finish a faded
		/// track change. Playing means the track ended by itself: state is set to Stopped so that
		/// Next picks a track instead of fading the old one out.
		/// </summary>
		public void OnTrackFinished(SoundObject sender, Sound sound) {
			if (tracks.Contains(sound) || (curPlaying != null && curPlaying.sound == sound)) {
				if (state == PlaylistState.WaitingForStop) {
					curPlaying = null;
					state = PlaylistState.Stopped;
				} else if (state == PlaylistState.ChangingNextTrack) {
					Next();
				} else if (state == PlaylistState.ChangingPrevTrack) {
					Prev();
				} else if (state == PlaylistState.Playing) {
					state = PlaylistState.Stopped;
					Next();
				}
			}
		}
	}

	protected Playlist currentPlayList;
	[NonSerialized]
	public PlaylistContainer PlaylistContainer;
	[NonSerialized]
	public SceneToPlaylistLinker PlaylistsLinker;

	public Playlist CurrentPlayList {
		get { 
			return currentPlayList;
		}
		set { 
			currentPlayList = value;
		}
	}

	public void Awake() {
		Init();
	}

	/// <summary>
	/// Subscribes to level loads and restores every sound's list. It must finish this before
	/// PlaylistContainer.Init, which resolves sounds by group and name. The PlaylistContainer
	/// component must be on the same object.
	/// </summary>
	public override bool Init() {
		if (initialized)
			return true;
		LevelsManager.OnLevelLoaded += new LevelsManager.OnLevelLoadedDelegate(OnLevelLoaded);
		currentPlayList = new Playlist();
		for (int i = 0; i < soundGroups.Length; i++) {
			for (int j = 0; j < soundGroups[i].sounds.Length; j++) {
				soundGroups[i].sounds[j].OnDeserialized();
			}
		}
		PlaylistContainer = GetComponent<PlaylistContainer>();
		PlaylistContainer.Init(this);
		PlaylistsLinker = GetComponent<SceneToPlaylistLinker>();
		initialized = true;
		return true;
	}

	public void CleanUp() {
		for (int i = 0; i < soundGroups.Length; i++) {
			soundGroups[i].CleanUp();
		}
	}

	public SoundGroup GetGroup(string name) {
		for (int i = 0; i < soundGroups.Length; i++) {
			if (soundGroups[i].name == name) 
				return soundGroups[i];
		}
		return null;
	}

	public Sound GetSound(string groupName, string soundName) {
		SoundGroup group = GetGroup(groupName);
		if (group != null) {
			Sound sound = group.GetSound(soundName);
			if (sound != null) {
				return sound;
			}
		}
		return null;
	}

	public SoundObject PlaySoundInGroup(string groupName, string soundName, bool fade, float fadeTime) {
		SoundGroup group = GetGroup(groupName);
		if (group != null) {
			Sound sound = group.GetSound(soundName);
			if (sound != null) {
				return sound.Play(fade, fadeTime);
			}
			Debug.Log("Failed to play " + groupName + " " + soundName);
		}
		return null;
	}
	
	public SoundObject PlaySoundInGroup(string groupName, string soundName) {
		return PlaySoundInGroup(groupName, soundName, false, 0f);
	}

	/// <summary>
	/// Music volume is stored per sound; effect volume is the global listener volume, which music
	/// ignores because Play sets ignoreListenerVolume.
	/// </summary>
	public void SetVolume(SoundType stype, float volume) {
		switch (stype) {
			case SoundType.Music:
				for (int i = 0; i < soundGroups.Length; i++) {
					soundGroups[i].SetVolume(stype, volume);
				}
				break;
			case SoundType.SoundFX:
				AudioListener.volume = volume;
				break;
		}
	}

	public void EnableSound(SoundType stype, bool enable) {
		switch (stype) {
		case SoundType.Music:
			for (int i = 0; i < soundGroups.Length; i++) {
				soundGroups[i].Mute(!enable);
			}
			break;
		case SoundType.SoundFX:
			AudioListener.pause = !enable;
			break;
		}
	}

	/// <summary>
	/// Receives every finished sound; the current playlist filters out sounds that are not its own.
	/// </summary>
	public void OnSoundFinished(SoundObject sender, Sound sound) {
		currentPlayList.OnTrackFinished(sender, sound);
	}

	public Dictionary<string, List<string>> GetNames() {
		Dictionary<string, List<string>> res = new Dictionary<string, List<string>>();
		for (int i = 0; i < soundGroups.Length; i++) {
			List<string> list = new List<string>();
			for (int j = 0; j < soundGroups[i].sounds.Length; j++) {
				list.Add(soundGroups[i].sounds[j].name);
			}
			// For duplicate group names, only the first group's sound names are kept.
			if (!res.ContainsKey(soundGroups[i].name))
				res.Add(soundGroups[i].name, list);
		}
		return res;
	}

	/// <summary>
	/// Removes tracking entries for objects destroyed with the previous scene.
	/// </summary>
	private void OnLevelLoaded(LevelsManager.Level loadedLevel) {
		for (int i = 0; i < soundGroups.Length; i++) {
			soundGroups[i].CleanUp();
		}
	}

	private void OnDestroy() {
		LevelsManager.OnLevelLoaded -= new LevelsManager.OnLevelLoadedDelegate(OnLevelLoaded);
	}

	/// <summary>
	/// Plays snd over the current playlist track, which is paused over pauseFadeTime while the
	/// playlist state itself stays unchanged. OnAccentFinished resumes it, and the level-ending
	/// handler stops the accent when the level ends.
	/// </summary>
	public void PlayMusicInterruptive(Sound snd, bool fade, float fadeTime, float pauseFadeTime) {
		snd.OnSoundFinishedExternal += new SoundObject.SoundFinishedDelegate(OnAccentFinished);
		if (currentPlayList.CurPlaying != null) {
			currentPlayList.CurPlaying.Pause(pauseFadeTime);
		}
		SoundObject sObj = snd.Play(fade, fadeTime);
		LevelsManager.OnLevelStartEnding += () => {
			if (sObj != null) {
				if (fade) {
					sObj.Stop(fadeTime);
				} else {
					sObj.Stop();
				}
			}
		};
	}

	private void OnAccentFinished(SoundObject sender, Sound sound) {
		// Removal works because a new delegate with the same target and method compares equal to
		// the one added.
		sound.OnSoundFinishedExternal -= new SoundObject.SoundFinishedDelegate(OnAccentFinished);
		if (currentPlayList.CurPlaying != null)
			currentPlayList.CurPlaying.UnPause();
	}

	/// <summary>
	/// Plays the first track of the reshuffled "Emotional" playlist without a fade, fading the
	/// current track into pause over 0.5 seconds.
	/// </summary>
	public void PlayAccentMusic() {
		Playlist list = PlaylistContainer.GetPlaylist("Emotional");
		list.Shuffle();
		PlayMusicInterruptive(list.Tracks[0], false, 0f, 0.5f);
	}

}
