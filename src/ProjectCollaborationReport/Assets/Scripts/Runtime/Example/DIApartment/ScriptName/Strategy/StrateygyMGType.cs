/// <summary>
/// Offers two conditions on the MGMainHandler returned by FindObjectOfType: OnGameCompleted returns
/// its isCompleted flag and OnGameFailed returns the negation. There are no action operations.
/// </summary>
class StrategyMGType : StrategyType {

    public StrategyMGType(string Name) : base(Name) {

    }

    protected override void createActiveOperations() {

    }

    protected override void createCheckOperations() {
        ConditionShower CS = null;

        CS = ConditionShower.CreateConditionShower("OnGameCompleted", OnGameCompleted);
        this.CSs.Add(CS);

        CS = ConditionShower.CreateConditionShower("OnGameFailed", OnGameFailed);
        this.CSs.Add(CS);
    }

    public bool OnGameCompleted(MiniGame mg, string[] Parameters, string[] Values, SIGN_COMPARE Sign) {
        MGMainHandler MGHandler = (MGMainHandler)UnityEngine.Object.FindObjectOfType(typeof(MGMainHandler));
        if (MGHandler != null) {
            return MGHandler.isCompleted;
        }
        return false;
    }

    /// <summary>
    /// Returns false both when no handler exists and when the game is completed, so a false result
    /// does not tell those cases apart.
    /// </summary>
    public bool OnGameFailed(MiniGame mg, string[] Parameters, string[] Values, SIGN_COMPARE Sign) {
        MGMainHandler MGHandler = (MGMainHandler)UnityEngine.Object.FindObjectOfType(typeof(MGMainHandler));
        if (MGHandler != null) {
            return !MGHandler.isCompleted;
        }
        return false;
    }
}
