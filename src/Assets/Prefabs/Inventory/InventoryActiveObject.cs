/*
 * Animates an inventory item sprite released from the cursor back to its slot in the inventory
 * panel. The sprite follows a generated path while spinning one full turn. Once the path ends, the
 * object leaves InventoryToPanelObject's in-process set, unblocks the panel slider, fades out and
 * is destroyed, and the panel shows the item.
 */
using UnityEngine;

public class InventoryActiveObject : MonoBehaviour 
{
	[System.NonSerialized]
	public InventoryPanel.InventoryInfo info;
	
	void Start () 
	{
		if(collider != null)
			collider.enabled = false;
	}

	public void StartMoving(Vector3 endPlace, Camera dstCam){
		iTweenPath pathx = gameObject.AddComponent<iTweenPath>();
		// The flight keeps the sprite's current depth and takes only x and y from the target.
		Vector3 temp = new Vector3(endPlace.x, endPlace.y, transform.position.z);
		PathCreator.CreatePath( ref pathx, this.name, transform.position, temp, 3);
		iTween.MoveTo (gameObject, iTween.Hash ("path", iTweenPath.GetPath(pathx.pathName), "time", InventoryToPanelObject.flyTime, "easetype", iTween.EaseType.linear, "oncomplete", "OnPathComplete"));
		// The spin is split into two half-turns, each lasting flyTime / 2: 0 to 180 degrees here,
		// then 180 to 360 in OnRotateComplete. The full turn therefore lasts as long as the path
		// flight.
		iTween.RotateTo (gameObject, iTween.Hash ("z", 180f, "time", InventoryToPanelObject.flyTime / 2f, "easetype", iTween.EaseType.linear, "oncomplete", "OnRotateComplete"));
		InventoryToPanelObject.AddObjectToInProcess(gameObject);
	}

	private void OnRotateComplete()
	{
		iTween.RotateTo (gameObject, iTween.Hash ("z", 360f, "time", InventoryToPanelObject.flyTime / 2f, "easetype", iTween.EaseType.linear));
	}
	
	private void OnPathComplete()
	{
		InventoryToPanelObject.RemoveObjectFromInProcess(gameObject);
		if(InventoryPanel.Instance.Slider != null)
		{
			// Releases the block that InventoryCursor.ThrowBack set before the flight.
			InventoryPanel.Instance.Slider.IsBlocked = false;
			InventoryPanel.Instance.Slider.UpdateVisibleObjects();
		}
		iTween.ColorTo(gameObject, iTween.Hash("a", 0f, "time", InventoryToPanelObject.dissapearTime, "oncompletedestroy", true));
		InventoryPanel.Instance.ShowInventoryItem(info);
		InventoryPanel.instance.ProcessHideDeskWithAnySecondsDelay();
	}
}
