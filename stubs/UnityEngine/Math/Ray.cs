// Stand-in for Unity's UnityEngine: Ray (origin and unit direction).
using System;

namespace UnityEngine
{
	public struct Ray
	{
		Vector3 start;
		Vector3 heading;

		public Ray(Vector3 origin, Vector3 direction)
		{
			start = origin;
			heading = direction.normalized;
		}

		public Vector3 origin { get { return start; } set { start = value; } }
		/// <summary>
		/// Direction has no setter here, unlike Unity's Ray, whose setter stores the normalized
		/// value.
		/// </summary>
		public Vector3 direction { get { return heading; } }

		public Vector3 GetPoint(float distance)
		{
			return start + heading * distance;
		}
	}
}
