/*
 * Runs the lake scene's entry logic. If the game has not been rated, it shows the rate-me dialog
 * once after the load fade. On the first visit after the fishing-rod minigame is passed, it shows
 * the door window, consumes the rod and fades the open door in during a dialog. VisibleLadder
 * records the ladder trigger and fades the ladder in, and the ladder window is removed when that
 * fade completes.
 */
using UnityEngine;

public class TheLakeScript : MonoBehaviour
{
	private TriggerManager TM;
	public GameObject OpenDoor;
	public GameObject OpenLadder;
	public Window LadderWindow;

	
	 void Start()
	{
		if (!GlobalsBridge.Instance.Settings.wasRated)
		{
			// Subscribing only while unrated means rated players never see the dialog.
			LevelsManager.OnLevelLoadedAndFadeWasHiden += OnLevelLoadedAndFadeWasHiden;
		}

		TM = GlobalsBridge.Instance.TriggerManager;
		OpenDoor.SetActive(false);
		
		if (TM.GetTriggerState("TheLake_FishingRodGameFirstEntrance") == TriggerManager.TriggerState.TrueState &&
		    TM.GetTriggerState("TheLake_MG_FishingRodPassed") == TriggerManager.TriggerState.TrueState && 
		    TM.GetTriggerState("TheLake_DoorWindowIsShowAfterFishingRodGame") != TriggerManager.TriggerState.TrueState)
		{
			// The third trigger is set right after, so this door reveal runs at most once even
			// though the first two triggers stay true.
			GlobalsBridge.Instance.WindowsManager.ShowWindow(GameObject.Find("DoorWindow").GetComponent<Window>(), null);
			Invoke("DialogLawStart", 1);
			OpenDoor.SetActive(true);
			// The open door starts transparent; DialogLawStart fades it to full opacity over two
			// seconds, one second after this.
			OpenDoor.TransparentSprite();
			
			TM.SetTriggerTrue("TheLake_DoorWindowIsShowAfterFishingRodGame");

			// Selecting the rod first makes it the current object, so UseCurrentObject consumes
			// it.
			InventoryPanel.Instance.ActivateObjectFromPanel("FishingRod");
			InventoryPanel.Instance.UseCurrentObject();
			
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("TheLake", "SqueezyDoor");
		}
		
		GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.hintCurrentStage = "TheLake";
	}

	
	private void OnLevelLoadedAndFadeWasHiden()
	{
		// The event is static, so unsubscribing at once keeps the dialog one-shot and stops later
		// loads from reaching this component.
		LevelsManager.OnLevelLoadedAndFadeWasHiden -= OnLevelLoadedAndFadeWasHiden;
		GlobalsBridge.Instance.FreemiumManager.ShowRateMeDialog();
	}

	
	private void DialogLawStart()
	{
		iTween.ColorTo(OpenDoor, iTween.Hash("a", 1, "time", 2f));
		DialogHelper.DialogProcess("TheLake_Law_Dialog1");
	}

	
	private void VisibleLadder()
	{
		TM.SetTriggerTrue("TheLake_LadderIsInstalled");
		// The callback targets this object so that LadderInstalled runs when the two-second fade
		// ends.
		iTween.ColorTo(OpenLadder, iTween.Hash("a", 1, "time", 2f, "oncomplete", "LadderInstalled", "oncompletetarget", gameObject));
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("TheLake", "WoodBridge");
	}

	
	private void LadderInstalled()
	{
		GlobalsBridge.Instance.WindowsManager.RemoveWindow(LadderWindow, 0.5f, true);
	}
}
