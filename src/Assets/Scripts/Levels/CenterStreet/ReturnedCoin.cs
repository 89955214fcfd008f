/*
 * Marks CoinReturned in the CenterStreet triggers and hands over to
 * PhoneController.CoinWasReturned.
 */
using UnityEngine;

public class ReturnedCoin : MonoBehaviour {

	public PhoneController controller;
	
	void StopAnimation () {
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("CenterStreet", "CoinReturned");
		controller.CoinWasReturned();
	}
}
