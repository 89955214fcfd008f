/*
 * Runs the pub barman's dialogs and scheme hand-over from persistent triggers. Start hides the
 * scheme and "given" sprites, sets the barman's ObjectPassType and schedules a delayed dialog.
 * OnUp picks a dialog on click. Dialog callbacks set the level triggers that later Start and OnUp
 * calls read, so each scripted step plays once.
 */
using UnityEngine;

public class PubBarman : MonoBehaviour
{
	public GameObject BarmanScheme;

	public tk2dSprite BarmanGiven;

	private TriggerManager TM;

	private DeviceInput deviceInput;

	public void Start()
	{
		TM = GlobalsBridge.Instance.TriggerManager;
		// Fires after 0.5 s. The first dialog starts only if FirstBarmanDialogComplete still reads
		// FalseState at that moment.
		Invoke("StartBarmanDialog", 0.5f);
		if (BarmanScheme != null && BarmanScheme.activeSelf)
		{
			BarmanScheme.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);
			BarmanScheme.GetComponent<BoxCollider>().enabled = false;
		}
		if (BarmanGiven != null && BarmanGiven.gameObject.activeSelf)
		{
			BarmanGiven.color = new Color(1f, 1f, 1f, 0f);
		}
		// The pass-type calls below run in order, and later ones override earlier ones. With the
		// beer game passed and the scheme not yet given, the barman ends as None. Once
		// SchemeBarmanGiven is true he ends as InactiveSpeakingHero, whatever the first dialog
		// state.
		if (TM.GetLevelTriggerState("Pub", "FirstBarmanDialogComplete") != TriggerManager.TriggerState.TrueState)
		{
			GetComponent<ObjectPassType>().SetType(ObjectPassType.PassType.InactiveSpeakingHero);
		}
		else
		{
			GetComponent<ObjectPassType>().SetType(ObjectPassType.PassType.SpeakingHero);
		}
		if (TM.GetTriggerState("Pub_MG_BeerBarPassed") == TriggerManager.TriggerState.TrueState && TM.GetLevelTriggerState("Pub", "SchemeBarmanGiven") != TriggerManager.TriggerState.TrueState)
		{
			Invoke("StartSchemeBarmanGiven", 0.25f);
			GetComponent<ObjectPassType>().SetType(ObjectPassType.PassType.None);
		}
		if (TM.GetLevelTriggerState("Pub", "SchemeBarmanGiven") == TriggerManager.TriggerState.TrueState)
		{
			GetComponent<ObjectPassType>().SetType(ObjectPassType.PassType.InactiveSpeakingHero);
		}
		deviceInput = gameObject.IsHereDeviceInput();
		deviceInput.OnUp += OnUp;
	}

	public void OnUp(GameObject go)
	{
		// Dialog 21 and the trip to the beer-bar minigame are offered only after the projector
		// dialog and before the minigame is passed. Every other click plays dialog 5.
		if (TM.GetTriggerState("Pub_MG_BeerBarPassed") != TriggerManager.TriggerState.TrueState && TM.GetLevelTriggerState("Pub", "ProektorBarmanDialogComplete") == TriggerManager.TriggerState.TrueState)
		{
			DialogHelper.DialogProcess("Pub_Tod_Bar_21", OnBarmanBeerGameDialogFinished);
		}
		else
		{
			DialogHelper.DialogProcess("Pub_Tod_Bar_5");
		}
	}

	private void StartBarmanDialog()
	{
		if (TM.GetLevelTriggerState("Pub", "FirstBarmanDialogComplete") == TriggerManager.TriggerState.FalseState)
		{
			DialogHelper.DialogProcess("Pub_Tod_Bar_1", OnBarmanFirstDialogFinished);
		}
	}

	private void StartSchemeBarmanGiven()
	{
		DialogHelper.DialogProcess("Pub_Tod_Bar_3", OnBarmanSchemeGivenDialog);
	}

	private void OnBarmanSchemeGivenDialog()
	{
		// Fades the scheme in over 1 s and runs its Process after the same 1 s. The "given" sprite
		// fades in over 0.5 s, and iTween then calls BarmanGivenOn on this object to fade it out
		// again. Setting SchemeBarmanGiven keeps Start from scheduling the hand-over on later
		// visits.
		iTween.ColorTo(BarmanScheme, iTween.Hash("a", 1, "time", 1, "includechildren", false));
		BarmanScheme.GetComponent<InventoryToPanelObject>().PreProcess();
		BarmanScheme.GetComponent<InventoryToPanelObject>().Invoke("Process", 1f);
		iTween.ColorTo(BarmanGiven.gameObject, iTween.Hash("alpha", 1, "time", 0.5f, "oncomplete", "BarmanGivenOn", "oncompletetarget", base.gameObject));
		TriggerVerificator.SetTriggerLevelTrue("Pub", "SchemeBarmanGiven");
	}

	private void BarmanGivenOn()
	{
		iTween.ColorTo(BarmanGiven.gameObject, iTween.Hash("alpha", 0, "time", 0.5f, "oncompletetarget", base.gameObject));
	}

	private void OnBarmanFirstDialogFinished()
	{
		TriggerVerificator.SetTriggerLevelTrue("Pub", "FirstBarmanDialogComplete");
	}

	private void OnBarmanBeerGameDialogFinished()
	{
		GlobalsBridge.Instance.LevelsManager.GoByWay("Pub_To_Pub_MG_BeerBar");
	}
}
