using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The current player's achievements (kept in the player's save). The store's achievements service is an
/// outside service that is not present here.
/// </summary>
public class AchievementsManager
{
	protected Dictionary<string, bool> achievements = new Dictionary<string, bool>();

	public void Init()
	{
		UpdateAchievementsToCurrentPlayer();
	}

	public void Connect()
	{
		Debug.Log("AchievementsManager: no achievements service here, not signed in.");
	}

	/// <summary>
	/// Switches to the current player's saved achievements.
	/// </summary>
	public void UpdateAchievementsToCurrentPlayer()
	{
		PlayersManager.Player player = GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer;
		if(player != null)
		{
			if(player.save == null)
				player.Load();
			achievements = player.save.Achievements;
		}
	}
}
