// Stand-in for Unity's UnityEngine: GeometryUtility (camera frustum planes and box tests).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GeometryUtility
	{
		// Planes in order left, right, bottom, top, near, far; normals point into the frustum.
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			float n = camera.nearClipPlane, f = camera.farClipPlane;
			Vector3 n00 = camera.ViewportToWorldPoint(new Vector3(0f, 0f, n));
			Vector3 n10 = camera.ViewportToWorldPoint(new Vector3(1f, 0f, n));
			Vector3 n01 = camera.ViewportToWorldPoint(new Vector3(0f, 1f, n));
			Vector3 n11 = camera.ViewportToWorldPoint(new Vector3(1f, 1f, n));
			Vector3 f00 = camera.ViewportToWorldPoint(new Vector3(0f, 0f, f));
			Vector3 f10 = camera.ViewportToWorldPoint(new Vector3(1f, 0f, f));
			Vector3 f01 = camera.ViewportToWorldPoint(new Vector3(0f, 1f, f));
			Vector3 f11 = camera.ViewportToWorldPoint(new Vector3(1f, 1f, f));
			Vector3 inside = (n00 + n11 + f00 + f11) * 0.25f;
			return new Plane[]
			{
				Make(n00, n01, f00, inside),
				Make(n10, n11, f10, inside),
				Make(n00, n10, f00, inside),
				Make(n01, n11, f01, inside),
				Make(n00, n10, n01, inside),
				Make(f00, f10, f01, inside)
			};
		}

		static Plane Make(Vector3 a, Vector3 b, Vector3 c, Vector3 inside)
		{
			Vector3 normal = Vector3.Cross(b - a, c - a).normalized;
			if (Vector3.Dot(normal, inside - a) < 0f) normal = -normal;
			return new Plane(normal, a);
		}

		// True when the box is inside or crosses every plane.
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			Vector3 c = bounds.center, e = bounds.extents;
			foreach (Plane p in planes)
			{
				Vector3 nrm = p.normal;
				float r = Mathf.Abs(nrm.x) * e.x + Mathf.Abs(nrm.y) * e.y + Mathf.Abs(nrm.z) * e.z;
				if (p.GetDistanceToPoint(c) + r < 0f) return false;
			}
			return true;
		}
	}
}
