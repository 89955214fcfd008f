/*
 * Defines showers, which pair an operation name and delegate with ordered parameter name and value
 * lists, and StrategyType, which builds its action and condition showers when it is constructed.
 * ActionShower wraps a LaunchOperation; ConditionShower wraps a CheckOperation and adds its own
 * value name and value lists. Enum-kind entries are marked by appending ENUM_NAME to the stored
 * value, which IsEnum detects.
 */
using System.Collections.Generic;

public class Shower {
    
    public static string ENUM_NAME = "__ENUM__";

    private string _Name;

    /// <summary>
    /// ParameterNames and ParameterValues are parallel lists: index i of one belongs with index i
    /// of the other, and AddParam and AddEnumParam keep them aligned by adding to both.
    /// </summary>
    private List<string> _ParameterNames = new List<string>();

    private List<string> _ParameterValues = new List<string>();

    protected Shower() { }

    public string Name {
        get { return _Name; }
        set { _Name = value; }
    }

    public List<string> ParameterNames {
        get { return _ParameterNames; }
        set { _ParameterNames = value; }
    }

    public List<string> ParameterValues {
        get { return _ParameterValues; }
        set { _ParameterValues = value; }
    }

    public void AddParam(string pName, string pValue) {
        ParameterNames.Add(pName);
        ParameterValues.Add(pValue);
    }

    /// <summary>
    /// Stores the value with ENUM_NAME appended, so "Sound" becomes "Sound__ENUM__".
    /// </summary>
    public void AddEnumParam(string pName, string pValue) {
        ParameterNames.Add(pName);
        ParameterValues.Add(pValue + ENUM_NAME);
    }

    /// <summary>
    /// Uses IndexOf &gt; 0, so the marker counts only after at least one leading character; a
    /// string that begins with the marker returns false.
    /// </summary>
    public static bool IsEnum(string name) {
        return name.IndexOf(ENUM_NAME) > 0;
    }
}

public class ActionShower : Shower {

    public LaunchOperation ActionOperation;

    protected ActionShower() { }

    public static ActionShower CreateActionShower(string Name, LaunchOperation LO) {
        var temp = new ActionShower();
        temp.Name = Name;
        // Stores a new delegate bound to LO.Invoke rather than LO itself.
        temp.ActionOperation = new LaunchOperation(LO.Invoke);
        return temp;
    }
}

public class ConditionShower : Shower {

    public CheckOperation ConditionOperation;

    private List<string> _ValueNames = new List<string>();

    private List<string> _ValueValues = new List<string>();

    public ConditionShower() { }

    public List<string> ValueNames {
        get { return _ValueNames; }
        set { _ValueNames = value; }
    }

    public List<string> ValueValues {
        get { return _ValueValues; }
        set { _ValueValues = value; }
    }

    public static ConditionShower CreateConditionShower(string Name, CheckOperation CO) {
        var temp = new ConditionShower();
        temp.Name = Name;
        temp.ConditionOperation = new CheckOperation(CO.Invoke);
        return temp;
    }

    public void AddValues(string pValName, string pValValue) {
        ValueNames.Add(pValName);
        ValueValues.Add(pValValue);
    }

    public void AddEnumValues(string pValName, string pValValue) {
        ValueNames.Add(pValName);
        ValueValues.Add(pValValue + Shower.ENUM_NAME);
    }
}

/// <summary>
/// Type for logic
/// </summary>
public abstract class StrategyType : IName, IStrategy {

    private string _Name;

    private List<ActionShower> _ASs = new List<ActionShower>();

    private List<ConditionShower> _CSs = new List<ConditionShower>();

    /// <summary>
    /// The abstract builders run from this base constructor, before any derived constructor body.
    /// They can rely on field initializers but not on anything a subclass constructor sets.
    /// </summary>
    public StrategyType(string aName) {
        Name = aName;
        createActiveOperations();
        createCheckOperations();
    }


    public string Name {
        get { return _Name; }
        set { _Name = value; }
    }

    public string GetName() {
        return Name;
    }

    public List<ActionShower> ASs {
        get { return _ASs; }
        set { _ASs = value; }
    }

    public List<ConditionShower> CSs {
        get { return _CSs; }
        set { _CSs = value; }
    }

    /// <summary>
    /// Returns the live list, so a caller's changes affect this strategy.
    /// </summary>
    public List<ActionShower> getActionShowers() {
        return ASs;
    }

    public List<ConditionShower> getConditionShowers() {
        return CSs;
    }

    protected abstract void createActiveOperations();

    protected abstract void createCheckOperations();

    /// <summary>
    /// Returns null unless a subclass overrides it.
    /// </summary>
    public virtual string[] GetStrategyTypeEnumValues() {
        return null;
    }
}
