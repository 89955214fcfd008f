// Stand-in for 2D Toolkit (tk2d): tk2dSlicedSprite, a nine-sliced sprite sized in pixels with borders.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSlicedSprite : tk2dBaseSprite
{
	[SerializeField] Vector2 _dimensions = new Vector2(50f, 50f);
	[SerializeField] bool _borderOnly;

	// Borders as fractions of the source sprite.
	public float borderLeft = 0.2f;
	public float borderRight = 0.2f;
	public float borderTop = 0.2f;
	public float borderBottom = 0.2f;

	// Size in texels of the collection.
	public Vector2 dimensions
	{
		get { return _dimensions; }
		set
		{
			if (value == _dimensions)
				return;
			_dimensions = value;
			Build();
		}
	}

	public bool BorderOnly
	{
		get { return _borderOnly; }
		set { _borderOnly = value; }
	}

	public override Bounds GetBounds()
	{
		tk2dSpriteDefinition def = GetCurrentSpriteDef();
		Vector2 texel = def != null ? def.texelSize : new Vector2(tk2dSpriteDefinition.DefaultTexel, tk2dSpriteDefinition.DefaultTexel);
		return new Bounds(Vector3.zero, new Vector3(Mathf.Abs(_dimensions.x * texel.x * scale.x), Mathf.Abs(_dimensions.y * texel.y * scale.y), 0f));
	}

	public override Bounds GetUntrimmedBounds()
	{
		return GetBounds();
	}
}
