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
	}

	void OnHideWindow()
	{
		SetPause(false);
	}
}
