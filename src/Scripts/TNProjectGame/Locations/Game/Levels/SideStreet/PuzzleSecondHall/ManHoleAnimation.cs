/*
 * Tracks the side-street manhole opening through level triggers. StartAnimation sets HoleOpening,
 * consumes or hides the held item depending on JessHouse's AmuletOpened, and turns off the
 * collider. StopHoleAnimation sets ManHoleOpened, broadcasts StopAnimation to this object and its
 * children, and brings a hidden item back.
 */
using UnityEngine;

public class ManHoleAnimation : MonoBehaviour
{
	private void Start()
	{
		// If HoleOpening was set, ManHoleOpened is set too, so an opening that was started counts
		// as finished on the next load.
		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("SideStreet", "HoleOpening") == TriggerManager.TriggerState.TrueState)
		{
			GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("SideStreet", "ManHoleOpened");
		}
	}

	private void StartAnimation()
	{
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("SideStreet", "HoleOpening");
		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("JessHouse", "AmuletOpened") == TriggerManager.TriggerState.TrueState)
		{
			InventoryPanel.Instance.UseCurrentObject();
		}
		else
		{
			InventoryPanel.Instance.HideCurrentObject();
		}
		base.collider.enabled = false;
	}

	private void StopHoleAnimation()
	{
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("SideStreet", "ManHoleOpened");
		BroadcastMessage("StopAnimation", SendMessageOptions.DontRequireReceiver);
		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("JessHouse", "AmuletOpened") != TriggerManager.TriggerState.TrueState)
		{
			InventoryPanel.Instance.ShowCurrentHiddenObject();
		}
	}

	private void PlaySound1()
	{
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("SideStreet", "ManHoleMoving1");
	}

	private void PlaySound2()
	{
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("SideStreet", "ManHoleMoving2");
	}
}
