/*
 * Shows, hides and enables the journal button in the inventory interface based on tutorial
 * progress and the "Tutorial_Was_Choosed" trigger, and opens the journal and map when the button
 * is clicked. Start and every level load run Init with immediateMode set, so the button snaps to
 * its state instead of fading. A later change to either watched trigger runs Init again with a
 * fade. The collider only turns on when the trigger is true, so a visible button can still be
 * unclickable.
 */
using UnityEngine;

public class JournalButton : MonoBehaviour, TriggerManager.ITriggerListener
{
    /// <summary>
    /// True only while Init runs from Start or OnLevelLoaded, so Show and Hide set the colour at
    /// once instead of tweening it over 0.5 s.
    /// </summary>
    private bool immediateMode;

    public float hoverTime = 0.25f;

    public GameObject Bubble;

    /// <summary>
    /// Set in Awake, so the most recently awakened button is the one that is reachable.
    /// </summary>
    public static JournalButton instance = null;

    private void Awake()
    {
        instance = this;
        // The click handler is attached only when an AButton sits on the same object; without one,
        // clicks do nothing here.
        if (GetComponent<AButton>() != null)
        {
			GetComponent<AButton>().OnButtonClicked += HandleOnButtonClicked;
        }
    }

	void HandleOnButtonClicked (GameObject sender) 
	{
		StrategyVampiresJournalAndMapType.ShowJournalAndMapSubstrate();
	}

    public void BubbleSignal()
    {
        // Rewinding before Play restarts the bubble animation from its first frame, even if it is
        // already playing.
        Bubble.animation.Rewind();
        Bubble.animation.Play();
    }

	public void Signal()
	{
		BubbleSignal();
	}
	
	public void Show(bool immediate)
	{
		// Activate may leave the collider off when the trigger is not true, so Show only
		// guarantees visibility.
		Activate();
		if (immediate)
			gameObject.Sprite().color = Color.white;
		else
			iTween.ColorTo(gameObject, new Color(1, 1, 1, 1), 0.5f);
	}
	
	public void Hide(bool immediate)
	{
		// In the editor Hide returns before disabling or fading, so the button stays visible and
		// clickable there.
		if (Application.isEditor)
			return;
		DisActivate();
		if (immediate)
			gameObject.TransparentSprite();
		else
			iTween.ColorTo(gameObject, new Color(1, 1, 1, 0), 0.5f);
	}
	
	public void Activate()
	{
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("Tutorial_Was_Choosed") == TriggerManager.TriggerState.TrueState)
			collider.enabled = true;
	}
	
	public void DisActivate()
	{
		collider.enabled = false;
	}

	void Start () 
	{
		immediateMode = true;
		Init();
		immediateMode = false;
		LevelsManager.OnLevelLoaded += OnLevelLoaded;
		// Both subscriptions route to OnTriggerChanged, which reruns Init with fades because
		// immediateMode is false by then.
		GlobalsBridge.Instance.TriggerManager.AddListener("Tutorial_Was_Choosed", this);
		GlobalsBridge.Instance.TriggerManager.AddListener("Tutorial_Phase_" + System.Enum.GetName(typeof(TutorialMessage.Phases), TutorialMessage.Phases.JournalButton), this);
	}

    private void OnLevelLoaded(LevelsManager.Level loadedLevel)
    {
		immediateMode = true;
		Init();
		immediateMode = false;
    }
	
	public void OnTriggerChanged(string triggerName)
	{
		Init();
	}
	
	void Init()
	{
		if (GameInterfaceManager.CurrentState != GameInterfaceManager.InterfaceState.Inventory)
			return;
		if (StrategyVampiresTutorial.IsTutorialActive())
		{
			TutorialMessage.Phases phase = StrategyVampiresTutorial.GetCurrentPhase();
			// Phases compare by their enum values. For example, at GoDown (just before
			// JournalButton) with the JournalButton phase not completed, the button is disabled
			// and hidden and the trigger is not checked.
			if (phase < TutorialMessage.Phases.JournalButton && !StrategyVampiresTutorial.IsPhaseCompleted(TutorialMessage.Phases.JournalButton))
			{
				DisActivate();
				Hide(immediateMode);
				return;
			}
		}
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("Tutorial_Was_Choosed") == TriggerManager.TriggerState.TrueState)
		{
			Activate();
			Show(immediateMode);
		}
		else
			Hide(immediateMode);
	}
    
    private void OnEnableInterface()
    {
		if (GameInterfaceManager.CurrentState != GameInterfaceManager.InterfaceState.Inventory)
			return;
		if (StrategyVampiresTutorial.IsTutorialActive())
		{
			TutorialMessage.Phases phase = StrategyVampiresTutorial.GetCurrentPhase();
			// During the Journal or JournalPageSwipe phase, while either is incomplete, this shows
			// the JournalButton phase. During an incomplete JournalButton phase it instead sets
			// the inventory journal counter to the number of discovered notes.
			if ((phase == TutorialMessage.Phases.Journal || phase == TutorialMessage.Phases.JournalPageSwipe) && 
				(!StrategyVampiresTutorial.IsPhaseCompleted(TutorialMessage.Phases.Journal) || !StrategyVampiresTutorial.IsPhaseCompleted(TutorialMessage.Phases.JournalPageSwipe)))
			{
				StrategyVampiresTutorial.ShowPhase(TutorialMessage.Phases.JournalButton);
			}
			else if (phase == TutorialMessage.Phases.JournalButton && !StrategyVampiresTutorial.IsPhaseCompleted(TutorialMessage.Phases.JournalButton))
				JournalNumericInInventoryPanel.instance.SetNumber(JournalNumericInInventoryPanel.instance.GetAllDiscoveredNotes());
		}
    }

    private void OnDestroy()
    {
        LevelsManager.OnLevelLoaded -= OnLevelLoaded;
        // Listener removal is skipped in the editor; the level-loaded handler is always detached.
        if (!Application.isEditor)
            GlobalsBridge.Instance.TriggerManager.RemoveListener(this);
    }
}
