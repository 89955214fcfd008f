// Stand-in for Unity's UnityEngine: Renderer, MeshRenderer, MeshFilter, Mesh, LineRenderer, TrailRenderer and Light (state only).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		// The array is replaced, never written in place, so a copied renderer never changes this one.
		Material[] shared = new Material[0];

		public bool enabled = true;

		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set
			{
				Material[] next = shared.Length == 0 ? new Material[1] : (Material[])shared.Clone();
				next[0] = value;
				shared = next;
			}
		}

		// Reading material gives this renderer its own copy of the shared one (made once).
		public Material material
		{
			get { return shared.Length > 0 ? Own(0) : null; }
			set
			{
				sharedMaterial = value;
				if (value != null)
					value.instanceOf = this;
			}
		}

		Material Own(int index)
		{
			Material m = shared[index];
			if (m != null && !ReferenceEquals(m.instanceOf, this))
			{
				m = new Material(m);
				m.name = shared[index].name + " (Instance)";
				m.instanceOf = this;
				Material[] next = (Material[])shared.Clone();
				next[index] = m;
				shared = next;
			}
			return m;
		}

		// World axis-aligned box: the local box of what is drawn, carried through the transform.
		public Bounds bounds
		{
			get { return WorldBounds(); }
		}

		internal virtual Bounds WorldBounds()
		{
			return ToWorld(new Bounds(Vector3.zero, Vector3.one));
		}

		internal Bounds ToWorld(Bounds local)
		{
			Matrix4x4 m = transform.localToWorldMatrix;
			Vector3 min = local.min;
			Vector3 max = local.max;
			Bounds result = new Bounds(m.MultiplyPoint3x4(min), Vector3.zero);
			for (int i = 1; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
				result.Encapsulate(m.MultiplyPoint3x4(corner));
			}
			return result;
		}
	}

	public class MeshRenderer : Renderer
	{
		internal override Bounds WorldBounds()
		{
			MeshFilter filter = GetComponent<MeshFilter>();
			Mesh mesh = filter != null ? filter.sharedMesh : null;
			if (mesh == null)
				return base.WorldBounds();
			return ToWorld(mesh.bounds);
		}
	}

	public class MeshFilter : Component
	{
		Mesh shared;

		public Mesh sharedMesh
		{
			get { return shared; }
			set { shared = value; }
		}

		// Reading mesh gives this filter its own copy of the shared mesh (made once).
		public Mesh mesh
		{
			get
			{
				if (shared == null || !ReferenceEquals(shared.instanceOf, this))
				{
					shared = shared != null ? new Mesh(shared) : new Mesh();
					shared.instanceOf = this;
				}
				return shared;
			}
			set
			{
				shared = value;
				if (value != null)
					value.instanceOf = this;
			}
		}
	}

	public class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		Vector3[] norms = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		Color[] cols = new Color[0];
		List<int[]> subMeshes = new List<int[]> { new int[0] };

		internal MeshFilter instanceOf;

		public Bounds bounds;

		public Mesh()
		{
		}

		internal Mesh(Mesh source)
		{
			// The copy keeps the source's name; Unity adds an Instance suffix to the name of a
			// mesh copied by MeshFilter.mesh.
			name = source.name;
			verts = (Vector3[])source.verts.Clone();
			norms = (Vector3[])source.norms.Clone();
			uvs = (Vector2[])source.uvs.Clone();
			cols = (Color[])source.cols.Clone();
			subMeshes = new List<int[]>();
			foreach (int[] tris in source.subMeshes)
				subMeshes.Add((int[])tris.Clone());
			bounds = source.bounds;
		}

		// Like Unity: setting vertices recalculates the bounds.
		public Vector3[] vertices
		{
			get { return (Vector3[])verts.Clone(); }
			set
			{
				verts = value != null ? (Vector3[])value.Clone() : new Vector3[0];
				RecalculateBounds();
			}
		}

		// All sub-meshes' triangles, one after another.
		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (int[] tris in subMeshes)
					all.AddRange(tris);
				return all.ToArray();
			}
			set
			{
				// Indices are not checked against the vertex count; Unity rejects triangles that
				// reference vertices the mesh does not have.
				subMeshes = new List<int[]> { value != null ? (int[])value.Clone() : new int[0] };
			}
		}

		public void RecalculateBounds()
		{
			if (verts.Length == 0)
			{
				bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Bounds b = new Bounds(verts[0], Vector3.zero);
			for (int i = 1; i < verts.Length; i++)
				b.Encapsulate(verts[i]);
			bounds = b;
		}
	}

	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[2];

		public bool useWorldSpace = true;
		public Color startColor = Color.white;
		public Color endColor = Color.white;

		public void SetVertexCount(int count)
		{
			Array.Resize(ref positions, Math.Max(0, count));
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= positions.Length)
				throw new UnityException("LineRenderer.SetPosition index out of bounds: " + index);
			positions[index] = position;
		}

		public void SetColors(Color start, Color end)
		{
			startColor = start;
			endColor = end;
		}

		internal override Bounds WorldBounds()
		{
			if (positions.Length == 0)
				return base.WorldBounds();
			Bounds b = new Bounds(positions[0], Vector3.zero);
			foreach (Vector3 p in positions)
				b.Encapsulate(p);
			// The box spans the points only, with no room for the line's width, so it is thinner
			// than Unity's bounds for the same line.
			return useWorldSpace ? b : ToWorld(b);
		}
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5f;
	}

	public class Light : Behaviour
	{
		public float spotAngle = 30f;
	}
}
