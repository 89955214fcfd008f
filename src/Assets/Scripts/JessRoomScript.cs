/*
 * Restores and advances the state of the Jess room scene, keeping each persistent step as a named
 * trigger in the shared TriggerManager. Once the main interface exists, StartOfFirstEntranceDialog
 * reads those triggers to set sprite visibility, colliders, sounds and dialogs, so a revisit shows
 * the same stage. It also subscribes to three triggers, whose changes arrive in OnTriggerChanged.
 * The step methods fade objects with iTween, set triggers and schedule follow-ups with Invoke. In
 * the spiritism session, StartSpiritismSession zooms the camera and starts a movie clip, Update
 * polls the clip to its last frame, and CameraZoomMinus restores the saved camera position and
 * size.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static DialogsManager;

/// <summary>
/// Implements TriggerManager.ITriggerListener so that OnTriggerChanged is called for the triggers
/// registered in StartOfFirstEntranceDialog.
/// </summary>
public class JessRoomScript : MonoBehaviour, TriggerManager.ITriggerListener
{
    /// <summary>
    /// Cached in Awake and cleared in OnDestroy; every trigger read or write of the form TM.X goes
    /// through it.
    /// </summary>
    private TriggerManager TM;

    public GameObject Machete;
    
    public GameObject PillowEmptyHole;
    public GameObject PillowHole;
    public GameObject PillowBoard;

    public GameObject SpiritSphereOnTheTable;
    public GameObject SpiritBoardOnTheTable;
    public GameObject SpiritAmuleteOnTheTable;

    public GameObject SpiritFlashSphereOnTheTable;
    public GameObject SpiritFlashSphereOnTheTableBlocker;
    /// <summary>
    /// Assigned in StartSpiritismSession; Update reads it only while _StartSpiritismSession is
    /// true, so it is not dereferenced before it is assigned.
    /// </summary>
    protected MovieClipBehaviour MCBSpiritFlashSphereOnTheTable;

    public GameObject Lawerence;

    public GameObject WhiteBackground;
    public GameObject WhiteLawrence;
    public GameObject BlackBackground;
    public GameObject Konstantin;
    public GameObject SphereFlashAnimation;
    public GameObject PassToSpiritism;
    /// <summary>
    /// Handle of the BallLighting sound, kept so KonstantinHide can stop it; it stays null if the
    /// black-background stage was never reached.
    /// </summary>
    private SoundObject SpiritismSoundTempObject;

    /// <summary>
    /// Set by StartSpiritismSession and cleared by Update when the clip ends, so CameraZoomMinus
    /// runs once per session.
    /// </summary>
    private bool _StartSpiritismSession = false;
    /// <summary>
    /// Camera orthographic size saved before the zoom in StartSpiritismSession and restored by
    /// CameraZoomMinus.
    /// </summary>
    private float oldCamOrthoVal;
    
    void Awake() 
    {
        TM = GlobalsBridge.Instance.TriggerManager;

        // If the interface is not loaded yet, setup waits for its load event; otherwise it is
        // deferred to the end of the current frame by the coroutine.
        if (GameInterfaceManager.Instance == null)
        {
            // StartOfFirstEntranceDialog removes this handler itself, and OnDestroy removes it too
            // in case the room is destroyed before the event fires.
            GameInterfaceManager.OnMainInterfaceLoaded += StartOfFirstEntranceDialog;
        }
        else
        {
            StartCoroutine(StartOfFirstEntranceDialogCoroutine());
        }
    }

    IEnumerator StartOfFirstEntranceDialogCoroutine()
    {
        // Delays the setup to the end of the current frame instead of running it inside Awake.
        yield return new WaitForEndOfFrame();
        StartOfFirstEntranceDialog();
    }

    void StartOfFirstEntranceDialog() 
    {
        // The blocker starts hidden; only StartSpiritismSession shows it again.
        SpiritFlashSphereOnTheTableBlocker.SetActive(false);
        GameInterfaceManager.OnMainInterfaceLoaded -= StartOfFirstEntranceDialog;

        // The trigger is set right after the dialog starts, so the first-entrance dialog plays on
        // one entry only.
        if (TM.GetTriggerState("JessRoom_FirstEntrance") != TriggerManager.TriggerState.TrueState)
        {
            DialogHelper.DialogProcess("JessRoom_Tod_Law_1");
            TM.SetTriggerTrue("JessRoom_FirstEntrance");
        }

        // The cut hole is visible and clickable only after StartMacheteAnimation has set the
        // pre-opened trigger.
        if (TM.GetTriggerState("JessRoom_SpiritismDeskIsPreOpened") != TriggerManager.TriggerState.TrueState)
        {
            PillowHole.TransparentSprite();
            PillowHole.collider.enabled = false;
        }
        else
        {
            PillowHole.WhiteSprite();
            PillowHole.collider.enabled = true;
        }

        // PillowBoard may be unassigned, so it is guarded here and in StartSpiritBoard; PillowHole
        // has no such guard.
        if (PillowBoard != null)
        {
            if (TM.GetTriggerState("JessRoom_SpiritismDeskIsOpened") != TriggerManager.TriggerState.TrueState)
            {
                PillowBoard.TransparentSprite();
                PillowBoard.collider.enabled = false;
            }
            else
            {
                PillowBoard.WhiteSprite();
                PillowBoard.collider.enabled = true;
            }
        }

        TM.AddListener("JessRoom_SpiritBoardPicked", this);
        TM.AddListener("JessRoom_MapIsShowed", this);
        TM.AddListener("JessRoom_SpiritSphereIsInstalled", this);

        // Notifies this trigger's listeners, this object included, so OnTriggerChanged runs its
        // second-dialog check on entry and not only on a later change.
        TM.NotifyListeners("JessRoom_SpiritBoardPicked");

        // The sphere can show only when the board is installed; for example, board installed but
        // sphere not gives a white board and a transparent sphere.
        if (TM.GetTriggerState("JessRoom_SpiritBoardIsInstalled") == TriggerManager.TriggerState.TrueState)
        {
            SpiritBoardOnTheTable.Sprite().color = Color.white;
            if (TM.GetTriggerState("JessRoom_SpiritSphereIsInstalled") == TriggerManager.TriggerState.TrueState)
            {
                SpiritSphereOnTheTable.WhiteSprite();
            }
            else
            {
                SpiritSphereOnTheTable.TransparentSprite();
            }
        }
        else
        {
            SpiritSphereOnTheTable.TransparentSprite();
            SpiritBoardOnTheTable.TransparentSprite();
        }

        // The map branch restores the final white room; the else branch restores the earlier
        // stages: black background, Konstantin and the amulet.
        if (TM.GetTriggerState("JessRoom_MapIsShowed") == TriggerManager.TriggerState.TrueState)
        {
            WhiteBackground.WhiteSprite();
            BlackBackground.TransparentSprite();

            // Lawrence is hidden only when both the keys and their dialog are done; otherwise his
            // sprite keeps the colour set in the scene.
            if (TM.GetTriggerState("JessRoom_HO_CarKeysPicked") == TriggerManager.TriggerState.TrueState && TM.GetTriggerState("JessRoom_CarKeysDialog") == TriggerManager.TriggerState.TrueState)
            {
                WhiteLawrence.TransparentSprite();
            }

            if (TM.GetTriggerState("JessRoom_HO_CarKeysPicked") == TriggerManager.TriggerState.TrueState && TM.GetTriggerState("JessRoom_CarKeysDialog") != TriggerManager.TriggerState.TrueState)
            {
                //если ключи уже получены, но диалог небыл отображен
                DialogHelper.DialogProcess("JessRoom_Tod_Law_4", OnKeyDialogProcess);
                TriggerVerificator.SetTriggerTrue("JessRoom_CarKeysDialog");
            }
        }
        else
        {
            // After the swap to black, the background and Lawrence are restored directly, and the
            // BallLighting sound is started again with its handle kept for KonstantinHide.
            if (TM.GetTriggerState("JessRoom_RunSwapBackgroundToBlack") == TriggerManager.TriggerState.TrueState)
            {
                WhiteBackground.TransparentSprite();
                WhiteLawrence.TransparentSprite();
                BlackBackground.WhiteSprite();

                SpiritismSoundTempObject = GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("JessRoom", "BallLighting");
            }
            else
            {
                WhiteBackground.WhiteSprite();
                WhiteLawrence.WhiteSprite();
                BlackBackground.TransparentSprite();
            }

            if (TM.GetTriggerState("JessRoom_KonstantinIsShow") == TriggerManager.TriggerState.TrueState)
            {
                SphereFlashAnimation.SetActive(true);
                Konstantin.WhiteSprite();

                // Simulate advances the particle system by one second, so on re-entry its
                // particles appear already running instead of starting empty.
                Konstantin.GetComponentInChildren<ParticleSystem>().Simulate(1.0f);
                Konstantin.GetComponentInChildren<ParticleSystem>().Play();

                // Resumes the session only if it was started but not marked completed.
                if (TM.GetTriggerState("JessRoom_KonstantinSpiritismSessionIsStarted") == TriggerManager.TriggerState.TrueState 
                    && TM.GetTriggerState("JessRoom_KonstantinSpiritismSessionIsCompleted") != TriggerManager.TriggerState.TrueState)
                {
                    StartSpiritismSession();
                }
                else
                {
                    
                }
            }
            else
            {
                // KonstantinShow reactivates the object before fading it in.
                Konstantin.TransparentSprite();
                Konstantin.SetActive(false);
            }

            if (TM.GetTriggerState("JessRoom_AmuletIsInstalled") == TriggerManager.TriggerState.TrueState)
            {
                SpiritAmuleteOnTheTable.SetActive(true);
            }
            else
            {
                SpiritAmuleteOnTheTable.TransparentSprite();
                SpiritAmuleteOnTheTable.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Called for the machete step; the first call plays the full cut sequence, and later calls
    /// take the short branch.
    /// </summary>
    void StartMacheteAnimation()
    {
        TM.SetTriggerTrue("JessRoom_SpiritismDeskIsPreOpened");
        TM.SetTriggerTrue("JessRoom_StartMacheteAnimation");
        // StopMacheteAnimation is set at the end of this method, before the 2 s stop runs, so a
        // repeat call during the animation also takes the short branch.
        if (TM.GetTriggerState("JessRoom_StopMacheteAnimation") != TriggerManager.TriggerState.TrueState)
        {
            
            // Uses the current inventory item, then fades the machete in and plays its clip.
            InventoryPanel.Instance.UseCurrentObject();
            iTween.ColorTo(Machete.gameObject, Color.white, 0.5f);
            Machete.animation.Rewind();
            Machete.animation.Play();
            Invoke("StopMacheteAnimation", 2f);

            PillowHole.SetActive(true);
            // The hole fades to full alpha over 1 s after a 1 s delay, so it is fully shown about
            // when StopMacheteAnimation runs at 2 s.
            iTween.ColorTo(PillowHole.gameObject, iTween.Hash("a", 1, "time", 1.0f, "delay", 1.0f));
            PillowHole.collider.enabled = true;

            Invoke("SoundMacheteAnimation", 1.0f);

            // The root Window is deactivated for the animation; StopMacheteAnimation reactivates
            // it two seconds later.
            Machete.transform.root.gameObject.GetComponent<Window>().DeactivateWindow();
        }
        else
        {
            // The animation already ran: the machete is hidden and the hole is shown almost at
            // once.
            Machete.gameObject.SetActive(false);
            iTween.ColorTo(PillowHole.gameObject, iTween.Hash("a", 1, "time", 0.1f, "delay", 0.0f));
        }

        TM.SetTriggerTrue("JessRoom_StopMacheteAnimation");
    }

    void SoundMacheteAnimation()
    {
        GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("JessRoom", "CuttingSeat");
    }

    void StopMacheteAnimation()
    {
        iTween.ColorTo(Machete.gameObject, new Color(1.0f, 1.0f, 1.0f, 0.0f), 0.5f);

        // Snaps the hole to full alpha in 0.1 s, in case the delayed fade has not finished.
        iTween.ColorTo(PillowHole.gameObject, iTween.Hash("a", 1, "time", 0.1f, "delay", 0.0f));

        Machete.gameObject.SetActive(false);
        Machete.transform.root.gameObject.GetComponent<Window>().ActivateWindow();
    }

    /// <summary>
    /// Crossfades the cut hole into the board and empty hole over 0.5 s; the trigger set at the end
    /// is what StartOfFirstEntranceDialog reads to show PillowBoard again on re-entry.
    /// </summary>
    void StartSpiritBoard()
    {
        if (PillowBoard != null)
        {
            iTween.ColorTo(PillowBoard, iTween.Hash("a", 1, "time", 0.5f));
            PillowBoard.collider.enabled = true;
        }

        if (PillowEmptyHole != null)
        {
            iTween.ColorTo(PillowEmptyHole, iTween.Hash("a", 1, "time", 0.5f));
        }

        if (PillowHole != null)
        {
            iTween.ColorTo(PillowHole, iTween.Hash("a", 0, "time", 0.5f));
        }

        TM.SetTriggerTrue("JessRoom_SpiritismDeskIsOpened");
    }

    void StopSpiritBoard()
    {
        
    }

    /// <summary>
    /// Called for any of the three registered triggers; triggerName is compared with lower-cased
    /// names, so a match requires the name to arrive in lower case.
    /// </summary>
    public void OnTriggerChanged(string triggerName)
    {
        // This check does not depend on triggerName: until the second dialog has finished, any
        // notification made while the board is picked schedules that dialog 1 s later.
        if (TM.GetTriggerState("JessRoom_SecondDialogWithLaw") != TriggerManager.TriggerState.TrueState)
        {
            if (TM.GetTriggerState("JessRoom_SpiritBoardPicked") == TriggerManager.TriggerState.TrueState)
            {
                Invoke("StartOfSecondDialogWithLaw", 1.0f);
            }
        }

        if (triggerName == "JessRoom_MapIsShowed".ToLower())
        {
            // KonstantinHide sets RunSwapBackgroundToWhite, so this condition lets it run once,
            // and only after the spiritism dialog has finished.
            if (TM.GetTriggerState("JessRoom_MapIsShowed") == TriggerManager.TriggerState.TrueState &&
            TM.GetTriggerState("JessRoom_RunSwapBackgroundToWhite") != TriggerManager.TriggerState.TrueState &&
            TM.GetTriggerState("JessRoom_SpiritismDialogIsFinished") == TriggerManager.TriggerState.TrueState)
            {
                KonstantinHide();
            }
        }

        if (triggerName == "JessRoom_SpiritSphereIsInstalled".ToLower())
        {
            if (TM.GetTriggerState("JessRoom_SpiritSphereIsInstalled") == TriggerManager.TriggerState.TrueState)
            {
                // Once the sphere is installed, the PassToSpiritism object is deactivated.
                PassToSpiritism.SetActive(false);
            }
        }
    }

    void StartOfSecondDialogWithLaw()
    {
        DialogHelper.DialogProcess("JessRoom_Tod_Law_2", EndOfSecondDialogWithLaw);
    }

    void EndOfSecondDialogWithLaw()
    {
        // Setting this trigger stops OnTriggerChanged from scheduling the second dialog again.
        TM.SetTriggerTrue("JessRoom_SecondDialogWithLaw");
    }

    void InstallSpiritismBoard()
    {
        iTween.ColorTo(SpiritBoardOnTheTable.gameObject, iTween.Hash("a", 1, "time", 0.5f));
        // Fades the board in, records it, and consumes the current inventory item.
        TriggerVerificator.SetTriggerTrue("JessRoom_SpiritBoardIsInstalled");
        InventoryPanel.Instance.UseCurrentObject();

        GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("JessRoom", "BoardInstalled");
    }

    void InstallSpiritismSphere()
    {
        // Without the board, only a replica plays and the inventory item is not consumed.
        if (TM.GetTriggerState("JessRoom_SpiritBoardIsInstalled") != TriggerManager.TriggerState.TrueState)
        {
            DialogHelper.ReplicaProcess("JessRoom_Tod_Replica_4");
        }
        else
        {
            iTween.ColorTo(SpiritSphereOnTheTable.gameObject, iTween.Hash("a", 1, "time", 0.5f));
            TriggerVerificator.SetTriggerTrue("JessRoom_SpiritSphereIsInstalled");
            InventoryPanel.Instance.UseCurrentObject();

            GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("JessRoom", "BallInstalled");
        }
    }

    void RunLawerenceHideRoomDialog()
    {
        DialogHelper.DialogProcess("JessRoom_Tod_Law_3", OnRunLawerenceHideRoomDialogFinish);
    }

    void OnRunLawerenceHideRoomDialogFinish()
    {
        TriggerVerificator.SetTriggerTrue("JessRoom_OnRunLawerenceHideRoomDialogFinish");
    }

    void OnKeyDialogProcess()
    {
        TriggerVerificator.SetTriggerTrue("JessRoom_CarKeysDialog");
    }

    /// <summary>
    /// Sequence from this call: the backgrounds crossfade over 1 s, SphereShow runs at 1 s and
    /// KonstantinShow at 2 s. KonstantinIsShow is set at once, so a re-entry during the delays
    /// still restores Konstantin as visible.
    /// </summary>
    void RunSwapBackgroundToBlack()
    {
        TriggerVerificator.SetTriggerTrue("JessRoom_RunSwapBackgroundToBlack");
        iTween.ColorTo(WhiteBackground.gameObject, iTween.Hash("a", 0, "time", 1.0f));
        iTween.ColorTo(BlackBackground.gameObject, iTween.Hash("a", 1, "time", 1.0f));

        Invoke("SphereShow", 1.0f);

        TriggerVerificator.SetTriggerTrue("JessRoom_KonstantinIsShow");
        Invoke("KonstantinShow", 2.0f);

        GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("JessRoom", "CurtainsOff");
        // CurtainsOff plays without a kept handle; only the BallLighting handle is kept so
        // KonstantinHide can stop it.
        SpiritismSoundTempObject = GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("JessRoom", "BallLighting");
    }

    void SphereShow()
    {
        SphereFlashAnimation.SetActive(true);
        iTween.ColorTo(SphereFlashAnimation, iTween.Hash("a", 1, "time", 1.0f));
    }

    void KonstantinShow()
    {
        // The object is activated before its particles play and its alpha fades to 1, since it may
        // have been deactivated on entry.
        Konstantin.SetActive(true);
        Konstantin.GetComponentInChildren<ParticleSystem>().Play();
        iTween.ColorTo(Konstantin.gameObject, iTween.Hash("a", 1, "time", 1.0f));

        TM.SetTriggerTrue("JessRoom_ConstFirstDialog");
        DialogHelper.DialogProcess("JessRoom_Tod_Const_1");
    }

    void KonstantineGiveMeAmulete()
    {

    }

    /// <summary>
    /// Returns the room to white: Lawrence and the white background fade in, and the sphere flash
    /// and Konstantin fade out and are destroyed when their tweens complete.
    /// </summary>
    void KonstantinHide()
    {
        TriggerVerificator.SetTriggerTrue("JessRoom_RunSwapBackgroundToWhite");
        TriggerVerificator.SetTriggerTrue("JessRoom_SpiritismSessionIsDone");

        iTween.ColorTo(WhiteBackground.gameObject, iTween.Hash("a", 1, "time", 1.0f));
        iTween.ColorTo(WhiteLawrence.gameObject, iTween.Hash("a", 1, "time", 1.0f));
        iTween.ColorTo(BlackBackground.gameObject, iTween.Hash("a", 0, "time", 1.0f));

        iTween.ColorTo(SphereFlashAnimation, iTween.Hash("a", 0, "time", 1.0f, "oncompletedestroy", true));
        iTween.ColorTo(Konstantin, iTween.Hash("a", 0, "time", 1.0f, "oncompletedestroy", true));

        // The sound handle is set only if the black stage was reached in this load or restored on
        // entry.
        if (SpiritismSoundTempObject != null)
        {
            SpiritismSoundTempObject.Stop();
        }
    }

    /// <summary>
    /// Consumes the amulet item, shows it on the table and starts the session after 1.5 s.
    /// </summary>
    void AmuletInstalled()
    {
        InventoryPanel.Instance.UseCurrentObject();
        TriggerVerificator.SetTriggerTrue("JessRoom_AmuletIsInstalled");
        SpiritAmuleteOnTheTable.SetActive(true);
        iTween.ColorTo(SpiritAmuleteOnTheTable, iTween.Hash("a", 1, "time", 1.0f));

        // Started and Completed are set together, so on a later entry the resume check in
        // StartOfFirstEntranceDialog does not restart the session.
        TM.SetTriggerTrue("JessRoom_KonstantinSpiritismSessionIsStarted");
        TM.SetTriggerTrue("JessRoom_KonstantinSpiritismSessionIsCompleted");

        Invoke("StartSpiritismSession", 1.5f);
    }

    void StartSpiritismSession()
    {
        
        SpiritFlashSphereOnTheTableBlocker.SetActive(true);

        // The blocker is moved under the inventory camera at its local origin, then one unit along
        // its own forward axis, so it sits in front of that camera.
        SpiritFlashSphereOnTheTableBlocker.transform.parent = InventoryPanel.Instance.InventoryPreCuttingCamera.transform;
        SpiritFlashSphereOnTheTableBlocker.transform.localPosition = Vector3.zero;
        SpiritFlashSphereOnTheTableBlocker.transform.Translate(Vector3.forward);

        // Each ControlsAnchor under the blocker is pointed at the inventory camera and placed
        // again, because its parent camera has changed.
        ControlsAnchor[] cas = SpiritFlashSphereOnTheTableBlocker.GetComponentsInChildren<ControlsAnchor>();
        for (int i=0; i < cas.Length;i++)
        {
            cas[i].viewCamera = InventoryPanel.Instance.InventoryPreCuttingCamera;
            cas[i].Place();
        }        

        GlobalsBridge.Instance.AudioManager.PlayAccentMusic();

        _StartSpiritismSession = true;

        SpiritFlashSphereOnTheTable.SetActive(true);
        // Keeps the clip behaviour so Update can poll its frames; gotoAndPlay(1) below starts the
        // clip from its first frame.
        MCBSpiritFlashSphereOnTheTable = SpiritFlashSphereOnTheTable.TransparentFlashSprite();

        iTween.ColorTo(SpiritFlashSphereOnTheTable.gameObject, iTween.Hash("a", 1, "time", 2.0f));

        
        MCBSpiritFlashSphereOnTheTable.movieClip.gotoAndPlay(1);

        Invoke("CameraZoomPlus", 1.0f);
        // This component is on the object that carries the camera, so moving the object pans the
        // view to the sphere over 1 s.
        iTween.MoveTo(this.gameObject, iTween.Hash("x", -44.1451, "y", -24.02742, "time", 1, "easetype", iTween.EaseType.easeInOutCubic));

        // Saves the current size, then tweens it to 11 over 1 s; OnCameraOrtoSizeUpdate applies
        // each value, and OnCompleteTargetCameraPlus plays the clip when the zoom ends.
        oldCamOrthoVal = this.gameObject.camera.orthographicSize;
        iTween.ValueTo(this.gameObject, iTween.Hash(
            "from", this.gameObject.camera.orthographicSize,
            "to", 11f,
            "time", 1,
            "easetype", iTween.EaseType.easeInOutCubic,
            "onupdate", "OnCameraOrtoSizeUpdate",
            "oncomplete", "OnCompleteTargetCameraPlus"
            ));
    }

    void CameraZoomPlus()
    {
    }

    /// <summary>
    /// Receives each value from the iTween.ValueTo calls and writes it to the camera, because the
    /// tween does not set the size itself.
    /// </summary>
    void OnCameraOrtoSizeUpdate(float value)
    {
        this.gameObject.camera.orthographicSize = value;
    }

    void OnCompleteTargetCameraPlus()
    {
        MovieClipBehaviour tMCBSpiritFlashSphereOnTheTable = SpiritFlashSphereOnTheTable.FlashSprite();
        tMCBSpiritFlashSphereOnTheTable.movieClip.play();
    }

    /// <summary>
    /// Reverses StartSpiritismSession: the camera moves back to (0, 0) and the saved size over 1 s
    /// while the last Konstantin dialog starts.
    /// </summary>
    void CameraZoomMinus()
    {
        iTween.MoveTo(this.gameObject, iTween.Hash("x", 0, "y", 0, "time", 1, "easetype", iTween.EaseType.easeInOutCubic));
        
        iTween.ValueTo(this.gameObject, iTween.Hash(
            "from", this.gameObject.camera.orthographicSize,
            "to", oldCamOrthoVal,
            "time", 1,
            "easetype", iTween.EaseType.easeInOutCubic,
            "onupdate", "OnCameraOrtoSizeUpdate"
            ));
        DialogHelper.DialogProcess("JessRoom_Tod_Const_4", JessRoomDialogMapShowComplete);
        iTween.ColorTo(SpiritFlashSphereOnTheTable.gameObject, iTween.Hash("a", 0, "time", 0.25f));
        // The blocker is detached from the inventory camera and hidden until the next session.
        SpiritFlashSphereOnTheTableBlocker.transform.parent = null;
        SpiritFlashSphereOnTheTableBlocker.SetActive(false);
    }

    void JessRoomDialogMapShowComplete()
    {
        TriggerVerificator.SetTriggerTrue("JessRoom_KonstantineDialogMapShowCoplete");
    }

    void Update()
    {
        // The flag is checked first, so the clip is polled only after StartSpiritismSession has
        // assigned it; reaching the total frame count counts as the end.
        if (_StartSpiritismSession && MCBSpiritFlashSphereOnTheTable.movieClip.getCurrentFrame() >= MCBSpiritFlashSphereOnTheTable.movieClip.getTotalFrames())
        {
            _StartSpiritismSession = false;
            MCBSpiritFlashSphereOnTheTable.movieClip.stopAll();
            CameraZoomMinus();
        }
    }

    void OnDestroy() 
    {
        // The blocker may have been moved under the inventory camera, outside this object's
        // hierarchy, so it is destroyed explicitly.
        DestroyImmediate(SpiritFlashSphereOnTheTableBlocker);

        TM = null;

        Machete = null;
        
        PillowEmptyHole = null;
        PillowHole = null;
        PillowBoard = null;

        SpiritSphereOnTheTable = null;
        SpiritBoardOnTheTable = null;
        SpiritAmuleteOnTheTable = null;

        SpiritFlashSphereOnTheTable = null;
        SpiritFlashSphereOnTheTableBlocker = null;
        MCBSpiritFlashSphereOnTheTable = null;

        Lawerence = null;
        WhiteBackground = null;
        WhiteLawrence = null;
        BlackBackground = null;
        Konstantin = null;
        SphereFlashAnimation = null;
        PassToSpiritism = null;
        SpiritismSoundTempObject = null;

        // Removes the load handler in case the room is destroyed before the interface has loaded.
        GameInterfaceManager.OnMainInterfaceLoaded -= StartOfFirstEntranceDialog;

        // The listener is removed only outside the editor; in the editor it stays registered with
        // the TriggerManager.
        if (!Application.isEditor)
        {
            GlobalsBridge.Instance.TriggerManager.RemoveListener(this);
        }
    }
}
