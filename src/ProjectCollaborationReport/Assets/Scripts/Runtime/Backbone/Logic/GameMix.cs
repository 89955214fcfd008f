/*
 * Holds a named list of StrategyType objects and answers lookups on it: strategy names, a strategy
 * by name, and, for a chosen strategy, the names of its action and condition showers and their
 * parameter or value lists. Subclass constructors fill the list through AddStrategy, which takes
 * each type from the strategy registry by name. Operation lookups go from
 * MiniGameHelper.strategyName through getStrategy to a scan of that strategy's showers for
 * helper.strategyOperation. When the list is empty, getStrategyNames refills it from the mix
 * registry under the same Name.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class GameMix : IName {

    [SerializeField]
    private string _Name;

    [SerializeField]
    private List<StrategyType> _strategyTypes = new List<StrategyType>();

    public GameMix(string aName) {
        this.Name = aName;
    }

    public string Name {
        get { return this._Name; }
        set { this._Name = value; }
    }

    public List<StrategyType> StrategyTypes {
        get { return this._strategyTypes; }
        set { this._strategyTypes = value; }
    }

    public string GetName() {
        return this.Name;
    }

    /// <summary>
    /// Collects names in list order. If StrategyTypes is null or empty, it replaces the list with
    /// the StrategyTypes of the mix registered under this Name. It then recurses once that list is
    /// non-empty; if the list is still empty, an empty list is returned.
    /// </summary>
    public List<string> getStrategyNames() {
        List<string> listOfNames = new List<string>();
        if (StrategyTypes != null && StrategyTypes.Count > 0) {
            foreach (StrategyType strategyType in StrategyTypes) {
                listOfNames.Add(strategyType.Name);
            }
        }
        else {
            StrategyTypes = Registration<MixRegistration, GameMix>.Extract(Name).StrategyTypes;
            if (StrategyTypes != null && StrategyTypes.Count > 0) {
                return getStrategyNames();
            }
        }
        return listOfNames;
    }

    public List<StrategyType> getStrategyTypes() {
        return StrategyTypes;
    }

    /// <summary>
    /// Linear search that returns the first strategy whose Name matches exactly, or null when none
    /// does. Callers below dereference the result, so an unknown strategy name throws
    /// NullReferenceException.
    /// </summary>
    public StrategyType getStrategy(string aName) {
        foreach (StrategyType st in StrategyTypes) {
            if (st.Name == aName) {
                return st;
            }
        }
        return null;
    }

    public List<string> getStrategyActionOperationNames(string aName) {
        return getStrategyOperationNames<List<ActionShower>, ActionShower>(getStrategy(aName).getActionShowers());
    }

    public List<string> getStrategyConditionOperationNames(string aName) {
        return getStrategyOperationNames<List<ConditionShower>, ConditionShower>(getStrategy(aName).getConditionShowers());
    }

    /// <summary>
    /// Shared by the action and condition variants; copies each shower's Name in list order, and an
    /// empty list gives an empty result.
    /// </summary>
    private List<string> getStrategyOperationNames<T, P>(T t) where T : List<P> where P : Shower {
        List<string> listOfNames = new List<string>();
        if (t.Count > 0) {
            foreach (Shower s in t) {
                listOfNames.Add(s.Name);
            }
        }
        return listOfNames;
    }

    /// <summary>
    /// Matches the signature of both parameter methods below, so a caller can hold either one.
    /// </summary>
    public delegate void getStrategyOperationParametersDelegate(MiniGameHelper helper, out string[] paramNames, out string[] paramValues);

    public void getStrategyActionOperationParameters(MiniGameHelper helper, out string[] paramNames, out string[] paramValues) {
        getStrategyOperationParameters<List<ActionShower>, ActionShower>(getStrategy(helper.strategyName).getActionShowers(), helper, out paramNames, out paramValues);
    }

    public void getStrategyConditionOperationParameters(MiniGameHelper helper, out string[] paramNames, out string[] paramValues) {
        getStrategyOperationParameters<List<ConditionShower>, ConditionShower>(getStrategy(helper.strategyName).getConditionShowers(), helper, out paramNames, out paramValues);
    }

    /// <summary>
    /// Both outputs start as empty arrays, then take the parameter lists of the first shower whose
    /// Name equals helper.strategyOperation. ToArray gives new arrays, so editing them does not
    /// change the shower; no match leaves both empty.
    /// </summary>
    private void getStrategyOperationParameters<T, P>(T t, MiniGameHelper helper, out string[] paramNames, out string[] paramValues) where T : List<P> where P : Shower {
        paramNames = new string[] { };
        paramValues = new string[] { };
        if (t.Count > 0) {
            foreach (Shower s in t) {
                if (s.Name == helper.strategyOperation) {
                    paramNames = s.ParameterNames.ToArray();
                    paramValues = s.ParameterValues.ToArray();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Same search as the parameter lookup, but it reads ValueNames and ValueValues instead. For
    /// example, a shower built with AddValues("ID", "") yields valNames {"ID"} and valValues {""}.
    /// </summary>
    public void getStrategyConditionOperationValues(MiniGameHelper helper, out string[] valNames, out string[] valValues) {
        valNames = new string[] { };
        valValues = new string[] { };
        List<ConditionShower> listOfShowers = getStrategy(helper.strategyName).getConditionShowers();
        if (listOfShowers.Count > 0) {
            foreach (ConditionShower s in listOfShowers) {
                if (s.Name == helper.strategyOperation) {
                    valNames = s.ValueNames.ToArray();
                    valValues = s.ValueValues.ToArray();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Add a strategy in to the mix
    /// </summary>
    /// <param name="aName">Name of editing type</param>
    protected void AddStrategy(string aName) {
        // There is no duplicate check, so adding a name twice appends it twice; a name unknown to
        // the registry only logs a warning.
        if (Registration<StrategyRegistration, StrategyType>.isExist(aName)) {
            StrategyTypes.Add(Registration<StrategyRegistration, StrategyType>.Extract(aName));
        } else {
            Debug.LogWarning("Strategy : " + aName + " is not exist!");
        }
    }
}
