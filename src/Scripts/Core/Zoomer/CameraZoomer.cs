/*
 * Base of a scene camera's pinch zoom and drag move. It sizes a sensitive screen area, records
 * that area's world corners, and in Update runs the timed zoom out before calling the subclass
 * hooks LateZoom and LateMove. Move and Zoom are the input entry points, and Init registers the
 * object with the input manager. Both ignore input while the zoomer is disabled or while any
 * object in the static stopper set is still alive; Move also ignores it during a zoom out. The
 * last awakened or initialized zoomer is the static instance used by StopZoom and CanMakeZoomOut.
 * Subclasses do the camera changes in the abstract Impl methods and raise events through the Raise
 * helpers.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Zoom (pinch) and move (drag) of a scene camera inside its sensitive area; the subclasses do the camera work.
/// </summary>
public abstract class CameraZoomer : MonoBehaviour {
    public enum ZoomProfile {
        Scene,
        FullScreen
    }

    public delegate void ZoomEvent(float current, float min, float max);

    public delegate void MoveEvent(Vector2 position);

    public delegate void ZoomOutFinishedEvent();

    /// <summary>
    /// Set in Awake and again in Init; cleared in OnDestroy only if it still points at this object.
    /// </summary>
    public static CameraZoomer instance;

    // objects (shown windows, dialogs...) that keep the zoom stopped
    private static HashSet<GameObject> zoomStoppers = new HashSet<GameObject>();

    // width / height of the scene art (960 x 640)
    private const float SceneAspect = 1.5f;

    // seconds of a zoom out from maxZoom to 100
    private const float ZoomOutTime = 1f;

    public ZoomProfile profile = ZoomProfile.Scene;

    // percent of the unzoomed view
    public float minZoom = 100f;
    public float maxZoom = 200f;

    public event ZoomEvent OnZoom;
    public event MoveEvent OnStartMove;
    public event MoveEvent OnStopMove;
    public event ZoomOutFinishedEvent ZoomOutFinishedFunction;

    protected Transform cameraTransform;
    /// <summary>
    /// The CurrentZoom setter passes value / 100 to ZoomImpl and does not write this field itself;
    /// for example, 150 becomes a factor of 1.5.
    /// </summary>
    protected float currentZoom = 100f;
    protected float zoomStartValue;
    /// <summary>
    /// Zero means no pinch is in progress. Update then clears IsZooming, and ResetZoom and ZoomOut
    /// put it back to zero.
    /// </summary>
    protected float zoomStartDistance;
    protected float zoomDistanceTreshold = 10f;
    protected float screenRatio = 1f;

    // size of the sensitive area in pixels and the offset of its center from the screen center
    protected Vector2 SensitiveArea;
    protected Vector2 PositionOfSensitiveArea;

    protected Vector2 lastTouchMetrics = Vector2.zero;
    protected Vector2 lastMovePosition = Vector2.zero;
    protected bool isMoveStarted;

    // world corners of the sensitive area in the unzoomed view
    protected Vector3 LeftTopPoint;
    protected Vector3 RightTopPoint;
    protected Vector3 LeftBottomPoint;
    protected Vector3 RightBottomPoint;

    private bool initialized;
    private float zoomOutFrom;
    private float zoomOutElapsed;
    private float zoomOutDuration;

    public bool IsZooming { get; set; }

    public bool IsMoving { get; set; }

    public bool IsEnabled { get; set; }

    public bool IsZoomingOut { get; protected set; }

    public bool IsZoom {
        // The test is strictly above 100, so exactly 100 counts as unzoomed and ZoomOut finishes
        // at once.
        get { return CurrentZoom > 100f; }
    }

    public float CurrentZoom {
        get { return currentZoom; }
        set { ZoomImpl(value / 100f); }
    }

    public Rect SensitiveAreaRect {
        // Centered horizontally, with y measured from the bottom, as Unity screen coordinates are.
        // For example, a 1136x640 screen in the Scene profile gives width min(1136, 960) = 960, x
        // = 88 and y = 0.
        get { return new Rect((Screen.width - SensitiveArea.x) * 0.5f, Screen.height - SensitiveArea.y, SensitiveArea.x, SensitiveArea.y); }
    }

    private static bool IsStopped {
        get {
            // Unity objects compare equal to null once destroyed, so an owner destroyed without
            // calling RunZoom stops blocking here.
            zoomStoppers.RemoveWhere(owner => owner == null);
            return zoomStoppers.Count > 0;
        }
    }

    public static bool CanMakeZoomOut() {
        return instance != null && instance.IsZoom;
    }

    // an owner that listens to the zoom (a tutorial message asking for a pinch) does not stop it
    public static void StopZoom(GameObject owner) {
        // GetComponentInChildren also checks the owner itself, not only its children.
        if (owner == null || owner.GetComponentInChildren<ZoomListener>() != null) {
            return;
        }
        zoomStoppers.Add(owner);
        if (instance != null) {
            // Stopping also drops any pinch and ends any drag in progress, raising OnStopMove if a
            // drag was running.
            instance.ResetZoom();
            instance.ResetMove(Vector2.zero);
        }
    }

    public static void RunZoom(GameObject owner) {
        // Removing an owner that never stopped the zoom does nothing. Being a set, each owner
        // counts once however often StopZoom was called for it.
        zoomStoppers.Remove(owner);
    }

    protected abstract void InitialSetup();

    protected abstract void LateZoom();

    protected abstract void LateMove();

    protected abstract void ZoomImpl(Vector2 pos1, Vector2 pos2);

    protected abstract void ZoomImpl(float zoomValue);

    protected abstract void MoveImpl(Vector2 position, bool UseSensitiveArea = true);

    public abstract void MoveFromHint(Vector2 position);

    void Awake() {
        instance = this;
    }

    void Start() {
        // Init may already have been called directly before Start; the flag keeps it from running
        // twice.
        if (!initialized) {
            Init();
        }
    }

    public void Init() {
        instance = this;
        cameraTransform = transform;
        // The cast to float keeps the division from being an integer division.
        screenRatio = Screen.height / (float)CMHelper.targetHeight;
        if (profile == ZoomProfile.Scene) {
            // The Scene profile caps the width at 1.5 times the height, so wide screens leave side
            // strips outside the area; FullScreen takes the whole screen.
            SensitiveArea = new Vector2(Mathf.Min(Screen.width, Screen.height * SceneAspect), Screen.height);
        } else {
            SensitiveArea = new Vector2(Screen.width, Screen.height);
        }
        // Both profiles give zero here, since the area is centered horizontally and spans the full
        // height.
        PositionOfSensitiveArea = SensitiveAreaRect.center - new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
        IsEnabled = true;
        IsZooming = false;
        IsMoving = false;
        IsZoomingOut = false;
        isMoveStarted = false;
        zoomStartDistance = 0f;
        lastMovePosition = Vector2.zero;
        lastTouchMetrics = Vector2.zero;
        // The corners are computed before InitialSetup, so they are ready when the subclass's
        // setup runs.
        InitCorners();
        InitialSetup();
        initialized = true;
        GlobalsBridge.Instance.InputManager.ZoomObjectRegistration(this);
    }

    protected void InitCorners() {
        Rect area = SensitiveAreaRect;
        // Points are projected at half the far clip distance; for an orthographic camera, the
        // depth does not change their x and y.
        float depth = camera.farClipPlane * 0.5f;
        LeftTopPoint = camera.ScreenToWorldPoint(new Vector3(area.xMin, area.yMax, depth));
        RightTopPoint = camera.ScreenToWorldPoint(new Vector3(area.xMax, area.yMax, depth));
        LeftBottomPoint = camera.ScreenToWorldPoint(new Vector3(area.xMin, area.yMin, depth));
        RightBottomPoint = camera.ScreenToWorldPoint(new Vector3(area.xMax, area.yMin, depth));
    }

    void Update() {
        if (!initialized) {
            return;
        }
        if (IsZoomingOut) {
            zoomOutElapsed += Time.deltaTime;
            float t = zoomOutDuration > 0f ? Mathf.Clamp01(zoomOutElapsed / zoomOutDuration) : 1f;
            // Smoothstep t*t*(3-2t) eases the zoom in and out. For example, from 200 at a quarter
            // of the time: t = 0.25 gives 0.15625, so the zoom is 184.375. A zero duration jumps
            // straight to 100.
            CurrentZoom = Mathf.Lerp(zoomOutFrom, 100f, t * t * (3f - 2f * t));
        }
        LateZoom();
        if (zoomStartDistance == 0f) {
            // no pinch in progress: a zoom to a value is done once applied
            IsZooming = false;
        }
        LateMove();
        // This is checked after the hooks, so the frame that reaches 100 is applied before
        // ZoomOutFinishedFunction fires.
        if (IsZoomingOut && zoomOutElapsed >= zoomOutDuration) {
            IsZoomingOut = false;
            RaiseZoomOutFinished();
        }
    }

    void OnDestroy() {
        if (ReferenceEquals(instance, this)) {
            instance = null;
        }
        // Only an initialized zoomer was registered with the input manager; the removal is skipped
        // while the application is exiting.
        if (initialized && !GlobalsBridge.ApplicationIsExiting) {
            GlobalsBridge.Instance.InputManager.ZoomObjectRemove(this);
        }
    }

    public virtual void Move(Vector2 position, bool UseSensitiveAreaRect) {
        // Dragging is also ignored while a zoom out is running.
        if (IsEnabled && !IsStopped && !IsZoomingOut) {
            MoveImpl(position, UseSensitiveAreaRect);
        }
    }

    public void Zoom(Vector2 pos1, Vector2 pos2) {
        if (IsEnabled && !IsStopped) {
            ZoomImpl(pos1, pos2);
        }
    }

    public void ResetMove(Vector2 position) {
        // OnStopMove fires only if a drag was under way, but the state and the last position are
        // reset either way.
        if (isMoveStarted || IsMoving) {
            if (OnStopMove != null) {
                OnStopMove(position);
            }
        }
        isMoveStarted = false;
        IsMoving = false;
        lastMovePosition = position;
    }

    public void ResetZoom() {
        zoomStartDistance = 0f;
        IsZooming = false;
    }

    /// <summary>
    /// Zooms back to 100 percent, then raises ZoomOutFinishedFunction; returns the seconds it takes
    /// </summary>
    public float ZoomOut() {
        // Any drag ends and any pinch is dropped first, so the animation alone drives the zoom.
        ResetMove(Vector2.zero);
        zoomStartDistance = 0f;
        // Already at 100 or below: the finish event fires within this call and the method returns
        // 0.
        if (!IsZoom) {
            IsZoomingOut = false;
            RaiseZoomOutFinished();
            return 0f;
        }
        zoomOutFrom = CurrentZoom;
        zoomOutElapsed = 0f;
        // The duration scales with the distance from 100 over the whole range. For example, a zoom
        // of 150 with maxZoom 200 gives 1 * 50 / 100 = 0.5 s. A maxZoom of 100 or less uses the
        // full second.
        zoomOutDuration = maxZoom > 100f ? ZoomOutTime * Mathf.Clamp01((CurrentZoom - 100f) / (maxZoom - 100f)) : ZoomOutTime;
        IsZoomingOut = true;
        return zoomOutDuration;
    }

    /// <summary>
    /// Screen offset that brings the object into the sensitive area (zero when it is inside)
    /// </summary>
    public Vector2 HowMuchMoveToHint(GameObject obj) {
        // The object's pivot projected to the screen; clamping it into the area and subtracting
        // gives the offset. For example, screen x 50 with the area starting at 88 gives an x
        // offset of 38.
        Vector2 point = camera.WorldToScreenPoint(obj.transform.position);
        Rect area = SensitiveAreaRect;
        Vector2 inside = new Vector2(Mathf.Clamp(point.x, area.xMin, area.xMax), Mathf.Clamp(point.y, area.yMin, area.yMax));
        return inside - point;
    }

    public void EnableWork() {
        IsEnabled = true;
    }

    protected void RaiseZoomEvent(float current, float min, float max) {
        if (OnZoom != null) {
            OnZoom(current, min, max);
        }
    }

    protected void RaiseStartMoveEvent(Vector2 position) {
        if (OnStartMove != null) {
            OnStartMove(position);
        }
    }

    private void RaiseZoomOutFinished() {
        if (ZoomOutFinishedFunction != null) {
            ZoomOutFinishedFunction();
        }
    }
}
