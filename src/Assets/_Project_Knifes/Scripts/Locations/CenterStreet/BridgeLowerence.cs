/*
 * Shows either the first or the second figure of the bridge character, chosen by a saved level
 * trigger. Unless the crossbow has been given, the bridge dialog starts 0.15 s after load. When
 * the dialog ends, the first figure fades out and is destroyed, the second fades in and the
 * crossbow window opens.
 */
using UnityEngine;

public class BridgeLowerence : MonoBehaviour {
	public Window ArbaletWindow;
	public GameObject Lourance1;
	public GameObject Lourance2;
	protected TriggerManager TM;
	protected Window DialogWindow;
	
	void Start () {
		TM = GlobalsBridge.Instance.TriggerManager as TriggerManager;
		if (TM.GetLevelTriggerState("Bridge","LowerenceArbaletGiven") == TriggerManager.TriggerState.TrueState)
		{
			Lourance1.SetActive(false);
			Lourance2.SetActive(true);
		}
		else
		{
			Lourance1.SetActive(true);
			Lourance2.SetActive(false);
		}
		Invoke("StartDialog", 0.15f);
	}

	void StartDialog() {
		if (TM.GetTriggerState("Bridge_LowerenceArbaletGiven") != TriggerManager.TriggerState.TrueState)
		{
			DialogHelper.DialogProcess("Bridge_TalkDialog", OnLowerenceFirstDialogFinished);
			
			var am = GlobalsBridge.Instance.AudioManager as AudioManager;			
			am.PlayAccentMusic();
		}
	}

	private void OnLowerenceFirstDialogFinished()
	{
		TM.SetLevelTriggerTrue("Bridge","FirstLowerenceDialogComplete");
		GlobalsBridge.Instance.WindowsManager.RemoveWindow(DialogWindow, true);
		GlobalsBridge.Instance.WindowsManager.ShowWindow(ArbaletWindow, Lourance2);
		Lourance1.GetComponent<BoxCollider>().enabled = false;
		// The one-second fade matches the one-second delay on Destroy below, so the object is
		// removed only after it is fully transparent.
		iTween.ColorTo(Lourance1, iTween.Hash("a",0, "time", 1, "includechildren", true));
		Destroy(Lourance1,1);
		Lourance2.SetActive(true);
		Lourance2.GetComponent<tk2dSprite>().color = new Color(1,1,1,0);
		iTween.ColorTo(Lourance2, iTween.Hash("a",1, "time", 1, "includechildren", false));
	}
}
