/*
 * Drives the parking car sequence: the hood opens, it closes once the tubes minigame is passed, a
 * dialog plays, then the car drives off and the game moves to the lake. The level triggers
 * "CarHoodOpened" and "CarDriveStarted" let Start resume at the right stage on reload. If the
 * drive has started, it replays at once, or waits for GameInterfaceManager.OnInterfaceEnabled when
 * no interface instance exists yet. Each step is chained to the next with Invoke, timed to the
 * length of the clip that is playing.
 */
using UnityEngine;

public class CarHoodAnimation : MonoBehaviour {
	public GameObject car;
	public GameObject carLights;
	public GameObject lawrence;
	public GameObject passengers;


	void Start()
	{
		if(GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("Parking", "CarDriveStarted") == TriggerManager.TriggerState.TrueState)
		{
			if(GameInterfaceManager.Instance != null)
			{
				OnDialogFinished();
			}
			else
			{
				// Removed again in OnDialogFinished and OnDestroy, so the handler runs at most
				// once and not after this object is gone.
				GameInterfaceManager.OnInterfaceEnabled += OnDialogFinished;
			}
		}
		else if(GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("Parking", "CarHoodOpened") == TriggerManager.TriggerState.TrueState)
		{
			OpenHoodPermanent();
		}
	}


	public void OpenHood()
	{
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("Parking", "CarHoodOpened");

		car.animation.Play("CarHood");
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Parking", "OpenHood");

		if(CameraZoomer.CanMakeZoomOut())
			CameraZoomer.instance.ZoomOut();

	}

	public void OpenHoodPermanent()
	{
		car.animation.Play("CarHoodOpened");

		// The hood closes only once the tubes minigame trigger is set, after a delay equal to
		// LevelsManager.fadingTime.
		if(GlobalsBridge.Instance.TriggerManager.GetTriggerState("Parking_MG_TubesUnderHoodPassed") == TriggerManager.TriggerState.TrueState)
		{
			Invoke("CloseHood", GlobalsBridge.Instance.LevelsManager.fadingTime);
		}


		if(CameraZoomer.CanMakeZoomOut())
			CameraZoomer.instance.ZoomOut();
	}

	public void CloseHood()
	{
		car.animation.Play("CarHoodClosing");
		// HoodWasClosed runs when the closing clip ends.
		Invoke("HoodWasClosed", car.animation["CarHoodClosing"].length);
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Parking", "CloseHoodIgnition");
	}

	void HoodWasClosed()
	{
		iTween.ColorTo(carLights, Color.white, .5f);
		iTween.ColorTo(lawrence, new Color(1, 1, 1, 0), .5f);

		passengers.SetActive(true);

		DialogHelper.DialogProcess("Parking_Tod_Law_1", OnDialogFinished);
	}

	void OnDialogFinished()
	{
		// Unsubscribing first keeps a later interface event from starting the drive a second time.
		GameInterfaceManager.OnInterfaceEnabled -= OnDialogFinished;
		
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("Parking", "CarDriveStarted");

		// Repeats the fade from HoodWasClosed, which covers the reload path that never calls that
		// method.
		iTween.ColorTo(lawrence, new Color(1, 1, 1, 0), .5f);
		car.animation.Play("C4D Animation Take");
		Invoke("CarDriveAnimationFinished", car.animation["C4D Animation Take"].length);
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Parking", "CarDrive");

		if(CameraZoomer.CanMakeZoomOut())
			CameraZoomer.instance.ZoomOut();
		// Scene colliders and the journal button stay off for the whole drive. The journal is
		// turned back on in CarDriveAnimationFinished, just before the level change.
		ColliderWorker.DisableAllSceneColliders();
        JournalButton.instance.DisActivate();
    }

	void CarDriveAnimationFinished()
	{
        JournalButton.instance.Activate();
        GlobalsBridge.Instance.LevelsManager.GoByWay("Parking_To_TheLake");
	}

	void OnDestroy()
	{
		GameInterfaceManager.OnInterfaceEnabled -= OnDialogFinished;
	}
}
