/*
 * Starts a Lawrence dialog one second after load, only when a phone number was dialed on
 * CenterStreet and the dialog hasn't finished before.
 */
using UnityEngine;

public class LawrenceDialogStarter : MonoBehaviour {
    // Use this for initialization
    void Start() 
    {
        if ((GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("CenterStreet", "PhoneNumberWasDialed") == 
            TriggerManager.TriggerState.TrueState) && 
            (GlobalsBridge.Instance.TriggerManager.GetTriggerState("JessHouse_LawrenceDlg_HO_Opened") == TriggerManager.TriggerState.NoneState))
        {
            Invoke("StartDialog", 1);
        }
	}
	
	void StartDialog () {
        DialogHelper.DialogProcess("JessHouse_Tod_Law_1", OnDialogFinished);
	}

    void OnDialogFinished()
    {
        // Once set, this trigger makes the condition in Start false, so the dialog won't start
        // again.
        GlobalsBridge.Instance.TriggerManager.SetTriggerTrue("JessHouse_LawrenceDlg_HO_Opened");
    }
}
