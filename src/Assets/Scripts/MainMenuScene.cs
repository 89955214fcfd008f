/*
 * Sets up the main menu scene and ties it to level loading and the back button. Awake stores the
 * singleton, slows physics updates and subscribes to two LevelsManager events. Once the level is
 * loaded and the fade is hidden, it shows the first-player prompt or connects achievements, then
 * registers with BackButtonController. When the level starts ending it unregisters again, and
 * OnDestroy restores the physics step changed in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class inits environment for main menu screen.
/// </summary>
public class MainMenuScene : MonoBehaviour, ISimulateBackButton
{
	private class SceneInfo
	{
		public	SceneInfo(GameObject g, bool s){
			scene = g;
			show = s;
		}
		
		public GameObject	scene;
		public bool			show;
	}
	
	Dictionary<string,SceneInfo> miniScenes = new Dictionary<string, SceneInfo>();
	
	
	private PlayersManager 	PM;
	
	public static	MainMenuScene instance = null;
	
	public float 	appereanceTime;
	public float 	leaveTime;
	
	public Window G5Window = null;
	public GameObject G5ShareButton;
    public Window ExitWindow = null;

    private float prevFixedTime;

    void Awake() {
        PM = GlobalsBridge.Instance.PlayersManager;
        instance = this;
        prevFixedTime = Time.fixedDeltaTime;
        // Doubling the fixed step halves physics updates while the menu is open; for example, 0.02
        // s becomes 0.04 s.
        Time.fixedDeltaTime *= 2.0f;
        LevelsManager.OnLevelLoadedAndFadeWasHiden += OnLevelLoadedAndFadeWasHiden;
        LevelsManager.OnLevelStartEnding += OnLevelStartEnding;
    }
	
	private void OnDestroy() {
        Time.fixedDeltaTime = prevFixedTime;
    }
	
	void Start ()
	{
		if (GameInterfaceManager.Instance != null)
			GameInterfaceManager.Instance.DestroyAllGameInterface();
		GlobalsBridge.Instance.CursorManager.SetCursor("Arrow");
        if (G5Window != null)
            GlobalsBridge.Instance.WindowsManager.ShowWindow(G5Window);
	}

    void OnLevelLoadedAndFadeWasHiden() {
        // Unsubscribes at once, so this setup runs only for the first such event.
        LevelsManager.OnLevelLoadedAndFadeWasHiden -= OnLevelLoadedAndFadeWasHiden;
        if (G5ShareButton != null)
            G5ShareButton.SetActive(true);
        // With no players yet, the new-player window is found by object name and shown, and the
        // push tag Stage is set to Launched. Otherwise achievements connect for the existing
        // players.
        if (PM.Players.Players.Count == 0) {
            Window enterNewNameWindow = GameObject.Find("MainMenuEnterNewPlayer").GetComponent<Window>();
            GlobalsBridge.Instance.WindowsManager.ShowWindow(enterNewNameWindow);
            PushNotificationsAndroid.SetStringTag("Stage", "Launched");
        }
		else {
            GlobalsBridge.Instance.AchievementsManager.Connect();
        }
        
        if (G5ShareButton != null)
            G5ShareButton.SetActive(true);

        BackButtonController.Instance.AddNode(this);
    }
	
	/// <summary>
	/// Throws KeyNotFoundException for a name that was never added to miniScenes.
	/// </summary>
	public bool IsSceneShow(string name){
		return miniScenes[name].show;
	}
	

	private void OnLevelStartEnding() {
		BackButtonController.Instance.RemoveNode(this);
		LevelsManager.OnLevelLoadedAndFadeWasHiden -= OnLevelLoadedAndFadeWasHiden;
        LevelsManager.OnLevelStartEnding -= OnLevelStartEnding;
	}

    /// <summary>
    /// Back goes to the most recently added key parser when any exist. Otherwise it opens the exit
    /// window unless that window is already visible.
    /// </summary>
    public void SimulateBackButton()  {
        if (KeyParser.parsersController.Parsers.Count > 0) {
            KeyParser.parsersController.Parsers[KeyParser.parsersController.Parsers.Count - 1].SimulateBackButton();
        }
        else if (ExitWindow != null && !ExitWindow.visible) {
            GlobalsBridge.Instance.WindowsManager.ShowWindow(ExitWindow, gameObject);
        }
    }
}
