// Stand-in for Unity's UnityEngine: ParticleSystem and the legacy ParticleEmitter (particles are counted over time, none are drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Live particles as their death times on a simulation clock.
	internal class ParticlePool
	{
		public readonly Component owner;
		readonly List<float> deaths = new List<float>();
		float carry;

		public ParticlePool(Component owner)
		{
			this.owner = owner;
		}

		// A copy of a component (Instantiate) that still holds the original's pool gets a pool of its own.
		public static ParticlePool For(Component owner, ParticlePool pool)
		{
			return pool != null && ReferenceEquals(pool.owner, owner) ? pool : new ParticlePool(owner);
		}

		public int Alive(float now)
		{
			deaths.RemoveAll(d => d <= now);
			return deaths.Count;
		}

		// Emits rate per second over [from, to), births spread evenly.
		public void Stream(float rate, float from, float to, float lifetime, int max)
		{
			carry += rate * (to - from);
			int n = (int)carry;
			carry -= n;
			for (int i = 0; i < n && deaths.Count < max; i++)
				deaths.Add(from + (to - from) * (i + 1) / n + lifetime);
		}

		public void Clear()
		{
			deaths.Clear();
			carry = 0f;
		}
	}

	public class ParticleSystem : Component
	{
		ParticlePool pool;
		bool playing;
		bool paused;
		float clock;
		float cycle;
		float lastSync;

		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		bool emission = true;
		float rate = 10f;
		public float startLifetime = 5f;
		public Color startColor = Color.white;
		public float playbackSpeed = 1f;
		public int maxParticles = 1000;

		public float emissionRate
		{
			get { return rate; }
			set { Sync(); rate = value; }
		}

		internal override void OnEngineAdded()
		{
			base.OnEngineAdded();
			lastSync = Time.time;
			EngineFrameHook.Next(this, delegate
			{
				if (playOnAwake && gameObject.activeInHierarchy && !playing)
					PlaySelf();
			});
		}

		void Sync()
		{
			pool = ParticlePool.For(this, pool);
			float now = Time.time;
			float dt = now - lastSync;
			lastSync = now;
			// Time passes for the system even while its object is inactive; Unity does not
			// simulate particle systems on inactive objects.
			if (!paused && dt > 0f)
				Advance(dt * playbackSpeed);
		}

		void Advance(float step)
		{
			if (playing && emission)
			{
				float end = loop ? cycle + step : Math.Min(cycle + step, duration);
				if (end > cycle)
					pool.Stream(rate, clock, clock + (end - cycle), startLifetime, maxParticles);
			}
			clock += step;
			cycle += step;
		}

		// Playing until its duration has passed and its particles have died, unless it loops.
		public bool isPlaying
		{
			get
			{
				Sync();
				if (playing && !loop && cycle >= duration && pool.Alive(clock) == 0)
					playing = false;
				return playing && !paused;
			}
		}

		public int particleCount
		{
			get
			{
				Sync();
				return pool.Alive(clock);
			}
		}

		List<ParticleSystem> Targets(bool withChildren)
		{
			if (!withChildren)
				return new List<ParticleSystem> { this };
			List<ParticleSystem> list = new List<ParticleSystem>(GetComponentsInChildren<ParticleSystem>());
			if (!list.Contains(this))
				list.Insert(0, this);
			return list;
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Targets(withChildren))
				ps.PlaySelf();
		}

		// A paused system resumes; a stopped or finished one starts a new cycle.
		void PlaySelf()
		{
			Sync();
			if (!paused && !(playing && (loop || cycle < duration)))
				cycle = 0f;
			paused = false;
			playing = true;
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem ps in Targets(withChildren))
			{
				ps.Sync();
				ps.playing = false;
				ps.paused = false;
			}
		}

		public void Clear()
		{
			Clear(true);
		}

		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem ps in Targets(withChildren))
			{
				ps.Sync();
				ps.pool.Clear();
			}
		}

		// Fast-forwards by t seconds and leaves the system paused there.
		public void Simulate(float t)
		{
			Simulate(t, true, true);
		}

		public void Simulate(float t, bool withChildren, bool restart)
		{
			foreach (ParticleSystem ps in Targets(withChildren))
			{
				ps.Sync();
				if (restart)
				{
					ps.pool.Clear();
					ps.cycle = 0f;
				}
				ps.playing = true;
				ps.paused = false;
				ps.Advance(Math.Max(0f, t));
				ps.paused = true;
			}
		}
	}

	public class ParticleEmitter : Component
	{
		ParticlePool pool;
		float lastSync;

		bool emitting = true;
		float minRate = 50f;
		float maxRate = 50f;

		public bool enabled = true;
		public Vector3 localVelocity;
		public Vector3 rndVelocity;
		public float minEnergy = 3f;
		public float maxEnergy = 3f;

		internal override void OnEngineAdded()
		{
			base.OnEngineAdded();
			lastSync = Time.time;
		}

		public bool emit
		{
			get { return emitting; }
			set { Sync(); emitting = value; }
		}

		public float minEmission
		{
			get { return minRate; }
			set { Sync(); minRate = value; }
		}

		public float maxEmission
		{
			get { return maxRate; }
			set { Sync(); maxRate = value; }
		}

		float Energy
		{
			get { return (minEnergy + maxEnergy) * 0.5f; }
		}

		void Sync()
		{
			pool = ParticlePool.For(this, pool);
			float now = Time.time;
			if (enabled && emitting && now > lastSync)
				pool.Stream((minRate + maxRate) * 0.5f, lastSync, now, Energy, 16000);
			lastSync = now;
		}

		public void ClearParticles()
		{
			Sync();
			pool.Clear();
		}
	}
}
