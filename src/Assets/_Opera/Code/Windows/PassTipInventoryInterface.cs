/*
 * Shows animated arrow hints over level-transition pass objects (backward, forward, left, right)
 * that are not inside a window. ShowTips collects every ObjectPassType in the scene, stores an
 * optional direction filter and calls RunHintOfPassType. That method closes active normal windows,
 * may advance the tutorial and hides the inventory desk. It then either draws hints at once or
 * zooms the camera out and draws them in ZoomOutDone. Spawned arrows are kept in myCursors.
 * StopHintOfPassType is scheduled for 3.6 s later; it fades those arrows out and resets runHint
 * and filter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PassTipInventoryInterface : MonoBehaviour {

    /// <summary>
    /// Arrow fade-in time. With 0.3 the hint stays up for 3 + 0.3 * 2 = 3.6 s before
    /// StopHintOfPassType runs.
    /// </summary>
    public static float appearTime = 0.3f;
    protected Camera myCursorCamera;
    private List<GameObject> myCursors = new List<GameObject>();
    public static PassTipInventoryInterface Instance;

    protected bool isWork;
    /// <summary>
    /// True while a hint is shown or pending after a zoom-out, and new hint requests are refused
    /// meanwhile.
    /// </summary>
    public bool runHint;
    /// <summary>
    /// None lets all four directions draw. Any other value draws only that pass type.
    /// </summary>
    protected ObjectPassType.PassType filter;
    /// <summary>
    /// Holds the pass types across the camera zoom-out until ZoomOutDone uses them.
    /// </summary>
    private ObjectPassType[] lastPassTypes;

    private void Awake() {
        Instance = this;

        // A click on an AButton on this object shows tips for every direction.
        if (GetComponent<AButton>() != null)
            GetComponent<AButton>().OnButtonClicked += HandleOnButtonClicked;
    }

    void Start() {
        // Unsubscribing first keeps repeated subscriptions from calling the handler twice.
        LevelsManager.OnLevelEnding -= OnLevelStartEnding;
        LevelsManager.OnLevelEnding += OnLevelStartEnding;
    }

    void HandleOnButtonClicked( GameObject sender ) {
        ShowTips();
    }

    public bool RunHintOfPassType( ObjectPassType[] passTypes, bool withEffect ) {
        // A hint already running makes this return false with no side effects.
        if (runHint) return false;

        if (CanBeShown(passTypes)) {
            if (AHint.instance.IsProcessMoveToHint) return false;

            var popupRemoveTime = 0f;
            // Outside Prism and the tutorial, each activated normal window is removed using the
            // current popup removal time, and the camera zooms on it.
            if (!Prism.PrismActive && !StrategyVampiresTutorial.IsTutorialActive()) {
                var windows = GlobalsBridge.Instance.WindowsManager.GetVisibleWindowsOfType(Window.WindowStyle.Normal);
                if (windows != null) {
                    for (int i = 0; i < windows.Length; i++) {
                        if (windows[i].activated) {
                            GlobalsBridge.Instance.WindowsManager.RemoveWindow(windows[i], WindowAppearance.currentPopupRemovingTime, false);
                            if (CameraZoomer.instance != null) CameraZoomer.RunZoom(windows[i].gameObject);
                        }
                    }
                    if (popupRemoveTime < WindowAppearance.currentPopupRemovingTime) popupRemoveTime = WindowAppearance.currentPopupRemovingTime;
                }
            }
            if (StrategyVampiresTutorial.IsTutorialActive() && StrategyVampiresTutorial.GetCurrentPhase() == TutorialMessage.Phases.WalkButton) {
                StrategyVampiresTutorial.CompleteCurrentPhase();
                StrategyVampiresTutorial.ShowNextPhase();
            }

            InventoryPanel.Instance.HideDesk( false );

            // With an effect, or when the camera cannot zoom out, hints are drawn now. Otherwise
            // the camera zooms out first and drawing waits for ZoomOutDone.
            if (withEffect || !CameraZoomer.CanMakeZoomOut()) {
                ProcessHint(passTypes, withEffect);
                Invoke("StopHintOfPassType", 3.0f + appearTime * 2);
            } else {
                lastPassTypes = passTypes;
                CameraZoomer.instance.ZoomOutFinishedFunction -= ZoomOutDone;
                CameraZoomer.instance.ZoomOutFinishedFunction += ZoomOutDone;
                CameraZoomer.instance.ZoomOut();
            }

            // runHint is set here even when drawing is still waiting for the zoom-out.
            runHint = true;
            return true;
        } else {
            return false;
        }
    }

    private void ZoomOutDone() {
        // Unsubscribing makes this handler run once per zoom-out.
        CameraZoomer.instance.ZoomOutFinishedFunction -= ZoomOutDone;
        ProcessHint(lastPassTypes, false);
        Invoke("StopHintOfPassType", 3.0f + appearTime * 2);
    }

    public void StopHintOfPassType() {
        if ( runHint ) {
            // Cancelling the scheduled call stops a manual stop from being followed by a second,
            // timed one.
            CancelInvoke( "StopHintOfPassType" );
            if (myCursors.Count > 0) {
                foreach (GameObject c in myCursors) {
                    if (c != null) {
                        StartCoroutine(DissapearCoroutine(c));
                    }
                }
            }
        }
        // Reset even when no hint was running, so filter always returns to None.
        runHint = false;
        filter = ObjectPassType.PassType.None;
    }

    private IEnumerator WaitingCoroutine( float time, ObjectPassType[] passTypes, bool withEffect ) {
        yield return new WaitForSeconds( time );
        ProcessHint( passTypes, withEffect );
    }

    private IEnumerator DissapearCoroutine( GameObject aCursor ) {
        iTween.Stop( aCursor );
        yield return new WaitForEndOfFrame();
        // Fades to alpha 0 over half of appearTime (0.15 s) and then destroys the arrow.
        iTween.ColorTo( aCursor, iTween.Hash( "a", 0, "time", appearTime / 2, "oncompletedestroy", true ) );
    }

    /// <summary>
    /// True as soon as any level-transition pass object lies outside a window. The direction filter
    /// is not checked here.
    /// </summary>
    bool CanBeShown(ObjectPassType[] OPSs) {
        myCursors.Clear();
        foreach (ObjectPassType OPS in OPSs) {
            if (OPS.Type == ObjectPassType.PassType.LevelBackward
                || OPS.Type == ObjectPassType.PassType.LevelForward
                || OPS.Type == ObjectPassType.PassType.LevelLeft
                || OPS.Type == ObjectPassType.PassType.LevelRight) {
                if (!WindowsManager.IsObjectInWindow(OPS.gameObject)) return true;
            }
        }

        return false;
    }

    void ProcessHint( ObjectPassType[] OPSs, bool withEffect ) {
        myCursors.Clear();
        for (int i = 0; i < OPSs.Length; i++) {
            // When an effect is wanted, the array index becomes the effect index. Otherwise -1
            // turns the effect off.
            ProcessHintConcreatePassType(OPSs[i], withEffect ? i : -1);
        }
    }

    void ProcessHintConcreatePassType(ObjectPassType OPS, int current) {
        if (myCursorCamera == null) InitCamera();
        if (OPS.Type == ObjectPassType.PassType.LevelBackward
            || OPS.Type == ObjectPassType.PassType.LevelForward
            || OPS.Type == ObjectPassType.PassType.LevelLeft
            || OPS.Type == ObjectPassType.PassType.LevelRight) {
            if (!WindowsManager.IsObjectInWindow(OPS.gameObject)) {

                // Skips pass types that do not match an active filter.
                if (filter != ObjectPassType.PassType.None && OPS.Type != filter) return;

                // A pass object with a FalseCollider shows its blocker's own cursor instead of a
                // new arrow. That cursor is not added to myCursors, so StopHintOfPassType does not
                // fade it.
                if (OPS.FalseCollider != null) {
                    var falseBlocker = OPS.FalseCollider.GetComponent<ObjectPassTypeBlocker>();
                    falseBlocker.Show(true, false);
                    if (current >= 0) {
                        InventoryPanel.Instance.HideDesk(false);
                        var pos = falseBlocker.ACursor.transform.position;
                        var toPos = new Vector3(falseBlocker.ACursor.transform.position.x, pos.y, myCursorCamera.transform.position.z + myCursorCamera.farClipPlane * 0.5f);
                        LocationTransferHintParticalEffecter.CreateEffect(current, falseBlocker.ACursor, toPos, new Vector2(60, 60));
                    }
                    return;
                }

                // The camera that renders the pass object. Without one, no arrow is spawned.
                var sech = WindowsManager.GetCameraThatContainsObject( OPS.gameObject );

                if ( sech != null ) {
                    var cam = myCursorCamera;
                    // Arrows sit halfway to the hint camera's far clip plane.
                    var z = cam.transform.position.z + cam.farClipPlane * 0.5f;

                    var newCursor = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Cursors/WayArrow") as GameObject);
                    var sprite = newCursor.GetComponent<tk2dBaseSprite>();
                    sprite.viewCamera = myCursorCamera;

                    var shift = 3f;
                    // For a perspective camera, the object is projected to the screen and back
                    // through the hint camera so the arrow sits over it on screen. An orthographic
                    // camera uses the world x and y directly.
                    if ( !sech.isOrthoGraphic ) {
                        var pos = sech.WorldToScreenPoint( OPS.transform.position );
                        var newPos = cam.ScreenToWorldPoint( pos );
                        newCursor.transform.position = new Vector3( newPos.x, newPos.y, z );
                    } else {
                        newCursor.transform.position = new Vector3( OPS.transform.position.x, OPS.transform.position.y, z );
                    }

                    newCursor.transform.localScale = new Vector3( 0.75f, 0.75f, 0.75f );
                    // Each direction offsets and rotates the arrow and bobs it back and forth by
                    // shift (3 units) over 1 s. For example, Backward moves it up 12, turns it 90°
                    // and bobs it down 3.
                    switch ( OPS.Type ) {
                        case ObjectPassType.PassType.LevelBackward:
                            newCursor.transform.Translate( 0f, shift * 4, 0f );
                            newCursor.transform.localRotation = Quaternion.Euler( 0f, 0f, 90f );
                            iTween.MoveTo( newCursor, iTween.Hash( "y", newCursor.transform.position.y - shift, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.easeInOutSine, "time", 1.0f ) );
                            break;
                        case ObjectPassType.PassType.LevelForward:
                            newCursor.transform.Translate( 0f, -shift / 2, 0f );
                            newCursor.transform.localRotation = Quaternion.Euler( 0f, 0f, -90f );
                            iTween.MoveTo( newCursor, iTween.Hash( "y", newCursor.transform.position.y + shift, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.easeInOutSine, "time", 1.0f ) );
                            break;
                        case ObjectPassType.PassType.LevelLeft:
                            newCursor.transform.Translate( shift / 2, 0f, 0f );
                            newCursor.transform.localRotation = Quaternion.Euler( 0f, 0f, 0f );
                            iTween.MoveTo( newCursor, iTween.Hash( "x", newCursor.transform.position.x - shift, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.easeInOutSine, "time", 1.0f ) );
                            break;
                        case ObjectPassType.PassType.LevelRight:
                            newCursor.transform.Translate( -shift / 2, 0f, 0f );
                            newCursor.transform.localRotation = Quaternion.Euler( 0f, 0f, 180f );
                            iTween.MoveTo( newCursor, iTween.Hash( "x", newCursor.transform.position.x + shift, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.easeInOutSine, "time", 1.0f ) );
                            break;
                    }

                    if (current >= 0) {
                        InventoryPanel.Instance.HideDesk( false );
                        LocationTransferHintParticalEffecter.CreateEffect(current, newCursor.gameObject, newCursor.gameObject.transform.position, new Vector2(60, 60));
                    }

                    sprite.MakePixelPerfect();
                    // The arrow starts transparent and fades in to alpha 1 over appearTime.
                    // Tracking it in myCursors lets the stop fade it out.
                    sprite.color = new Color( 1f, 1f, 1f, 0f );
                    myCursors.Add( newCursor );
                    iTween.ColorTo( newCursor, iTween.Hash( "a", 1, "time", appearTime ) );
                }
                
            }
        }
    }

    public void OnLevelStartEnding() {
        // At level end the scheduled stop is cancelled, hints are stopped at once and all transfer
        // effects are cleared.
        CancelInvoke("StopHintOfPassType");
        StopHintOfPassType();
        LocationTransferHintParticalEffecter.HintCompletedAll();
    }

    private void OnEnableInterface() {
        LevelsManager.OnLevelEnding -= OnLevelStartEnding;
        LevelsManager.OnLevelEnding += OnLevelStartEnding;
        // Shows tips by itself while the inventory is open during an uncompleted GoDown tutorial
        // phase.
        if (GameInterfaceManager.CurrentState == GameInterfaceManager.InterfaceState.Inventory && StrategyVampiresTutorial.IsTutorialActive() && StrategyVampiresTutorial.GetCurrentPhase() == TutorialMessage.Phases.GoDown && !StrategyVampiresTutorial.IsPhaseCompleted(TutorialMessage.Phases.GoDown)) {
            ShowTips();
        }
    }

    private void OnDisableInterface() {
        LevelsManager.OnLevelEnding -= OnLevelStartEnding;
    }

    private void OnGameInterfaceDestroy() {
        LevelsManager.OnLevelEnding -= OnLevelStartEnding;
    }

    void InitCamera() {
        myCursorCamera = LocationHint.GetHintFXCamera();
    }

    public void ShowTips() {
        ShowTips(ObjectPassType.PassType.None);
    }

    public void ShowTips( ObjectPassType.PassType tipFilter ) {
        filter = tipFilter;
		// Scans the scene for every active ObjectPassType on each call.
		ObjectPassType[] OPSs = (ObjectPassType[])FindObjectsOfType(typeof(ObjectPassType));
        RunHintOfPassType(OPSs, false);
    }

    public void ShowTips(ObjectPassType.PassType tipFilter, bool effect) {
        filter = tipFilter;
        ObjectPassType[] OPSs = (ObjectPassType[])FindObjectsOfType(typeof(ObjectPassType));
        RunHintOfPassType(OPSs, effect);
    }

}
