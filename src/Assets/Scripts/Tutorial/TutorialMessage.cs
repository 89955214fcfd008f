/*
 * Drives one tutorial overlay whose phase is parsed from phaseName and which is shown or hidden by
 * the trigger "Tutorial_Phase_<phase>". Awake activates the whole hierarchy and moves every child
 * under a new TutorialRoot, so Enable and Disable toggle all content through that one object.
 * Prepare saves text colours and makes sprites transparent. PrepareEnd then decides whether to
 * show the overlay, open its owning window, or stay disabled. Show narrows input to the target,
 * zooms the camera out and fades in. Hide fades out and restores colliders, and OnHidden then
 * disables the root.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialMessage : MonoBehaviour, TriggerManager.ITriggerListener
{
    public enum Phases
    {
		/// <summary>
		/// The two negative values sort before Dialog (0), so checks such as phase &lt;
		/// Phases.WalkButton count them as early phases.
		/// </summary>
		None = -2,
		TapTap = -1,
		Dialog,
		HO,
        Hint,
        TakePliers,
        OpenGratesWnd,
        UsePliers,
        PieceOfGlass,
        BasketWnd,
        Grapes,
        Screwdriver,
        WalkButton,
        GoDown,
        JournalButton,
        JournalPageSwipe,
        Journal,
        PuzzleWnd,
        SkipButton,
		MapButton,
		MapButtonInJournal,
		GoToTomb
    }
	
	public GameObject target;
	public bool showAfterWindowWasShown;
	public bool autoShowWindow;
	public bool tapToContinue;
	public bool showNextPhase;
	/// <summary>
	/// Overwritten in Start from phaseName. Enum.Parse throws if phaseName is not a member name.
	/// </summary>
	public Phases phase = Phases.None;
	public string phaseName = string.Empty;
	public bool disableColliders = true;
	public bool showWindowAfterBreak = true;
	public bool disableHint = true;
	protected string triggerToListen = string.Empty;
	
	protected bool visible;
	/// <summary>
	/// Colliders this message turned off, which Hide turns back on. It stays null until the first
	/// DisableColliders, and OnActivateWindow treats null as not yet done.
	/// </summary>
	protected List<Collider> disabledColliders;
	protected tk2dTextMesh[] texts;
	/// <summary>
	/// Parallel to texts; these are the colours ShowCoroutine fades the texts back to after Hide's
	/// whole-object fade to alpha 0.
	/// </summary>
	protected Color[] textColors;
	protected GameObject root;
	
	private void Awake()
	{
		// Activating every descendant first lets the GetComponentsInChildren calls in Prepare find
		// all components, because by default they skip inactive objects.
		EnableRec(gameObject);
		root = new GameObject("TutorialRoot");
		root.transform.parent = transform;
		root.transform.localPosition = Vector3.zero;
		// The index only advances past root. Reparenting any other child removes it from this
		// list, which shifts the next child into the same index.
		for (int i = 0; i < transform.childCount; )
		{
			GameObject child = transform.GetChild(i).gameObject;
			if (child == root)
				i++;
			else
				child.transform.parent = root.transform;
		}
	}

    private void EnableRec(GameObject parent)
    {
        parent.SetActive(true);
        for (int i = 0; i < parent.transform.childCount; i++)
        {
            EnableRec(parent.transform.GetChild(i).gameObject);
        }
    }
	// Use this for initialization
	void Start () 
	{
		phase = (Phases)System.Enum.Parse(typeof(Phases), phaseName);
		triggerToListen = "Tutorial_Phase_" + phase.ToString();
		GlobalsBridge.Instance.TriggerManager.AddListener(triggerToListen, this);
		Prepare();
	}
	
	public void Show()
	{
		if (visible)
			return;
		if (tapToContinue)
		{
			// Removing before adding keeps one subscription even when Show is called again.
			GlobalsBridge.Instance.InputManager.OnTouchEnded -= OnTouchEnded;
			GlobalsBridge.Instance.InputManager.OnTouchEnded += OnTouchEnded;
		}
		// The overlay waits for its window. With autoShowWindow it opens the window now, or once
		// the main interface loads; otherwise it stays hidden until OnWindowWasShown calls Show.
		if (showAfterWindowWasShown && !gameObject.transform.root.GetComponent<Window>().visible)
		{
			if (autoShowWindow)
			{
				if (GameInterfaceManager.Instance != null)
					OnMainInterfaceLoaded();
				else
					GameInterfaceManager.OnMainInterfaceLoaded += OnMainInterfaceLoaded;
			}
			return;
		}
		Enable();
		if (disableColliders)
		{
			// Outside a window, colliders are disabled at once. Inside a visible window,
			// OnActivateWindow does it, and its null check prevents doing it twice.
			if (!WindowsManager.IsObjectInWindow(gameObject))
				DisableColliders();
			else if (showAfterWindowWasShown && gameObject.transform.root.GetComponent<Window>().visible)
				OnActivateWindow();
		}
		if (!disableHint && AHint.instance != null && GameInterfaceManager.CurrentState == GameInterfaceManager.InterfaceState.Inventory)
			AHint.instance.collider.enabled = true;
		// OnZoomedOut runs either when the zoom-out finishes or immediately, so TutorialWasShown
		// is broadcast in both cases.
		if (CameraZoomer.CanMakeZoomOut())
		{
			CameraZoomer.instance.ZoomOut();
			CameraZoomer.instance.ZoomOutFinishedFunction += OnZoomedOut;
		}
		else
			OnZoomedOut();
		StartCoroutine("ShowCoroutine");
	}

	void OnTouchEnded (int fingerID, UnityEngine.Vector2 position, GameObject lastObject)
	{
		// The handler removes itself, so only one touch completes the phase.
		GlobalsBridge.Instance.InputManager.OnTouchEnded -= OnTouchEnded;
		if (StrategyVampiresTutorial.IsTutorialActive())
		{
			StrategyVampiresTutorial.CompleteCurrentPhase();
			if (showNextPhase)
				StrategyVampiresTutorial.ShowNextPhase();
		}
	}

    private void OnMainInterfaceLoaded()
    {
        GameInterfaceManager.OnMainInterfaceLoaded -= OnMainInterfaceLoaded;
        GlobalsBridge.Instance.WindowsManager.ShowWindow(transform.root.gameObject.Window(), null);
    }

    private void OnDestroy()
    {
        GameInterfaceManager.OnMainInterfaceLoaded -= OnMainInterfaceLoaded;
        if (tapToContinue)
            GlobalsBridge.Instance.InputManager.OnTouchEnded -= OnTouchEnded;
        if(!Application.isEditor)
            GlobalsBridge.Instance.TriggerManager.RemoveListener(this);
    }

    private void OnZoomedOut()
    {
        if (CameraZoomer.instance != null)
            CameraZoomer.instance.ZoomOutFinishedFunction -= OnZoomedOut;
        CameraZoomer.StopZoom(gameObject);
        BroadcastMessage("TutorialWasShown", SendMessageOptions.DontRequireReceiver);
    }
	
	IEnumerator ShowCoroutine()
	{
		yield return new WaitForEndOfFrame();
		Enable();
		ResizableTextDialog[] dlgs = GetComponentsInChildren<ResizableTextDialog>();
		for (int i = 0; i < dlgs.Length; i++)
		{
			// Dialog backgrounds fade to alpha 0.8. Every other sprite fades to 1, and the inner
			// loop skips sprites that share an object with a dialog so they keep 0.8.
			iTween.ColorTo(dlgs[i].gameObject, 
				iTween.Hash(
					"a", 0.8f,
					"time", 0.5f,
					"includechildren", false));
		}
		tk2dBaseSprite[] sprites = GetComponentsInChildren<tk2dBaseSprite>();
		for (int i = 0; i < sprites.Length; i++)
		{
			bool found = false;
			for (int j = 0; j < dlgs.Length; j++)
				if (dlgs[j].gameObject == sprites[i].gameObject)
				{
					found = true;
					break;
				}
			if (!found)
				iTween.ColorTo(sprites[i].gameObject, 
					iTween.Hash(
						"a", 1f,
						"time", 0.5f,
						"includechildren", false));
		}
		if (texts != null)
		{
			for (int i = 0; i < texts.Length; i++)
			{
				iTween.ColorTo(texts[i].gameObject, 
					iTween.Hash(
						"color", textColors[i],
						"time", 0.5f,
						"includechildren", false));
			}
		}
		PlaceAnchors();
		ResizableTextDialog[] textFormers = GetComponentsInChildren<ResizableTextDialog>();
		for (int i = 0; i < textFormers.Length; ++i)
		{
			if (textFormers[i].collider != null)
				Destroy(textFormers[i].collider);
		}
		// visible only becomes true after this end-of-frame step. Until then Hide returns without
		// effect, and a second Show is not blocked.
		visible = true;
	}
	
	public void Hide()
	{
		if (!visible)
			return;
		BroadcastMessage("TutorialWasHidden", SendMessageOptions.DontRequireReceiver);
		// When the fade ends, iTween calls OnHidden by name on this object.
		iTween.ColorTo(gameObject, 
			iTween.Hash(
				"a", 0f,
				"time", 0.5f,
				"oncomplete", "OnHidden"));
		if (disabledColliders != null)
		{
			ColliderWorker.EnableColliders(disabledColliders);
			disabledColliders.Clear();
			// The hint collider is re-enabled only when the interface is in the Inventory state.
			if (disableHint && GameInterfaceManager.CurrentState == GameInterfaceManager.InterfaceState.Inventory && AHint.instance != null)
				AHint.instance.collider.enabled = true;
		}
	}
	
	private void OnHidden()
	{
		// Allows the zoom again after OnZoomedOut stopped it for this object.
		CameraZoomer.RunZoom(gameObject);
		Disable();
		if (autoShowWindow && gameObject.transform.root.GetComponent<Window>().visible)
			GlobalsBridge.Instance.WindowsManager.RemoveWindow(transform.root.gameObject.Window(), true);
	}
	
	public void Disable()
	{
		root.SetActive(false);
		// visible is cleared here rather than in Hide, so Show stays blocked until the fade-out
		// has completed.
		visible = false;
	}
	
	public void Enable()
	{
		root.SetActive(true);
	}
	
	public void Prepare()
	{
		texts = GetComponentsInChildren<tk2dTextMesh>();
		textColors = new Color[texts.Length];
		for (int i = 0; i < texts.Length; i++)
		{
			textColors[i] = texts[i].color;
			// Text is moved to local y 0 and snapped pixel-perfect before its colour is saved for
			// later.
			texts[i].transform.localPosition = new Vector3(texts[i].transform.localPosition.x, 0, texts[i].transform.localPosition.z);
			texts[i].MakePixelPerfect();
		}
		tk2dBaseSprite[] sprites = GetComponentsInChildren<tk2dBaseSprite>();
		for (int i = 0; i < sprites.Length; i++)
			sprites[i].color = new Color(1, 1, 1, 0);
		StartCoroutine(PrepareEnd());
	}
	
	IEnumerator PrepareEnd()
	{
		yield return new WaitForEndOfFrame();
		// When the tutorial is active and the trigger is true, the overlay shows directly unless
		// it must wait for a window without autoShowWindow. In that case it disables itself and,
		// in Inventory with showWindowAfterBreak, opens its owning window; the journal/map window
		// goes through its substrate.
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.isTutorialActive && GlobalsBridge.Instance.TriggerManager.GetTriggerState(triggerToListen) == TriggerManager.TriggerState.TrueState)
		{
			if (!showAfterWindowWasShown || autoShowWindow)
				Show();
			else
			{
				Disable();
				if (showWindowAfterBreak && GameInterfaceManager.CurrentState == GameInterfaceManager.InterfaceState.Inventory)
				{
					if (transform.root.name != "JournalAndMapWindow")
						GlobalsBridge.Instance.WindowsManager.ShowWindow(transform.root.GetComponent<Window>(), null);
					else
						StrategyVampiresJournalAndMapType.ShowJournalAndMapSubstrate();
				}
			}
		}
		else
			Disable();
		yield break;
	}
	
	public void OnWindowWasShown()
	{
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.isTutorialActive && 
			GlobalsBridge.Instance.TriggerManager.GetTriggerState(triggerToListen) == TriggerManager.TriggerState.TrueState && 
			showAfterWindowWasShown)
		{
			Show();
		}
	}
	
	void OnActivateWindow()
	{
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.isTutorialActive && 
			GlobalsBridge.Instance.TriggerManager.GetTriggerState(triggerToListen) == TriggerManager.TriggerState.TrueState && 
			showAfterWindowWasShown && disabledColliders == null)
		{
			DisableColliders();
		}
	}
	
	void DisableColliders()
	{
		// In the journal/map window the target's collider (or null) is passed to
		// DisableAllColliders; elsewhere scene colliders are handled.
		if (transform.root.name == "JournalAndMapWindow")
			disabledColliders = ColliderWorker.DisableAllColliders(target != null ? target.collider : null);
		else
		{
			ObjectPassType pass = target != null ? target.GetComponent<ObjectPassType>() : null;
			if (pass != null && pass.FalseCollider != null)
			{
				// With a FalseCollider, that collider is passed instead of the target's own,
				// except in the WalkButton phase. If the real collider was on and ended up in the
				// list, it is switched back on and removed from the list, so Hide leaves it alone.
				bool wasEnabled = pass.collider.enabled;
				if (phase != Phases.WalkButton)
					disabledColliders = ColliderWorker.DisableAllSceneColliders(pass.FalseCollider.collider);
				else
					disabledColliders = ColliderWorker.DisableAllSceneColliders(pass.collider);
				if (wasEnabled && disabledColliders.Contains(pass.collider))
				{
					disabledColliders.Remove(pass.collider);
					pass.collider.enabled = true;
				}
			}
			else
				disabledColliders = ColliderWorker.DisableAllSceneColliders(target != null ? target.collider : null);
		}
		if (disableHint && AHint.instance != null)
		{
			if (GameInterfaceManager.CurrentState == GameInterfaceManager.InterfaceState.Inventory)
				AHint.instance.collider.enabled = false;
			else
				AHint.instance.collider.enabled = true;
		}
		// For every phase before WalkButton, including None and TapTap, the WaysButton collider is
		// also disabled and recorded so that Hide restores it.
		if (phase < Phases.WalkButton)
		{
			GameObject waysButton = GameObject.Find("WaysButton");
			if (waysButton != null)
			{
				disabledColliders.Add(waysButton.collider);
				waysButton.collider.enabled = false;
			}
		}
	}

	void PlaceAnchors()
	{
		ControlsAnchor[] anchors = GetComponentsInChildren<ControlsAnchor>();
		for (int i = 0; i < anchors.Length; ++i)
			anchors[i].Place();
	}
	
	public void OnTriggerChanged(string triggerName)
	{
		// Once the player's tutorial is off, the message stops listening to its own trigger and
		// changes nothing.
		if (!GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.isTutorialActive)
		{
			GlobalsBridge.Instance.TriggerManager.RemoveListener(triggerToListen, this);
			return;
		}
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState(triggerToListen) == TriggerManager.TriggerState.TrueState)
			Show();
		else
			Hide();
	}
}
