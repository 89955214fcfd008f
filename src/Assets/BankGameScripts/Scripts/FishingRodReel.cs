/*
 * Gives the reel its own drag area: pointer deltas on it are sent to
 * FishingRodHandle.UpdateFishingRodPosRot, so dragging here moves rod and reel exactly as dragging
 * the handle does, and releasing stops the line sound.
 */
using UnityEngine;

public class FishingRodReel : MonoBehaviour
{
	Camera mCamera;
	Vector3 prevMousePos;
	Vector3 currMousePos;
	Vector3 deltaMousePos;
	public float reelRotation;
	
	FishingRodHandle fishingRodHandle;

	void Start()
	{
		mCamera = Camera.main;
		fishingRodHandle = GameObject.Find("FishingRodHandle").GetComponent<FishingRodHandle>();

		DeviceInput deviceInput;
		deviceInput = this.GetComponent<DeviceInput>( );
		if( deviceInput == null ) {
			deviceInput = this.gameObject.AddComponent<DeviceInput>( );
		}
		deviceInput.OnDown += OnDown;
		deviceInput.OnUpOutside += OnUp;
		deviceInput.OnDrag += OnDrag;
	}

	void OnDown(GameObject sender)
	{
		Vector2 mousePos = GlobalsBridge.Instance.InputManager.GetMousePosition(gameObject);
		// Unlike the handle, this ignores the tutorial hand and always reads the real pointer.
		currMousePos = mCamera.ScreenToWorldPoint (new Vector3 (mousePos.x, mousePos.y, transform.position.z - mCamera.transform.position.z));
		prevMousePos = currMousePos;
	}
	
	void OnDrag(GameObject sender)
	{
		Vector2 mousePos = GlobalsBridge.Instance.InputManager.GetMousePosition(gameObject);
		currMousePos = mCamera.ScreenToWorldPoint (new Vector3 (mousePos.x, mousePos.y, transform.position.z - mCamera.transform.position.z));
		// Per-event delta in world units on this object's depth plane.
		deltaMousePos = currMousePos - prevMousePos;
		prevMousePos = currMousePos;
		
		fishingRodHandle.UpdateFishingRodPosRot(deltaMousePos);
	}

	void OnUp(GameObject sender)
	{
		fishingRodHandle.StopRotateSound();
	}
}
