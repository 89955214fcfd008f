/*
 * Snaps a GUI object to one of nine spots on an orthographic camera's view, plus a pixel offset,
 * then removes the component. UpdateTransform runs in Awake when immediate is set, or at the end
 * of the frame through a coroutine started from Start. It measures the object by its sprite or
 * collider, picks a world shift for the anchor, adds the offset in units and makes the result
 * pixel perfect.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Vampires/ControlsAnchor")]
public class ControlsAnchor : MonoBehaviour 
{
	public enum Anchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		
		LowerLeft,
		LowerCenter,
		LowerRight		
	}
	
	public Anchor anchor = Anchor.UpperLeft;
	public bool immediate = false;
	
	public Camera viewCamera;
	public Vector2 offset = Vector2.zero;
	
	private void Awake()
	{
		if (immediate) 
		{
			UpdateTransform();
		}
	}
	
	private void Start()
	{
		
		Place();
	
	}
	
	
	public void Place()
	{
		StartCoroutine(UpdateTransformCoroutine());
	}
	
	
	IEnumerator UpdateTransformCoroutine()
	{
		yield return new WaitForEndOfFrame();
		UpdateTransform();
	}
	
	void UpdateTransform()
	{
		if (viewCamera != null) {
			
			if (gameObject.Sprite() !=  null || collider != null){
				// pos.z is the depth from the camera; shift carries it, so camera position plus
				// shift lands back on the object's own world z.
				Vector3 pos = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.position.z - viewCamera.transform.position.z);
				Vector3 shift = Vector3.zero;
				// Half the view size in world units: orthographicSize 5 with aspect 1.6 gives (8,
				// 5).
				Vector2 cameraSize = new Vector2((viewCamera.orthographicSize *viewCamera.aspect), viewCamera.orthographicSize);
				
				// A disabled collider reports empty bounds, so it is enabled just for the read and
				// its previous state is restored.
				bool collEnabled =  collider != null ? collider.enabled : false;
				if (collider != null){
					collider.enabled = true;
				}
				Bounds bounds = gameObject.Sprite() != null ? gameObject.Sprite().GetBounds() : collider.bounds;
				if (collider != null){
					collider.enabled = collEnabled;
				}
				
				// Extents are half sizes, so the object's centre ends one extent inside the edge;
				// extents (1, 0.5) at UpperRight in the view above give shift (7, 4.5).
				float width = Mathf.Abs(bounds.extents.x);
				float height = Mathf.Abs(bounds.extents.y);
				
				bool widthIsEven = true;
				if (gameObject.Sprite()){
					widthIsEven = (gameObject.Sprite().CurrentSprite.regionW %2 == 0);
				}
				
				
				switch (anchor)
				{
					
					case Anchor.UpperLeft: 
						shift = new Vector3(-cameraSize.x + width, cameraSize.y - height, pos.z);
						// For left anchors, an odd-width sprite region moves the pixel offset one
						// pixel left, and this is written into the offset field itself.
						offset += new Vector2(widthIsEven? 0 : -1, 0);
						break;
					case Anchor.UpperCenter: 
						shift = new Vector3(0f, cameraSize.y - height, pos.z);
						break;
					case Anchor.UpperRight: 
						shift = new Vector3(cameraSize.x - width, cameraSize.y - height, pos.z);
						break;
					case Anchor.MiddleLeft: 
						shift = new Vector3(-cameraSize.x + width, 0f, pos.z);
						offset += new Vector2(widthIsEven? 0 : -1, 0);
						break;
					case Anchor.MiddleCenter:
						shift = new Vector3(0f, 0f, pos.z);
						break;
					case Anchor.MiddleRight: 
						shift = new Vector3(cameraSize.x - width, 0f, pos.z); 
						break;
					case Anchor.LowerLeft: 
						shift = new Vector3(-cameraSize.x + width, -cameraSize.y + height, pos.z);
						offset += new Vector2(widthIsEven? 0 : -1, 0);
						break;
						
					case Anchor.LowerCenter: 
						shift = new Vector3(0f, -cameraSize.y + height, pos.z);
						break;						
					case Anchor.LowerRight:
						shift = new Vector3(cameraSize.x - width, -cameraSize.y + height, pos.z);
						break;
				}
				
				
				Vector2 shiftinunits = CMHelper.returnSizeInUnitsFromPixelsInDepth(viewCamera, offset.x, offset.y, pos.z);
				
				Vector3 newpos = viewCamera.transform.position + shift 
					+ new Vector3(shiftinunits.x , shiftinunits.y , 0f)
					;
				
				
				Vector3 oldpos = transform.position;
				
				// Pixel-perfect snapping is done only when the position actually changes.
				if (oldpos != newpos)
				{
					
					transform.position = newpos;
					if (gameObject.Sprite() != null) {
						gameObject.Sprite().MakePixelPerfect();
					}
					else {
						gameObject.MakePixelPerfect();
					}
					
				}
				
				
			}
		}
		// The component removes itself here even when there was no camera, sprite or collider to
		// place.
		Destroy(this);
	}
	
	
 
	
}
