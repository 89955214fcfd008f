/*
 * Lets the player pick the wood up as an inventory cursor. A press clears the current inventory
 * object and switches to the inventory cursor carrying a fake WoodFull item drawn with this
 * object's sprite. The wood is then faded out and made unclickable. If the cursor changes again
 * before WoodWasApplied is set, the wood reappears, becomes clickable and the handler
 * unsubscribes.
 */
using UnityEngine;

public class Wood : MonoBehaviour {
	private InventoryCursor cursor;
	public string cursorSprite = "WoodFull";
	// Use this for initialization
	void Start () {
		// A DeviceInput is added when none is present, so the press handler can attach.
		if(GetComponent<DeviceInput>() == null)
		{
			gameObject.AddComponent<DeviceInput>();
		}
		GetComponent<DeviceInput>().OnDown += HandleOnDown;
	}

	private void HandleOnDown (GameObject sender)
	{
		InventoryPanel.Instance.DisActivateCurrentObject();
		// Nothing else happens when the inventory cursor can't be set.
		if(GlobalsBridge.Instance.CursorManager.SetCursor("Inventory"))
		{
			cursor = (InventoryCursor)GlobalsBridge.Instance.CursorManager.CurrentCursor;
			cursor.inventoryInfo = InventoryPanel.Instance.ActivateFakeObject("WoodFull", 1);
			// Ties the cursor to the finger that pressed this object.
			cursor.fingerID = GlobalsBridge.Instance.InputManager.GetObjectFingerID(sender);
			tk2dSprite activeObject = cursor.activeObject.GetComponent<tk2dSprite>();
			activeObject.SwitchCollectionAndSprite(gameObject.Sprite().Collection, gameObject.Sprite().GetSpriteIdByName(cursorSprite));
			// The cursor copy is shown at 70% scale.
			cursor.activeObject.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
			iTween.ColorTo(gameObject, new Color(1f, 1f, 1f, 0f), 1f);
			collider.enabled = false;
			GlobalsBridge.Instance.CursorManager.OnCursorChanged += HandleGlobalsBridgeInstanceCursorManagerOnCursorChanged;
		}
	}

	private void HandleGlobalsBridgeInstanceCursorManagerOnCursorChanged (Cursor before, Cursor now)
	{
		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("LawrenceRoom", "WoodWasApplied") != TriggerManager.TriggerState.TrueState)
		{
			iTween.ColorTo(gameObject, Color.white, 1f);
			collider.enabled = true;
			GlobalsBridge.Instance.CursorManager.OnCursorChanged -= HandleGlobalsBridgeInstanceCursorManagerOnCursorChanged;
		}
	}

	void OnDestroy()
	{
		if (!Application.isEditor)
		{
			GlobalsBridge.Instance.CursorManager.OnCursorChanged -= HandleGlobalsBridgeInstanceCursorManagerOnCursorChanged;
		}
	}
}
