/*
 * Makes the cursor carry an inventory item's sprite, held in the ActiveObject child, under it
 * while the player drags it. ChangeType switches the cursor's tk2d animation clip by type name.
 * The four Direct* names have no clip of their own, so they reuse the shared "Direction" clip and
 * rotate it. When the item is released, ReturnActiveObjectBack either fades the carried sprite out
 * or hands it to InventoryActiveObject, which flies it back to its panel slot. In both cases the
 * panel's current object is then deactivated.
 */
using UnityEngine;

public class InventoryCursor : Cursor
{
	[HideInInspector]
	public InventoryPanel.InternalInventoryInfo inventoryInfo;
	/// <summary>
	/// When positive, ItemsCount overrides the count stored in the inventory info (see
	/// GetItemsCount).
	/// </summary>
	protected int howMuchClick = 0;
	[System.NonSerialized]
	public GameObject activeObject;
	/// <summary>
	/// True while the cursor is rotated away from 0 degrees, so the next clip change knows it must
	/// rotate back first.
	/// </summary>
	protected bool direction = false;
	public int ItemsCount = 1;
	
	protected override void Awake()
	{
		base.Awake();
		activeObject = transform.Find("ActiveObject").gameObject;
		activeObject.Sprite().viewCamera = myCamera;
		cursorName = "InventoryArrow";
	}
	
	protected override void Start()
	{
		base.Start();
		// The carried sprite starts fully transparent and fades in over half of
		// InventoryToPanelObject.dissapearTime.
		activeObject.Sprite().color = new Color(1,1,1,0);
		activeObject.Sprite().MakePixelPerfect();
		iTween.ColorTo(activeObject, Color.white, InventoryToPanelObject.dissapearTime / 2f);
	}
	
	public override bool IsNameEqual(string cname)
	{
		return cname == "Inventory";
	}
	
	public int GetItemsCount(InventoryPanel.InventoryInfo info)
	{
		// Any value of 0 or less falls back to the item's own count. For example, ItemsCount 1
		// returns 1 even when info.count is 5.
		if(ItemsCount > 0)
			return ItemsCount;
		return info.count;
	}
	
	public override void InitNameMetrics()
	{
		base.InitNameMetrics();
		cursorFamily = "InventoryFamily";
	}
	
	protected void Rotate(float angle)
	{	
		// Children are detached before rotating so the carried item keeps its upright orientation.
		// Only activeObject is re-parented afterwards.
		transform.DetachChildren();
		transform.rotation = Quaternion.Euler(0, 0, angle);
		if(activeObject != null)
		{
			activeObject.transform.parent = transform;
		}
	}
	
	protected void GetRenderOffsetFromAnotherType(string typeName)
	{
		// Copies the pixel render offset from the cursor prefab registered under typeName, then
		// recomputes the offset and repositions the cursor. Nothing happens when no such prefab is
		// found.
		Cursor temp = GlobalsBridge.Instance.CursorManager.GetCursorPrefab(typeName);
		if(temp != null)
		{
			renderOffsetInPixel = temp.renderOffsetInPixel;
			UpdateRenderOffset();
			MoveCursor();
		}
	}
	
	public virtual void ChangeType(string typeName)
	{
		ChangeType(typeName, true);
	}
	
	public virtual void ChangeType(string typeName, bool changeRenderOffset)
	{
		// An early return when this type is already shown. cursorName stores the type with the
		// "Inventory" prefix.
		if(cursorName == "Inventory" + typeName)
			return;
		int k = this.GetComponent<tk2dAnimatedSprite>().anim.GetClipIdByName(typeName);
		if(k != -1)
		{
			// A real clip always plays unrotated, so any leftover Direct* rotation is undone
			// first.
			if(direction == true)
			{
				this.Rotate(0);
				direction = false;
			}
			this.GetComponent<tk2dAnimatedSprite>().Play(k);
			cursorName = "Inventory" + typeName;
		}
		else
		{
			if(typeName == "DirectLeft")
			{
				// Trace for "DirectLeft": the recursive call plays the "Direction" clip and resets
				// the rotation to 0. The cursor is then turned 90 degrees and cursorName becomes
				// "InventoryDirectLeft". DirectTop uses the clip unrotated.
				ChangeType("Direction", changeRenderOffset);
				this.Rotate(90);
				direction = true;
				cursorName = "Inventory" + typeName;
			} 
			if(typeName == "DirectTop")
			{
				ChangeType("Direction", changeRenderOffset);
				cursorName = "Inventory" + typeName;
			} 
			if(typeName == "DirectRight")
			{
				ChangeType("Direction", changeRenderOffset);
				this.Rotate(270);
				direction = true;
				cursorName = "Inventory" + typeName;
			}
			if(typeName == "DirectBottom")
			{
				ChangeType("Direction", changeRenderOffset);
				this.Rotate(180);
				direction = true;
				cursorName = "Inventory" + typeName;
			}
		}
		
		if(changeRenderOffset)
			GetRenderOffsetFromAnotherType(typeName);
	}

	public void ReturnActiveObjectBack(bool use)
	{
		if(inventoryInfo == null)
			return;
		if(ToolTip.Instance != null &&  !inventoryInfo.isFake)
			ToolTip.Instance.RemoveToolTip();
		// Fake items, and items that were used, fade out where they are. Any other item flies back
		// into the panel.
		if(inventoryInfo.isFake || use)
		{
			FadeBack();
		}
		else
		{
			ThrowBack();
		}
		InventoryPanel.Instance.DisActivateCurrentObject();
	}
	
	protected void ThrowBack()
	{
		if(activeObject == null)
			return;
		// Parenting to the camera stops later cursor moves from dragging the released sprite
		// along.
		activeObject.transform.parent = myCamera.transform;
		
		Vector3 endposition = InventoryPanel.Instance.Slider.GetPreMountPlace(inventoryInfo.info);
		InventoryPanel.Instance.PreBuildPanel(inventoryInfo.info);
		InventoryPanel.Instance.Slider.DisableButtons();
		// The slider stays blocked until the flight ends; InventoryActiveObject.OnPathComplete
		// clears the flag.
		InventoryPanel.Instance.Slider.IsBlocked = true;
		float z = InventoryPanel.Instance.GetInventoryItemsCamera().transform.position.z + 2;
		InventoryPanel.Instance.ShowDesk(false);
		Camera cam = myCamera;
		Camera another = InventoryPanel.Instance.GetInventoryItemsCamera();
		// Moves the sprite from this cursor camera's space into the inventory-items camera's
		// space, 2 units in front of that camera in z.
		activeObject.transform.position = WindowsManager.ConvertPosition(activeObject.transform.position, cam, another, z);

		activeObject.GetComponent<InventoryActiveObject>().info = inventoryInfo.info;
		activeObject.GetComponent<InventoryActiveObject>().StartMoving(endposition, another);
		// Clearing the reference makes a second ThrowBack or FadeBack call a no-op.
		activeObject = null;
	}

	protected void FadeBack()
	{
		if(activeObject == null)
			return;
		activeObject.transform.parent = myCamera.transform;
		// Fades alpha to 0 over half of dissapearTime, and iTween destroys the object when the
		// fade completes.
		iTween.ColorTo(activeObject, iTween.Hash("a", 0f, "time", InventoryToPanelObject.dissapearTime / 2f, "oncompletedestroy", true));
		activeObject = null;
	}
}
