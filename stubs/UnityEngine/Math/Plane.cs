// Stand-in for Unity's UnityEngine: Plane (unit normal and distance from origin).
using System;

namespace UnityEngine
{
	public struct Plane
	{
		Vector3 normalVector;
		float distance;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			normalVector = inNormal.normalized;
			distance = -Vector3.Dot(normalVector, inPoint);
		}

		public Vector3 normal { get { return normalVector; } }

		public float GetDistanceToPoint(Vector3 inPt)
		{
			return Vector3.Dot(normalVector, inPt) + distance;
		}
	}
}
