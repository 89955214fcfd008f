/*
 * Runs the phone close-up window on CenterStreet. The player feeds a coin and attaches a phone
 * number, in either order, and once both are in place the disc demonstrates the number. After
 * PhoneDiscController reports a dial, a brick can be applied, and the phone then returns a coin
 * that travels to the inventory. All progress lives in CenterStreet level triggers, so Start
 * rebuilds collider and window state from them when the scene loads. iTween oncomplete and Invoke
 * chain the animation steps by method name.
 */
using UnityEngine;

public class PhoneController : MonoBehaviour
{
	
	/// <summary>
	/// Coin seen dropping into the slot: CoinDropped fades it in, CoinAppeared plays its animation,
	/// and CoinFallen hides it.
	/// </summary>
	public GameObject coinFeed;
	/// <summary>
	/// Coin that comes back out after the brick: BrickWasApplied shows and animates it, then
	/// CoinWasReturned hides it and activates coinReturnedInvent in its place.
	/// </summary>
	public GameObject coinReturned;
	public GameObject coinReturnedInvent;
	public GameObject phoneNumber;
	public GameObject brick;
	public GameObject phoneDisc;
	
	/// <summary>
	/// The removeWindow flag on its BackgroundFilter is set false while the demonstration runs and
	/// set true again in PhoneWasDialed.
	/// </summary>
	public Window parentWindow;
	
	/// <summary>
	/// Set when Start opens the window by itself, so the disc demonstration waits for
	/// OnWindowWasShown instead of starting before the window appears.
	/// </summary>
	protected bool showDiskAnimationOnShown = false;
	
	void Start (){
		CheckConditions();
		
		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("CenterStreet", "PhoneNumberWasDialed") == TriggerManager.TriggerState.TrueState){
			collider.enabled = true;
		}
		
		// A brick applied in an earlier session means the coin already came back, so CoinReturned
		// is set here before the next check turns off both the phone and disc colliders.
		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("CenterStreet", "BrickApplied") == TriggerManager.TriggerState.TrueState)
		{
			GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("CenterStreet", "CoinReturned");
		}
		
		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("CenterStreet", "CoinReturned") == TriggerManager.TriggerState.TrueState){
			collider.enabled = false;
			phoneDisc.collider.enabled = false;
		}
		
		// Coin fed and number attached but not yet dialed: the window is reopened automatically
		// and the demonstration is replayed once it is shown.
		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("CenterStreet", "PhoneWasFeeded") == TriggerManager.TriggerState.TrueState
		    && GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("CenterStreet", "PhoneNumberWasAttached") == TriggerManager.TriggerState.TrueState
			    && GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("CenterStreet", "PhoneNumberWasDialed") != TriggerManager.TriggerState.TrueState)
		{
			GlobalsBridge.Instance.WindowsManager.ShowWindow(transform.root.gameObject.Window(), null);
			showDiskAnimationOnShown = true;
		}
	}
	
	
	/// <summary>
	/// After a dial, the replica repeats on each showing until the returned coin is picked; Click
	/// also routes here.
	/// </summary>
	void OnShowWindow(){
		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("CenterStreet", "PhoneNumberWasDialed") == TriggerManager.TriggerState.TrueState
		    && GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("CenterStreet", "PhoneCoinPicked") != TriggerManager.TriggerState.TrueState)
		{
			DialogHelper.ReplicaProcess("CenterStreet_Tod_Replica_4");
		}
	}
	
	void OnWindowWasShown(){
		if (showDiskAnimationOnShown)
		{
			ShowPhoneAnimationCheck();
			showDiskAnimationOnShown = false;
		}
	}
	
	/// <summary>
	/// Before a dial, replica 2 plays when the number is neither held nor attached, or when it is
	/// held, the coin is fed, and nothing is attached or dialed. Otherwise replica 3 plays if no
	/// coin was fed. Any other combination gets no reply.
	/// </summary>
	void Click(){
		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("CenterStreet", "PhoneNumberWasDialed") == TriggerManager.TriggerState.TrueState){
			OnShowWindow();
		} else {
			// первое не нажако
			if ((InventoryPanel.Instance.GetInventoryInfo("PhoneNumber") == null && GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("CenterStreet", "PhoneNumberWasAttached") == TriggerManager.TriggerState.FalseState)
			// первое не нажато, но пихнули монетку
			|| (InventoryPanel.Instance.GetInventoryInfo("PhoneNumber") != null && GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("CenterStreet", "PhoneWasFeeded") == TriggerManager.TriggerState.TrueState
			    && GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("CenterStreet", "PhoneNumberWasAttached") == TriggerManager.TriggerState.FalseState
			    	&& GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("CenterStreet", "PhoneNumberWasDialed") == TriggerManager.TriggerState.FalseState))
			{
				DialogHelper.ReplicaProcess("CenterStreet_Tod_Replica_2");
			} else if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("CenterStreet", "PhoneWasFeeded") == TriggerManager.TriggerState.FalseState) {
				DialogHelper.ReplicaProcess("CenterStreet_Tod_Replica_3");
			}
		}
	}
	
	/// <summary>
	/// Only the first coin counts: the trigger is set at once, so a later drop returns early. The
	/// window stays deactivated until CoinFallen reactivates it after the fade and fall.
	/// </summary>
	void CoinDropped(){
		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("CenterStreet", "PhoneWasFeeded") == TriggerManager.TriggerState.TrueState)
		{
			return;
		}
		iTween.ColorTo(coinFeed, iTween.Hash("a", 1f, "time", 1f, "oncompletetarget", gameObject, "oncomplete", "CoinAppeared"));
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("CenterStreet", "PhoneWasFeeded");
		
		CheckConditions();
		
		InventoryPanel.Instance.UseCurrentObject(1);
		GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.Inventory["Coin"].neededCount = 3;
		
		transform.root.GetComponent<Window>().DeactivateWindow();
	}
	
	void CoinAppeared(){
		coinFeed.animation.Play();
		// Waits exactly one clip length, so CoinFallen runs as the fall animation ends.
		Invoke("CoinFallen", coinFeed.animation.clip.length);
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("CenterStreet", "DropCoin");
	}
	
	void CoinFallen(){
		transform.root.GetComponent<Window>().ActivateWindow();
		coinFeed.SetActive(false);
		ShowPhoneAnimationCheck();
	}
	
	/// <summary>
	/// Attaching the number may complete the pair with the coin, so both the collider check and the
	/// demonstration check run here, just as they do after the coin falls.
	/// </summary>
	void PhoneNumberDropped(){
		iTween.ColorTo(phoneNumber, Color.white, 1f);
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("CenterStreet", "PhoneNumberWasAttached");
		
		CheckConditions();
		
		InventoryPanel.Instance.UseCurrentObject();
		
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("CenterStreet", "AttachNote");
		
		ShowPhoneAnimationCheck();
	}
	
	/// <summary>
	/// Starts the demonstration only when both coin and number are in place; both drop paths and
	/// OnWindowWasShown call this.
	/// </summary>
	void ShowPhoneAnimationCheck(){
		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("CenterStreet", "PhoneNumberWasAttached") == TriggerManager.TriggerState.TrueState
		    && GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("CenterStreet", "PhoneWasFeeded") == TriggerManager.TriggerState.TrueState)
		{
			phoneDisc.GetComponent<PhoneDiscController>().ShowPhoneNumberAnimation();
			parentWindow.GetComponentInChildren<BackgroundFilter>().removeWindow = false;
		}
	}

	/// <summary>
	/// If the lamp is already picked, the brick is consumed; otherwise it is only hidden, and
	/// BrickWasApplied shows it again. The window stays deactivated until CoinWasReturned.
	/// </summary>
	void BrickWasDropped(){
		iTween.ColorTo(brick, iTween.Hash("a", 1f, "time", 1f, "oncompletetarget", gameObject, "oncomplete", "BrickAppeared"));
		
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("CenterStreet_LampPicked") == TriggerManager.TriggerState.TrueState)
		{
			InventoryPanel.Instance.UseCurrentObject();
		} else {
			InventoryPanel.Instance.HideCurrentObject();
		}
		
		
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("CenterStreet", "BrickApplied");
		
		transform.root.GetComponent<Window>().DeactivateWindow();
	}
	
	void BrickAppeared(){
		brick.animation.Play();
	}
	
	void CheckConditions(){
		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("CenterStreet", "PhoneWasFeeded") == TriggerManager.TriggerState.TrueState
			&& GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("CenterStreet", "PhoneNumberWasAttached") == TriggerManager.TriggerState.TrueState){
			collider.enabled = false;
		}
	}
	
	/// <summary>
	/// Called by PhoneDiscController when the demonstration ends or when the sequence is dialed by
	/// hand. It disables the disc and turns the first Coin-accepting ObjectPassType into a
	/// Brick-accepting interactive one, so the phone next takes the brick. The phone collider,
	/// which CheckConditions turned off, stays off until DialogFinished.
	/// </summary>
	public void PhoneWasDialed(){
		GlobalsBridge.Instance.AudioManager.PlayAccentMusic();
		DialogHelper.DialogProcess("CenterStreet_Tod_Law_1", DialogFinished);
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("CenterStreet", "PhoneNumberWasDialed");
		
		parentWindow.GetComponentInChildren<BackgroundFilter>().removeWindow = true;
		
		phoneDisc.collider.enabled = false;
		ObjectPassType[] opt = GetComponents<ObjectPassType>();
		for (int i = 0; i < opt.Length; i++){
			if (opt[i].worksWithObject == "Coin"){
				opt[i].SetType(ObjectPassType.PassType.InteractiveObject);
				opt[i].worksWithObject = "Brick";
				break;
			}
		}
	}
	
	/// <summary>
	/// Dialog callback: re-enables the phone collider so the brick can be applied.
	/// </summary>
	public void DialogFinished(){
		collider.enabled = true;
		DialogHelper.ReplicaProcess("CenterStreet_Tod_Replica_4");
	}
	
	public void BrickWasApplied(){
		iTween.ColorTo(coinReturned,  Color.white, 0f);
		coinReturned.animation.Play();
		
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("CenterStreet_LampPicked") != TriggerManager.TriggerState.TrueState)
		{
			InventoryPanel.Instance.ShowCurrentHiddenObject();
		}
	}
	
	/// <summary>
	/// Reached from ReturnedCoin: the phone is made inert (collider off, pass type None), and the
	/// returned coin is swapped for its inventory-bound copy.
	/// </summary>
	public void CoinWasReturned(){
		transform.root.GetComponent<Window>().ActivateWindow();
		collider.enabled = false;
		GetComponent<ObjectPassType>().SetType(ObjectPassType.PassType.None);
		coinReturned.SetActive(false);

		coinReturnedInvent.SetActive(true);
		// The handler unsubscribes itself on its first call, so the window removal is scheduled
		// only once.
		coinReturnedInvent.GetComponent<InventoryToPanelObject>().ObjectStartMoving += CoinSentToInventory;
	}
	
	void CoinSentToInventory(InventoryToPanelObject sender){
		coinReturnedInvent.GetComponent<InventoryToPanelObject>().ObjectStartMoving -= CoinSentToInventory;
		
		// Gives the coin half a second of its move before PhoneRoomWindow is removed.
		Invoke("HidePhoneWindow", 0.5f);
	}
	
	void HidePhoneWindow(){
		GlobalsBridge.Instance.WindowsManager.RemovePopUpWindow("PhoneRoomWindow", WindowAppearance.currentPopupRemovingTime, false);
	}
}
