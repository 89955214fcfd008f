using UnityEngine;

/// <summary>
/// Lives in the pause window: game time stops while the window is shown and runs again when it closes.
/// </summary>
public class PauseMenu : MonoBehaviour
{
	public static PauseMenu Instance = null;

	protected bool paused = false;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if(Instance == this)
			Instance = null;
	}

	public void SetPause(bool pause)
	{
		paused = pause;
		Time.timeScale = pause ? 0.0f : 1.0f;
	}

	public bool GetPause()
	{
		return paused;
	}

	void OnShowWindow()
	{
		SetPause(true);
		ActivateInterface(false);
	}

	void OnHideWindow()
	{
		// the other pause window (the pause over the skip question, or the question under the pause) still holds the game
		foreach(PauseMenu other in FindObjectsOfType(typeof(PauseMenu)))
		{
			if(other != this && other.GetComponent<Window>().visible)
				return;
		}
		SetPause(false);
		ActivateInterface(true);
	}

	// the game interface, ordered in front of every pop-up, takes no taps while the window is shown
	static void ActivateInterface(bool activate)
	{
		if(GameInterfaceManager.Instance == null)
			return;
		Window wnd = GameInterfaceManager.Instance.transform.root.GetComponent<Window>();
		if(activate)
			wnd.ActivateWindow();
		else
			wnd.DeactivateWindow();
	}
}
