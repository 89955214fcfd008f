/*
 * Drives one playing AudioSource through fade-in, playback, fade-out and pause, using iTween
 * volume tweens and Invoke timers, and raises SoundFinished once the source is stopped. For a
 * non-looping clip, a timer schedules the fade-out so that it ends with the clip. Sound.Play sets
 * the fields and starts the source before calling Init.
 */
using UnityEngine;

public class SoundObject : MonoBehaviour {

	public AudioManager.Sound sound;
	public AudioManager.SoundState curState = AudioManager.SoundState.None;
	public AudioManager.SoundState nextState = AudioManager.SoundState.None;
	public float fadeTime = 3.0f;
	public float toVolume = 1.0f;
	public bool useFading = false;
	protected float delay = 0;
	protected float fTime = 0;
	protected Coroutine curCoroutine;
	public delegate void SoundFinishedDelegate(SoundObject sender, AudioManager.Sound sound);
	public event SoundFinishedDelegate SoundFinished;

	public void Init() {
		Init(fadeTime);
	}

	/// <summary>
	/// timeOffset is the playback position used to size the fade. Without fading, a non-looping
	/// clip schedules Stop for its remaining time.
	/// </summary>
	public void Init(float timeOffset) {
		if (useFading && fadeTime > 0) {
			CalcFadingTime(timeOffset);
			FadeIn();
		} else {
			curState = AudioManager.SoundState.Playing;
			if (!sound.loop) {
				Invoke("Stop", audio.clip.length - audio.time);
			}
		}
	}

	/// <summary>
	/// For a 10-second clip with a 2-second fade at position 3, delay is 5 and fTime is 2. At
	/// position 9, delay would be -1, so delay becomes 0 and the fade shrinks to 1.
	/// </summary>
	private void CalcFadingTime(float delta) {
		fTime = fadeTime;
		delay = audio.clip.length - fadeTime - delta;
		if (delay < 0) {
			delay = 0;
			fTime = audio.clip.length - delta;
			if (fTime < 0)
				fTime = 0;
		}
	}

	public void FadeIn() {
		if (audio != null && audio.isPlaying && fadeTime > 0) {
			if (curState == AudioManager.SoundState.None ||
			    curState == AudioManager.SoundState.Paused) {
				iTween.AudioTo(gameObject, iTween.Hash("audiosource", audio, "volume",
			                                       toVolume, "time", fadeTime, 
			                                       "oncomplete", "OnFadeInComplete"));
				curState = AudioManager.SoundState.FadeIn;
				nextState = AudioManager.SoundState.Playing;
			}
		}
	}

	/// <summary>
	/// A playing source with fTime above 0 fades out. One that has already stopped completes at
	/// once and raises SoundFinished. A playing source with fTime of 0 is left as it is.
	/// </summary>
	public void FadeOut(bool pause) {
		if (audio != null && audio.isPlaying && fTime > 0) {
			iTween.Stop(gameObject);
			if (curState == AudioManager.SoundState.FadeIn ||
			    curState == AudioManager.SoundState.FadeOut ||
			    curState == AudioManager.SoundState.Playing) {
				StartCoroutine(FadeOutCoroutine(pause));
			}
		} else if (audio != null && !audio.isPlaying) {
			curState = AudioManager.SoundState.FadeOut;
			nextState = AudioManager.SoundState.None;
			OnFadeOutComplete(false);
		}
	}

	public void FadeOut() {
		FadeOut(false);
	}

	/// <summary>
	/// Pending FadeOut and Stop timers are cancelled so they cannot fire during this fade.
	/// </summary>
	private System.Collections.IEnumerator FadeOutCoroutine(bool pause) {
		yield return new WaitForEndOfFrame();
		iTween.AudioTo(gameObject, iTween.Hash("audiosource", audio, "volume",
		                                       0, "time", fTime, 
		                                       "oncomplete", "OnFadeOutComplete",
		                                       "oncompleteparams", pause));
		curState = AudioManager.SoundState.FadeOut;
		if (pause)
			nextState = AudioManager.SoundState.Paused;
		else {
			nextState = AudioManager.SoundState.None;
		}
		CancelInvoke("FadeOut");
		CancelInvoke("Stop");
	}

	/// <summary>
	/// For non-looping clips, the fade-out timer is recomputed from the current position; when no
	/// time is left before the fade, the clip stops at once.
	/// </summary>
	private void OnFadeInComplete() {
		if (nextState == AudioManager.SoundState.Playing) {
			if (!sound.loop) {
				CalcFadingTime(audio.time);
				CancelInvoke("FadeOut");
				if (delay > 0) {
					Invoke("FadeOut", delay);
				} else {
					Stop(0.0f);
				}
			}
			curState = AudioManager.SoundState.Playing;
			nextState = AudioManager.SoundState.FadeOut;
		} else if (nextState == AudioManager.SoundState.FadeOut) {
			curState = AudioManager.SoundState.Playing;
			FadeOut(false);
		}
	}

	/// <summary>
	/// A pause keeps the object and waits for UnPause; a full fade-out stops the source and raises
	/// SoundFinished.
	/// </summary>
	private void OnFadeOutComplete(bool pause) {
		if (pause) {
			audio.Pause();
			curState = AudioManager.SoundState.Paused;
			nextState = AudioManager.SoundState.FadeIn;
			CancelInvoke("Stop");
		} else {
			audio.Stop();
			curState = AudioManager.SoundState.None;
			nextState = AudioManager.SoundState.None;
			if (SoundFinished != null)
				SoundFinished(this, this.sound);
		}
	}

	public void Stop() {
		if (!useFading) {
			audio.Stop();
			if (SoundFinished != null)
				SoundFinished(this, this.sound);
		} else {
			Stop(fadeTime);
		}
	}

	/// <summary>
	/// A zero time stops at once; otherwise the object switches to fading with the given time.
	/// </summary>
	public void Stop(float fadingTime) {
		if (fadingTime == 0f) {
			audio.Stop();
			if (SoundFinished != null)
				SoundFinished(this, this.sound);
		} else {
			useFading = true;
			fadeTime = fadingTime;
			CalcFadingTime(audio.time);
			FadeOut();
		}
	}

	/// <summary>
	/// Cancels the end-of-clip timer, because the clip's remaining time no longer counts down while
	/// paused.
	/// </summary>
	protected void PauseImmediate() {
		audio.Pause();
		CancelInvoke("Stop");
		curState = AudioManager.SoundState.Paused;
		nextState = AudioManager.SoundState.FadeIn;
	}

	public void Pause() {
		if (!useFading) {
			PauseImmediate();
		} else {
			Pause(fadeTime);
		}
	}
	
	public void Pause(float fadingTime) {
		if (fadingTime == 0f) {
			PauseImmediate();
		} else {
			useFading = true;
			fadeTime = fadingTime;
			CalcFadingTime(audio.time);
			FadeOut(true);
		}
	}

	/// <summary>
	/// Reruns Init from the current position, so the fade-in and end timers are recomputed from
	/// where playback paused.
	/// </summary>
	public void UnPause() {
		audio.Play();
		Init(audio.time);
	}

	private void OnDestroy() {
		sound = null;
	}

}
