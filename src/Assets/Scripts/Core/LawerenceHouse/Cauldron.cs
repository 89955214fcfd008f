/*
 * Boils the amber once both the lighter trigger and the amber trigger are counted. Triggers
 * already true in Start add to the count directly, and the rest get listeners. The wood-burning
 * sound starts when the fire trigger is found true, in Start or on a later change. The other
 * handlers serve window and animation events: starting the torch animation, swapping the torch
 * sprites, lighting the torch fire and handing the amber torch to the inventory.
 */
using UnityEngine;

public class Cauldron : MonoBehaviour, TriggerManager.ITriggerListener {
	public GameObject torch;
	public GameObject torchAmber;
	public ParticleSystem torchFire;
	/// <summary>
	/// Incremented once for each trigger found true in Start and once per OnTriggerChanged call,
	/// whichever trigger changed. For example, fire true in Start gives 1, and a later amber change
	/// gives 2, so the cauldron boils.
	/// </summary>
	private int n = 0;
	private bool firePlays = false;
	public string fireTrigger = "LawrenceRoom_LighterWasApplied";
	public string amberTrigger = "LawrenceRoom_AmberWasApplied";
	// Use this for initialization
	void Start () {
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState(fireTrigger) == TriggerManager.TriggerState.TrueState)
		{
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("LawrenceRoom", "WoodBurning");
			firePlays = true;
			n++;
		}
		else
		{
			GlobalsBridge.Instance.TriggerManager.AddListener(fireTrigger, this);
		}
		if(GlobalsBridge.Instance.TriggerManager.GetTriggerState(amberTrigger) == TriggerManager.TriggerState.TrueState)
		{
			n++;
		}
		else
		{
			GlobalsBridge.Instance.TriggerManager.AddListener(amberTrigger, this);
		}
		if(n >= 2)
		{
			// Both triggers were already true, so n is 2; this call raises it to 3 and applies the
			// boiled trigger and sound.
			OnTriggerChanged(string.Empty);
		}
	}

	public void OnWindowWasShown()
	{// when animation begins
		// Broadcasts StartAnimation only when the torch was applied and the torch-light pickup
		// trigger is still Undefined.
		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("LawrenceRoom", "TorchWasApplied") == TriggerManager.TriggerState.TrueState
		    && GlobalsBridge.Instance.TriggerManager.GetTriggerState("LawrenceRoom_TorchLightPicked") == TriggerManager.TriggerState.Undefined)
		{
			BroadcastMessage("StartAnimation", SendMessageOptions.DontRequireReceiver);
		}
	}

	public void StartAnimation()
	{// starts to animate when action was complete
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("LawrenceRoom", "TorchWasApplied");
		torchAmber.GetComponent<InventoryToPanelObject>().PreProcess();
	}

	public void OnTriggerChanged(string triggerName)
	{
		n++;
		if (!firePlays && GlobalsBridge.Instance.TriggerManager.GetTriggerState(fireTrigger) == TriggerManager.TriggerState.TrueState)
		{
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("LawrenceRoom", "WoodBurning");
			firePlays = true;
		}
		if(n >= 2)
		{
			GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("LawrenceRoom", "AmberWasBoiled");
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("LawrenceRoom", "BoilingAmber");
		}
	}

	void ShowTorchAmber()
	{// removes the torch and shows the torch in amber
		iTween.ColorTo(torch, iTween.Hash("a", 0, "time", .5f, "includechildren", false));
		iTween.ColorTo(torchAmber, Color.white, .5f);
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("LawrenceRoom", "PutInAmber");
	}

	void FireTorch()
	{// fires the torch
		torchFire.gameObject.SetActive(true);
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("LawrenceRoom", "TorchBurning");
	}

	void PickTorch()
	{
		transform.root.GetComponent<Window>().ActivateWindow();
		torchAmber.GetComponent<InventoryToPanelObject>().ObjectWasInstalled += HandleObjectWasInstalled;
		torchAmber.GetComponent<InventoryToPanelObject>().Process();
	}

	private void HandleObjectWasInstalled (InventoryToPanelObject sender)
	{
		torchFire.Stop();
	}

	void OnDestroy()
	{
		if (!Application.isEditor)
		{
			GlobalsBridge.Instance.TriggerManager.RemoveListener(this);
		}
	}
}
