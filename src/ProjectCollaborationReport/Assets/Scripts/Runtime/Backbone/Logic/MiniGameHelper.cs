using System;

/// <summary>
/// What a scene object asks of a strategy: the strategy, its operation and the operation's parameters
/// </summary>
[Serializable]
public class MiniGameHelper {

    public string strategyName;

    public string strategyOperation;

    public string[] paramNames = new string[] { };

    public string[] paramValues = new string[] { };

    // for the serializer and the copy of Instantiate
    protected MiniGameHelper() : this(string.Empty, string.Empty) {
    }

    public MiniGameHelper(string aStrategyName, string aStrategyOperation) {
        strategyName = aStrategyName;
        strategyOperation = aStrategyOperation;
    }
}

[Serializable]
public class ActionHelper : MiniGameHelper {

    private ActionHelper() {
    }

    public ActionHelper(string aStrategyName, string aStrategyOperation) : base(aStrategyName, aStrategyOperation) {
    }
}

[Serializable]
public class ConditionHelper : MiniGameHelper {

    public string[] valueValues = new string[] { };

    public SIGN_COMPARE sign = SIGN_COMPARE.EQUAL;

    private ConditionHelper() {
    }

    public ConditionHelper(string aStrategyName, string aStrategyOperation) : base(aStrategyName, aStrategyOperation) {
    }
}
