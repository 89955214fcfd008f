/*
 * Drives a light-casting cursor from mouse or single-touch input: pressing, dragging and hovering
 * move the cursor object, and each move aims cursorLight along a ray from the zoom camera through
 * the cursor's screen point. A press first raycasts through the first scene camera and is ignored
 * when a hit outside the zoom camera's view belongs to a visible window or to no window at all.
 * Presses and drags farther than SensitiveRadiusInPixels from the cursor make it jump to the
 * pointer; nearer drags move it by the pointer delta. When zoomed past 100, pushing the cursor
 * into one of four edge strips pans the zoom camera instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlashLightInventoryTouchCursor : InventoryTouchCursor
{
	public Light cursorLight;
	private bool isDown = false;
	/// <summary>
	/// Jump threshold for presses and drags; MoveCursor() uses half of it as the radius for the
	/// edge-strip test.
	/// </summary>
	protected float SensitiveRadiusInPixels = 250;
	private Vector2 LastPoint = Vector2.zero;
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	protected override void Start()
	{
		base.Start();
		// Clearing first makes the Count check always pass, so the strips are rebuilt from this
		// screen's size. At retina scale 2 each strip is 200 pixels thick; the bottom, left and
		// right strips start at the sensitive area's lower edge.
		MOVE_AREAS.Clear();
		if(MOVE_AREAS.Count == 0)
		{
			Vector2 size = new Vector2(100,100);
			size*=Platformer.CurRetinaScale;
			Rect sensitive = CameraZoomer.instance.SensitiveAreaRect;
			
			MOVE_AREA_TOP = new Rect(0, Screen.height - size.y, Screen.width, size.y);
			MOVE_AREAS.Add(MOVE_AREA_TOP);
			
			MOVE_AREA_BOTTOM = new Rect(0, sensitive.yMin, Screen.width, size.y);
			MOVE_AREAS.Add(MOVE_AREA_BOTTOM);
			
			MOVE_AREA_RIGHT = new Rect(Screen.width - size.x, sensitive.yMin, size.x, Screen.height);
			MOVE_AREAS.Add(MOVE_AREA_RIGHT);
			
			MOVE_AREA_LEFT = new Rect(0, sensitive.yMin, size.x, Screen.height);
			MOVE_AREAS.Add(MOVE_AREA_LEFT);
		}
		// Hides the sprite and circle and drops the tween and the first child BoxCollider, so
		// Physics raycasts no longer hit this cursor.
		gameObject.transform.localPosition = new Vector3(0, 0, 1);
		activeObject.Sprite().color = new Color(1, 1, 1, 0);
		circle.gameObject.Transparent();
		Destroy(activeObject.GetComponent<iTween>());
		BoxCollider bc = GetComponentInChildren<BoxCollider>();
		Destroy(bc);
	}
	
	/// <summary>
	/// Stops all actions, resets variables
	/// </summary>
	private void AllStop()
	{
		isDown = false;
		// A zero LastPoint tells OnDrag() that the next sample is the first of a drag.
		LastPoint = Vector2.zero;
	}
	
	protected override void Update()
	{
		if(Input.GetMouseButtonDown(0))
		{
			GlobalsBridge.Instance.InputManager.BlockMovingZoomEvents = true;
			float curz = GlobalsBridge.Instance.WindowsManager.sceneCameras[0].transform.position.z;
			Ray ray = GlobalsBridge.Instance.WindowsManager.sceneCameras[0].ScreenPointToRay(Input.mousePosition);
			// Moves the ray's start to the camera's own z so hits in front of it are found.
			ray.origin = new Vector3(ray.origin.x, ray.origin.y, curz);
			RaycastHit[] hits = Physics.RaycastAll(ray);
			if(hits.Length > 0)
			{
				for(int i = 0;i<hits.Length;i++)
				{
					Transform t = hits[i].transform;
					if(t != null)
					{
						// Hits seen by the zoom camera never block the press. Any other hit
						// returns before isDown is set, unless its window exists but is hidden.
						if(CameraZoomer.instance.camera != WindowsManager.GetCameraThatContainsObject(t.gameObject))
						{
							Window win = t.root.GetComponent<Window>();
							if(win == null)
							{
								win = t.root.GetComponentInChildren<Window>();
							}
							if(win != null && win.visible)
							{
								return;
							}
							if(win == null)
							{
								return;
							}
						}
					}
				}
			}
			// For example, cursor at (100,100) and press at (400,100): 300 > 250, so the cursor
			// jumps if the press lies in the sensitive area.
			Vector2 last = (Vector2)myCamera.WorldToScreenPoint(transform.position);
			// если мы уже одотдалены от курсора на расстояние SensitiveRadiusInPixels
			if(Vector2.Distance(last, Input.mousePosition) > SensitiveRadiusInPixels)
			{
				if(CameraZoomer.instance.SensitiveAreaRect.Contains(Input.mousePosition))
				{
					transform.position = myCamera.ScreenToWorldPoint(Input.mousePosition);
					MoveRay();
				}
			}
			isDown = true;
			return;
		}
		else if(Input.GetMouseButtonUp(0))
		{
			AllStop();
		}
		//if mouse is down and there is only one point on the touchpad
		if(isDown)
		{
			// On devices, dragging works only with exactly one touch; the editor and Windows
			// player skip the touch count.
			if(Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer || Input.touchCount == 1)
			{
				Vector2 last = (Vector2)myCamera.WorldToScreenPoint(transform.position);
				// если мы уже одотдалены от курсора на расстояние SensitiveRadiusInPixels
				if(Vector2.Distance(last, Input.mousePosition) > SensitiveRadiusInPixels)
				{
					if(CameraZoomer.instance.SensitiveAreaRect.Contains(Input.mousePosition))
					{
						transform.position = myCamera.ScreenToWorldPoint(Input.mousePosition);
						MoveRay();
					}
					else
					{
						OnDrag();
						MoveCursor();
					}
				}
				else
				{
					OnDrag();
					MoveCursor();
				}
			}
		}
		else if(GlobalsBridge.Instance.CursorManager.CurrentCursor is InventoryTouchCursor)
		{
			transform.position = myCamera.ScreenToWorldPoint(Input.mousePosition);
			MoveRay();
		}
	}
	
	private void OnDrag()
	{
		// The first sample only records the point, so the cursor does not jump by the whole
		// pointer position.
		if(LastPoint.magnitude == 0)
		{
			LastPoint = Input.mousePosition;
			return;
		}
		// For example, LastPoint (200,300) and pointer (210,290) give vec (-10,10). Translating by
		// the negated world size moves the cursor the same way the pointer moved.
		Vector2 vec = LastPoint - (Vector2)Input.mousePosition;
		if(vec.sqrMagnitude > 0)
		{
			LastPoint = Input.mousePosition;
			Vector3 size = CMHelper.returnSizeInUnitsFromPixelsInDepth(myCamera, vec.x, vec.y, gameObject.transform.position.z - myCamera.transform.position.z);
			size/=Platformer.CurRetinaScale;
			gameObject.transform.Translate(new Vector3(-size.x, -size.y, 0));
			MoveRay();
		}
	}
	
	protected override void MoveCursor(Vector3 position, Vector2 SensitiveRadius)
	{
		// Edge panning happens only above zoom 100; below that the position just passes through.
		if(CameraZoomer.instance != null && CameraZoomer.instance.CurrentZoom > 100)
		{
			List<Rect> hits = WhatAProhibitionSideScreenHitAnObject(myCamera.WorldToScreenPoint(activeObject.transform.position), SensitiveRadius);
			if(hits.Count > 0)
			{
				Vector3 offset = position - (Vector3)previousTransform;
				Vector3 temppos = position;
				// Pan step per frame; at 60 fps and scale 1 it is 5 pixels.
				float c = Time.deltaTime*300*Platformer.CurRetinaScale;
				for(int i = 0;i<hits.Count;i++)
				{
					// Moving toward a strip's outer edge freezes that axis at the previous
					// position and adds the step to movePosition, so the camera moves instead of
					// the cursor.
					if(hits[i] == MOVE_AREA_LEFT && offset.x < 0)
					{
						temppos.Set(previousTransform.x, temppos.y, 0);
						movePosition = new Vector3(movePosition.x - c, movePosition.y, 0);
					}
					else if(hits[i] == MOVE_AREA_RIGHT && offset.x > 0)
					{
						temppos.Set(previousTransform.x, temppos.y, 0);
						movePosition = new Vector3(movePosition.x + c, movePosition.y, 0);
					}
					else if(hits[i] == MOVE_AREA_TOP && offset.y > 0)
					{
						temppos.Set(temppos.x, previousTransform.y, 0);
						movePosition = new Vector3(movePosition.x, movePosition.y + c, 0);
					}
					else if(hits[i] == MOVE_AREA_BOTTOM && offset.y < 0)
					{
						temppos.Set(temppos.x, previousTransform.y, 0);
						movePosition = new Vector3(movePosition.x, movePosition.y  - c, 0);
					}
				}
				if(movePosition.sqrMagnitude > 0)
				{
					CameraZoomer.instance.MoveFromHint((Vector2)(CameraZoomer.instance.camera.WorldToScreenPoint(CameraZoomer.instance.transform.position) - movePosition));
				}
				position = temppos;
				hits = null;
			}
			else
			{
				// Leaving all strips stops the pan and clears the accumulated offset.
				if(movePosition.sqrMagnitude > 0)
				{
					CameraZoomer.instance.ResetMove(Vector2.zero);
					movePosition = Vector3.zero;
				}
			}
		}
		
		if(previousTransform.x != position.x || previousTransform.y != position.y)
		{
			if(myCamera != null)
			{
				// The world point is placed at half the far clip depth, and previousTransform is
				// updated only when the position changed.
				realMousePosition = myCamera.ScreenToWorldPoint(new Vector3(position.x, position.y, myCamera.farClipPlane / 2f));
				realMousePosition.Set(realMousePosition.x, realMousePosition.y, myCamera.farClipPlane / 2f);
				previousTransform = position;
			}
		}
	}
	
	public void MoveRay()
	{
		MoveRay(Input.mousePosition);
	}
	
	public void MoveRay(Vector3 vec)
	{
		// The vec argument is unused; the ray goes through the cursor's screen point as seen by
		// myCamera.
		Ray ray = CameraZoomer.instance.camera.ScreenPointToRay(myCamera.WorldToScreenPoint(gameObject.transform.position));
		cursorLight.light.transform.rotation = Quaternion.Euler(Quaternion.LookRotation(ray.direction).eulerAngles);
	}
	
	public void MoveRayFromHint(Vector3 vec)
	{
		// Unlike MoveRay, this aims at the given screen point and does not use the cursor's
		// position.
		Ray ray = CameraZoomer.instance.camera.ScreenPointToRay(vec);
		cursorLight.light.transform.rotation = Quaternion.Euler(Quaternion.LookRotation(ray.direction).eulerAngles);
	}
	
	public override void MoveCursor()
	{
		Vector3 position = myCamera.WorldToScreenPoint(gameObject.transform.position);
		// 250 gives a 125 by 125 radius.
		Vector2 SensitiveRadius = new Vector2(SensitiveRadiusInPixels*0.5f, SensitiveRadiusInPixels*0.5f);
		MoveCursor(position, SensitiveRadius);
	}
	
	protected override void OnLevelEnding()
	{
		base.OnLevelEnding();
		// Destroys the object after DeInit, so nothing runs on it after the level ends.
		DeInit();
		Destroy(gameObject);
	}
	
	public void SetCustomTargetPosition(Vector3 vec)
	{
	}
}
