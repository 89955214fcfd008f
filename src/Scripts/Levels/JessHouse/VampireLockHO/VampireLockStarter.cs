/*
 * Manages the symbol slots of a lock. Symbol i (from 0) matches the triggers named triggerBaseName
 * + (i + 1) + "_Picked" and "_Dropped". Start makes every symbol transparent at once. Opening the
 * window fades in symbols already dropped, and SymbolsDropped turns every picked symbol into a
 * dropped one. When the count equals the number of symbols, the lock opens and wayToLoad is loaded
 * one second later.
 */
using UnityEngine;
using System;

public class VampireLockStarter : MonoBehaviour
{
    public GameObject[] symbols;
    public string triggerBaseName = "HiddenSymbol";
    public string wayToLoad = String.Empty;

    // Use this for initialization

    void Start()
    {
        HideSymbols();
    }

    void HideSymbols()
    {
        for (int i = 0; i < symbols.Length; i++)
        {
            HideSymbol(symbols[i]);
        }
    }

    int ShowSymbols()
    {
        int amoundOfSymblos = 0;
        for (int i = 0; i < symbols.Length; i++)
        {
            // With the default base name, the first symbol checks HiddenSymbol1_Dropped.
            if (GlobalsBridge.Instance.TriggerManager.GetTriggerState(
                triggerBaseName + (i + 1).ToString() + "_Dropped") == TriggerManager.TriggerState.TrueState)
            {
                ShowSymbol(symbols[i]);
                amoundOfSymblos++;
            }
        }
        return amoundOfSymblos;
    }

    int ShowDroppedSymbols()
    {
        int amoundOfPickedSymblos = 0;
        for (int i = 0; i < symbols.Length; i++)
        {
            if (GlobalsBridge.Instance.TriggerManager.GetTriggerState(
                triggerBaseName + (i + 1).ToString() + "_Picked") == TriggerManager.TriggerState.TrueState)
            {
                // Every symbol whose Picked trigger is true gets its Dropped trigger set, so a
                // later OnShowWindow shows it too.
                GlobalsBridge.Instance.TriggerManager.SetTriggerTrue(triggerBaseName + (i + 1).ToString() + "_Dropped");
                ShowSymbol(symbols[i]);
                amoundOfPickedSymblos++;
            }
        }
        if (amoundOfPickedSymblos != 0)
        {
            // One install sound plays per call, however many symbols were placed.
            GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("JessHouse", "SymbolInstalled");
        }
        return amoundOfPickedSymblos;
    }

    void ShowSymbol(GameObject symbol)
    {
        // Fades the symbol to opaque over one second.
        iTween.ColorTo(symbol, Color.white, 1);
    }

    void HideSymbol(GameObject symbol)
    {
        // A zero duration hides the symbol at once.
        iTween.ColorTo(symbol, new Color(1, 1, 1, 0), 0);
    }

    void OnShowWindow()
    {
        GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("JessHouse", "LockWindowWasShown");
        ShowSymbols();
    }

    void SymbolsDropped()
    {
        // The count covers every symbol with a true Picked trigger at this call, not only newly
        // dropped ones, so the lock opens once all of them are picked.
        if (ShowDroppedSymbols() == symbols.Length)
        {
            GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("JessHouse", "VampireLockOpened");
            Invoke("GoByWay", 1);
        }
    }

    void GoByWay()
    {
        GlobalsBridge.Instance.LevelsManager.GoByWay(wayToLoad);
    }
}
