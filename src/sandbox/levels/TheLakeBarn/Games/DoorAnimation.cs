/*
 * Coordinates the barn door sequence: the axe swings at the door, the door is installed, and two
 * level triggers record progress. Start resumes the animation when it had begun but the door was
 * never installed. StopDoorAnimation restores the hidden inventory item and processes the door.
 * The install callback then sets the trigger that stops Start from resuming again.
 */
using UnityEngine;

public class DoorAnimation : MonoBehaviour
{
	public GameObject axe;
	public InventoryToPanelObject door;
	
	
	 void Start () 
	{
		// The axe's collider starts disabled on every load.
		axe.collider.enabled = false;
		
		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("TheLakeBarn", "DoorOpening") == TriggerManager.TriggerState.TrueState &&
		    GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("TheLakeBarn", "DoorWasInstalled") == TriggerManager.TriggerState.FalseState)
		{
			// BroadcastMessage also reaches this component's own StartAnimation, so resuming sets
			// DoorOpening again and hides the current inventory item.
			BroadcastMessage("StartAnimation", SendMessageOptions.DontRequireReceiver);
		}
	}

	
	private void StartAnimation()
	{
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("TheLakeBarn", "DoorOpening");
		InventoryPanel.Instance.HideCurrentObject();
	}

	
	private void StopDoorAnimation()
	{
		InventoryPanel.Instance.ShowCurrentHiddenObject();
		// The install handler is subscribed before Process runs, so the DoorWasInstalled trigger
		// is recorded when installation completes.
		door.ObjectWasInstalled += HandleDoorObjectWasInstalled;;
		door.Process();
		
		BroadcastMessage("StopAnimation", SendMessageOptions.DontRequireReceiver);
	}

	
	private void HandleDoorObjectWasInstalled(InventoryToPanelObject sender)
	{
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("TheLakeBarn", "DoorWasInstalled");
	}

	
	private void PlaySound()
	{
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("TheLakeBarn", "AxeAtDoor");
	}
}
