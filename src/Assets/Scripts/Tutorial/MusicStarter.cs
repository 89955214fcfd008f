/*
 * Switches the current playlist to the sound named by soundGroup and soundName when the object
 * starts.
 */
using UnityEngine;

public class MusicStarter : MonoBehaviour
{
	public string soundGroup;
	public string soundName;
	
	// Use this for initialization
	void Start () 
	{
		GlobalsBridge.Instance.AudioManager.CurrentPlayList.ChangeTrack(GlobalsBridge.Instance.AudioManager.GetSound(soundGroup, soundName));
	}
}
