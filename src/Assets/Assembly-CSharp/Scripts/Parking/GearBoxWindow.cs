/*
 * Sets Parking triggers when the gearbox window is shown and when the gear is installed.
 * Installing fades the gear's alpha to 1 over one second; iTween's oncomplete then calls
 * GearInstalled on this object, which goes to the gear engine minigame.
 */
using UnityEngine;

public class GearBoxWindow : MonoBehaviour {
	public GameObject gear;


	void OnShowWindow()
	{
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("Parking", "GearBoxWindowWasShown");
	}

	void InstallGear()
	{
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("Parking", "GearInstalled");

		iTween.ColorTo(gear, iTween.Hash("a",1.0f, "time", 1.0f, "oncomplete", "GearInstalled", "oncompletetarget", gameObject));
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Parking", "SetGear");
	}

	void GearInstalled()
	{
		GlobalsBridge.Instance.LevelsManager.GoByWay("Parking_To_MG_GearEngine");
	}
}
