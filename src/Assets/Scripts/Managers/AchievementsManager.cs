using UnityEngine;

/// <summary>
/// The current player's achievements are kept in the player's save (SaveGame.Achievements). The store's achievements
/// service is an outside service that is not present here, so there is nothing to sign in to or to send.
/// </summary>
public class AchievementsManager
{
	public void Init()
	{
	}

	public void Connect()
	{
		Debug.Log("AchievementsManager: no achievements service here, not signed in.");
	}

	public void UpdateAchievementsToCurrentPlayer()
	{
	}
}
