/*
 * Handles using the pliers on the prison grate. It activates the nippers, starts their cutting,
 * uses up the selected inventory item and swaps the "GrateClose" and "GrateOpen" level triggers.
 * During the UsePliers tutorial phase it also disables the hint and ways buttons. The nippers
 * later message MoveGratesOnMainScene; half a second after that, PrisonScript on "Grates" re-reads
 * the triggers to show the open grate.
 */
using UnityEngine;

public class PrisonGrateScript : MonoBehaviour {
	public GameObject nippers;

    private void ActivateByPliers()
    {

		nippers.SetActive(true);

		nippers.SendMessage ("StartCrossing", SendMessageOptions.DontRequireReceiver);
        InventoryPanel.Instance.UseCurrentObject();
        GlobalsBridge.Instance.TriggerManager.SetLevelTriggerFalse("Prison", "GrateClose");
        GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("Prison", "GrateOpen");

		if (StrategyVampiresTutorial.IsTutorialActive() && StrategyVampiresTutorial.GetCurrentPhase() == TutorialMessage.Phases.UsePliers)
		{
			AHint.instance.collider.enabled = false;
			
			GameObject ways = GameObject.Find ("WaysButton");
			if (ways != null)
				ways.collider.enabled = false;

		}        
    }

	private void MoveGratesOnMainScene()
	{
		Invoke("InginePrisonScript", 0.5f);
	}

	private void InginePrisonScript()
	{
		GameObject.Find("Grates").GetComponent<PrisonScript>().VerifyTriggers();
	}
}
