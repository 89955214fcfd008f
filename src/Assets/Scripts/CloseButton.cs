/*
 * Clicking the AButton on this object removes the window at its hierarchy's root, using the shared
 * pop-up removal time.
 */
using UnityEngine;

public class CloseButton : MonoBehaviour
{
	void Start ()
	{
        GetComponent<AButton>().OnButtonClicked += HandleOnButtonClicked;
	}

	private void HandleOnButtonClicked (GameObject sender)
	{
        GlobalsBridge.Instance.WindowsManager.RemoveWindow(transform.root.gameObject.Window(), WindowAppearance.currentPopupRemovingTime, false);
	}

}
