/*
 * A draggable on-screen stick. Each drag step moves an unclamped virtual position by the pointer's
 * world-space movement. The visible knob is clamped to MaxDeltaRadius around its starting local
 * position. AxisPosition reports the offset scaled to a length of at most 1. Release zeroes the
 * axis and tweens the knob back to centre.
 */
using System;
using System.Linq;
using UnityEngine;

public class TouchJoystickController : MonoBehaviour
{
	public Camera mCamera;
	public Vector2 AxisPosition;
	private Vector3 prevMousePos;
	private Vector3 currMousePos;
	private Vector3 deltaMousePos;
	private Vector3 centerPosition;
	private Vector3 currPosition;
	private Vector3 deltaPosition;
	public float MaxDeltaRadius = 10.0f;

	void Start()
    {
		// Check for mCamera
		if (mCamera == null)
			mCamera = Camera.main;
		
		// All offsets are measured from this starting local position.
		currPosition = centerPosition = transform.localPosition;
		
		DeviceInput inputComponent = GetComponent<DeviceInput>();
		if (inputComponent == null)
			inputComponent = gameObject.AddComponent<DeviceInput>();
		
		// Add input events
		inputComponent.OnDown  			+= new DeviceInput.MouseEvent(OnDown);
		inputComponent.OnUpOutside 		+= new DeviceInput.MouseEvent(OnUp);
		inputComponent.OnDrag  			+= new DeviceInput.MouseEvent(OnDrag);
	}
	
	private void OnDown(GameObject sender)
	{
		Vector2 mousePos = GlobalsBridge.Instance.InputManager.GetMousePosition(gameObject);
		// Uses the camera-to-object z distance so the screen point maps onto the stick's plane;
		// stopping iTween keeps a return tween from fighting the new drag.
		currMousePos = mCamera.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, transform.position.z - mCamera.transform.position.z));
		prevMousePos = currMousePos;
		iTween.Stop(gameObject);
	}
	
	private void OnDrag(GameObject sender)
	{		
		Vector2 mousePos = GlobalsBridge.Instance.InputManager.GetMousePosition(gameObject);
		currMousePos = mCamera.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, transform.position.z - mCamera.transform.position.z));			
		deltaMousePos = currMousePos - prevMousePos;
		deltaMousePos.z = 0.0f;
		prevMousePos = currMousePos;
		
		// currPosition is never clamped, so after pulling far out the pointer has to come back
		// past the radius before the knob moves inward.
		currPosition += deltaMousePos;
		deltaPosition = currPosition - centerPosition;
		
		Vector3 axisDir = deltaPosition.normalized;
		float posRadius = Math.Min(deltaPosition.magnitude, MaxDeltaRadius);
		
		transform.localPosition = centerPosition + axisDir * posRadius;
		// Example with MaxDeltaRadius 10: an offset of (6,8) gives an axis of (0.6,0.8); an offset
		// of (12,16) is clamped to radius 10 and gives the same axis.
		AxisPosition = axisDir * (posRadius / MaxDeltaRadius);
	}
	
	private void OnUp(GameObject sender)
	{
		currPosition = centerPosition;
		deltaPosition = AxisPosition = Vector3.zero;

		iTween.MoveTo(gameObject, iTween.Hash("position", currPosition, "islocal", true,
			"easetype", iTween.EaseType.easeOutCubic, "time", 0.25f));
	}
}
