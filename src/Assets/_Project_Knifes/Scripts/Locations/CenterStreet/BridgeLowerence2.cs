/*
 * Handles giving blood to the bridge character. An ampoule and an arm, both hidden at start, fade
 * in while a dialog plays, and the current inventory item is used up. One second after the dialog
 * ends, the ampoule moves to the inventory and the arm fades out again.
 */
using UnityEngine;

public class BridgeLowerence2 : MonoBehaviour {
	public GameObject LowerenceArm;
	protected int count;
	protected GameObject ampula;
	
	void Start () {
		ampula = transform.Find("Ampula").gameObject;
		ampula.SetActive(false);		
		iTween.ColorTo(LowerenceArm, iTween.Hash("a",0, "time", 0f, "includechildren", false));
	}
	
	void GiveMeBlood()
	{		
		DialogHelper.DialogProcess("Bridge_LawrenceBlood_2", LowerenceBloodFinished_2);
		ampula.SetActive(true);
		ampula.GetComponent<tk2dSprite>().color = new Color (1,1,1,0);
		// The ampoule collider stays off so it cannot be clicked while it fades in; the pickup is
		// finished later through Process.
		ampula.collider.enabled = false;
		iTween.ColorTo(ampula, iTween.Hash("a",1, "time", 1));
		InventoryPanel.Instance.UseCurrentObject();
		LowerenceArm.SetActive(true);
		LowerenceArm.GetComponent<tk2dSprite>().color = new Color (1,1,1,0);
		iTween.ColorTo(LowerenceArm, iTween.Hash("a",1, "time", 0.5f, "includechildren", false));
		ampula.GetComponentInChildren<InventoryToPanelObject>().PreProcess();
		GlobalsBridge.Instance.TriggerManager.SetTriggerTrue("Ampula_1_Completed");
		GlobalsBridge.Instance.TriggerManager.SetTriggerTrue("Bridge_AmpulaPicked");
	}
	
	void GiveMeBat()
	{		
		DialogHelper.DialogProcess("Bridge_Lawrence_BatCatch_1");
	}
	
	private void LowerenceBloodFinished_1(){
		GlobalsBridge.Instance.CursorManager.SetCursor("Arrow");
	}	
	
	private void LowerenceBloodFinished_2(){
		// One second after the dialog ends, GetBloodAmpula finishes the pickup that PreProcess
		// began.
		Invoke("GetBloodAmpula",1);
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("Bridge", "AmpulaPicked");
	}
	
	private void GetBloodAmpula(){
		ampula.GetComponentInChildren<InventoryToPanelObject>().Process();
		iTween.ColorTo(LowerenceArm, iTween.Hash("a",0, "time", 1f, "includechildren", false));
	}
	
	public void HideLowerenceFace()
	{
		
	}
}
