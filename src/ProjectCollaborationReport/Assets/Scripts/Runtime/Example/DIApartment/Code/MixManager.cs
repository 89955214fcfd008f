/// <summary>
/// Builds mixes by constructor chaining, and each constructor runs its base first. HOGameMix
/// therefore holds the three BaseMix strategies, then the thirteen VampiresMix ones, then HOGame,
/// in that order. Names missing from the strategy registry are skipped with a warning.
/// </summary>
public class BaseMix : GameMix {
    public BaseMix(string Name) : base(Name) {
        AddStrategy("LevelSystem");
        AddStrategy("AudioSystem");
        AddStrategy("WindowsManager");
    }
}

public class VampiresMix : BaseMix {
    public VampiresMix(string Name) : base(Name) {
        AddStrategy("TriggerSystem");
        AddStrategy("DialogSystem");
        AddStrategy("ButtonState");
        AddStrategy("ControlEvent");
        AddStrategy("ControlCursor");
        AddStrategy("PassTypeControl");
        AddStrategy("ParalaxSystem");
        AddStrategy("StrategyMGType");
        AddStrategy("StrategyJournalAndMapType");
        AddStrategy("MethodCaller");
        AddStrategy("EffectStarter");
        AddStrategy("Inventory");
        AddStrategy("Tutorial");
    }
}

public class HOGameMix : VampiresMix {
    public HOGameMix(string Name) : base(Name) {
        AddStrategy("HOGame");
    }
}
