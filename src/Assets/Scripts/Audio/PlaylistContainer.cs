/*
 * Turns inspector-edited playlists, which are lists of group and sound names, into
 * AudioManager.Playlist objects during Init. Playlists stays index-aligned with PlaylistsData, so
 * a name found at index i returns Playlists[i]. The name "Current" maps to the manager's live
 * playlist.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlaylistContainer : MonoBehaviour {
	
	[Serializable]
	public class Sound {
		public string Name = string.Empty;
		public string Group = string.Empty;
	}
	
	[Serializable]
	public class Playlist {
		public bool Shuffle;
		public string Name = string.Empty;
		public List<Sound> Tracks = new List<Sound>();
		public bool Loop = true;
	}
	
	public List<Playlist> PlaylistsData;
	[NonSerialized]
	public AudioManager.Playlist[] Playlists;
	[NonSerialized]
	protected AudioManager audioMgr;

	public void Init(AudioManager mgr) {
		audioMgr = mgr;
		Playlists = new AudioManager.Playlist[PlaylistsData.Count];
		for (int i = 0; i < PlaylistsData.Count; i++) {
			Playlists[i] = new AudioManager.Playlist();
			Playlists[i].Repeat = PlaylistsData[i].Loop;
			Playlists[i].Shuffling = PlaylistsData[i].Shuffle;
			for (int j = 0; j < PlaylistsData[i].Tracks.Count; j++) {
				// GetSound returns null for an unknown group or name, and that null is still added
				// as a track.
				Playlists[i].Tracks.Add(mgr.GetSound(PlaylistsData[i].Tracks[j].Group, PlaylistsData[i].Tracks[j].Name));
			}
		}
	}

	public AudioManager.Playlist GetPlaylist(string pname) {
		if (pname == "Current") {
			return audioMgr.CurrentPlayList;
		}
		for (int i = 0; i < PlaylistsData.Count; i++) {
			if (PlaylistsData[i].Name == pname)
				return Playlists[i];
		}
		return null;
	}

	public string[] GetPlaylists() {
		string[] res = new string[PlaylistsData.Count];
		for (int i = 0; i < PlaylistsData.Count; i++) {
			res[i] = PlaylistsData[i].Name;
		}
		return res;
	}

	/// <summary>
	/// Frames the names with "None" first and "Current" last; for example, playlists A and B give
	/// ["None","A","B","Current"].
	/// </summary>
	public string[] GetPlaylistsNone() {
		string[] res = new string[PlaylistsData.Count + 2];
		res[0] = "None";
		for (int i = 1; i < PlaylistsData.Count + 1; i++) {
			res[i] = PlaylistsData[i - 1].Name;
		}
		res[res.Length - 1] = "Current";
		return res;
	}

}
