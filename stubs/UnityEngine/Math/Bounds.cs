// Stand-in for Unity's UnityEngine: Bounds (axis-aligned box by center and extents).
using System;

namespace UnityEngine
{
	public struct Bounds : IEquatable<Bounds>
	{
		Vector3 centerPoint;
		Vector3 halfSize;

		public Bounds(Vector3 center, Vector3 size)
		{
			centerPoint = center;
			halfSize = size * 0.5f;
		}

		/// <summary>
		/// center, size and extents are read-only in this stub, and min and max can change only
		/// through SetMinMax or Encapsulate; Unity's Bounds has setters for all five.
		/// </summary>
		public Vector3 center { get { return centerPoint; } }
		public Vector3 size { get { return halfSize * 2f; } }
		public Vector3 extents { get { return halfSize; } }
		public Vector3 min { get { return centerPoint - halfSize; } }
		public Vector3 max { get { return centerPoint + halfSize; } }

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			halfSize = (max - min) * 0.5f;
			centerPoint = min + halfSize;
		}

		public void Encapsulate(Vector3 point)
		{
			SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
		}

		public bool Contains(Vector3 point)
		{
			Vector3 a0 = min, a1 = max;
			return point.x >= a0.x && point.x <= a1.x && point.y >= a0.y && point.y <= a1.y && point.z >= a0.z && point.z <= a1.z;
		}

		public bool IntersectRay(Ray ray)
		{
			float distance;
			return IntersectRay(ray, out distance);
		}

		// Slab test; distance is where the ray enters the box (negative when it starts inside).
		public bool IntersectRay(Ray ray, out float distance)
		{
			Vector3 o = ray.origin, d = ray.direction, b0 = min, b1 = max;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1E-12f)
				{
					if (o[i] < b0[i] || o[i] > b1[i])
					{
						distance = 0f;
						return false;
					}
					continue;
				}
				float t1 = (b0[i] - o[i]) / d[i];
				float t2 = (b1[i] - o[i]) / d[i];
				if (t1 > t2)
				{
					float t = t1;
					t1 = t2;
					t2 = t;
				}
				tmin = Math.Max(tmin, t1);
				tmax = Math.Min(tmax, t2);
			}
			if (tmax < tmin || tmax < 0f)
			{
				distance = 0f;
				return false;
			}
			distance = float.IsNegativeInfinity(tmin) ? 0f : tmin;
			return true;
		}

		public static bool operator ==(Bounds a, Bounds b) { return a.centerPoint == b.centerPoint && a.halfSize == b.halfSize; }
		public static bool operator !=(Bounds a, Bounds b) { return !(a == b); }

		public bool Equals(Bounds other) { return centerPoint.Equals(other.centerPoint) && halfSize.Equals(other.halfSize); }
		public override bool Equals(object other) { return other is Bounds && Equals((Bounds)other); }
		public override int GetHashCode() { return HashCode.Combine(centerPoint, halfSize); }
	}
}
