/*
 * Plays the grate swinging open inside the pop-up window. StartAnimation fades the grate in and
 * deactivates the root Window. When the fade completes, OnWasAppeared plays the animation and its
 * sound. AnimationEnded cross-fades to the opened grate. Two seconds later, WindowEnded
 * reactivates the window, turns off the closed grate's collider, closes the pop-up and, if the
 * UsePliers tutorial phase is active, shows the next phase.
 */
using UnityEngine;

public class PrisonMovingGrate : MonoBehaviour {

	public GameObject grateClosed;
	public GameObject grateLock;
	public GameObject grateOpened;

	private void OnWindowWasShown()
	{
		// In the UsePliers tutorial phase, the inventory desk is hidden as this window appears.
		if (StrategyVampiresTutorial.IsTutorialActive() && StrategyVampiresTutorial.GetCurrentPhase() == TutorialMessage.Phases.UsePliers)
		{
			InventoryPanel.Instance.ShowDesk(false);
		}
	}

	public void StartAnimation()
	{
		iTween.ColorTo(gameObject, iTween.Hash("a", 1f, "time", 1.0f, "oncomplete", "OnWasAppeared"));
		this.transform.root.GetComponent<Window>().DeactivateWindow();
	}

	public void OnWasAppeared()
	{
		animation.Play ();
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Prison", "GrateOpen");
	}

	public void AnimationEnded()
	{
		iTween.ColorTo(gameObject, iTween.Hash("a", 0f, "time", 1.0f));
		iTween.ColorTo(grateLock, iTween.Hash("a", 0f, "time", 1.0f));
		iTween.ColorTo(grateOpened, iTween.Hash("a", 1f, "time", 1.0f));

        // The 2 s delay lets the 1-second fades finish before the window is closed.
        Invoke("WindowEnded", 2.0f);
	}

    public void WindowEnded()
    {
		transform.root.GetComponent<Window>().ActivateWindow();
		ColliderWorker.UnActivateCollider(grateClosed);
        GlobalsBridge.Instance.WindowsManager.RemoveCurrentPopUpWindow(WindowAppearance.currentPopupRemovingTime);

		if (StrategyVampiresTutorial.IsTutorialActive() && StrategyVampiresTutorial.GetCurrentPhase() == TutorialMessage.Phases.UsePliers)
		{
			StrategyVampiresTutorial.ShowNextPhase();
		}
    }
}
