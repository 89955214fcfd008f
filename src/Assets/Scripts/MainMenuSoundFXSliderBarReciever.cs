/*
 * Works like the music bar but for the sound effects volume, mapping a settings value of 0 to 1
 * onto slider positions 0 to 100 and back.
 */
using UnityEngine;

public class MainMenuSoundFXSliderBarReciever : MainMenuSliderBarReceiver {
	
	public override void Init ()
	{
		float value = GlobalsBridge.Instance.Settings.soundVolume;
		int position = (int)(value * 100);
		slider.SetPosition(position, true);
		base.Init ();
	}
	
	public override void OnPositionChanged (int pos)
	{
		base.OnPositionChanged (pos);
		// Position 75 sets the sound effects volume to 0.75 in both the audio manager and the
		// settings.
		GlobalsBridge.Instance.AudioManager.SetVolume(AudioManager.SoundType.SoundFX, (float)pos/ 100.0f);
		GlobalsBridge.Instance.Settings.soundVolume = (float)pos/ 100.0f;
	}
	
}
