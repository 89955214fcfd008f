// Stand-in for Unity's UnityEngine: Time, advanced by the host's frames.
namespace UnityEngine
{
	public static class Time
	{
		static float scale = 1f;
		internal static bool inFixedStep;
		static float frameDelta;

		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;

		public static float deltaTime
		{
			get { return inFixedStep ? fixedDeltaTime : frameDelta; }
		}

		public static float timeScale
		{
			get { return scale; }
			set { scale = value < 0f ? 0f : value; }
		}

		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			// Unity reads the wall clock for this value, but here real time moves only by the
			// host's frame steps.
			realtimeSinceStartup += dt;
			frameDelta = System.Math.Min(dt, maximumDeltaTime) * scale;
			time += frameDelta;
			frameCount++;
		}

		internal static void ResetClock()
		{
			scale = 1f;
			time = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = frameDelta = 0f;
			frameCount = 0;
			fixedDeltaTime = 0.02f;
		}
	}
}
