/*
 * Sets up the prison scene. It shows the grate open or closed from level triggers, plays a
 * first-visit eyes sequence behind a collider blocker, and drives several tutorial steps. Awake
 * caches the TriggerManager, finds the grate children, sets up the first-visit defaults and
 * decides whether Start may hide the blocker. Start branches on the "Eyes" trigger: on return
 * visits it removes the eyes and disables this component; on the first visit it sets the trigger,
 * stops the zoom on the eyes and plays accent music, leaving Update to wait for the eyes clip to
 * end. VerifyTriggers is called from PrisonGrateScript after the grate is cut.
 */
using UnityEngine;
using System.Collections;
using pumpkin.swf.events;

public class PrisonScript : MonoBehaviour
{
    /// <summary>
    /// Children named "GrateClose" and "GrateOpen", looked up in Awake.
    /// </summary>
    private GameObject GrateClose;
    private GameObject GrateOpen;

	public GameObject toddEyes;

	private TriggerManager TM;

	/// <summary>
	/// Stays active while the eyes play; DisableBlocker deactivates it.
	/// </summary>
	public Collider blocker;

    public Window doorWindow;
    public GameObject door;

	/// <summary>
	/// Cleared in Awake when the blocker must stay up until the inventory desk hides, so Start does
	/// not hide it early.
	/// </summary>
	private bool disableBlockerOnStart = true;

	/// <summary>
	/// Acts only when "GrateOpen" is true: the open grate is activated at alpha 0 and faded in over
	/// 0.5 s while the closed grate fades out.
	/// </summary>
	public void VerifyTriggers()
	{
		if(TM.GetLevelTriggerState("Prison", "GrateOpen") == TriggerManager.TriggerState.TrueState)
        {
			GrateOpen.SetActive(true);
			GrateOpen.GetComponent<tk2dSprite>().color = new Color(1,1,1,0);

            iTween.ColorTo(GrateClose.gameObject, iTween.Hash("a", 0, "time", 0.5f, "includechildren", false, "oncomplete", "ColorComplete"));
            iTween.ColorTo(GrateOpen.gameObject, iTween.Hash("a", 1, "time", 0.5f, "includechildren", false, "oncomplete", "ColorComplete"));   
		}
	}

    void Awake()
    {
        TM = GlobalsBridge.Instance.TriggerManager;

        GrateClose = gameObject.transform.FindChild("GrateClose").gameObject;
        GrateOpen = gameObject.transform.FindChild("GrateOpen").gameObject;

		// An undefined "GrateClose" means this setup has never run, so the grate starts closed.
		if(TM.GetLevelTriggerState("Prison", "GrateClose") == TriggerManager.TriggerState.Undefined)
        {
			TM.SetLevelTriggerTrue("Prison", "GrateClose");
			TM.SetLevelTriggerFalse("Prison", "GrateOpen");
		}

        // Exactly one grate object stays active, chosen by the "GrateClose" state.
        if (TM.GetLevelTriggerState("Prison", "GrateClose") == TriggerManager.TriggerState.TrueState)
        {
            GrateOpen.SetActive(false);
        }
        else
        {
            GrateClose.SetActive(false);
        }

		// The tutorial is on and the pliers have not been picked. In the TakePliers phase, the HO
		// hint tutorial is marked as shown; at HO or any phase after it in enum order, the HO
		// phase is shown.
		if (StrategyVampiresTutorial.IsTutorialActive() && TM.GetTriggerState("Prison_HO_PliersPicked") == TriggerManager.TriggerState.Undefined)
		{
			if (StrategyVampiresTutorial.GetCurrentPhase() == TutorialMessage.Phases.TakePliers)
				TM.SetTriggerTrue("HOHintTutorialWasShown");
			
			if (StrategyVampiresTutorial.GetCurrentPhase() >= TutorialMessage.Phases.HO)
				StrategyVampiresTutorial.ShowPhase(TutorialMessage.Phases.HO);

		}
		else if (StrategyVampiresTutorial.IsTutorialActive() && TM.GetTriggerState("Prison_HO_PliersPicked") == TriggerManager.TriggerState.TrueState && StrategyVampiresTutorial.GetCurrentPhase() == TutorialMessage.Phases.TakePliers)
		{
			if (InventoryPanel.Instance != null && InventoryPanel.Instance.DeskShowState != InventoryPanel.InventoryDeskShowState.HIDE)
			{
				InventoryPanel.Instance.OnInventoryDeskHidden += GratesTutorial;
				StartCoroutine(HintDisableCoroutine());

				blocker.gameObject.SetActive(true);
				disableBlockerOnStart = false;
			}
			else
			{
				GratesTutorial();
			}
		}
    }

    void Start()
    {
       
		if (TM.GetLevelTriggerState("Prison", "Eyes") == TriggerManager.TriggerState.TrueState)
		{
			if (toddEyes != null)
				Destroy(toddEyes.gameObject);

			if (disableBlockerOnStart)
				DisableBlocker();
			
			enabled = false;
			
			// On a return visit in normal mode, with no tutorial active and advance mode never
			// chosen, the tutorial window is offered.
			if(GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null)
				if(GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.gameModeType == HintSettings.TYPE_OF_GAME.NORMAL)
					if(GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.isTutorialActive == false)
						if(GlobalsBridge.Instance.TriggerManager.GetTriggerState("Tutorial_Was_Choosed") == TriggerManager.TriggerState.Undefined)
            			{
                			GlobalsBridge.Instance.WindowsManager.ShowWindow(GameObject.Find("TutorialWindow").GetComponent<Window>());
            			}
			
			// The coroutine waits for the end of the frame, then skips the UsePliers phase if the
			// grate is already open.
			StartCoroutine(TutorialCoroutine());
		}
		else
		{
            TM.SetLevelTriggerTrue("Prison", "Eyes");
			CameraZoomer.StopZoom(toddEyes.gameObject);			
			StartCoroutine(PlayAccentMusic());
		}     
    }

	IEnumerator TutorialCoroutine()
	{
		yield return new WaitForEndOfFrame();

		if (StrategyVampiresTutorial.IsTutorialActive() && StrategyVampiresTutorial.GetCurrentPhase() == TutorialMessage.Phases.UsePliers && TM.GetLevelTriggerState("Prison", "GrateOpen") == TriggerManager.TriggerState.TrueState)
			StrategyVampiresTutorial.ShowNextPhase();
	}

	IEnumerator HintDisableCoroutine()
	{
		yield return new WaitForEndOfFrame();
		
		// Polls once per frame until the active hint is a LocationHint, so the hint collider that
		// gets disabled is that one.
		while (!(AHint.instance is LocationHint))
			yield return new WaitForEndOfFrame();
		
		AHint.instance.collider.enabled = false;
		
		GameObject ways = GameObject.Find ("WaysButton");
		if (ways != null)
			ways.collider.enabled = false;
	}

	private void GratesTutorial()
	{
        // Unsubscribing means later desk hides do not advance the tutorial again.
        if (InventoryPanel.Instance != null)
            InventoryPanel.Instance.OnInventoryDeskHidden -= GratesTutorial;
        
        DisableBlocker();
		StrategyVampiresTutorial.CompleteCurrentPhase ();
		StrategyVampiresTutorial.ShowNextPhase ();
	}

    /// <summary>
    /// Runs while the blocker is active. Once the eyes movie clip reaches its last frame, it may
    /// offer the tutorial window in normal mode, zooms on the eyes, hides the blocker one second
    /// later, destroys the eyes and disables itself, so this runs only once.
    /// </summary>
    void Update()
	{
		if (blocker != null && blocker.gameObject.activeInHierarchy)
		{
			if (toddEyes == null || (toddEyes != null && toddEyes.GetComponent<MovieClipBehaviour>().movieClip.getCurrentFrame() >= toddEyes.GetComponent<MovieClipBehaviour>().movieClip.getTotalFrames()))
            {
				if(GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null)
                if(GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.gameModeType == HintSettings.TYPE_OF_GAME.NORMAL)
					if(GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.isTutorialActive == false)
                {
                    GlobalsBridge.Instance.WindowsManager.ShowWindow(GameObject.Find("TutorialWindow").GetComponent<Window>());
                }

				CameraZoomer.RunZoom(toddEyes.gameObject);
				Invoke("DisableBlocker", 1);
				
				Destroy(toddEyes.gameObject);
				enabled = false;
			}
		}
	}

	private void DisableBlocker()
	{
		blocker.gameObject.SetActive (false);
	}

	IEnumerator PlayAccentMusic()
	{
		yield return new WaitForEndOfFrame();
		
		GlobalsBridge.Instance.AudioManager.PlayAccentMusic();
	}

    /// <summary>
    /// Starts the Zack dialog with OnDialogFinished as its callback, names doorWindow as the
    /// DialogsManager's WindowToRemove and shows that window. It then completes the current
    /// tutorial phase and sets the "ZackDialog" trigger. The next phase is shown only once the
    /// dialog finishes.
    /// </summary>
    void ShowZackDialog()
    {
        DialogHelper.DialogProcess("Prison_Zack_Tod", OnDialogFinished);
        GlobalsBridge.Instance.DialogsManager.WindowToRemove = doorWindow.name;
        GlobalsBridge.Instance.WindowsManager.ShowWindow(doorWindow, door);

        StrategyVampiresTutorial.CompleteCurrentPhase();
        GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("Prison", "ZackDialog");
    }

    void OnDialogFinished()
	{
		StrategyVampiresTutorial.ShowNextPhase();
	}
}
