/*
 * Tracks the two items the boat needs, the paddle and Jessica. Once both level triggers are true,
 * it leaves for the sailing cut scene two seconds later. Start restores Jessica's visible colour
 * when she was already placed. Each drop handler records its item and rechecks the pair.
 */
using UnityEngine;

public class Boat : MonoBehaviour
{
	public GameObject paddle;
	public GameObject jessica;

	
	 void Start () 
	{
		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("TheLakeBoat", "JessicaInstalled") == TriggerManager.TriggerState.TrueState)
		{
			// A zero-duration colour tween snaps Jessica to white without fading.
			iTween.ColorTo(jessica, Color.white, 0);
		}
	}

	
	private void PaddleDropped()
	{
		GlobalsBridge.Instance.TriggerManager.SetTriggerTrue("TheLakeBoat_PaddleInstalled");
		CheckConditions();
	}

	
	private void JessicaDropped()
	{
		if (CameraZoomer.CanMakeZoomOut()) 
		{
			// Invoke takes a delay in seconds, so whatever ZoomOut returns is how long HideJess
			// waits. When no zoom-out is possible, she is hidden at once.
			JessicaOnTheHand.instance.Invoke("HideJess", CameraZoomer.instance.ZoomOut());
		}
		else
		{
			JessicaOnTheHand.instance.HideJess();
		}
		
		JessicaOnTheHand.SetJessicaOnHandTrigger(false);
		
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("TheLakeBoat", "JessicaInstalled");
		iTween.ColorTo(jessica, Color.white, 1);
		CheckConditions();
	}

	
	private void CheckConditions()
	{
		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("TheLakeBoat", "JessicaInstalled") == TriggerManager.TriggerState.TrueState &&
		    GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("TheLakeBoat", "PaddleInstalled") == TriggerManager.TriggerState.TrueState)
		{
			// For example, dropping the paddle after Jessica makes both checks true, and the scene
			// changes two seconds later.
			Invoke("ShowCutScene", 2);
		}
	}

	
	private void ShowCutScene()
	{
		// The on-hand trigger is set back to true just before the level change.
		JessicaOnTheHand.SetJessicaOnHandTrigger(true);
		GlobalsBridge.Instance.LevelsManager.GoByWay("TheLakeBoat_To_CutSceneSailing");
	}
	
	
	private void Click()
	{
		// Clicking plays the reminder line only in the half-finished state: Jessica placed, paddle
		// missing.
		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("TheLakeBoat", "JessicaInstalled") == TriggerManager.TriggerState.TrueState &&
		    GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("TheLakeBoat", "PaddleInstalled") == TriggerManager.TriggerState.FalseState)
		{
			DialogHelper.ReplicaProcess("TheLakeBoat_Tod_Replica_2");
		}
	}
}
