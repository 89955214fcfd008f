/*
 * Tracks whether the pin and the screwdriver have been placed on the outdoors lock, keeping both
 * flags in the current player's save. Start shows items that were already placed at full opacity.
 * Dropping an item sets its flag, fades it to white and, 1.1 seconds later, calls CheckItems. Once
 * both flags are true, CheckItems sets the level trigger and follows wayToLoad. Without a current
 * player the getters return false and the setters do nothing.
 */
using UnityEngine;

public class LockStarter : MonoBehaviour
{
	public tk2dSprite pin;
	public tk2dSprite screwdriver;
	public string level = "OutDoors";
	public string trigger = "MGLockOpened";

	public string wayToLoad = "OutDoors_To_OutDoors_MG_Lock";

	protected void Start()
	{
		if (GetPinState() && pin != null)
		{
			pin.color = new Color(1, 1, 1, 1);
		}

		if (GetScrewdriverState() && screwdriver != null)
		{
			screwdriver.color = new Color(1, 1, 1, 1);
		}
	}

	public virtual void CheckItems()
	{
		if (GetPinState() && GetScrewdriverState())
		{
			GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue(level, trigger);

			ItemsInstalledAction();
		}
	}

	public virtual void ItemsInstalledAction()
	{
		// With a null or empty wayToLoad the trigger is still set, but no level change follows.
		if (!string.IsNullOrEmpty(wayToLoad))
		{
			GlobalsBridge.Instance.LevelsManager.GoByWay(wayToLoad);
		}
	}

	public virtual bool GetPinState()
	{
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null)
		{
			return GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.OutDoorsLockWindowPin;
		}

		return false;
	}

	public virtual bool GetScrewdriverState()
	{
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null)
		{
			return GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.OutDoorsLockWindowScrewdriver;
		}

		return false;
	}

	public virtual void SetPinState(bool val)
	{
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null)
		{
			GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.OutDoorsLockWindowPin = val;
		}
	}

	public virtual void SetScrewdriverState(bool val)
	{
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null)
		{
			GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.OutDoorsLockWindowScrewdriver = val;
			
			if(val)
			{
				// Uses the fixed level name "OutDoors" rather than the level field.
				GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("OutDoors", "ScrewdriverWasUsed");
			}
		}
	}

	public void PinDropped()
	{
		SetPinState(true);
		iTween.ColorTo(pin.gameObject, Color.white, 1);
		// The 1.1 s delay outlasts the 1-second fade, so the check and any level change come after
		// the item is fully shown.
		Invoke("CheckItems", 1.1f);
	}

	public void ScrewdriverDropped()
	{
		SetScrewdriverState(true);
		iTween.ColorTo(screwdriver.gameObject, Color.white, 1);
		Invoke("CheckItems", 1.1f);
	}
}
