/*
 * Binds the music-volume bar to the settings, mapping a volume of 0 to 1 onto slider positions 0
 * to 100.
 */
using UnityEngine;

public class MainMenuMusicSliderBarReceiver : MainMenuSliderBarReceiver {
	
	public override void Init ()
	{
		float value = GlobalsBridge.Instance.Settings.musicVolume;
		// The cast truncates, so a volume of 0.755 gives position 75.
		int position = (int)(value * 100);
		slider.SetPosition(position, true);
		base.Init ();
	}
	
	public override void OnPositionChanged (int pos)
	{
		base.OnPositionChanged (pos);
		// Position 40 sets the music volume to 0.4 in both the audio manager and the settings.
		GlobalsBridge.Instance.AudioManager.SetVolume(AudioManager.SoundType.Music, (float)pos/ 100.0f);
		GlobalsBridge.Instance.Settings.musicVolume = (float)pos/ 100.0f;
	}
	
}
