/*
 * Sets the cursor through the global CursorManager and offers two conditions on the current
 * cursor, one by name and one by family.
 */
using UnityEngine;

class StrategyVampiresCursorType : StrategyType {
    public StrategyVampiresCursorType(string Name) : base(Name) {

    }

    protected override void createActiveOperations() {
        ActionShower AS = null;
        AS = ActionShower.CreateActionShower("ChangeCursor", ChangeCursor);
        AS.AddParam("CursorName", string.Empty);
        this.ASs.Add(AS);

    }

    protected override void createCheckOperations() {
        ConditionShower CS = null;
        CS = ConditionShower.CreateConditionShower("CurrentCursor", CurrentCursor);
        CS.AddValues("CurrentCursor", "Arrow");
        this.CSs.Add(CS);

        CS = ConditionShower.CreateConditionShower("CurrentFamily", CurrentFamily);
        CS.AddValues("CurrentFamily", "DefaultFamily");
        this.CSs.Add(CS);
    }

    /// <summary>
    /// Logs the mini-game and its object's name, then sets the cursor named by Parameters[0];
    /// always returns true.
    /// </summary>
    public bool ChangeCursor(MiniGame mg, string[] Parameters) {
        Debug.Log( "!! " + mg.name + " " + mg.transform.gameObject.name );
        GlobalsBridge.Instance.CursorManager.SetCursor(Parameters[0]);
        return true;
    }

    /// <summary>
    /// Ignores Sign and tests Values[0] with the cursor's IsNameEqual.
    /// </summary>
    public bool CurrentCursor(MiniGame mg, string[] Parameters, string[] Values, SIGN_COMPARE Sign) {
        return GlobalsBridge.Instance.CursorManager.CurrentCursor.IsNameEqual( Values[0] );
    }

    /// <summary>
    /// Ignores Sign and uses exact, case-sensitive equality between Values[0] and the current
    /// cursor's cursorFamily.
    /// </summary>
    public bool CurrentFamily(MiniGame mg, string[] Parameters, string[] Values, SIGN_COMPARE Sign) {
        return Values[0] == GlobalsBridge.Instance.CursorManager.CurrentCursor.cursorFamily;
    }
}
