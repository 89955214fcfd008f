using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scripting of a scene object: its actions run strategy operations of its mix when their conditions hold
/// </summary>
public class MiniGame : MonoBehaviour {

    [SerializeField]
    private string _MixName = "HOGameMix";

    [SerializeField]
    private List<Action> _Actions = new List<Action>();

    private GameMix _myMix;

    [DoNotSerialize]
    public GameMix myMix {
        get { return _myMix; }
        set { _myMix = value; }
    }

    public string MixName {
        get { return _MixName; }
        set { _MixName = value; }
    }

    public List<Action> Actions {
        get { return _Actions; }
        set { _Actions = value; }
    }

    void Awake() {
        Init();
    }

    // a scene's plain scripting object runs its actions once as it starts; input, a mini-game's end or a hidden-object
    // scene runs the others
    void Start() {
        if (GetComponentInChildren<ControlMiniGameObject>() == null && GetComponentInChildren<MGMainHandler>() == null
            && GetComponentInChildren<HiddenObjectGame>() == null) {
            CheckGame();
        }
    }

    /// <summary>
    /// Takes the mix from the registry by its name unless one is set already; runs nothing
    /// </summary>
    public void Init() {
        if (Actions == null) {
            Actions = new List<Action>();
        }
        if (myMix != null) {
            MixName = myMix.Name;
            return;
        }
        myMix = Registration<MixRegistration, GameMix>.Extract(MixName);
        if (myMix == null) {
            Debug.LogError("MiniGame " + name + ": mix " + MixName + " is not exist!");
        }
    }

    /// <summary>
    /// Evaluates the conditions of every action, then performs each action whose conditions hold
    /// </summary>
    public void CheckGame() {
        if (myMix == null) {
            Init();
            if (myMix == null) {
                return;
            }
        }
        List<Action> toPerform = new List<Action>();
        foreach (Action action in Actions) {
            if (IsKnown(action) && IsTrue(action)) {
                toPerform.Add(action);
            }
        }
        foreach (Action action in toPerform) {
            action.Perform(this);
        }
    }

    private bool IsKnown(Action action) {
        if (myMix.getStrategy(action.helper.strategyName) == null) {
            Debug.LogError("MiniGame " + name + ": strategy " + action.helper.strategyName + " is not in mix " + myMix.Name);
            return false;
        }
        foreach (Condition condition in action.Conditions) {
            if (myMix.getStrategy(condition.helper.strategyName) == null) {
                Debug.LogError("MiniGame " + name + ": strategy " + condition.helper.strategyName + " is not in mix " + myMix.Name);
                return false;
            }
        }
        return true;
    }

    private bool IsTrue(Action action) {
        List<bool> values = action.CheckConditions(this);
        bool result = true;
        for (int i = 0; i < values.Count; i++) {
            if (i == 0) {
                result = values[0];
            } else if (i - 1 < action.ConditionSigns.Count && action.ConditionSigns[i - 1] == SIGN_LOGIC.OR) {
                result = result || values[i];
            } else {
                result = result && values[i];
            }
        }
        return result;
    }
}
