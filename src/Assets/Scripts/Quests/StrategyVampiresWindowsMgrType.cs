/*
 * Exposes window-manager actions to scripts. Most actions take a scene object name as their first
 * parameter, look up that object's Window component and pass it to WindowsManager with the calling
 * mini-game's object as the source, returning false when the object or component is missing. The
 * static helpers create windows from Resources prefabs. This strategy defines no check operations.
 */
using UnityEngine;
using System;

public class StrategyVampiresWindowsMgrType : StrategyType
{
    public StrategyVampiresWindowsMgrType(string Name) : base(Name)
    {
    }

    protected override void createActiveOperations()
    {
        ActionShower InnerAS = null;
        
        InnerAS = ActionShower.CreateActionShower("AddWindow",
     		new LaunchOperation(this.AddWindow));
        // Parameter order matters: each handler reads the window name from Parameters[0] and any
        // Destroy flag from Parameters[1].
        InnerAS.AddParam("WindowObject", String.Empty);
        ASs.Add(InnerAS);

        InnerAS = ActionShower.CreateActionShower("ShowWindow",
     		new LaunchOperation(this.ShowWindow));
        InnerAS.AddParam("WindowName", String.Empty);
        ASs.Add(InnerAS);
        
        InnerAS = ActionShower.CreateActionShower("HideWindow",
     		new LaunchOperation(this.HideWindow));
        InnerAS.AddParam("WindowName", String.Empty);
        ASs.Add(InnerAS);
        
        InnerAS = ActionShower.CreateActionShower("RemoveWindow",
     		new LaunchOperation(this.RemoveWindow));
        InnerAS.AddParam("WindowName", String.Empty);
        // Destroy defaults to "1", so removal destroys the window unless the script says
        // otherwise.
        InnerAS.AddParam("Destroy", "1");
        ASs.Add(InnerAS);

        InnerAS = ActionShower.CreateActionShower("HideWindowDelayed",
     		new LaunchOperation(this.HideWindowDelayed));
        InnerAS.AddParam("WindowName", String.Empty);
        ASs.Add(InnerAS);
        
        InnerAS = ActionShower.CreateActionShower("RemoveCurrentWindow",
     		new LaunchOperation(this.RemoveCurrentWindow));
        // Time is read as a float and passed to the manager.
        InnerAS.AddParam("Time", "0.5");
        InnerAS.AddParam("Destroy", "0");
        ASs.Add(InnerAS);
        
        InnerAS = ActionShower.CreateActionShower("ShowWindowFromPrefab",
     		new LaunchOperation(this.ShowWindowFromPrefab));
        InnerAS.AddParam("WindowName", String.Empty);
        InnerAS.AddParam("Prefab", String.Empty);
        ASs.Add(InnerAS);

        InnerAS = ActionShower.CreateActionShower("RemovePopUpWindow", 
            new LaunchOperation(this.RemovePopUpWindow));
        InnerAS.AddParam("WindowName", String.Empty);
		InnerAS.AddParam("Destroy", "1");
        ASs.Add(InnerAS);
    }
    
    protected override void createCheckOperations()
    {
    }
    
    public bool AddWindow(MiniGame mg, string[] Parameters)
    {
        // GameObject.Find only matches active objects by name, so an inactive or missing window
        // makes the action return false.
        GameObject WindowObject = GameObject.Find(Parameters[0]);
        Window win = WindowObject != null ? WindowObject.GetComponent<Window>() : null;
        if (win)
        {
            // The mini-game's object is passed to the manager as the source of the request.
            GlobalsBridge.Instance.WindowsManager.AddWindow(win, mg.gameObject);
            return true;
        }
        else
            return false;
    }

    public bool ShowWindow(MiniGame mg, string[] Parameters)
    {
        GameObject WindowObject = GameObject.Find(Parameters[0]);
        Window win = WindowObject != null ? WindowObject.GetComponent<Window>() : null;
        if (win)
        {
            GlobalsBridge.Instance.WindowsManager.ShowWindow(win, mg.gameObject);
            return true;
        }
        else
            return false;
    }
    
    public bool ShowWindowFromPrefab(MiniGame mg, string[] Parameters)
    {
        // Reports true when a Window was found in the scene or created from the prefab.
        return ShowWindowFromPrefab(Parameters[0], Parameters[1], mg.gameObject) != null ? true : false;
    }
    
    public static Window ShowWindowFromPrefab(string wname, string ppath, GameObject src = null)
    {
        // An object that already has this name is reused, and the prefab is instantiated only when
        // none is found. Removing "(Clone)" makes an instance named after its prefab findable by
        // that name, so for a prefab whose name matches wname a later call reuses it instead of
        // creating another.
        GameObject win = GameObject.Find(wname);
        if (win == null)
        {
            UnityEngine.Object prefab = Resources.Load(ppath, typeof(GameObject));
            win = (GameObject)GameObject.Instantiate(prefab);
        }
        
        if (win != null)
        {
            win.name = win.name.Replace("(Clone)", String.Empty);
            Window PopUpWindow = win.GetComponent<Window>();
            if (PopUpWindow)
            {
                // Shown through the manager's delayed show, with src as the source.
                GlobalsBridge.Instance.WindowsManager.ShowWindowDelayed(PopUpWindow, src);
                return PopUpWindow;
            }
        }
        return null;
    }
    
    public static Window GetWindowFromPrefab(string ppath)
    {
        // The instance is placed at a fixed offscreen position and is neither shown nor registered
        // with the manager; the caller decides what to do with it.
        GameObject win = (GameObject)GameObject.Instantiate(Resources.Load(ppath, typeof(GameObject)),
                                new Vector3(-1000.0F, 0.0F, -500.0F), Quaternion.identity);
        if (win != null)
        {
            Window PopUpWindow = win.GetComponent<Window>();
            if (PopUpWindow)
            {
                win.name = win.name.Replace("(Clone)", String.Empty);
                return PopUpWindow;
            }
        }
        return null;
    }
    
    public bool HideWindow(MiniGame mg, string[] Parameters)
    {
        GameObject WindowObject = GameObject.Find(Parameters[0]);
        Window win = WindowObject != null ? WindowObject.GetComponent<Window>() : null;
        if (win)
        {
            // Hides the window directly rather than through WindowsManager.
            win.Hide();
            return true;
        }
        else
            return false;
    }
    
    public bool RemoveWindow(MiniGame mg, string[] Parameters)
    {
        GameObject WindowObject = GameObject.Find(Parameters[0]);
        Window win = WindowObject != null ? WindowObject.GetComponent<Window>() : null;
        if (win)
        {
            // Only the exact string "1" means destroy; any other value means keep.
            GlobalsBridge.Instance.WindowsManager.RemoveWindow(win, Parameters[1] == "1" ? true : false);
            return true;
        }
        else
            return false;
    }
    
    public bool HideWindowDelayed(MiniGame mg, string[] Parameters)
    {
        GameObject WindowObject = GameObject.Find(Parameters[0]);
        Window win = WindowObject != null ? WindowObject.GetComponent<Window>() : null;
        if (win)
        {
            // Despite the name, this removes the window through the manager after
            // currentPopupRemovingTime, without destroying it.
            GlobalsBridge.Instance.WindowsManager.RemoveWindow(win,
                WindowAppearance.currentPopupRemovingTime, false);
            return true;
        }
        else
            return false;
    }
    
    public bool RemoveCurrentWindow(MiniGame mg, string[] Parameters)
    {
        // Always reports success, whatever the manager does.
        GlobalsBridge.Instance.WindowsManager.RemoveCurrentPopUpWindow(Parameters[0].TryGetFloat());
        return true;
    }
    
    public bool RemovePopUpWindow(MiniGame mg, string[] Parameters)
    {
        // The window is passed to the manager by name, without a scene lookup here, so this action
        // always reports success.
        GlobalsBridge.Instance.WindowsManager.RemovePopUpWindow(Parameters[0],
            WindowAppearance.currentPopupRemovingTime, Parameters[1] == "1" ? true : false);
        return true;
    }
}
