/*
 * Collects the small behaviours of the center street scene. Several of them read saved triggers in
 * Start to restore their state, then register with TriggerManager as listeners for triggers that
 * may still change, and unregister in OnDestroy outside the editor. AntiquaryDoorLock leaves by a
 * configured way once its sprite swaps end, and BikeWindow and OldmanWindow count triggers until
 * two are set. CarLockStarter stores lock parts in the player's save, and CenterStreetScript shows
 * a man or a dead man. LampAnimation restores and plays the broken lamp, and PhoneBrickAnimation
 * shakes the camera and tells the phone controller the brick landed.
 */
using System;
using UnityEngine;

public class AntiquaryDoorLock : SwapSpritesRepeatedly {
	public string wayToGoOnEnd;
	
	/// <summary>
	/// A swap that finishes during the start phase does nothing; only a later swap sends the player
	/// along wayToGoOnEnd.
	/// </summary>
	protected override void OnSwapFinished ()
	{
		if (inStart)
			return;
		GlobalsBridge.Instance.LevelsManager.GoByWay(wayToGoOnEnd);	
	}
}

public class BikeWindow : MonoBehaviour, TriggerManager.ITriggerListener {
	
	public string puffTrigger;
	public string pinTrigger;
	public ObjectPassType bikeWindow;
	
	/// <summary>
	/// Number of the two triggers seen as true; reaching two makes the bike window inactive.
	/// </summary>
	int n;
	
	void Start () {
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState(puffTrigger) == TriggerManager.TriggerState.TrueState)
			n ++;		
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState(pinTrigger) == TriggerManager.TriggerState.TrueState)
			n++;
		// If both triggers are already true, the window is deactivated and no listener is added.
		if (n >= 2)
		{
			UnactivateBikeWndow();
		}
		else
		{
			GlobalsBridge.Instance.TriggerManager.AddListener(puffTrigger, this);
			GlobalsBridge.Instance.TriggerManager.AddListener(pinTrigger, this);
		}
	}
	
	private void UnactivateBikeWndow()
	{
		bikeWindow.SetType(ObjectPassType.PassType.InactiveWindow);
	}
	
	public void OnTriggerChanged (string triggerName)
	{
		// The name is compared against the lowered configured names. For example, puff already
		// true at load gives n = 1, and the pin trigger firing later raises it to 2, which
		// deactivates the window.
		if (triggerName == puffTrigger.ToLower() || triggerName == pinTrigger.ToLower())
			n ++;
		if (n >= 2)
			UnactivateBikeWndow();
	}
	
	private void OnDestroy()
	{
		if (!Application.isEditor)
			GlobalsBridge.Instance.TriggerManager.RemoveListener(this);
	}
}

/// <summary>
/// With no current player, both getters return false and both setters do nothing; setting a value
/// to true also plays the matching placement sound.
/// </summary>
public class CarLockStarter : LockStarter {
	public override bool GetPinState ()
	{
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null)
			return GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.CenterStreetLockWindowPin;
		return false;
	}
	
	public override bool GetScrewdriverState ()
	{
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null)
			return GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.CenterStreetLockWindowCorkcrew;
		return false;
	}
	
	public override void SetPinState (bool val)
	{
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null)
		{
			GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.CenterStreetLockWindowPin = val;
			if (val)
				GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("CenterStreet", "SetSpoke");
		}
	}
	
	public override void SetScrewdriverState (bool val)
	{
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null)
		{
			GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.CenterStreetLockWindowCorkcrew = val;
			if (val)
				GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("CenterStreet", "SetCorkscrew");
		}
	}
}

public class CenterStreetScript : MonoBehaviour, TriggerManager.ITriggerListener
{
	public GameObject man;
	public GameObject deadMan;
	
	void Start()
	{
		// The rate dialog is hooked to the end of the load fade only while the game is unrated;
		// the handler unsubscribes itself, so it fires once.
		if (!GlobalsBridge.Instance.Settings.wasRated)
		{
			LevelsManager.OnLevelLoadedAndFadeWasHiden += OnLevelLoadedAndFadeWasHiden;
		}
		
		// At load the figure appears instantly (tween false); when the triggers change later, it
		// fades in over one second.
		if (CheckManCondition())
		{
			ShowMan(false);
		}
		
		GlobalsBridge.Instance.TriggerManager.AddListener("CenterStreet_PhoneRoomWasOpened", this);	
		GlobalsBridge.Instance.TriggerManager.AddListener("Pub_HO_PhoneNumberPicked", this);
		// Records the center street as the current hint stage in the player's save.
		GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.hintCurrentStage = "CenterStreet";
	}
	
	private void OnLevelLoadedAndFadeWasHiden()
	{
		LevelsManager.OnLevelLoadedAndFadeWasHiden -= OnLevelLoadedAndFadeWasHiden;
		GlobalsBridge.Instance.FreemiumManager.ShowRateMeDialog();
	}
	
	bool CheckManCondition()
	{
		// True only when the phone room has been opened and the pub phone number has been picked.
		return GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("CenterStreet", "PhoneRoomWasOpened") == TriggerManager.TriggerState.TrueState && GlobalsBridge.Instance.TriggerManager.GetTriggerState("Pub_HO_PhoneNumberPicked") == TriggerManager.TriggerState.TrueState;
	}
	
	void ShowMan(bool tween)
	{
		// After the toy crane puzzle, the dead man is shown instead of the living one; each sets
		// its own visibility trigger.
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("AntiquaryShop_MG_ToyCraneMachinePassed") == TriggerManager.TriggerState.TrueState)
		{
			GlobalsBridge.Instance.TriggerManager.SetTriggerTrue("CenterStreet_DeadManVisible");
			deadMan.SetActive(true);
			iTween.ColorTo(deadMan, Color.white, tween ? 1 : 0);
		}
		else
		{
			GlobalsBridge.Instance.TriggerManager.SetTriggerTrue("CenterStreet_ManVisible");
			man.SetActive(true);
			iTween.ColorTo(man, Color.white, tween ? 1 : 0);
		}
	}
	
	public void OnTriggerChanged (string triggerName)
	{
		if (CheckManCondition())
		{
			ShowMan(true);
		}
	}
	
	private void OnDestroy()
	{
		// Unsubscribes again here in case the fade event never fired before destruction.
		LevelsManager.OnLevelLoadedAndFadeWasHiden -= OnLevelLoadedAndFadeWasHiden;
		if (!Application.isEditor)
			GlobalsBridge.Instance.TriggerManager.RemoveListener(this);
	}
}

public class LampAnimation : MonoBehaviour {
	public GameObject glass;
	public GameObject brokenGlass;
	public GameObject lamp;
	public GameObject brokenLampLight;
	public ParticleSystem particles;
	
	void Start()
	{
		// Until the brick is thrown, the lamp cannot be clicked, is not an item and cannot go to
		// the inventory; the broken light starts transparent.
		iTween.ColorTo(brokenLampLight, new Color(1,1,1,0), 0);
		lamp.collider.enabled = false;
		lamp.GetComponent<ObjectPassType>().SetType(ObjectPassType.PassType.None);
		lamp.GetComponent<InventoryToPanelObject>().enabled = false;
		
		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("CenterStreet","BrickWasThrown") == TriggerManager.TriggerState.TrueState)
		{
			collider.enabled = false;
			lamp.collider.enabled = true;
			lamp.GetComponent<ObjectPassType>().SetType(ObjectPassType.PassType.Item);
			lamp.GetComponent<InventoryToPanelObject>().enabled = true;
			glass.SetActive(false);
			
			// The brick has already been thrown, so the lamp becomes an item. If the lamp was also
			// picked, only the broken glass shows; otherwise the broken light is visible and the
			// broken glass is hidden.
			if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("CenterStreet_LampPicked") == TriggerManager.TriggerState.TrueState)
			{
				brokenLampLight.SetActive(false);
				iTween.ColorTo(brokenGlass, Color.white, 0);
			}
			else 
			{
				iTween.ColorTo(brokenLampLight, new Color(1,1,1,1), 0);
				iTween.ColorTo(brokenGlass, new Color(1,1,1,0), 0);
			}
		}
	}
	
	
	
	private void StartAnimation()
	{
		animation.Play();
		collider.enabled = false;
		// The held brick is hidden while it flies and shown again by ShowBrokenGlass when the
		// glass breaks.
		InventoryPanel.Instance.HideCurrentObject();
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("CenterStreet", "BrickFlying");
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("CenterStreet","BrickWasThrown");
		if (CameraZoomer.CanMakeZoomOut())
		{
			CameraZoomer.instance.ZoomOut();
		}
	}
	
	private void ShowBrokenGlass()
	{
		iTween.ColorTo(glass, new Color(1,1,1,0), 0.5f);
		iTween.ColorTo(brokenLampLight, Color.white, 0.5f);
		lamp.collider.enabled = true;
		lamp.GetComponent<ObjectPassType>().SetType(ObjectPassType.PassType.Item);
		lamp.GetComponent<InventoryToPanelObject>().enabled = true;
		particles.Play();
		InventoryPanel.Instance.ShowCurrentHiddenObject();
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("CenterStreet", "BreakingGlass");
	}
	
	private void LampWasPicked()
	{
		iTween.ColorTo(brokenLampLight, new Color(1,1,1,0), 0.5f);
		iTween.ColorTo(brokenGlass, Color.white, 0.5f);
	}
}

public class OldmanWindow : MonoBehaviour, TriggerManager.ITriggerListener {
	public GameObject manSpeakingWnd;
	public GameObject arm;
	public GameObject man;
	
	int triggersCount;
	bool dialog;
	
	void Start () {
		// Each trigger that is already true adds to triggersCount. A trigger not yet true gets a
		// listener, so its later change adds to the count.
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("CenterStreet_ManCoinPicked") == TriggerManager.TriggerState.TrueState)
			triggersCount++;
		else GlobalsBridge.Instance.TriggerManager.AddListener("CenterStreet_ManCoinPicked", this);
		
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("CenterStreet_WalkingStickPicked") == TriggerManager.TriggerState.TrueState)
			triggersCount++;
		else GlobalsBridge.Instance.TriggerManager.AddListener("CenterStreet_WalkingStickPicked", this);
		
		// After the thimblerig is won, while the coin trigger is still in FalsePersistState, the
		// window is shown at once on load.
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("CenterStreet_MG_ThimblerigPassed") == TriggerManager.TriggerState.TrueState 
		    && GlobalsBridge.Instance.TriggerManager.GetTriggerState("CenterStreet_ManCoinPicked") == TriggerManager.TriggerState.FalsePersistState)
			 GlobalsBridge.Instance.WindowsManager.ShowWindow(transform.root.GetComponent<Window>(), man);
	}
	
	private void OnWindowWasShown()
	{
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("CenterStreet_MG_ThimblerigPassed") == TriggerManager.TriggerState.TrueState)
		{
			// On the first visit after the game, the coin dialog plays. If the coin was already
			// picked, the idle view returns and the speaking view fades out; otherwise the arm
			// offering the coin reappears.
			if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("CenterStreet_CoinDialog") == TriggerManager.TriggerState.FalsePersistState)
				StartSpeakingCoin();
			else if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("CenterStreet_ManCoinPicked") == TriggerManager.TriggerState.TrueState)
			{
				iTween.ColorTo (gameObject, Color.white, 0.5f);
				iTween.ColorTo (manSpeakingWnd, new Color(1,1,1,0), 0.5f);
			}
			else OnCoinDialogFinished();
			
		}
	}
	
	void ShowSpeaking()
	{
		iTween.ColorTo (gameObject, new Color(1,1,1,0), 1);
		iTween.ColorTo (manSpeakingWnd, Color.white, 0.7f);
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("CenterStreet", "OldManNewsPaperDown");
	}
	
	void StartSpeaking()
	{
		ShowSpeaking();
		DialogHelper.DialogProcess("CenterStreet_Tod_Old_1", OnDialogFinished);
	}
	
	void StartSpeakingAgain()
	{
		ShowSpeaking();
		DialogHelper.DialogProcess("CenterStreet_Tod_Old_2", OnDialogFinished);
	}
	
	void StartSpeakingCoin()
	{
		ShowSpeaking();
		DialogHelper.DialogProcess("CenterStreet_Tod_Old_3", OnCoinDialogFinished);
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("CenterStreet", "CoinDialog");
	}
	
	private void OnDialogFinished()
	{
		transform.root.GetComponent<Window>().DeactivateWindow();
		GlobalsBridge.Instance.LevelsManager.GoByWay("CenterStreet_To_CenterStreet_MG_Thimblerig");
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("CenterStreet", "OldmanFirstDialogFinished");
	}
	
	private void OnCoinDialogFinished()
	{
		iTween.ColorTo (gameObject, new Color(1,1,1,0), 1);
		arm.SetActive(true);
		iTween.ColorTo (manSpeakingWnd, Color.white, 1f);
	}
	
	public void OnTriggerChanged (string triggerName)
	{
		// Every call counts, whatever the trigger, because listeners were added only for the
		// triggers not yet true. For example, the coin picked before load gives 1, and the stick
		// being picked gives 2, which closes the popup.
		triggersCount ++;
		if (triggerName == "CenterStreet_ManCoinPicked".ToLower())
		{
			iTween.ColorTo (gameObject, Color.white, 0.5f);
			// Picking the coin fades the speaking view out, and the arm is hidden through
			// ArmDissapeared when the fade completes.
			iTween.ColorTo (manSpeakingWnd, iTween.Hash("a", 0, "time", 0.5f, "oncomplete", "ArmDissapeared", "oncompletetarget", gameObject));
		}
		
		if (triggersCount >= 2)
		{
			iTween.ColorTo (gameObject, Color.white, 0.5f);
			iTween.ColorTo (manSpeakingWnd, new Color(1,1,1,0), 0.5f);
			GlobalsBridge.Instance.WindowsManager.RemoveCurrentPopUpWindow(WindowAppearance.currentPopupRemovingTime);
		}
	}
	
	private void ArmDissapeared()
	{
		arm.SetActive(false);
	}
	
	void StartSpeakingIdle()
	{
		// The dialog flag blocks a second idle dialog until OnIdleDialogFinished clears it.
		if (dialog)
			return;
		ShowSpeaking();
		DialogHelper.DialogProcess("CenterStreet5_Talk_Old", OnIdleDialogFinished);
		dialog = true;
	}
	
	private void OnIdleDialogFinished()
	{
		iTween.ColorTo (gameObject, Color.white, 0.5f);
		iTween.ColorTo (manSpeakingWnd, new Color(1,1,1,0), 0.5f);
		dialog = false;
	}
	
	private void OnDestroy()
	{
		if (!Application.isEditor)
			GlobalsBridge.Instance.TriggerManager.RemoveListener(this);
	}
}

public class PhoneBrickAnimation : MonoBehaviour 
{
	public PhoneController controller;
	
	private void StopAnimation()
	{
		// Shakes the sprite's view camera for one second while the brick fades, then notifies the
		// controller.
		iTween.ShakePosition(gameObject.GetComponent<tk2dSprite>().viewCamera.gameObject, new Vector3 (1,1,1), 1);
		iTween.ColorTo(gameObject, new Color(1,1,1,0), 1);
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("CenterStreet","BrickOnPhone");	
		controller.BrickWasApplied();
	}
}
