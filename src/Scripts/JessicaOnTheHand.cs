/*
 * Shows and hides a shared interface window on the levels named in Levels, driven by the
 * "JessOnTheHand" trigger. OnLevelLoaded runs on every level load, and once in Start for the
 * current level; it checks the level name and the trigger, then calls ShowJess or HideJess.
 * ShowJess loads the window prefab on first use, turns off scene colliders except those tagged
 * "JessicaApplicable", and replaces the hint effects camera with the window's own camera. HideJess
 * removes the window and restores both. The disabled collider list and the saved camera are the
 * state that passes from ShowJess to HideJess.
 */
using System.Collections.Generic;
using GameData;
using UnityEngine;

/// <summary>
/// Контроллер для показа и хайда интерьерного окошка Жессики.
/// </summary>
public class JessicaOnTheHand : MonoBehaviour, ICheats
{
    /// <summary>
    /// Номера уровней, на которых нужно показывать.
    /// </summary>
    public string[] Levels = null;

    /// <summary>
    /// Префаб, которым применяется к игровой сцене.
    /// </summary>
    protected Window window;

    /// <summary>
    /// Делегируем.
    /// </summary>
    protected JessicaWnd JessicaWnd;

    /// <summary>
    /// Each Awake overwrites this field, so the most recently awakened component is the one it
    /// refers to.
    /// </summary>
    public static JessicaOnTheHand instance = null;
    public Window Window
    {
        get
        {
            return window;
        }
    }

    protected Camera HintFXCamera;

    /// <summary>
    /// Holds the colliders that ShowJess turned off, minus the tagged ones it turned back on;
    /// HideJess hands this list back to be re-enabled.
    /// </summary>
    protected List<Collider> disabledPortals;

    void Awake()
    {
        instance = this;
        LevelsManager.OnLevelLoaded += OnLevelLoaded;
    }

    void Start()
    {
        OnLevelLoaded(GlobalsBridge.Instance.LevelsManager.CurLevel);
    }

    /// <summary>
    /// Подгрузка префаба.
    /// </summary>
    private void LoadPrefab()
    {
        // The prefab is kept across scene changes, so it is instantiated only while window is
        // still null.
        GameObject temp = (GameObject)Instantiate(Resources.Load("Prefabs/Interface/MainInterfaceJessWindow", typeof(GameObject)));
        if (temp != null)
        {
            window = temp.GetComponent<Window>();
            JessicaWnd = temp.transform.GetComponentInChildren<JessicaWnd>();
            DontDestroyOnLoad(temp);
        }
    }

    /// <summary>
    /// Показывает окно.
    /// </summary>
    public void ShowJess()
    {
        if (window == null)
        {
            LoadPrefab();
        }

        if (!window.visible)
        {
            GlobalsBridge.Instance.WindowsManager.ShowWindow(window);
            CameraZoomer.RunZoom(instance.Window.gameObject);
        }
        
        disabledPortals = ColliderWorker.DisableAllNonPortalColliders();

        // Tagged colliders are re-enabled and removed in place, and index advances only when
        // nothing is removed, so no element is skipped. Example: for [tagged, plain], the tagged
        // entry is removed, index stays 0, and the next pass checks the plain collider.
        for (int index = 0; index < disabledPortals.Count; )
        {
            if (disabledPortals[index].CompareTag("JessicaApplicable"))
            {
                disabledPortals[index].enabled = true;
                disabledPortals.RemoveAt(index);
            }
            else
            {
                ++index;
            }
        }

        // The previous camera is saved so HideJess can put it back; HideJess restores it only when
        // it is non-null.
        HintFXCamera = LocationHint.HintFXCamera;
        LocationHint.HintFXCamera = JessicaWnd.JessCamera;
    }

    /// <summary>
    /// Прячет окно.
    /// </summary>
    public void HideJess()
    {
        if (window == null)
        {
            return;
        }
        GlobalsBridge.Instance.WindowsManager.RemoveWindow(window, WindowAppearance.currentPopupRemovingTime);

        ColliderWorker.EnableColliders(disabledPortals);

        if (HintFXCamera != null)
        {
            LocationHint.HintFXCamera = HintFXCamera;
        }
    }

    public static void SetJessicaOnHandTrigger(bool onHand)
    {
        GlobalsBridge.Instance.TriggerManager.SetTrigger("JessOnTheHand", onHand ? TriggerManager.TriggerState.TrueState : TriggerManager.TriggerState.FalseState);
    }

    public static bool GetJessicaOnHandTrigger()
    {
        return (GlobalsBridge.Instance.TriggerManager.GetTriggerState("JessOnTheHand") == TriggerManager.TriggerState.TrueState);
    }

    void OnLevelLoaded(LevelsManager.Level loadedLevel)
    {
        var name = loadedLevel.GetName();

        /// проверка на нужный уровень.
        bool apply = false;

        // Any matching entry enables the window for this level. With an empty Levels array the
        // window is hidden.
        foreach (var level in Levels)
        {
            if (name == level)
            {
                apply = true;
            }
        }

        if (!apply)
        {
            HideJess();
            return;
        }

        if (GetJessicaOnHandTrigger())
        {
            ShowJess();
        }
        else
        {
            HideJess();
        }
    }

    public void CheatSolvedGame(string cheat)
    {
        ShowJess();
        SetJessicaOnHandTrigger(true);
    }

    public string[] GetNames()
    {
        return new string[] { "Jessica" };
    }

    void OnDestroy()
    {
        LevelsManager.OnLevelLoaded -= OnLevelLoaded;
    }
}
