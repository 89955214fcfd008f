/*
 * Drives the plate-throwing animation, its sounds and the crow taking off, then destroys itself.
 * On load, if the game has not been rated and the sitting-room code note has been picked, it
 * offers the rate dialog once the fade is gone.
 */
using UnityEngine;

public class FlyingPlate : MonoBehaviour {
	public GameObject crow;
	public GameObject pin;
	
	void Start () {
		if (!GlobalsBridge.Instance.Settings.wasRated)
		{
			LevelsManager.OnLevelLoadedAndFadeWasHiden += OnLevelLoadedAndFadeWasHiden;
		}
		animation["FlyingPlate"].layer = 0;
		// Rotation sits on a higher layer than the flight, so the cross-fade in Update blends it
		// over the flight path.
		animation["FlyingPlateRotation"].layer = 1;
	}
	
	private void OnLevelLoadedAndFadeWasHiden()
	{
		LevelsManager.OnLevelLoadedAndFadeWasHiden -= OnLevelLoadedAndFadeWasHiden;
		if ((GlobalsBridge.Instance.TriggerManager as TriggerManager).GetTriggerState("NoteWithSittingRoomCodePicked") == TriggerManager.TriggerState.TrueState)
		{
			(GlobalsBridge.Instance.FreemiumManager as FreemiumManager).ShowRateMeDialog();
		}
	}
	
	private void StartAnimation()
	{
		animation.Play();
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Cemetery","PlateThrowing");
	}

	void Update () {
		animation.CrossFade("FlyingPlateRotation");
	}
	
	private void SwapBats()
	{
		pin.animation.Play();
		crow.animation.Play("StartFly");
		iTweenEvent.GetEvent(crow,"Fly").Play();
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Cemetery","FlyingCrow");
	}
	
	private void EndAnimation()
	{
		Destroy(gameObject);
	}
}
