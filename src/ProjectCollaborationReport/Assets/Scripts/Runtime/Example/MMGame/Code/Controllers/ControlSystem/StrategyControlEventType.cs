/*
 * Provides five condition operations that report the pointer flags (down, up, enter, exit, over)
 * of the ControlMiniGameObject on a MiniGame's object or its children. Each check resolves the
 * component through FindChild and returns false when none is found; otherwise it returns the
 * matching flag. Parameters, Values and Sign are ignored.
 */
using UnityEngine;
class StrategyControlEventType : StrategyType {

    /// <summary>
    /// Overwritten by every check, so it only holds the result of the latest lookup.
    /// </summary>
    ControlMiniGameObject controlMiniGame;

    public StrategyControlEventType(string Name) : base(Name) {

    }

    protected override void createActiveOperations() {

    }

    protected override void createCheckOperations() {
        ConditionShower CS = null;

        CS = ConditionShower.CreateConditionShower("ControlDownEvent", ControlDownEvent);
        this.CSs.Add(CS);

        CS = ConditionShower.CreateConditionShower("ControlUpEvent", ControlUpEvent);
        this.CSs.Add(CS);

        CS = ConditionShower.CreateConditionShower("ControlEnterEvent", ControlEnterEvent);
        this.CSs.Add(CS);

        CS = ConditionShower.CreateConditionShower("ControlExitEvent", ControlExitEvent);
        this.CSs.Add(CS);

        CS = ConditionShower.CreateConditionShower("ControlOverEvent", ControlOverEvent);
        this.CSs.Add(CS);
    }

    /// <summary>
    /// All five checks share this shape and differ only in which flag they return.
    /// </summary>
    public bool ControlDownEvent(MiniGame mg, string[] Parameters, string[] Values, SIGN_COMPARE Sign) {
        controlMiniGame = FindChild(mg.gameObject.transform);
        if (controlMiniGame == null) {
            return false;
        }
        return controlMiniGame.fromDown;
    }

    public bool ControlUpEvent(MiniGame mg, string[] Parameters, string[] Values, SIGN_COMPARE Sign) {
        controlMiniGame = FindChild(mg.gameObject.transform);
        if (controlMiniGame == null) {
            return false;
        }
        return controlMiniGame.fromUp;
    }

    public bool ControlEnterEvent(MiniGame mg, string[] Parameters, string[] Values, SIGN_COMPARE Sign) {
        controlMiniGame = FindChild(mg.gameObject.transform);
        if (controlMiniGame == null) {
            return false;
        }
        return controlMiniGame.fromEnter;
    }

    public bool ControlExitEvent(MiniGame mg, string[] Parameters, string[] Values, SIGN_COMPARE Sign) {
        controlMiniGame = FindChild(mg.gameObject.transform);
        if (controlMiniGame == null) {
            return false;
        }
        return controlMiniGame.fromExit;
    }

    public bool ControlOverEvent(MiniGame mg, string[] Parameters, string[] Values, SIGN_COMPARE Sign) {
        controlMiniGame = FindChild(mg.gameObject.transform);
        if (controlMiniGame == null) {
            return false;
        }
        return controlMiniGame.fromOver;
    }

    /// <summary>
    /// Prefers the component on the object itself and only then searches with
    /// GetComponentInChildren; a null transform yields null.
    /// </summary>
    private ControlMiniGameObject FindChild(Transform _transform) {
        if (_transform == null) {
            return null;
        }
        ControlMiniGameObject _control = _transform.GetComponent<ControlMiniGameObject>();
        if (_control == null) {
            _control = _transform.GetComponentInChildren<ControlMiniGameObject>();
        }
        return _control;
    }
}
