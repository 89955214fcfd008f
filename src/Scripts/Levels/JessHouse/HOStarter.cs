/*
 * Starts a dialog and sets the monocle-dialog trigger right away, before the dialog ends; when the
 * dialog finishes it loads the way into the money hidden-object scene.
 */
using UnityEngine;

public class HOStarter : MonoBehaviour
{

    void StartDialog()
    {
        DialogHelper.DialogProcess("JessHouse_Tod_Law_4", OnDialogFinished);
        GlobalsBridge.Instance.TriggerManager.SetTriggerTrue("JessHouse_MonocleDialog");
    }

    void OnDialogFinished()
    {
        GlobalsBridge.Instance.LevelsManager.GoByWay("JessHouse_To_JessHouse_HO_Money");
    }
}
