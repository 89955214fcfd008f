/*
 * Prepares a mini-game scene: it loads the game interface if missing and sets the MiniGame
 * interface state. It then registers with the back button controller after the fade hides and
 * unregisters when the level starts ending.
 */
using UnityEngine;

public class MGLevel : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		if(GameInterfaceManager.Instance == null) {
			GameInterfaceManager.LoadInterface();
		}
		
		GameInterfaceManager.CurrentState = GameInterfaceManager.InterfaceState.MiniGame;
		
		LevelsManager.OnLevelLoadedAndFadeWasHiden += OnLevelLoadedAndFadeWasHiden;
		LevelsManager.OnLevelStartEnding += OnLevelStartEnding;
	}
	#region LevelEvents
	void OnLevelLoadedAndFadeWasHiden ()
	{
		BackButtonController.Instance.AddNode(this);
		// Each level handler unsubscribes itself, so it runs once per subscription.
		LevelsManager.OnLevelLoadedAndFadeWasHiden -= OnLevelLoadedAndFadeWasHiden;
	}
	
	void OnLevelStartEnding ()
	{
		BackButtonController.Instance.RemoveNode(this);
		LevelsManager.OnLevelStartEnding -= OnLevelStartEnding;
	}
	#endregion
}
