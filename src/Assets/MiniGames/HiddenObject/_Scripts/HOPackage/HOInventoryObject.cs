/*
 * When its window is shown, prepares the child inventory object and sets its picked trigger true.
 */
using UnityEngine;

public class HOInventoryObject : MonoBehaviour
{
    private void OnShowWindow()
    {
        this.GetComponentInChildren<InventoryToPanelObject>().PreProcess();
        GlobalsBridge.Instance.TriggerManager.SetTriggerTrue( this.GetComponentInChildren<InventoryToPanelObject>().isPickedTrigger );
    }
}
