/*
 * Closes the current pop-up on a pointer release over this object, but only while the window is
 * active. When ho is set, it instead calls StrategyHOGameType to remove the inventory from the HO
 * window.
 */
using UnityEngine;

public class BackgroundFilter : MonoBehaviour
{
    public bool ho = false;
    
    private bool activated = false;
    
    public bool removeWindow = true;
    
    void Start()
    {
        GetComponent<DeviceInput>().OnUp += HandleOnUp;

        // If no KeyParser sits anywhere under the root, a KeyParserSimulateBackButton is added
        // here and pointed at this object.
        bool keyParserFound = false;
        MonoBehaviour[] allMonoBehaviours = transform.root.GetComponentsInChildren<MonoBehaviour>();
        for (int keysi = 0; keysi < allMonoBehaviours.Length; keysi++)
        {
            if ((object)allMonoBehaviours[keysi] is KeyParser)
            {
                keyParserFound = true;
                break;
            }
        }
        
        if (!keyParserFound) {
            KeyParserSimulateBackButton keyParser = gameObject.AddComponent<KeyParserSimulateBackButton>();
            keyParser.SimulateBackButtonObject = gameObject;
        }
    }
    
    void HandleOnUp (GameObject sender)
    {
        // activated is set only by OnActivateWindow and cleared by OnDeactivateWindow, which also
        // re-enables the collider.
        if (!activated) return;
        
        if (ho) {
            StrategyHOGameType.RemoveInventoryFromHOWindow(gameObject);
        }
        else if (removeWindow)
        {
            GlobalsBridge.Instance.WindowsManager.RemoveCurrentPopUpWindow(WindowAppearance.currentPopupRemovingTime);
        }
    }

    private void OnDeactivateWindow()
    {
        GetComponent<Collider>().enabled = true;
        activated = false;
    }

    private void OnActivateWindow()
    {
        activated = true;
    }
}
