/*
 * In the editor only, toggles the Window on this object with Escape. It shows the window when the
 * window is hidden and the child PauseMenu is not paused, and removes it otherwise. Outside the
 * editor the component destroys itself in Awake.
 */
using UnityEngine;

public class KeyListener : MonoBehaviour
{
    void Awake()
    {
        if (!Application.isEditor)
            Destroy(this);
    }
    void Update()
    {
        if (GetComponent<Window>() == null)
            return;

        // Escape is ignored while the game interface is in its Hidden state.
        if (GameInterfaceManager.CurrentState == GameInterfaceManager.GameInterfaceState.Hidden) 
			return;
        
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!GetComponentInChildren<PauseMenu>().GetPause() && !GetComponent<Window>().visible)
                GlobalsBridge.Instance.WindowsManager.ShowWindow(GetComponent<Window>(), null);
            else
                GlobalsBridge.Instance.WindowsManager.RemoveWindow(GetComponent<Window>(), WindowAppearance.currentPopupRemovingTime, false);
        }
    }
}
