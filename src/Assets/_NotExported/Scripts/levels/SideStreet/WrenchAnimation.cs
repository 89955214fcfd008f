/*
 * Links a wrench animation inside a window with a pipe pickup. The animation is started by message
 * once the window is shown, and when it stops the pipe's inventory component is processed. On
 * reload, if the animation had started but the pipe was not picked, Start reopens the window and
 * flags the animation to restart in OnWindowWasShown.
 */
using UnityEngine;

public class WrenchAnimation : MonoBehaviour
{
	public GameObject wrench;
	public GameObject pipe;
	
	bool needToStartAnim;
	
	void Start()
	{
		pipe.GetComponent<InventoryToPanelObject>().enabled = false;
		wrench.collider.enabled = false;
		
		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("SideStreet", "WrenchAnimationStarted") == TriggerManager.TriggerState.TrueState &&
			GlobalsBridge.Instance.TriggerManager.GetTriggerState("SideStreet_PipePicked") == TriggerManager.TriggerState.FalseState)
		{
			GlobalsBridge.Instance.WindowsManager.ShowWindow(transform.root.GetComponent<Window>(), null);
			
			needToStartAnim = true;
		}
	}
	
	void OnWindowWasShown()
	{
		if (needToStartAnim)
		{
			// BroadcastMessage also reaches this script's own StartAnimation, which records the
			// level trigger. The flag is then cleared so later shows do not restart it.
			BroadcastMessage("StartAnimation", SendMessageOptions.DontRequireReceiver);
			needToStartAnim = false;
		}
	}
	
	void StartAnimation()
	{
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("SideStreet", "WrenchAnimationStarted");
	}
	
	void PlaySound()
	{
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("SideStreet", "WreckingPipe");
	}
	
	void StopWrenchAnimation()
	{
		transform.root.GetComponent<Window>().ActivateWindow();
		// The component stays disabled, and its Process is called directly instead.
		pipe.GetComponent<InventoryToPanelObject>().enabled = false;
		pipe.GetComponent<InventoryToPanelObject>().Process();
		BroadcastMessage("StopAnimation", SendMessageOptions.DontRequireReceiver);
	}
}
