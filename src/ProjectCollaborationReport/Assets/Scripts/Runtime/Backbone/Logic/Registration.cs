/*
 * Keeps one lazily built table of named factory functions per registry type. A subclass fills the
 * table in its constructor. Extract looks a name up and calls that factory with the name, so each
 * call returns a new object. StrategyRegistration and MixRegistration are the two registries;
 * MiniGame takes its GameMix from MixRegistration by MixName.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// A registry of named creators: R lists them in its constructor, Extract gives a fresh T per call
/// </summary>
public abstract class Registration<R, T> where R : Registration<R, T>, new() where T : class, IName {

    /// <summary>
    /// Static fields of a generic class exist once per closed type, so each registry subclass gets
    /// its own single instance.
    /// </summary>
    private static R registry;

    private Dictionary<string, Func<string, T>> creators = new Dictionary<string, Func<string, T>>();

    /// <summary>
    /// The new() constraint on R lets this build the registry on first access, which runs R's
    /// constructor and with it all its Register calls.
    /// </summary>
    private static R Registry {
        get {
            if (registry == null) {
                registry = new R();
            }
            return registry;
        }
    }

    protected void Register(string aName, Func<string, T> creator) {
        // Indexer assignment means a repeated name replaces the earlier creator instead of
        // throwing.
        creators[aName] = creator;
    }

    public static bool isExist(string aName) {
        // Null or empty names are rejected before the lookup, since ContainsKey throws on a null
        // key.
        return !string.IsNullOrEmpty(aName) && Registry.creators.ContainsKey(aName);
    }

    public static T Extract(string aName) {
        if (!isExist(aName)) {
            return null;
        }
        // The creator receives the name it was looked up by. Callers get null for an unknown name
        // and must check for it, as MiniGame.Init does.
        return Registry.creators[aName](aName);
    }
}

public class StrategyRegistration : Registration<StrategyRegistration, StrategyType> {

    public StrategyRegistration() {
        Register("LevelSystem", name => new StrategyLevelSystemType(name));
        Register("AudioSystem", name => new StrategyAudioSystemType(name));
        Register("WindowsManager", name => new StrategyVampiresWindowsMgrType(name));
        Register("TriggerSystem", name => new StrategyTriggerSystemType(name));
        Register("DialogSystem", name => new StrategyVampiresDialogSystemType(name));
        Register("ButtonState", name => new StrategyVampiresButtonStateType(name));
        Register("ControlEvent", name => new StrategyControlEventType(name));
        Register("ControlCursor", name => new StrategyVampiresCursorType(name));
        Register("PassTypeControl", name => new StrategyVampiresObjectPassType(name));
        Register("ParalaxSystem", name => new StrategyVampiresParalaxType(name));
        Register("StrategyMGType", name => new StrategyMGType(name));
        Register("StrategyJournalAndMapType", name => new StrategyVampiresJournalAndMapType(name));
        Register("MethodCaller", name => new StrategyMethodCaller(name));
        Register("EffectStarter", name => new StrategyEffectStarterType(name));
        Register("Inventory", name => new StrategyVampiresInventoryType(name));
        Register("Tutorial", name => new StrategyVampiresTutorial(name));
        Register("HOGame", name => new StrategyHOGameType(name));
    }
}

public class MixRegistration : Registration<MixRegistration, GameMix> {

    public MixRegistration() {
        Register("BaseMix", name => new BaseMix(name));
        Register("VampiresMix", name => new VampiresMix(name));
        Register("HOGameMix", name => new HOGameMix(name));
    }
}
