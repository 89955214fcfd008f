/*
 * Sets up the bridge scene from saved triggers. The exit to the center street is enabled only once
 * the second bridge dialog is done, and a heartbeat sound keeps playing until the blood ampoule
 * has been drunk. If the ampoule was drunk but that dialog never ran, the dialog plays shortly
 * after load. Leaving the scene depends on the purchase state.
 */
using System;
using UnityEngine;

public class BridgeLevel : MonoBehaviour {
	protected TriggerManager TM;
	protected DialogsManager DM;
	protected Window dialogWindow;
	public GameObject Lowerence;
	public GameObject PassWay;
	public static BridgeLevel instance = null;
	
	private GameObject PassControlToCenterStreet;
	
	[NonSerialized]
	public SoundObject soundObject;
	
	void Start () {
		instance = this;
		// GameObject.Find returns only active objects, so this object must be active when the
		// scene loads; it is switched on or off below.
		PassControlToCenterStreet = GameObject.Find("PassControlToCenterStreet").gameObject;
		TM = GlobalsBridge.Instance.TriggerManager as TriggerManager;
		DM = GlobalsBridge.Instance.DialogsManager as DialogsManager;
		if (PassWay != null && PassWay.activeSelf)
			PassWay.GetComponentInChildren<BoxCollider>().enabled = false;
		if (TM.GetTriggerState("Bridge_TalkDialog_2") == TriggerManager.TriggerState.TrueState)
		{
			PassControlToCenterStreet.SetActive(true);
			Destroy(GameObject.Find("BloodHeart"));
		}
		else
		{
			PassControlToCenterStreet.SetActive(false);
		}

		if (TM.GetTriggerState("BloodRing_1_DrinkAmpula") != TriggerManager.TriggerState.TrueState)
		{
			soundObject = GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Bridge", "HeartBeat");
		}
		// When the ampoule was drunk but the second dialog has not run, the heart is removed and
		// OnBloodRingFinish runs after 0.1 s. That method marks the dialog done, so this branch is
		// not taken on the next load.
		if (TM.GetTriggerState("BloodRing_1_DrinkAmpula") == TriggerManager.TriggerState.TrueState && TM.GetTriggerState("Bridge_TalkDialog_2") != TriggerManager.TriggerState.TrueState)
		{
			if (GameObject.Find("BloodHeart") != null)
				Destroy(GameObject.Find("BloodHeart").gameObject);
			Invoke("OnBloodRingFinish",0.1f);
		}
	}

	private void StartFirstTodDialog() {
		QuickReplicaController.ShowQuickReplica("Bridge_TodFirstDialog");
		TM.SetLevelTriggerTrue("Bridge","StartFirstTodDialog");
	}

	public void OnBloodRingFinish()
	{
		DialogHelper.DialogProcess("Bridge_TalkDialog_2");
		TM.SetTriggerTrue("Bridge_TalkDialog_2");
		PassControlToCenterStreet.SetActive(true);
	}

	void PassToCenterStreet()
	{
		// Without a purchase the upsell screen is shown and the transition is skipped.
		if (!GlobalsBridge.Instance.FreemiumManager.IsPurchased())
		{
			GlobalsBridge.Instance.FreemiumManager.ShowUpsellScreen(null);
			
			XpromoDemo.Log("ce_upsellreached('Completed')");
			
			return;
		}
		
		StrategyVampiresParalaxType.RunParalaxFromCamera("Bridge_To_CenterStreet");
	}
	
	private void OnGameWasPurchased(bool result)
	{
		if (!result) return;
		
		StrategyVampiresParalaxType.RunParalaxFromCamera("Bridge_To_CenterStreet");
	}
}
