// Stand-in for Unity's UnityEngine: Random (seedable pseudo-random numbers).
using System;

namespace UnityEngine
{
	public static class Random
	{
		static int seedValue = Environment.TickCount;
		/// <summary>
		/// One seed gives other sequences here than in Unity.
		/// </summary>
		static System.Random generator = new System.Random(seedValue);

		public static int seed
		{
			get { return seedValue; }
			set
			{
				seedValue = value;
				generator = new System.Random(value);
			}
		}

		// 0..1 inclusive.
		public static float value
		{
			get { return (float)(generator.Next() / (double)(int.MaxValue - 1)); }
		}

		// min inclusive, max inclusive.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// min inclusive, max exclusive (returns min when they are equal).
		public static int Range(int min, int max)
		{
			if (min == max)
				return min;
			if (min < max)
				return (int)(min + (long)(generator.NextDouble() * ((long)max - min)));
			return (int)(min - (long)(generator.NextDouble() * ((long)min - max)));
		}
	}
}
