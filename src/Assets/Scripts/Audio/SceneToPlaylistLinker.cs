/*
 * Maps level IDs to playlist names through an inspector-set array. The first matching link wins,
 * and a missing ID gives an empty string from GetPlaylist and null from GetLink.
 */
using UnityEngine;

public class SceneToPlaylistLinker : MonoBehaviour {

	[System.Serializable]
	public class MusicLink {
		public int levelID;
		public string playlist;
		public string levelPath;

		public MusicLink(int levid, string path,string playlistName) {
			levelID = levid;
			levelPath = path;
			playlist = playlistName;
		}
	}

	public MusicLink[] links;

	public string GetPlaylist(int levelID) {
		for (int i = 0; i < links.Length; i++) {
			if (links[i].levelID == levelID) {
				return links[i].playlist;
			}
		}
		return string.Empty;
	}

	public MusicLink GetLink(int levelID) {
		for (int i = 0; i < links.Length; i++) {
			if (links[i].levelID == levelID) {
				return links[i];
			}
		}
		return null;
	}
}
