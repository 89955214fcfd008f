// Stand-in for 2D Toolkit (tk2d): tk2dPixelPerfectHelper, camera scale for pixel-perfect sprites and text.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dPixelPerfectHelper
{
	// Half the height a perspective camera sees at that distance: the ortho size it matches there.
	public static float CalculateScaleForPerspectiveCamera(float fov, float zdist)
	{
		return Mathf.Abs(Mathf.Tan(fov * 0.5f * Mathf.Deg2Rad) * zdist);
	}

	// Scale that draws one texel of the game's collections as one target pixel (collections are made for ortho size 1).
	internal static float ScaleFor(Camera cam, float z)
	{
		if (cam == null)
			return 1f;
		if (cam.isOrthoGraphic)
			return cam.orthographicSize;
		return CalculateScaleForPerspectiveCamera(cam.fieldOfView, z - cam.transform.position.z);
	}

	internal static Vector3 WithSigns(Vector3 old, float s)
	{
		return new Vector3(old.x < 0f ? -s : s, old.y < 0f ? -s : s, old.z < 0f ? -s : s);
	}
}
