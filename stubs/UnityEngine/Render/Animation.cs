// Stand-in for Unity's UnityEngine: legacy Animation, AnimationState, AnimationClip, WrapMode (clip times run on Time.time; no pose is sampled).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public class AnimationClip : Object
	{
		// Unity computes the length from the curves; here whoever builds the clip sets it.
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public class AnimationState
	{
		internal Animation owner;
		internal bool playing;
		internal float t;
		float spd = 1f;

		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			this.owner = owner;
			this.clip = clip;
			this.name = name;
			wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
		}

		public AnimationClip clip { get; private set; }
		public string name { get; set; }
		public int layer { get; set; }
		public float weight { get; set; }
		public WrapMode wrapMode { get; set; }

		public float length
		{
			get { return clip != null ? clip.length : 0f; }
		}

		public float speed
		{
			get { return spd; }
			set { owner.Sync(); spd = value; }
		}

		public float time
		{
			get { owner.Sync(); return t; }
			set { owner.Sync(); t = value; }
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		public float normalizedSpeed
		{
			get { return length > 0f ? speed / length : 0f; }
			set { speed = value * length; }
		}

		internal object MemberwiseCopy()
		{
			return MemberwiseClone();
		}

		internal WrapMode EffectiveWrap
		{
			get { return wrapMode != WrapMode.Default ? wrapMode : owner.wrapMode; }
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> states = new List<AnimationState>();
		List<AnimationState> queue = new List<AnimationState>();
		AnimationClip defaultClip;
		WrapMode wrap;
		float lastSync;

		public bool playAutomatically = true;

		public AnimationClip clip
		{
			get { return defaultClip; }
			set
			{
				defaultClip = value;
				if (value != null && this[value.name] == null)
					AddClip(value, value.name);
			}
		}

		// Setting the component's wrap mode sets it for every clip state too.
		public WrapMode wrapMode
		{
			get { return wrap; }
			set
			{
				wrap = value;
				Adopt();
				foreach (AnimationState s in states)
					s.wrapMode = value;
			}
		}

		internal override void OnEngineAdded()
		{
			base.OnEngineAdded();
			lastSync = Time.time;
			EngineFrameHook.Next(this, delegate
			{
				if (playAutomatically && enabled && defaultClip != null && gameObject.activeInHierarchy && !isPlaying)
					Play();
			});
		}

		public AnimationState this[string name]
		{
			get
			{
				Sync();
				return Find(name);
			}
		}

		AnimationState Find(string name)
		{
			Adopt();
			foreach (AnimationState s in states)
				if (s.name == name)
					return s;
			return null;
		}

		public IEnumerator GetEnumerator()
		{
			Sync();
			return new List<AnimationState>(states).GetEnumerator();
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			Adopt();
			AnimationState old = Find(newName);
			if (old != null)
				states.Remove(old);
			states.Add(new AnimationState(this, clip, newName));
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = Find(name);
			return s != null ? s.clip : null;
		}

		public bool isPlaying
		{
			get
			{
				Sync();
				foreach (AnimationState s in states)
					if (s.playing)
						return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			Sync();
			AnimationState s = Find(name);
			return s != null && s.playing;
		}

		public bool Play()
		{
			return defaultClip != null && Play(defaultClip.name);
		}

		// Plays the named clip and stops the others of its layer; a clip already playing is not rewound.
		public bool Play(string animation)
		{
			Sync();
			AnimationState s = Find(animation);
			if (s == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			Start(s);
			return true;
		}

		void Start(AnimationState s)
		{
			foreach (AnimationState other in states)
				if (other != s && other.layer == s.layer && other.playing)
				{
					other.playing = false;
					other.t = 0f;
					other.weight = 0f;
				}
			s.playing = true;
			s.weight = 1f;
		}

		// No blending is computed here: the fade ends at once.
		public void CrossFade(string animation)
		{
			CrossFade(animation, 0.3f);
		}

		public void CrossFade(string animation, float fadeLength)
		{
			// fadeLength is not read.
			Play(animation);
		}

		// Starts the clip once everything playing now has finished.
		public AnimationState PlayQueued(string animation)
		{
			Sync();
			AnimationState s = Find(animation);
			if (s == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be queued because it couldn't be found!");
				return null;
			}
			if (!isPlaying)
				Start(s);
			else
				queue.Add(s);
			// This is the clip's own state, not a separate copy; Unity's PlayQueued makes and
			// returns a queued copy of the state.
			return s;
		}

		public void Stop()
		{
			Sync();
			queue.Clear();
			foreach (AnimationState s in states)
			{
				s.playing = false;
				s.t = 0f;
			}
		}

		public void Stop(string name)
		{
			Sync();
			AnimationState s = Find(name);
			if (s != null)
			{
				s.playing = false;
				s.t = 0f;
			}
		}

		public void Rewind()
		{
			Sync();
			foreach (AnimationState s in states)
				s.t = 0f;
		}

		// A copy of this component (Instantiate) may still hold the original's states: it takes copies of its own.
		void Adopt()
		{
			if (states.Count == 0 || ReferenceEquals(states[0].owner, this))
				return;
			List<AnimationState> mine = new List<AnimationState>();
			foreach (AnimationState s in states)
			{
				AnimationState c = (AnimationState)s.MemberwiseCopy();
				c.owner = this;
				mine.Add(c);
			}
			List<AnimationState> queued = new List<AnimationState>();
			foreach (AnimationState s in queue)
				if (states.Contains(s))
					queued.Add(mine[states.IndexOf(s)]);
			states = mine;
			queue = queued;
		}

		// Brings every playing clip up to Time.time: clips that do not loop stop (and rewind) at their end.
		internal void Sync()
		{
			Adopt();
			// Time passes for playing clips whether or not the component is enabled or its object
			// active; in Unity a disabled Animation does not advance its states.
			float now = Time.time;
			float dt = now - lastSync;
			lastSync = now;
			while (dt > 0f)
			{
				float rest = 0f;
				bool any = false;
				foreach (AnimationState s in states)
				{
					if (!s.playing)
						continue;
					s.t += dt * s.speed;
					WrapMode w = s.EffectiveWrap;
					if ((w == WrapMode.Once || w == WrapMode.Default) && s.speed != 0f)
					{
						float over = s.speed > 0f ? s.t - s.length : -s.t;
						if (over >= 0f)
						{
							s.playing = false;
							s.t = 0f;
							rest = Math.Max(rest, Math.Min(dt, over / Math.Abs(s.speed)));
							continue;
						}
					}
					any = true;
				}
				if (any || queue.Count == 0)
					break;
				AnimationState next = queue[0];
				queue.RemoveAt(0);
				Start(next);
				dt = rest;
			}
		}
	}

	// Runs an action once at the end of the next engine frame, if the component still exists then.
	internal static class EngineFrameHook
	{
		public static void Next(Component owner, Action action)
		{
			Action handler = null;
			handler = delegate
			{
				EngineHost.OnEngineFrame -= handler;
				if (owner != null)
					action();
			};
			EngineHost.OnEngineFrame += handler;
		}
	}
}
