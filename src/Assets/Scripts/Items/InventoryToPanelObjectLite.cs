/*
 * Handles an item object taken out of the inventory panel. Pressing it records the press position.
 * Dragging more than 20 pixels makes it the inventory cursor and fades it out. A release calls the
 * panel's DisActivateCurrentObject unless a return is running. ReturnToInventory flies it back
 * along the same kind of path, using the static flight list and flyTime of InventoryToPanelObject.
 * Level ending unblocks the panel if a flight is still running.
 */
using UnityEngine;

[RequireComponent(typeof(DeviceInput))]
public class InventoryToPanelObjectLite : MonoBehaviour
{
	/// <summary>
	/// Not serialized, so code must assign it before ReturnToInventory or SetCursor use it.
	/// </summary>
	[System.NonSerialized]
	public InventoryPanel.InternalInventoryInfo info;

    [HideInInspector]
	public bool isProcess = false;

	[HideInInspector]
	public DeviceInput DevInput = null;
	/// <summary>
	/// Screen position recorded at press time, used as the starting point for the drag threshold.
	/// </summary>
	private Vector2 downPos;

	// delegates
	public delegate void ObjectStartMovingDelegate(InventoryToPanelObjectLite sender);
	public event ObjectStartMovingDelegate ObjectStartMoving;
	public delegate void ObjectWasInstalledDelegate(InventoryToPanelObjectLite sender);
	public event ObjectWasInstalledDelegate ObjectWasInstalled;

	public delegate void ObjectWasDraggedDelegate(InventoryToPanelObjectLite sender);
	public event ObjectWasDraggedDelegate ObjectWasDragged;

	private Vector3 internEndPlace;
	private Camera dstCam;
	
	void OnEnable () 
	{
		DevInput = this.gameObject.GetComponent<DeviceInput>();
		if (DevInput == null)
		{
			DevInput = this.gameObject.AddComponent<DeviceInput>();
		}
		ConnectMouseEvent ();

		// Subscribed on every enable; OnPathComplete, OnLevelEnding and OnDestroy each
		// unsubscribe.
		LevelsManager.OnLevelEnding += OnLevelEnding;
	}

	public void ConnectMouseEvent()
	{
		DevInput.OnUp += OnUp;
		DevInput.OnDown += OnDown;
		DevInput.OnDrag += OnDrag;
	}

	void OnDown(GameObject sender)
	{
		downPos = GlobalsBridge.Instance.InputManager.GetMousePosition(sender);
	}

	void OnDrag(GameObject sender)
	{
		Vector2 curPos = GlobalsBridge.Instance.InputManager.GetMousePosition(sender);
		// Small movements count as a tap: a 15-pixel move returns here, while a 25-pixel move
		// turns into a drag.
		if ((curPos - downPos).magnitude < 20f)		// 20 pixels..
			return;
	
		if (ObjectWasDragged != null)
		{
			ObjectWasDragged(this);
		}
		
		SetCursor (GlobalsBridge.Instance.InputManager.GetObjectFingerID (sender));
		// After a drag the object stops taking input and its collider is disabled. It fades out
		// over half of flyTime and is destroyed, and the cursor stands in for it.
		DisconnectMouseEvent();
		collider.enabled = false;
		iTween.ColorTo(this.gameObject, iTween.Hash("a", 0f, "time", InventoryToPanelObject.flyTime / 2, "includechildren", true, "oncompletedestroy", true));
	}

	void SetCursor(int fingerID)
	{	
		CursorManager cursorManager = GlobalsBridge.Instance.CursorManager;
		// Works only when the cursor is enabled, switching to "Inventory" succeeds, and the
		// current cursor is an InventoryCursor. The cursor takes the finger, the panel's active
		// object and this sprite's id, and the desk is hidden.
		if (cursorManager.IsCursorEnabled && cursorManager.SetCursor("Inventory")) {
				if (cursorManager.CurrentCursor != null) 
				{
						InventoryCursor icur = cursorManager.CurrentCursor as InventoryCursor;
						if (icur != null)
						{
								icur.fingerID = fingerID;
								icur.inventoryInfo = InventoryPanel.Instance.ActiveObject;
								InventoryPanel.Instance.HideDesk(false);
								tk2dSprite sprite = icur.activeObject.GetComponent<tk2dSprite>();
								sprite.spriteId = this.gameObject.Sprite().spriteId;
								cursorManager.RaiseOnCursorChangedActiveObjectEnable(info);
						}

				}
		}
	}

	public void DisconnectMouseEvent()
	{
		DevInput.OnUp -= OnUp;
		DevInput.OnDown -= OnDown;
		DevInput.OnDrag -= OnDrag;
	}

	private void OnUp(GameObject sender)
	{
		if (isProcess == false)
			InventoryPanel.Instance.DisActivateCurrentObject();
	}

	/// <summary>
	/// Sets isProcess first so that OnUp stops deactivating the panel's object during the return
	/// flight.
	/// </summary>
	public void ReturnToInventory()
	{
		isProcess = true;

		InventoryPanel.Instance.ShowDesk(false);

		if (transform.parent != null)
			transform.parent = null;

		if (this.collider != null)
			this.collider.enabled = false;

		// block inventory
		InventoryPanel.Instance.Slider.IsBlocked = true;
		// disable desk button to exclude simultaneous calls of desk windows
		InventoryPanel.Instance.DisableDeskButton ();

		// calc endPlace where the object to be placed
		Vector3 endPlace = InventoryPanel.Instance.Slider.GetPreMountPlace (info.info);
		
		InventoryPanel.Instance.Slider.ShowObject (this.name, false);

		// calc flypath between objects bum and tail
		float flyZ = InventoryPanel.Instance.GetInventoryItemsCamera ().transform.position.z + 2;
		Camera srcCam = WindowsManager.GetCameraThatContainsObject (this.gameObject);
		Camera dstCam = InventoryPanel.Instance.GetInventoryItemsCamera ();

		// Moves the object into the inventory camera's space at depth flyZ, which is the camera's
		// z plus 2, and corrects its scale for the zoom camera.
		transform.position = WindowsManager.ConvertPosition (transform.position, srcCam, dstCam, flyZ);

		if (srcCam != null && CameraZoomer.instance != null && srcCam == CameraZoomer.instance.camera)
		{
			transform.localScale = transform.localScale * CameraZoomer.instance.CurrentZoom/CameraZoomer.instance.minZoom;
		}

		if (!srcCam.isOrthoGraphic && this.gameObject.Sprite () != null) {
			this.gameObject.Sprite ().viewCamera = dstCam;
			this.gameObject.Sprite ().MakePixelPerfect ();
		}

		StartMoving(endPlace, dstCam, this.gameObject);
		InventoryPanel.Instance.ProcessHideDeskWithAnySecondsDelay ();
	}

	/// <summary>
	/// Unlike InventoryToPanelObject.StartMoving, this one changes no scale and plays no particles
	/// or sounds; it only moves the object and registers it as flying.
	/// </summary>
	void StartMoving(Vector3 endPlace, Camera dstCam, GameObject obj)
	{
		// process flying itself
		iTweenPath path = obj.AddComponent<iTweenPath>();
		Vector3 newEnd = new Vector3(endPlace.x, endPlace.y, obj.transform.position.z);
		PathCreator.CreatePath(ref path, obj.name, obj.transform.position, newEnd,
		                       3, -InventoryPanel.Instance.InventoryPreCuttingCamera.orthographicSize * 0.25f, 
		                       InventoryPanel.Instance.InventoryPreCuttingCamera.orthographicSize * 0.8f);
		
		ObjectPassType type = obj.GetComponent<ObjectPassType>();
		if (type != null) {
			type.SetType(ObjectPassType.PassType.None);
		}

		iTween.MoveTo(obj, iTween.Hash("path", iTweenPath.GetPath(path.pathName), "time", InventoryToPanelObject.flyTime, "easetype", iTween.EaseType.linear, "oncomplete", "OnPathComplete"));

        if (ObjectStartMoving != null)
        {
            ObjectStartMoving(this);
        }

        InventoryToPanelObject.AddObjectToInProcess(this.gameObject);
	}

	void OnPathComplete()
	{
		// unblock inventory
		InventoryPanel.Instance.Slider.IsBlocked = false;

		// enable desk button 
		InventoryPanel.Instance.EnableDeskButton ();

		// destroy object 
		iTween.ColorTo(this.gameObject, iTween.Hash("a", 0f, "time", InventoryToPanelObject.flyTime, "includechildren", true, "oncompletedestroy", true));
		if (ObjectWasInstalled != null)
		{
			ObjectWasInstalled(this);
			ObjectWasInstalled = null;
		}

		LevelsManager.OnLevelEnding -= OnLevelEnding;
		isProcess = false;
		InventoryToPanelObject.RemoveObjectFromInProcess(this.gameObject);
	}

    void OnLevelEnding()
	{
		LevelsManager.OnLevelEnding -= OnLevelEnding;

		if (transform != null && transform.parent != null)
			transform.parent = null;
		
		// Only a flight still running needs the slider unblocked and listeners notified; the
		// object itself is not destroyed here.
		if (isProcess)
		{
			InventoryPanel.Instance.Slider.IsBlocked = false;
			InventoryPanel.Instance.EnableDeskButton ();
			
			if (ObjectWasInstalled != null) 
			{
				ObjectWasInstalled (this);
				ObjectWasInstalled = null;
			}

			InventoryToPanelObject.RemoveObjectFromInProcess(this.gameObject);
			isProcess = false;
		}
    }

    void OnDestroy()
    {
        LevelsManager.OnLevelEnding -= OnLevelEnding;
    }
			
}
