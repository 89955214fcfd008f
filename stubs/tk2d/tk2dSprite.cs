// Stand-in for 2D Toolkit (tk2d): tk2dSprite, a plain sprite component.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSprite : tk2dBaseSprite
{
	public static tk2dSprite AddComponent(GameObject go, tk2dSpriteCollectionData spriteCollection, int spriteId)
	{
		tk2dSprite sprite = go.AddComponent<tk2dSprite>();
		sprite.SwitchCollectionAndSprite(spriteCollection, spriteId);
		return sprite;
	}

	// Name of the sprite shown (its definition's name).
	public string GetSpriteTextureName()
	{
		tk2dSpriteDefinition def = GetCurrentSpriteDef();
		return def != null ? def.name : "";
	}

	// Scales the sprite to cover its camera's whole view at its depth.
	public void MakeFullScreen()
	{
		Camera cam = GetCamera();
		tk2dSpriteDefinition def = GetCurrentSpriteDef();
		if (cam == null || def == null || def.untrimmedBoundsData[1].x == 0f || def.untrimmedBoundsData[1].y == 0f)
			return;
		float height = 2f * tk2dPixelPerfectHelper.ScaleFor(cam, transform.position.z);
		float width = height * cam.aspect;
		scale = new Vector3(width / def.untrimmedBoundsData[1].x, height / def.untrimmedBoundsData[1].y, 1f);
	}
}
