using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Stack of the objects that answer the device's back button (Escape): the newest key parser answers first, else the newest live one acts.
/// </summary>
public class BackButtonController
{
    protected static BackButtonController instance = null;

    protected List<MonoBehaviour> nodes = new List<MonoBehaviour>();

    public static BackButtonController Instance
    {
        get
        {
            if (instance == null)
                instance = new BackButtonController();
            return instance;
        }
    }

    public void AddNode(MonoBehaviour node)
    {
        if (node == null || nodes.Contains(node))
            return;
        nodes.Add(node);
    }

    public void RemoveNode(MonoBehaviour node)
    {
        nodes.Remove(node);
    }

    // the interface's back button that took over the mini-game scene's way back (its MiniGame runs the scene's actions)
    static MGBackButton TakenBackButton()
    {
        foreach (MGBackButton button in Object.FindObjectsOfType(typeof(MGBackButton)))
        {
            if (button.GetComponent<MiniGame>() != null)
                return button;
        }
        return null;
    }

    public void BackButtonPressed()
    {
        // a move is already under way
        if (LevelsManager.levelLoadingState != LevelsManager.LoadingState.None)
            return;

        nodes.RemoveAll(n => n == null);
        MonoBehaviour node = nodes.Count > 0 ? nodes[nodes.Count - 1] : null;
        List<KeyParser> parsers = KeyParser.parsersController.Parsers;

        // the newest key parser (a pop-up's background, a window's keyboard) answers first, as in the main menu, unless an
        // xpromo screen is over it
        if (parsers.Count > 0 && !(node is XpromoDemo))
        {
            parsers[parsers.Count - 1].SimulateBackButton();
        }
        else if (node is ISimulateBackButton)
        {
            ((ISimulateBackButton)node).SimulateBackButton();
        }
        else if (node is XpromoDemo)
        {
            ((XpromoDemo)node).Minimize();
        }
        else if (node is JournalAndMapManager)
        {
            StrategyVampiresJournalAndMapType.CloseJournalAndMapSubstrate();
        }
        else if (node is MGLevel && TakenBackButton() != null)
        {
            // a mini-game leaves as the interface's back button does, by the way back that its scene holds
            TakenBackButton().SendMessage("OnMouseUpAsButtonFromIM", SendMessageOptions.DontRequireReceiver);
        }
        else if (node is HiddenObjectGame || node is MGLevel)
        {
            // a hidden-object scene leaves by its way, a mini-game with no way of its own back to the level it came from
            string way = node is HiddenObjectGame ? ((HiddenObjectGame)node).GoByWay : string.Empty;
            GlobalsBridge.Instance.LevelsManager.GoByWay(string.IsNullOrEmpty(way) ? LevelsManager.GoBackWay : way);
        }
        else if (node is Splash)
        {
            Splash splash = (Splash)node;
            splash.CancelInvoke("Hide");
            RemoveNode(splash);
            splash.Hide();
        }
    }
}
