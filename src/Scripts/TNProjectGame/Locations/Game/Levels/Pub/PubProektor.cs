/*
 * Handles clicks on the pub projector. While ProektorBarmanDialogComplete reads FalseState, a
 * click plays dialog 2. Its callback sets that trigger, leads to the beer-bar minigame and makes
 * the barman a SpeakingHero again.
 */
using UnityEngine;

public class PubProektor : MonoBehaviour
{
	private TriggerManager TM;

	public Window ProjectorWindow;

	public PubBarman pubBarman;

	private DeviceInput deviceInput;

	private void Start()
	{
		TM = GlobalsBridge.Instance.TriggerManager;
		// This is the same condition under which PubBarman.OnUp offers the beer game; here it
		// marks the projector as an inactive window.
		if (TM.GetTriggerState("Pub_MG_BeerBarPassed") != TriggerManager.TriggerState.TrueState && TM.GetLevelTriggerState("Pub", "ProektorBarmanDialogComplete") == TriggerManager.TriggerState.TrueState)
		{
			GetComponent<ObjectPassType>().SetType(ObjectPassType.PassType.InactiveWindow);
		}
		deviceInput = gameObject.IsHereDeviceInput();
		deviceInput.OnUp += OnUp;
	}

	public void OnUp(GameObject go)
	{
		StartTodDialog();
	}

	private void StartTodDialog()
	{
		if (TM.GetLevelTriggerState("Pub", "ProektorBarmanDialogComplete") == TriggerManager.TriggerState.FalseState)
		{
			DialogHelper.DialogProcess("Pub_Tod_Bar_2", OnBarmanProektorDialogComplete);
		}
	}

	private void OnBarmanProektorDialogComplete()
	{
		TriggerVerificator.SetTriggerLevelTrue("Pub", "ProektorBarmanDialogComplete");
		GlobalsBridge.Instance.LevelsManager.GoByWay("Pub_To_Pub_MG_BeerBar");
		pubBarman.GetComponent<ObjectPassType>().SetType(ObjectPassType.PassType.SpeakingHero);
	}
}
