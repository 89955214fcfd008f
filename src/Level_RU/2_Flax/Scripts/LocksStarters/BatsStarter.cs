/*
 * Maps the lock window's pin and screwdriver states onto the current player's BogLockWindowArbalet
 * and BogLockWindowAmmo save flags; with no current player, reads return false and writes do
 * nothing.
 */
using UnityEngine;

public class BatsStarter : LockStarter {
	public override bool GetPinState() {
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null) {
			return GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.BogLockWindowArbalet;
		}
		return false;
	}
	
	public override bool GetScrewdriverState() {
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null) {
			return GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.BogLockWindowAmmo;
		}
		return false;
	}
	
	public override void SetPinState(bool val) {
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null) {
			GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.BogLockWindowArbalet = val;
		}
	}
	
	public override void SetScrewdriverState(bool val) {
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null) {
			GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.BogLockWindowAmmo = val;
		}
	}
	
	/// <summary>
	/// When a player is present, sets the bat catcher ammo count to 20 before the base action runs.
	/// </summary>
	public override void ItemsInstalledAction() {
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null) {
			GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.MGBatCatcherAmmoCount = 20;
		}
		base.ItemsInstalledAction();
	}
}
