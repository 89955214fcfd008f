/*
 * Lets the player drag a physics object in the x-y plane. Pointer events from a DeviceInput
 * component build up a destination, and each physics step pushes the rigidbody toward it with a
 * capped force while clamping the object inside a fixed rectangle. Movement plays a sound through
 * the parent DragObjectHandler. A target object becomes an item once nothing in front of it blocks
 * a line cast, and releasing it fades it out and reports completion to the handler.
 */
using UnityEngine;

public class DragObject : MonoBehaviour
{
	public bool isTargetObject;
	[HideInInspector]
	public bool isDisabled;
	public DragObjectHandler ParentHandler;

	Vector3 prevMousePos;
	Vector3 startMousePos;
	Vector3 destObjectPos;
	Camera mCamera;
	bool isMouseDown;
	bool isTargetVisible;
	bool wasSoundPlayed;
	SoundObject moveSound;

	/// <summary>
	/// Centered on the origin, so positions are clamped to x within ±133.33 and y within ±82.03.
	/// </summary>
	Bounds bounds = new Bounds(Vector3.zero, new Vector3(266.6667f, 164.0625f, 1f));
	
	void Awake()
	{

	}
	
	void Start()
	{
		mCamera = Camera.main;
		destObjectPos = transform.position;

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
		destObjectPos = transform.position;
		Vector2 mousePos = GlobalsBridge.Instance.InputManager.GetMousePosition(gameObject);
		// Projects the pointer onto the object's depth plane so later drag deltas are in world
		// units.
		startMousePos = mCamera.ScreenToWorldPoint (new Vector3 (mousePos.x, mousePos.y, transform.position.z - mCamera.transform.position.z));
		prevMousePos = startMousePos;
		isMouseDown = true;
	}

	void OnUp(GameObject sender)
	{
		isMouseDown = false;
		wasSoundPlayed = false;

		if (isTargetObject)
		{
			iTween.ColorTo(
				gameObject,
				iTween.Hash( 
				    "a", 0f,
					"time", 0.5f,
					"easetype", iTween.EaseType.linear,
					"oncompletedestroy", true
				)
			);

			ParentHandler.OnGameCompleted();
		}
	}

	void OnDrag(GameObject sender)
	{
		Vector2 mousePos = GlobalsBridge.Instance.InputManager.GetMousePosition(this.gameObject);
		Vector3 currMousPos = mCamera.ScreenToWorldPoint (new Vector3 (mousePos.x, mousePos.y, transform.position.z - mCamera.transform.position.z));
		currMousPos.z = 0;

		// Each changed pointer position moves the destination by the same delta; the object itself
		// only follows in FixedUpdate.
		if (currMousPos != prevMousePos)
		{
			destObjectPos += currMousPos - prevMousePos;
			// One sound per burst of movement: a step over 0.5 units plays it, and wasSoundPlayed
			// blocks more until a drag event without movement or a release resets it; with
			// stopDuplicatedSound the earlier sound is stopped first.
			if ((currMousPos - prevMousePos).magnitude > 0.5f && ParentHandler != null && !wasSoundPlayed)
			{
				if (ParentHandler.stopDuplicatedSound && moveSound != null)
					moveSound.Stop();
				moveSound = ParentHandler.PlayObjectMoveSound();
				wasSoundPlayed = true;
			}
			prevMousePos = currMousPos;
		}
		else
		{
			wasSoundPlayed = false;
		}
	}

	void Update()
	{
		// Checked every frame until a 10-unit line cast toward negative z hits nothing, then the
		// target switches to an item once.
		if (isTargetObject && !isTargetVisible)
		{
			if(!Physics.Linecast(transform.position, transform.position + Vector3.back * 10f))
			{
				GetComponent<ObjectPassType>().SetType(ObjectPassType.PassType.Item);
				isTargetVisible = true;
			}
		}
	}

	void FixedUpdate()
	{
		Vector3 objectPos = transform.position;

		// Copying the object's own z keeps the pull purely in x and y.
		destObjectPos.z = objectPos.z;

		if (objectPos.x > bounds.max.x) objectPos.x = bounds.max.x;
		if (objectPos.x < bounds.min.x) objectPos.x = bounds.min.x;
		if (objectPos.y > bounds.max.y) objectPos.y = bounds.max.y;
		if (objectPos.y < bounds.min.y) objectPos.y = bounds.min.y;

		transform.position = objectPos;
		
		if (isMouseDown)
		{
			// Within 3 units nothing is applied; beyond that the force grows 20 per unit and caps
			// at 1500 from 75 units on, e.g. 10 units away gives 200.
			Vector3 deltaPos = destObjectPos - objectPos;
			float deltaMag = deltaPos.magnitude;
			if (deltaMag > 3f)
			{
				rigidbody.AddForce(deltaPos.normalized * Mathf.Min(deltaMag * 20f, 1500f));
			}
		}
	}

	/// <summary>
	/// Turns off the collider and the object and sets isDisabled for other code to read.
	/// </summary>
	public void Disable()
	{
		collider.enabled = false;
		gameObject.SetActive(false);
		isDisabled = true;
	}

}
