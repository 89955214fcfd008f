// Stand-in for Unity's UnityEngine: AudioSource, AudioClip, AudioListener (nothing is heard; play time runs on Time.time and stops at the clip's end).
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }

		public float length
		{
			get { return frequency > 0 ? (float)samples / frequency : 0f; }
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.samples = Math.Max(0, lengthSamples);
			clip.channels = channels;
			clip.frequency = frequency;
			return clip;
		}
	}

	public class AudioListener : Behaviour
	{
		static bool paused;
		static float pauseStart;
		static float pausedTotal;

		public static float volume = 1f;

		// While paused, every source's play time stands still.
		public static bool pause
		{
			get { return paused; }
			set
			{
				if (value == paused)
					return;
				if (value)
					pauseStart = Time.time;
				else
					pausedTotal += Time.time - pauseStart;
				paused = value;
			}
		}

		internal static float Clock
		{
			get { return (paused ? pauseStart : Time.time) - pausedTotal; }
		}
	}

	public class AudioSource : Behaviour
	{
		bool playing;
		bool paused;
		float startClock;
		float pausedTime;

		public AudioClip clip;
		public float volume = 1f;
		float pitchValue = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public bool ignoreListenerVolume;
		public int priority = 128;

		internal override void OnEngineAdded()
		{
			base.OnEngineAdded();
			// The clip starts at the end of the next engine frame, not on awake as in Unity, so
			// isPlaying reads false until then.
			EngineFrameHook.Next(this, delegate
			{
				if (playOnAwake && clip != null && enabled && gameObject.activeInHierarchy && !playing)
					Play();
			});
		}

		// Changing the pitch keeps the current play position.
		public float pitch
		{
			get { return pitchValue; }
			set
			{
				float e = Elapsed;
				pitchValue = value;
				if (!paused)
					startClock = AudioListener.Clock - e / Rate;
			}
		}

		float Rate
		{
			// A negative pitch plays forward at its absolute rate; in Unity it plays the clip
			// backward.
			get { return Math.Max(Math.Abs(pitchValue), 1e-6f); }
		}

		float Length
		{
			get { return clip != null ? clip.length : 0f; }
		}

		float Elapsed
		{
			get { return paused ? pausedTime : (AudioListener.Clock - startClock) * Rate; }
		}

		// Playing until the clip's length has passed, unless it loops.
		public bool isPlaying
		{
			get
			{
				if (playing && !paused && !loop && Elapsed >= Length)
					playing = false;
				return playing && !paused;
			}
		}

		public float time
		{
			get
			{
				if (!isPlaying && !paused)
					return 0f;
				float e = Elapsed;
				return loop && Length > 0f ? e % Length : Math.Min(e, Length);
			}
			set
			{
				float t = Mathf.Clamp(value, 0f, Length);
				if (paused)
					pausedTime = t;
				else
					startClock = AudioListener.Clock - t / Rate;
			}
		}

		// Play resumes a paused source, otherwise starts the clip from the beginning.
		public void Play()
		{
			if (clip == null)
				return;
			float from = paused ? pausedTime : 0f;
			paused = false;
			playing = true;
			startClock = AudioListener.Clock - from / Rate;
		}

		public void Pause()
		{
			if (!isPlaying)
				return;
			pausedTime = Elapsed;
			paused = true;
		}

		public void Stop()
		{
			playing = false;
			paused = false;
			pausedTime = 0f;
		}
	}
}
