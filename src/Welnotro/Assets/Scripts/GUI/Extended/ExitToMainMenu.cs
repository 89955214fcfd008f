/*
 * Returns to the main menu when the attached AButton is clicked. It saves the current player if
 * there is one, hides the BloodRingWindow and JournalAndMapWindow if they exist, clears the pause
 * and then goes to the MainMenu level.
 */
using UnityEngine;

public class ExitToMainMenu : MonoBehaviour
{
	void Awake ()
	{
		if (GetComponent<AButton>() != null)
			GetComponent<AButton>().OnButtonClicked += HandleOnButtonClicked;
	}
	
	void HandleOnButtonClicked (GameObject sender)
	{
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null)
			GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.Save();

		if (GlobalsBridge.Instance.WindowsManager.GetWindow("BloodRingWindow") != null)
			GlobalsBridge.Instance.WindowsManager.GetWindow("BloodRingWindow").Hide();
		
		if (GlobalsBridge.Instance.WindowsManager.GetWindow("JournalAndMapWindow") != null)
			GlobalsBridge.Instance.WindowsManager.GetWindow("JournalAndMapWindow").Hide();
		
		// The pause flag is cleared before GoTo, so the level change runs unpaused.
		PauseMenu.Instance.SetPause(false);
		StrategyLevelSystemType.GoTo("MainMenu");
	}
	
	/// <summary>
	/// Routes a pointer-release message through the same exit steps as a click.
	/// </summary>
	void OnUp (GameObject go)
	{
		HandleOnButtonClicked(go);
	}
}
