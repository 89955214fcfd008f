/*
 * Opens the parking gates once the gear engine minigame trigger is set, and only then makes the
 * car clickable. On the first opening, "GatesOpened" is set and the gates animate after 2 seconds.
 * Later loads jump straight to the end frame. carControl's collider stays off until the gates have
 * finished.
 */
using UnityEngine;

public class GatesAnimation : MonoBehaviour
{
	public SmoothSpritesSequencer leftGate;
	public SmoothSpritesSequencer rightGate;
	public GameObject carControl;

	void Start ()
	{
		carControl.collider.enabled = false;

		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("Parking_MG_GearEnginePassed") == TriggerManager.TriggerState.TrueState) 
		{
			OpenGates();
		}
    }

    void OpenGatesAnimated()
    {
		leftGate.StartAnimation();
		rightGate.StartAnimation();

		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Parking", "GateOpening");

		// Waits for the longer of the two gate animations; for example, 1.5 s and 2 s gives 2 s.
		Invoke("EnableCarControl", leftGate.animationTime > rightGate.animationTime ? leftGate.animationTime : rightGate.animationTime);
		
		if(CameraZoomer.CanMakeZoomOut())
			CameraZoomer.instance.ZoomOut();
	}
	void OpenGates()
	{
		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("Parking", "GatesOpened") != TriggerManager.TriggerState.TrueState) {
			GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("Parking", "GatesOpened");
            Invoke("OpenGatesAnimated", 2.0f);
        } else {
			leftGate.ShowEndPhase();
			rightGate.ShowEndPhase();

			EnableCarControl();
		}

		if(CameraZoomer.CanMakeZoomOut())
			CameraZoomer.instance.ZoomOut();
	}

	void EnableCarControl() 
    {
		carControl.collider.enabled = true;
	}
}
