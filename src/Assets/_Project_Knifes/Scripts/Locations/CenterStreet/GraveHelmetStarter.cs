/*
 * Keeps the count of helmet pieces placed on the grave in the current player's save, and sets a
 * global trigger once the base class reports all pieces installed.
 */
using UnityEngine;

public class GraveHelmetStarter : PreviewWithMultipleItems {

	public override int GetItemsCount ()
	{
		return GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.CemeteryGravePiecesOfHelmet;
	}

	public override void SetItemsCount (int count)
	{
		GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.CemeteryGravePiecesOfHelmet = count;
	}

	protected override void AllItemsWereInstalled ()
	{
		base.AllItemsWereInstalled();
		GlobalsBridge.Instance.TriggerManager.SetTriggerTrue("Cemetery_AllHelmetsWereInstalled");
	}
}
