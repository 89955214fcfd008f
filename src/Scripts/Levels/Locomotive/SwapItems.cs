/*
 * Swaps an uncompleted sprite for a completed one inside a window. The uncompleted sprite fades
 * out while the completed one fades in over one second, and iTween's oncomplete then calls
 * AquireItem to finish the completed item. Meanwhile the window is deactivated, the panel slider
 * is blocked, and the item named after the window's root is removed and used. An optional quick
 * replica plays on show and an optional sound on swap; each is skipped when its string is empty.
 */
using UnityEngine;

public class SwapItems : MonoBehaviour 
{
	public tk2dSprite uncompletedItem;
	public tk2dSprite completedItem;
	public string showReplica = string.Empty;
	public string soundGroup = string.Empty;
	public string soundName = string.Empty;
	
	void Start () 
	{
		if(completedItem.collider != null)
		{
			completedItem.collider.enabled = false;
		}
	}

	void OnShowWindow()
	{
		if(!string.IsNullOrEmpty(showReplica))
		{
			QuickReplicaController.ShowQuickReplica(showReplica);
		}
	}

	void StartAnimation()
	{
		transform.root.GetComponent<Window>().DeactivateWindow();
		iTween.ColorTo(uncompletedItem.gameObject, iTween.Hash("a", 0, "easetype", iTween.EaseType.linear, "time", 1, "includechildren", false));
		iTween.ColorTo(completedItem.gameObject, iTween.Hash("a", 1, "easetype", iTween.EaseType.linear, "time", 1, "oncomplete", "AquireItem", "oncompletetarget", gameObject));
		InventoryPanel.Instance.Slider.IsBlocked = true;
		InventoryPanel.Instance.RemoveFromPanel(transform.root.name);
		InventoryPanel.Instance.UseCurrentObject();
		completedItem.GetComponent<InventoryToPanelObject>().PreProcess();
		if(!string.IsNullOrEmpty(soundGroup) && !string.IsNullOrEmpty(soundName))
		{
			GameData.GlobalsBridge.Instance.AudioManager.PlaySoundInGroup(soundGroup, soundName);
		}
	}
	
	void AquireItem()
	{
		completedItem.GetComponent<InventoryToPanelObject>().Process();
	}
}
