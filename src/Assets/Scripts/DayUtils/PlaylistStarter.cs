/*
 * On scene start, switches the current playlist to the named one, unless that playlist is missing
 * or the current track already belongs to it, so shared music carries on.
 */
using UnityEngine;

public class PlaylistStarter : MonoBehaviour {

	public string playlistName = "Intro";

	private void Start() {
		AudioManager.Playlist list = GlobalsBridge.Instance.AudioManager.PlaylistContainer.GetPlaylist(playlistName);
		if (list != null && !GlobalsBridge.Instance.AudioManager.CurrentPlayList.IsPlaying(list))
			GlobalsBridge.Instance.AudioManager.CurrentPlayList.ChangePlaylist(list);
	}

}
