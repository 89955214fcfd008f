/*
 * Plays the plate-unscrewing sequence. The screwdriver fades in and animates while the window is
 * deactivated, then fades out, and at the end of the next frame the plate is sent to the
 * inventory. Once the plate is installed, the window is reactivated and this object is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Screwdriver : MonoBehaviour {
	public GameObject screwdriver;
	public GameObject plate;
	
	public void Start()
	{
		plate.UnActivateCollider();
	}
	
	public void StartAnimation()
	{
		iTween.ColorTo(screwdriver, iTween.Hash("a",1f, "time", 1f, "oncomplete", "OnWasAppeared"));
		transform.root.gameObject.GetComponent<Window>().DeactivateWindow();
		plate.GetComponent<InventoryToPanelObject>().PreProcess();
		animation.Play();
	}
	
	public void OnWasAppeared()
	{
		animation.Play();
	}
	
	public void AnimationEnded()
	{
		iTween.ColorTo(screwdriver, iTween.Hash("a",0f, "time", 1f));
		StartCoroutine(ProcessPlate());
	}
	
	IEnumerator ProcessPlate()
	{
		yield return new WaitForEndOfFrame();
		// Subscribing before Process means the installed event is not missed if Process raises it
		// at once.
		plate.GetComponent<InventoryToPanelObject>().ObjectWasInstalled += HandleObjectWasInstalled;
		plate.GetComponent<InventoryToPanelObject>().Process();
	}
	
	void HandleObjectWasInstalled (InventoryToPanelObject sender)
	{
		transform.root.gameObject.GetComponent<Window>().ActivateWindow();
		Destroy(gameObject);	
	}
	
	private void OnShowWindow()
	{
		// Once the plate has been picked, the screwdriver stays hidden whenever the window
		// reopens.
		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("Cemetery","MonumentPlatePicked") == TriggerManager.TriggerState.TrueState)
			gameObject.SetActive(false);
	}
	
	private void PlaySound()
	{
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Cemetery", "PlateHacking");
	}
}
