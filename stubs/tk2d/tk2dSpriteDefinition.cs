// Stand-in for 2D Toolkit (tk2d): tk2dSpriteDefinition, one sprite of a collection (name, size, texels, material).
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class tk2dSpriteDefinition
{
	// World units per texel of the game's collections (built for ortho size 1 at 640 pixels high).
	public const float DefaultTexel = 2f / 640f;

	public string name;
	// [0] = center, [1] = size, in the sprite's local units at scale 1.
	public Vector3[] boundsData = new Vector3[] { Vector3.zero, Vector3.zero };
	public Vector3[] untrimmedBoundsData = new Vector3[] { Vector3.zero, Vector3.zero };
	public Vector2 texelSize = new Vector2(DefaultTexel, DefaultTexel);
	public int regionW;
	public int regionH;
	public Vector2[] uvs = new Vector2[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
	public Material material;
	// Box: a sprite showing this definition gets a BoxCollider fitted to it.
	public enum ColliderType { Unset, None, Box }
	public ColliderType colliderType = ColliderType.Unset;

	public tk2dSpriteDefinition()
	{
	}

	// A sprite of the given pixel size, centered on its origin.
	public tk2dSpriteDefinition(string name, int pixelWidth, int pixelHeight, float texel)
	{
		this.name = name;
		regionW = pixelWidth;
		regionH = pixelHeight;
		texelSize = new Vector2(texel, texel);
		Vector3 size = new Vector3(pixelWidth * texel, pixelHeight * texel, 0f);
		boundsData = new Vector3[] { Vector3.zero, size };
		untrimmedBoundsData = new Vector3[] { Vector3.zero, size };
	}
}
