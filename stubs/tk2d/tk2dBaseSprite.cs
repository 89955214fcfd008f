// Stand-in for 2D Toolkit (tk2d): tk2dBaseSprite, a sprite's collection, id, color, scale, bounds, collider and renderer.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField] tk2dSpriteCollectionData collection;
	[SerializeField] int _spriteId;
	[SerializeField] Color _color = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;
	[NonSerialized] Mesh mesh;

	public Camera viewCamera;

	// A sprite with no collection draws from the shared blank placeholder collection.
	public tk2dSpriteCollectionData Collection
	{
		get
		{
			if (collection == null)
				collection = tk2dSpriteCollectionData.Get(null);
			return collection;
		}
		set
		{
			collection = value;
			Build();
		}
	}

	public int spriteId
	{
		get { return _spriteId; }
		set
		{
			if (value == _spriteId)
				return;
			_spriteId = value;
			Build();
		}
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set
		{
			if (value == _scale)
				return;
			_scale = value;
			Build();
		}
	}

	public tk2dSpriteDefinition CurrentSprite
	{
		get { return GetCurrentSpriteDef(); }
	}

	public tk2dSpriteDefinition GetCurrentSpriteDef()
	{
		return Collection.Definition(_spriteId);
	}

	public int GetSpriteIdByName(string name)
	{
		return Collection.GetSpriteIdByName(name);
	}

	public void SwitchCollectionAndSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		collection = newCollection;
		_spriteId = newSpriteId;
		Build();
	}

	public void SwitchCollectionAndSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		SwitchCollectionAndSprite(newCollection, newCollection != null ? newCollection.GetSpriteIdByName(spriteName) : -1);
	}

	public Camera GetCamera()
	{
		return viewCamera != null ? viewCamera : Camera.main;
	}

	// Local bounds of the drawn (trimmed) sprite: the definition's box times scale.
	public virtual Bounds GetBounds()
	{
		tk2dSpriteDefinition def = GetCurrentSpriteDef();
		return def != null ? Scaled(def.boundsData) : new Bounds(Vector3.zero, Vector3.zero);
	}

	// Local bounds of the whole sprite image, transparent margins included.
	public virtual Bounds GetUntrimmedBounds()
	{
		tk2dSpriteDefinition def = GetCurrentSpriteDef();
		return def != null ? Scaled(def.untrimmedBoundsData) : new Bounds(Vector3.zero, Vector3.zero);
	}

	Bounds Scaled(Vector3[] data)
	{
		Vector3 c = data[0];
		Vector3 s = data[1];
		return new Bounds(new Vector3(c.x * _scale.x, c.y * _scale.y, c.z * _scale.z),
			new Vector3(Mathf.Abs(s.x * _scale.x), Mathf.Abs(s.y * _scale.y), Mathf.Abs(s.z * _scale.z)));
	}

	public void MakePixelPerfect()
	{
		Camera cam = GetCamera();
		if (cam == null)
			return;
		scale = tk2dPixelPerfectHelper.WithSigns(_scale, tk2dPixelPerfectHelper.ScaleFor(cam, transform.position.z));
	}

	public void ForceBuild()
	{
		Build();
	}

	// Brings the mesh box, the renderer's material and a BoxCollider in line with the current sprite.
	public virtual void Build()
	{
		if (gameObject == null)
			return;
		tk2dSpriteDefinition def = GetCurrentSpriteDef();
		Bounds local = GetBounds();
		Material mat = def != null && def.material != null ? def.material : (Collection.materials.Length > 0 ? Collection.materials[0] : null);
		ApplyMesh(this, ref mesh, local, mat);
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null && def != null && def.colliderType == tk2dSpriteDefinition.ColliderType.Box)
			box = gameObject.AddComponent<BoxCollider>();
		if (box != null)
		{
			box.size = new Vector3(local.size.x, local.size.y, box.size.z);
			box.center = new Vector3(local.center.x, local.center.y, box.center.z);
		}
	}

	internal override void OnEngineAdded()
	{
		base.OnEngineAdded();
		mesh = null;
		Build();
	}

	// Gives the object a MeshFilter/MeshRenderer (as tk2d does) whose mesh box is the given local box.
	internal static void ApplyMesh(Component owner, ref Mesh mesh, Bounds local, Material mat)
	{
		MeshFilter filter = owner.GetComponent<MeshFilter>();
		if (filter == null)
			filter = owner.gameObject.AddComponent<MeshFilter>();
		MeshRenderer meshRenderer = owner.GetComponent<MeshRenderer>();
		if (meshRenderer == null)
			meshRenderer = owner.gameObject.AddComponent<MeshRenderer>();
		if (mesh == null)
		{
			mesh = new Mesh();
			mesh.name = owner.gameObject.name;
		}
		mesh.bounds = local;
		filter.sharedMesh = mesh;
		if (mat != null)
			meshRenderer.sharedMaterial = mat;
	}
}
