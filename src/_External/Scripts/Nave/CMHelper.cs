/*
 * Converts between pixel and world-unit measures for a camera at a given depth. Every conversion
 * first gets one factor from returnPPUFromDepth: 2 divided by targetHeight, times the camera's
 * orthographic size, or for a perspective camera times a tk2dPixelPerfectHelper scale at the z
 * distance to the depth. Pixel-to-unit methods multiply by that factor, and unit-to-pixel methods
 * divide by it. The plain unit-to-pixel variants round to whole pixels and the Precise ones keep
 * fractions. The position variants also add or subtract the camera's x and y, while the size
 * variants do not.
 */
using UnityEngine;

public static class CMHelper
{
	
	/// <summary>
	/// Shared mutable static read by every conversion through returnPPUFromDepth. Changing it
	/// rescales all results at once; 640 gives a base factor of 2/640 = 0.003125.
	/// </summary>
	public static int targetHeight = 640;
	
	/// <summary>
	/// An orthographic camera ignores Depth and yields orthographicSize. A perspective camera
	/// passes the distance along z, so Depth 10 with the camera at z -10 gives 20. Any exception,
	/// including one from a null camera, is logged, and 1 is returned so callers still get a usable
	/// factor.
	/// </summary>
	public static float returnScaleFromDepth(Camera cam, float Depth)
	{
		try
		{
			if (cam.isOrthoGraphic)
			{
				return cam.orthographicSize;
			}
			return tk2dPixelPerfectHelper.CalculateScaleForPerspectiveCamera(cam.fieldOfView, Depth - cam.transform.position.z);
		}
		catch (System.Exception ex)
		{
			Debug.Log("Camera is not found : " + ex.StackTrace);
			return 1.0f;
		}
	}
	
	private static Vector3 returnSourceBoundsSize(float targetHeight,float targetOrthoSize)
	{
		// With the values passed below (640 and 1): 2 * 1 / 640 = 0.003125 for x and y, and z
		// stays 0.
		float val = 2 * targetOrthoSize / targetHeight;
		return new Vector3(val,val,0);
	}
	
	public static float returnPPUFromDepth(Camera cam, float Depth)
	{
		// Only the x of the bounds is used. With orthographic size 5: 0.003125 * 5 = 0.015625
		// units per pixel, so 640 pixels span 10 units.
		return returnSourceBoundsSize(targetHeight,1.0f).x * returnScaleFromDepth(cam, Depth) ;
	}
	
	public static Vector3 returnUnitsFromPixelsInDepth(Camera cam, float x, float y, float z)
	{
		float PPU = returnPPUFromDepth(cam, z);
		
		// The z argument is both the depth used for the factor and the returned z, unconverted.
		// With factor 0.015625 and the camera at x 2, pixel x 64 maps to 64 * 0.015625 + 2 = 3.
		return new Vector3(x*PPU+cam.transform.position.x, y * PPU + cam.transform.position.y, z);
	}
	
	public static Vector3 returnSizeInUnitsFromPixelsInDepth(this Camera cam, float x, float y, float z)
	{
		float PPU = returnPPUFromDepth(cam, z);
		
		return new Vector3(x*PPU, y * PPU, z);
	}
	
	public static float returnUnitsFromPixelsInDepth(this Camera cam, float val, float z)
	{
		float PPU = returnPPUFromDepth(cam, z);
		
		return val*PPU;
	}
	
	public static Vector2 returnPixelsFromUnitsInDepth(Camera cam, float x, float y, float depth)
	{
		float PPU = returnPPUFromDepth(cam, depth);
		
		// Inverse of the position overload above, rounded to whole pixels. A factor of 0, from an
		// orthographic size of 0, makes these divisions infinite or NaN.
		return new Vector2(Mathf.Round((x - cam.transform.position.x)/PPU), Mathf.Round((y - cam.transform.position.y)/PPU));
	}
	
	public static Vector2 returnSizeInPixelsFromUnitsInDepth(this Camera cam, float x, float y, float depth)
	{
		float PPU = returnPPUFromDepth(cam, depth);
		
		return new Vector2(Mathf.Round(x/PPU), Mathf.Round(y/PPU));
	}
	
	public static Vector2 returnSizeInPixelsFromUnitsInDepthPrecise(Camera cam, float x, float y, float depth)
	{
		float PPU = returnPPUFromDepth(cam, depth);
		
		// Keeps fractions: 0.01 units at factor 0.015625 gives 0.64 here, while the rounded
		// variant gives 1.
		return new Vector2(x/PPU, y/PPU);
	}
	
	public static Vector2 returnPixelsFromUnitsInDepthPrecise(Camera cam, float x, float y, float depth)
	{
		float PPU = returnPPUFromDepth(cam, depth);
		
		return new Vector2((x - cam.transform.position.x)/PPU, (y - cam.transform.position.y)/PPU);
	}
	
	/// <summary>
	/// Depth defaults to 1, and an orthographic camera ignores it anyway.
	/// </summary>
	public static float returnPixelsFromUnitsInDepth(Camera cam, float val, float depth = 1f)
	{
		float PPU = returnPPUFromDepth(cam, depth);
		
		return Mathf.Round(val/PPU);
	}
	
	public static float returnPixelsFromUnitsInDepthPrecise(Camera cam, float val, float depth)
	{
		float PPU = returnPPUFromDepth(cam, depth);
		
		return val/PPU;
	}
}
