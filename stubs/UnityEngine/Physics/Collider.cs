// Stand-in for Unity's UnityEngine: colliders (Collider, BoxCollider, SphereCollider, CapsuleCollider, MeshCollider).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		internal static readonly List<Collider> all = new List<Collider>();

		public bool enabled = true;
		public bool isTrigger;

		internal override void OnEngineAdded()
		{
			if (!gameObject.isAsset && !all.Contains(this)) all.Add(this);
		}

		internal override void OnEngineRemoved()
		{
			all.Remove(this);
		}

		// Live colliders taking part in queries: alive, enabled, on an active object.
		internal bool IsLive
		{
			get { return this != null && enabled && gameObject != null && gameObject.activeInHierarchy; }
		}

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		// World axis-aligned bounds; empty when the collider is disabled or its object inactive (as Unity).
		public Bounds bounds
		{
			get
			{
				if (!IsLive) return new Bounds(Vector3.zero, Vector3.zero);
				return WorldBounds();
			}
		}

		internal virtual Bounds WorldBounds()
		{
			return WorldBox(Vector3.zero, Vector3.one);
		}

		// World AABB of a local box (center, size) under the transform's position, rotation and lossy scale.
		protected Bounds WorldBox(Vector3 localCenter, Vector3 localSize)
		{
			Vector3 s = transform.lossyScale;
			Vector3 e = new Vector3(Mathf.Abs(localSize.x * s.x), Mathf.Abs(localSize.y * s.y), Mathf.Abs(localSize.z * s.z)) * 0.5f;
			Quaternion r = transform.rotation;
			Vector3 ax = r * new Vector3(e.x, 0f, 0f);
			Vector3 ay = r * new Vector3(0f, e.y, 0f);
			Vector3 az = r * new Vector3(0f, 0f, e.z);
			Vector3 ext = new Vector3(
				Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
				Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
				Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
			return new Bounds(transform.TransformPoint(localCenter), ext * 2f);
		}

		// Local bounds of the object's mesh (collider mesh, then MeshFilter), if any.
		internal bool MeshLocalBounds(Mesh mesh, out Bounds b)
		{
			if (mesh == null)
			{
				MeshFilter mf = GetComponent<MeshFilter>();
				if (mf != null) mesh = mf.sharedMesh;
			}
			if (mesh != null)
			{
				b = mesh.bounds;
				return true;
			}
			b = new Bounds(Vector3.zero, Vector3.one);
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		bool fitted;

		internal override void OnEngineAdded()
		{
			base.OnEngineAdded();
			// Like Unity, a new box fits the object's mesh; a copy (Instantiate) keeps the box it was copied with.
			Bounds b;
			if (!fitted && MeshLocalBounds(null, out b))
			{
				center = b.center;
				size = b.size;
			}
			fitted = true;
		}

		internal override Bounds WorldBounds()
		{
			return WorldBox(center, size);
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		internal override Bounds WorldBounds()
		{
			Vector3 s = transform.lossyScale;
			float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;

		internal override Bounds WorldBounds()
		{
			float d = 2f * radius;
			float h = Mathf.Max(height, d);
			Vector3 size = new Vector3(direction == 0 ? h : d, direction == 1 ? h : d, direction == 2 ? h : d);
			// A rotated capsule gets looser bounds than in Unity, which bounds the rounded shape.
			return WorldBox(center, size);
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		internal override void OnEngineAdded()
		{
			base.OnEngineAdded();
			if (sharedMesh == null)
			{
				MeshFilter mf = GetComponent<MeshFilter>();
				if (mf != null) sharedMesh = mf.sharedMesh;
			}
		}

		internal override Bounds WorldBounds()
		{
			Bounds b;
			// A rotated mesh gets looser bounds than in Unity, which bounds the moved vertices.
			if (MeshLocalBounds(sharedMesh, out b)) return WorldBox(b.center, b.size);
			Renderer r = GetComponent<Renderer>();
			if (r != null) return r.bounds;
			return WorldBox(Vector3.zero, Vector3.one);
		}
	}
}
