/*
 * Fits a clipping camera's viewport to a rectangle given in native-resolution pixels. It scales
 * that rectangle to the real screen height and centres the native area on screen. It then moves
 * the clipping camera to the world point the source camera shows at the rectangle's centre.
 */
using UnityEngine;

public class CameraClipper : MonoBehaviour
{
	public Camera cameraClipping;
	public Camera sourceCamera;
	
	public Vector2 PixelRect = Vector2.zero;
	public Vector2 PixelPosition = Vector2.zero;

	public float NativeCameraSize = 100;
	public Vector2 NativeCameraResolution = new Vector2(960, 640);
	protected float backgroundBlackLine = 5;
	protected Vector3 FirstPosition = Vector3.zero;
	
	public void Start()
	{
		UpdateCamera();
	}
	
	public void UpdateCamera()
	{
		if (cameraClipping == null || sourceCamera == null)
			return;
		
		// Outside play mode in the editor the native height is used, so the scale stays 1.
		float realheight = 0;
		if (Application.isEditor && !Application.isPlaying)
		{
			realheight = NativeCameraResolution.y;
		}
		else
		{
			realheight = Screen.height;
		}
		// Example: a 1280-pixel screen with native height 640 gives scale 2, so PixelRect
		// (200,100) becomes (400,200).
		float scale = realheight/NativeCameraResolution.y;
		
		Vector2 pixelRect = new Vector2(PixelRect.x*scale, PixelRect.y*scale);
		Vector2 pixelPosition = new Vector2(PixelPosition.x*scale, PixelPosition.y*scale);
		
		// Half the leftover space between the camera's pixel size and the scaled native area,
		// which centres the native area.
		float deltaWidth = (cameraClipping.pixelWidth - NativeCameraResolution.x*scale)*0.5f;
		float deltaHeight = (cameraClipping.pixelHeight - NativeCameraResolution.y*scale)*0.5f;
		
		// Orthographic size shrinks with the rect's share of the screen height: 100 × 200/1280 =
		// 15.625 in the example above.
		cameraClipping.orthographicSize = NativeCameraSize*(pixelRect.y/realheight);
		if (cameraClipping != null)
			cameraClipping.pixelRect = new Rect(pixelPosition.x + deltaWidth, pixelPosition.y + deltaHeight, pixelRect.x, pixelRect.y);
		// The rect centre is mapped through the source camera, so the clipped view shows what the
		// source camera draws there; z is kept.
		Vector3 pos = sourceCamera.ScreenToWorldPoint(cameraClipping.pixelRect.center);
		cameraClipping.transform.position = new Vector3(pos.x, pos.y, cameraClipping.transform.position.z);
	}
}
