/*
 * Takes a copy of the global settings whenever its window is shown. LoadSettings can then restore
 * the music and sound enabled flags and volumes from that copy and apply them.
 */
using UnityEngine;

public class MainMenuSettingsSaver : MonoBehaviour 
{
	protected Settings 		settings;
	
	void Start () {
		
	}
	
	void OnShowWindow(){
		SaveSettings();
	}
	
	public void SaveSettings(){
		settings = null;
		settings = (Settings)GlobalsBridge.Instance.Settings.Clone();
	}
	
	/// <summary>
	/// Needs a prior SaveSettings call; without a snapshot, settings is null.
	/// </summary>
	public void LoadSettings(){
		GlobalsBridge.Instance.Settings.musicEnabled	= settings.musicEnabled;
		GlobalsBridge.Instance.Settings.musicVolume		= settings.musicVolume;
		GlobalsBridge.Instance.Settings.soundEnabled	= settings.soundEnabled;
		GlobalsBridge.Instance.Settings.soundVolume		= settings.soundVolume;
		GlobalsBridge.Instance.Settings.Apply();
	}
	
}
