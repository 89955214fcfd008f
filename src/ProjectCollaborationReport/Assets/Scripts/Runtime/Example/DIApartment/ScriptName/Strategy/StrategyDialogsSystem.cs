/// <summary>
/// Exposes dialog actions and one condition over the global DialogsManager. SetCurrentDialog,
/// ShowDialog and ShowQuickReplica first look the dialog up by ID and return false with no side
/// effects when it is not found. GetCurrentDialog tests the manager's current dialog.
/// </summary>
public class StrategyVampiresDialogSystemType : StrategyType {
    public StrategyVampiresDialogSystemType(string Name) : base(Name) {

    }
    
    protected override void createActiveOperations() {

        ActionShower AS = null;
        AS = ActionShower.CreateActionShower("SetCurrentDialog", SetCurrentDialog);
        AS.AddParam("DialogID", string.Empty);
        AS.AddParam("DialogWindow", "DialogBasis");
        AS.AddParam("WindowToRemove", string.Empty);
        this.ASs.Add(AS);

        AS = ActionShower.CreateActionShower("ShowDialog", ShowDialog);
        AS.AddParam("DialogName", string.Empty);
        this.ASs.Add(AS);

        AS = ActionShower.CreateActionShower("ShowQuickReplica", ShowQuickReplica);
        AS.AddParam("DialogID", string.Empty);
        this.ASs.Add(AS);
      }

    protected override void createCheckOperations() {
        ConditionShower CS = null;

        CS = ConditionShower.CreateConditionShower("GetCurrentDialog", GetCurrentDialog);
        CS.AddParam("DialogID", string.Empty);
        CS.AddValues("ID", string.Empty);
        this.CSs.Add(CS);

    }

    /// <summary>
    /// Reads parameters[0] as the dialog ID and parameters[2] as WindowToRemove; both manager
    /// fields change only when the dialog exists.
    /// </summary>
    public bool SetCurrentDialog(MiniGame mg, string[] parameters) {
        DialogsManager.Dialog _dialog = GlobalsBridge.Instance.DialogsManager.GetDialog(parameters[0]);
        if (_dialog != null) {
            GlobalsBridge.Instance.DialogsManager.CurrentDialog = _dialog;
            GlobalsBridge.Instance.DialogsManager.WindowToRemove = parameters[2];
            return true;
        }
        return false;
    }

    /// <summary>
    /// The lookup is only a guard: DialogHelper receives the raw ID string, not the dialog that was
    /// found.
    /// </summary>
    public bool ShowDialog(MiniGame mg, string[] parameters) {
        DialogsManager.Dialog _dialog = GlobalsBridge.Instance.DialogsManager.GetDialog(parameters[0]);
        if (_dialog != null) {
            DialogHelper.DialogProcess(parameters[0]);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Compares Values[0] with the current dialog's Name through OperationComparator using Sign,
    /// and returns false when no dialog is current.
    /// </summary>
    public bool GetCurrentDialog(MiniGame mg, string[] Parameters, string[] Values, SIGN_COMPARE Sign) {
        if (GlobalsBridge.Instance.DialogsManager.CurrentDialog != null) {
            return OperationComparator.CompareFromCondition(Values[0], GlobalsBridge.Instance.DialogsManager.CurrentDialog.Name, Sign);
        }
        return false;
    }

    /// <summary>
    /// Same guard as ShowDialog, but the ID goes to DialogHelper.ReplicaProcess.
    /// </summary>
    public bool ShowQuickReplica(MiniGame mg, string[] parameters) {
        DialogsManager.Dialog _dialog = GlobalsBridge.Instance.DialogsManager.GetDialog(parameters[0]);
        if (_dialog != null) {
            DialogHelper.ReplicaProcess(parameters[0]);
            return true;
        }
        return false;
    }
} // class StrategyVampiresDialogSystemType
