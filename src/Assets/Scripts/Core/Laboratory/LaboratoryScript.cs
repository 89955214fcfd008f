/*
 * Drives the Laboratory room's dark-to-lit puzzle through TriggerManager states. Start picks the
 * lit or dark backgrounds with zero-time tweens whose completion calls FirstIngine. FirstIngine
 * then lights the torch, plays the opening replica, or just unblocks input. While the room is
 * dark, the torch must be on for the patchcord and knife switch colliders to be clickable.
 * OnTriggerChanged waits for both pieces' triggers, then StartLightEnable fades to the lit
 * background and turns the torch off. Update hides the torch while a visible window lies under the
 * pointer and shows it again once none does.
 */
using UnityEngine;

/// <summary>
/// Script for the Laboratory scene.
/// </summary>
public class LaboratoryScript : MonoBehaviour, TriggerManager.ITriggerListener {
	/// <summary>
	/// Torch on the Laboratory scene.
	/// </summary>
	public GameObject TorchLightOnScene;

	/// <summary>
	/// Torch on the Cursor.
	/// </summary>
	public GameObject TorchLightOnCursor;

	/// <summary>
	/// Cached in Start; every other method reads and sets triggers through it, so Start must run
	/// before them.
	/// </summary>
	private TriggerManager TM;

	/// <summary>
	/// Patchcord is a patchcord on the Laboratory scene.
	/// </summary>
	public GameObject Patchcord;

	/// <summary>
	/// Knife switch is a GameObject with knife switch object.
	/// </summary>
	public GameObject KnifeSwitch;

	/// <summary>
	/// Torch activiness.
	/// </summary>
	protected bool torchActive = false;

	/// <summary>
	/// GameObject for white background.
	/// </summary>
	public GameObject WhiteBackground;

	/// <summary>
	/// GameObject for black background.
	/// </summary>
	public GameObject BlackBackground;

	/// <summary>
	/// Handle of the burning sound from EnableTorch; while it is non-null the sound is not started
	/// again, and DisableTorch destroys its object.
	/// </summary>
	private SoundObject TorchSound;

	/// <summary>
	/// Condition for torch clicking enabling.
	/// </summary>
	public bool TorchEnable = false;

	/// <summary>
	/// Pointer-over-window state from the previous and the current Update. A toggle runs only when
	/// the two differ, and Last starts false, so the first uncovered frame calls EnableTorch.
	/// </summary>
	private bool TorchEnableLast = false;
	private bool TorchEnableCurrent = false;

	/// <summary>
	/// Initializes all necessary variables.
	/// </summary>
	void Start()
	{
		TM = GlobalsBridge.Instance.TriggerManager;

		TorchLightOnScene.SetActive(false);
		TorchLightOnCursor.SetActive(false);
		// The puzzle pieces start unclickable; only EnableTorch turns their colliders on.
		Patchcord.collider.enabled = false;
		KnifeSwitch.collider.enabled = false;

		CameraZoomer.StopZoom(TorchLightOnScene);

		if (TM.GetTriggerState("Laboratory_LightEnable") == TriggerManager.TriggerState.TrueState)
		{
			// A zero-time tween sets the alphas at once, and its oncomplete calls FirstIngine on
			// this object.
			iTween.ColorTo(BlackBackground, iTween.Hash("a", 0.0f, "time", 0f, "includechildren", true, "oncomplete", "FirstIngine", "oncompletetarget", gameObject));
			iTween.ColorTo(WhiteBackground, iTween.Hash("a", 1.0f, "time", 0f, "includechildren", true));

			// Room already lit: the puzzle pieces' parents are hidden and no trigger listeners are
			// added.
			Patchcord.transform.parent.gameObject.SetActive(false); 
			KnifeSwitch.transform.parent.gameObject.SetActive(false);
			TorchEnable = false;

			TM.SetTriggerTrue("Torch_IsEnable");
		}
		else
		{
			iTween.ColorTo(BlackBackground, iTween.Hash("a", 1.0f, "time", 0f, "includechildren", true, "oncomplete", "FirstIngine", "oncompletetarget", gameObject));
			iTween.ColorTo(WhiteBackground, iTween.Hash("a", 0.0f, "time", 0f, "includechildren", true));

			// Dark room: both puzzle pieces are watched, and OnTriggerChanged handles each of
			// them.
			TM.AddListener("Laboratory_PatchcordDone",this);
			TM.AddListener("Laboratory_KnifeSwitchDone",this);
		}

		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Laboratory", "Generator");


		// Removing before adding leaves at most one subscription of this handler.
		LevelsManager.OnLevelEnding -= OnLevelEnding;
		LevelsManager.OnLevelEnding += OnLevelEnding;
	}

    /// <summary>
    /// Starts necessary stuff depends on player's progress.
    /// </summary>
    void FirstIngine()
    {
        // The torch is already the held inventory item, so it is lit straight away.
        if (InventoryPanel.Instance.ActiveObject != null && InventoryPanel.Instance.ActiveObject.name == "TorchLight")
        {
            EnableTorch();
            return;
        }

        if (TM.GetLevelTriggerState("Laboratory", "LightEnable") != TriggerManager.TriggerState.TrueState) //if light not enabled
        {
            // The torch was lit on an earlier visit, so it is relit; otherwise the opening replica
            // plays.
            if (TM.GetTriggerState("Laboratory_TourchIsEnabled") == TriggerManager.TriggerState.TrueState)
            {
                EnableTorch();
            }
            else
            {
                RunFirstReplica();
            }
        }
        else
        {
            // Lit room: nothing is pending, so input and zoom events are released.
            GlobalsBridge.Instance.InputManager.BlockFullProcessing = false;
            GlobalsBridge.Instance.InputManager.BlockMovingZoomEvents = false;
            CameraZoomer.RunZoom(TorchLightOnScene);
        }
    }

    /// <summary>
    /// Called when trigger state was changed.
    /// </summary>
    /// <param name="triggerName">Trigger name.</param>
    public void OnTriggerChanged(string triggerName)
    {
        // Once the light is on, the puzzle is finished and further trigger changes are ignored.
        if (TM.GetTriggerState("Laboratory_LightEnable") != TriggerManager.TriggerState.TrueState) //if light not enabled
        {
            // Whichever piece completes second sets Laboratory_LightEnable. If the patchcord is
            // second, the light starts after a 2-second Invoke; if the knife switch is second, it
            // starts at once. Each piece plays its own sound either way.
            if (triggerName == "laboratory_patchcorddone" && TM.GetTriggerState("laboratory_patchcorddone") == TriggerManager.TriggerState.TrueState)
            {
                if (TM.GetTriggerState("laboratory_knifeswitchdone") == TriggerManager.TriggerState.TrueState)
                {
                    TM.SetTriggerTrue("Laboratory_LightEnable");

                    Invoke("StartLightEnable", 2);
                }

                GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Laboratory", "TurnOnLights");
            }

            if (triggerName == "laboratory_knifeswitchdone" && TM.GetTriggerState("laboratory_knifeswitchdone") == TriggerManager.TriggerState.TrueState)
            {
                if (TM.GetTriggerState("laboratory_patchcorddone") == TriggerManager.TriggerState.TrueState)
                {
                    TM.SetTriggerTrue("Laboratory_LightEnable");

                    StartLightEnable();
                }

                GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Laboratory", "SocketPlug");
            }
        }
    }

    /// <summary>
    /// Starts light enabling.
    /// </summary>
    void StartLightEnable () {
		iTween.ColorTo(BlackBackground, iTween.Hash("a", 0.0f, "time", 1f, "includechildren", true));
		iTween.ColorTo(WhiteBackground, iTween.Hash("a", 1.0f, "time", 1f, "includechildren", true));

        Patchcord.transform.parent.gameObject.SetActive(false);
        KnifeSwitch.transform.parent.gameObject.SetActive(false);

        // Makes the torch the active inventory object before UseCurrentObject is called on it.
        if (InventoryPanel.Instance.ActiveObject == null || InventoryPanel.Instance.ActiveObject.name!="TorchLight")
        { 
            InventoryPanel.Instance.ActivateAllObjectFromPanel("TorchLight");
        }

        InventoryPanel.Instance.UseCurrentObject();

		// Hides both torch sprites, disables the pieces' colliders and destroys the burning sound.
		DisableTorch();

		// DisableTorch does not change this trigger, so it is set afterwards and stays true in the
		// lit room, as in Start's lit branch.
		TM.SetTriggerTrue("Torch_IsEnable");

		if (CameraZoomer.CanMakeZoomOut())
		{
			CameraZoomer.instance.ZoomOut();
		}
	}
    
    /// <summary>
    /// Runs the first replica.
    /// </summary>
    void RunFirstReplica()
    {
        DialogHelper.ReplicaProcess("Laboratory_Tod_Replica_1");
    }


    /// <summary>
    /// Tries to activate the torch Trigger "TorchLightUse" and actually <see cref="EnableTorch"/>.
    /// </summary>
    void TryToActivateTorch()
    {
        EnableTorch();
        TriggerVerificator.SetTriggerTrue("TorchLightUse");
    }

    /// <summary>
    /// Enables the torch.
    /// </summary>
    public void EnableTorch()
    {
		// The zoom runs before the null check, so it happens even when a torch object is missing.
		CameraZoomer.RunZoom(TorchLightOnScene);

		if (TorchLightOnScene == null || TorchLightOnCursor == null)
		{
			return;
		}

        // Only the first lighting records Laboratory_TourchIsEnabled and calls UseCurrentObject;
        // later calls from FirstIngine and Update skip both.
        if (TM.GetTriggerState("Laboratory_TourchIsEnabled") != TriggerManager.TriggerState.TrueState)
        {
            TM.SetTriggerTrue("Laboratory_TourchIsEnabled");
            InventoryPanel.Instance.UseCurrentObject();
        }

        // The cursor torch's child ActiveObject is made opaque here and transparent in
        // DisableTorch.
        GameObject ActiveObject = TorchLightOnCursor.transform.Find("ActiveObject").gameObject;
        ActiveObject.WhiteSprite();

        TM.SetTriggerTrue("Torch_IsEnable");

        // Makes the torch the inventory's active object when nothing or another item is active.
        if (InventoryPanel.Instance.ActiveObject == null || InventoryPanel.Instance.ActiveObject != null && InventoryPanel.Instance.ActiveObject.name!="TorchLight")
        {
            InventoryPanel.Instance.ActivateObjectFromPanel("TorchLight");
        }
        
        TorchLightOnScene.SetActive(true);
        TorchLightOnCursor.SetActive(true);

        Patchcord.collider.enabled = true;
        KnifeSwitch.collider.enabled = true;

        if (TorchSound == null)
        {
            TorchSound = GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Laboratory", "TorchBurning");
        }

        TorchEnable = true;
        // Recenters the cursor torch in x and y and keeps its depth.
        TorchLightOnCursor.transform.position = new Vector3(0.0f, 0.0f, TorchLightOnCursor.transform.position.z); 
    }

    /// <summary>
    /// Disables the torch.
    /// </summary>
    public void DisableTorch()
    {
        // Undoes EnableTorch step by step; Update may set TorchEnable back to true right after
        // calling this.
        TorchEnable = false;

        TorchLightOnScene.SetActive(false);
        TorchLightOnCursor.SetActive(false);
        torchActive = false;

        Patchcord.collider.enabled = false;
        KnifeSwitch.collider.enabled = false;

        GameObject ActiveObject = TorchLightOnCursor.transform.Find("ActiveObject").gameObject;
        ActiveObject.TransparentSprite();

        if (TorchSound != null)
        {
            Destroy(TorchSound.gameObject);
        }

        // Unblocks input and zoom, as FirstIngine does for a lit room.
        GlobalsBridge.Instance.InputManager.BlockFullProcessing = false;
        GlobalsBridge.Instance.InputManager.BlockMovingZoomEvents = false;
        CameraZoomer.RunZoom(TorchLightOnScene);
    }

    /// <summary>
    /// Sets trigger to value false if object is destroyed.
    /// </summary>
    public void OnDisable()
    {
        // Clears Torch_IsEnable only if this object had turned the torch on.
        if (TorchEnable)
        {
            TM.SetTriggerFalse("Torch_IsEnable");
        }
        
        TorchEnable = false;

        // While the torch is still the held item, the cursor torch is unparented and destroyed
        // with the scene object.
        if (InventoryPanel.Instance.ActiveObject != null && InventoryPanel.Instance.ActiveObject.name == "TorchLight" && TorchLightOnCursor != null)
        {
            TorchLightOnCursor.transform.parent = null;
            Destroy(TorchLightOnCursor);
        }
    }


	void OnDestroy()
	{
		if (!Application.isEditor)
		{
			GlobalsBridge.Instance.TriggerManager.RemoveListener(this);
		}
	}



    /// <summary>
    /// Called every frame. Checks current <see cref="camera"/> and check it if <see cref="TorchEnable"/> is true.
    /// </summary>
    void Update()
	{
		// Polls only while the torch is on; the lit path clears the flag through DisableTorch,
		// which stops this.
		if (TorchEnable)
		{
			Camera cameraWindows = GlobalsBridge.Instance.WindowsManager.guiCamera;
			bool windowContains = false;

			float cameraWindowsDepth = cameraWindows.transform.position.z;

			// A ray from this object's camera at the pointer, with its origin moved to the GUI
			// camera's depth so the cast starts at the window layer.
			Ray ray = camera.ScreenPointToRay(Input.mousePosition);
			ray.origin = new Vector3(ray.origin.x, ray.origin.y, cameraWindowsDepth);

			RaycastHit[] hitsAll = Physics.RaycastAll(ray);

			if (hitsAll.Length > 0)
			{
				foreach (var item in hitsAll)
				{
					// A hit counts as covering when its root holds a visible Window and that root
					// has no GameInterfaceManager, so the game interface itself never hides the
					// torch.
					Window window = item.transform.root.GetComponentInChildren<Window>();

					if (window != null && window.visible && window.gameObject.GetComponentInChildren<GameInterfaceManager>() == null)
					{
						windowContains = true;
						break;
					}
				}
			}

			if (!windowContains)
			{
				TorchEnableCurrent = true;
			}
			else
			{
				TorchEnableCurrent = false;
			}

			if (TorchEnableCurrent != TorchEnableLast)
			{
				if (TorchEnableCurrent)
				{
					EnableTorch();
				}
				else
				{
					DisableTorch();

					// DisableTorch cleared TorchEnable; setting it again keeps this polling
					// running, so the torch comes back once the window is gone.
					TorchEnable = true;
				}

				TorchEnableLast = TorchEnableCurrent;
			}
		}
	}

	void OnLevelEnding()
	{
		// The handler unsubscribes itself, so it runs once per level end, then zooms on the scene
		// torch.
		LevelsManager.OnLevelEnding -= OnLevelEnding;

		CameraZoomer.RunZoom(TorchLightOnScene);
	}
}
