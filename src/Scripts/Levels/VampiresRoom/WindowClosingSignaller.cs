/*
 * Asks the inventory panel to hide its desk with a delay whenever the window hides.
 */
using UnityEngine;

public class WindowClosingSignaller : MonoBehaviour
{
    void OnHideWindow()
    {
        InventoryPanel.Instance.ProcessHideDeskWithAnySecondsDelay();
    }
}
