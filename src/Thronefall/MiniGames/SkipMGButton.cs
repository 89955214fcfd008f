/*
 * Handles the skip-minigame button. A click unpauses and removes the skip popup. With cancel set
 * it stops the hint process; otherwise it asks the active minigame handler to solve itself.
 */
using UnityEngine;

public class SkipMGButton : MonoBehaviour
{
	public bool cancel = false;
	
	private void Awake()
	{
		if (this.GetComponent<AButton>() != null)
		{
			this.GetComponent<AButton>().OnButtonClicked += HandleOnButtonClicked;
		}
	}
	
	private void HandleOnButtonClicked (GameObject sender)
	{
		PauseMenu.Instance.SetPause(false);
		GlobalsBridge.Instance.WindowsManager.RemovePopUpWindow("PauseMenuSkipMiniGame", WindowAppearance.currentPopupRemovingTime, false);
		if (cancel)
		{
			AHint.instance.IsProcess = false;
		}
		else if (MGMainHandler.instance != null)
		{
			MGMainHandler.instance.HintSolveGame();
		}
	}
}
