/*
 * Provides level navigation and window actions over the global LevelsManager and WindowsManager,
 * plus application exit. Each method reads its string parameters by position, in the order its
 * shower declared them. The navigation methods pass on the manager's bool result, and the window,
 * inventory and exit methods return true once they have acted. No condition operations are
 * defined.
 */
using System.Collections.Generic;
using UnityEngine;

class StrategyLevelSystemType : StrategyType {
    public StrategyLevelSystemType(string Name) : base(Name) {

    }

    static Dictionary<string, int> _cachedIndexMax;

    protected override void createActiveOperations() {
        ActionShower AS = null;
        AS = ActionShower.CreateActionShower("GoByWay", GoByWay);
        AS.AddParam("WayName", "None");
        this.ASs.Add(AS);

        AS = ActionShower.CreateActionShower("GoByWayWithTime", GoByWayWithTime);
        AS.AddParam("WayName", "None");
        AS.AddParam("TimeWait", "0");
        this.ASs.Add(AS);

        AS = ActionShower.CreateActionShower("GoTo", GoTo);
        AS.AddParam("Distination", "None");
        this.ASs.Add(AS);

        AS = ActionShower.CreateActionShower("GoToCurrentLevel", GoToCurrentLevel);
        AS.AddParam("WayName", "StartGame");
        this.ASs.Add(AS);

        AS = ActionShower.CreateActionShower("AddLevel", AddLevel);
        AS.AddParam("WayName", "None");
        this.ASs.Add(AS);

        AS = ActionShower.CreateActionShower("AddWindow", AddWindow);
        AS.AddParam("WayName", "None");
        AS.AddParam("Style", "normal");
        this.ASs.Add(AS);

        AS = ActionShower.CreateActionShower("AddInventoryLevelToHOLevel", AddInventoryLevelToHOLevel);
        this.ASs.Add(AS);

        AS = ActionShower.CreateActionShower("ExitApplication", ExitApplication);
        this.ASs.Add(AS);
    }

    protected override void createCheckOperations() {

    }

    public bool GoByWay(MiniGame mg, string[] Parameters) {
        return GlobalsBridge.Instance.LevelsManager.GoByWay(Parameters[0]);
    }

    /// <summary>
    /// Looks up the named way on the current level. If a current player has a non-zero saved
    /// curLevelID, that ID is written into the way's levelID before GoByWay is called with the same
    /// name. For example, a saved curLevelID of 5 sets way.levelID to 5, while 0 or no player
    /// leaves the way as it is.
    /// </summary>
    public bool GoToCurrentLevel(MiniGame mg, string[] Parameters) {
        LevelsManager manager = GlobalsBridge.Instance.LevelsManager;
        string wayName = Parameters[0];
        LevelsManager.Way way = manager.GetWayFromCurrentLevel(wayName);
        var player = GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer;
        if (player != null) {
            if (player.save.curLevelID != 0) {
                way.levelID = player.save.curLevelID;
            }
        }
        return GlobalsBridge.Instance.LevelsManager.GoByWay(wayName);
    }

    public bool GoTo(MiniGame mg, string[] Parameters) {
        return GoTo(Parameters[0]);
    }

    /// <summary>
    /// Static, so other code can navigate without a strategy instance; the instance overload
    /// forwards Parameters[0].
    /// </summary>
    public static bool GoTo(string nameOfDistination) {
        return GlobalsBridge.Instance.LevelsManager.GoTo(nameOfDistination);
    }

    /// <summary>
    /// TimeWait text is converted with the TryGetFloat extension and passed as GoByWay's second
    /// argument.
    /// </summary>
    public bool GoByWayWithTime(MiniGame mg, string[] Parameters) {
        return GlobalsBridge.Instance.LevelsManager.GoByWay(Parameters[0], Parameters[1].TryGetFloat());
    }

    /// <summary>
    /// Creates a window keyed and loaded by the given way name, always with Normal style, then
    /// calls Load.
    /// </summary>
    public bool AddLevel(MiniGame mg, string[] Parameters) {
        string levelKey = Parameters[0];
        Window newWindow = GlobalsBridge.Instance.WindowsManager.CreateWindow(levelKey);
        newWindow.wayToLoad = levelKey;
        newWindow.style = Window.WindowStyle.Normal;
        newWindow.Load();
        return true;
    }

    /// <summary>
    /// Loads the interface only when no GameInterfaceManager instance exists, then switches it to
    /// the Inventory state.
    /// </summary>
    public bool AddInventoryLevelToHOLevel(MiniGame mg, string[] Parameters) {
        if (GameInterfaceManager.Instance == null) {
            GameInterfaceManager.LoadInterface();
        }
        GameInterfaceManager.CurrentState = GameInterfaceManager.InterfaceState.Inventory;
        return true;
    }

    /// <summary>
    /// Style matching is exact and case-sensitive on background, normal and topmost. Any other text
    /// leaves the style CreateWindow gave, and Load still runs.
    /// </summary>
    public bool AddWindow(MiniGame mg, string[] Parameters) {
        string levelKey = Parameters[0];
        Window newWindow = GlobalsBridge.Instance.WindowsManager.CreateWindow(levelKey);
        newWindow.wayToLoad = levelKey;
        switch (Parameters[1]) {
            case "background": {
                newWindow.style = Window.WindowStyle.Background;
                break;
            }
            case "normal": {
                newWindow.style = Window.WindowStyle.Normal;
                break;
            }
            case "topmost": {
                newWindow.style = Window.WindowStyle.TopMost;
                break;
            }
        }
        newWindow.Load();
        return true;
    }

    public bool ExitApplication(MiniGame mg, string[] Parameters) {
        GlobalsBridge.Quit();
        return true;
    }
}
