/*
 * Turns Unity touches into messages sent to the objects under each finger and into touch start and
 * end events, and also drives the registered CameraZoomer objects for one-finger panning and
 * two-finger pinch zoom. On each Update, every touch is shifted by its finger's TouchSettings
 * offset and cast into the scene cameras in order. Per finger, the code tracks which object the
 * finger is over and which it pressed, and sends OnMouse...FromIM messages as these change. The
 * finger maps and their matching sets are read by the query methods and cleared together by the
 * reset methods. Object handling runs before ProcessZoom, because ProcessZoom reads the cameras
 * hit in that frame. While a zoom or pan is already active, object messages are skipped unless
 * BlockFullProcessing is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InputManager : GlobalManager
{
    public event OnTouchStartedDelegate OnTouchStarted;

    public event OnTouchEndedDelegate OnTouchEnded;

    /// <summary>
    /// Only suppresses the Move calls that one-finger panning makes in ProcessZoom; pinch zoom
    /// still runs.
    /// </summary>
    public bool BlockMovingZoomEvents
    {
        get { return blockMovingZoomEvents; }
        set { blockMovingZoomEvents = value; }
    }

    /// <summary>
    /// When true, Update runs full object processing even while a zoom or pan is active, instead of
    /// taking the zoom-only branch.
    /// </summary>
    public bool BlockFullProcessing
    {
        get { return blockFullProcessing; }
        set { blockFullProcessing = value; }
    }

    /// <summary>
    /// When true, Update still checks the back key and the keep-screen timer but skips all touch
    /// and zoom handling.
    /// </summary>
    public bool BlockInputManager
    {
        get { return blockInputManager; }
        set
        {
            // Tracking is cleared only on a change from false to true, and no exit or up messages
            // are sent to the dropped objects.
            if (blockInputManager != value && value)
            {
                ResetPressedAndOveredObjects();
            }
            blockInputManager = value;
        }
    }

    /// <summary>
    /// The finger being handled inside the Update loop; it is set back to -1 once every touch has
    /// been handled.
    /// </summary>
    protected static int CurrentFingerID = -1;

    protected bool PRESSED_FALSE;

    protected bool PRESSED_TRUE = true;

    /// <summary>
    /// Radius in screen pixels: it sets the ring of extra rays for perspective cameras and,
    /// converted to world units, the sphere radius for orthographic ones.
    /// </summary>
    protected float TouchRadius = 10f;

    protected bool blockFullProcessing;

    protected bool blockInputManager;

    protected bool blockMovingZoomEvents;

    /// <summary>
    /// Set when any touch this frame hits a non-background object; cleared only at the end of
    /// Update.
    /// </summary>
    protected bool isHittedAnything;

    /// <summary>
    /// Set by a non-background hit so that the camera loop stops at that camera; it is cleared just
    /// before the break.
    /// </summary>
    protected bool isHittedFirst;

    /// <summary>
    /// Each set holds the objects that are values in the matching finger map. An object already in
    /// a set is not added again for a second finger, so at most one finger claims an object.
    /// </summary>
    protected HashSet<GameObject> pressedObjectsSet = new HashSet<GameObject>();

    protected HashSet<GameObject> overedObjectsSet = new HashSet<GameObject>();

    protected Dictionary<int, GameObject> pressedObject = new Dictionary<int, GameObject>(); // key is fingerID, value is object, that was pressed

    protected Dictionary<int, GameObject> overedObject = new Dictionary<int, GameObject>(); // key is fingerID, value is object, that was overed

    /// <summary>
    /// Per-finger offset and component filter. An entry stays until its finger ends or is canceled.
    /// </summary>
    [NonSerialized]
    public Dictionary<int, TouchSettings> touchesSettings = new Dictionary<int, TouchSettings>();

    /// <summary>
    /// Eight screen-space offsets tried around the touch point when the centre ray of a perspective
    /// camera misses.
    /// </summary>
    protected Vector2[] TouchDelta;

    [NonSerialized]
    public List<CameraZoomer> zoomObjects = new List<CameraZoomer>();

    // key is fingerID, value is camera, that was hit
    protected Dictionary<int, Camera> currentTouchHitCamera = new Dictionary<int, Camera>();

    /// <summary>
    /// Shared scratch fields written by the raycast helpers; they are valid only right after a
    /// call.
    /// </summary>
    private RaycastHit hit = new RaycastHit();

    private GameObject HitObject;

    private void Awake()
    {
        // LevelsManager.OnLevelLoaded is static and is unsubscribed in OnDestroy.
        LevelsManager.OnLevelLoaded += OnLevelLoaded;
        // The four axis offsets plus four diagonals. Since 0.707 is about 1/sqrt(2), each diagonal
        // also lies about 10 pixels from the centre, for example (7.07, 7.07).
        TouchDelta = new[] { new Vector2(TouchRadius, 0f), new Vector2(0f, TouchRadius),
            new Vector2(-TouchRadius, 0f), new Vector2(0f, -TouchRadius),
            new Vector2(0.707f * TouchRadius, 0.707f * TouchRadius), new Vector2(-0.707f * TouchRadius, 0.707f * TouchRadius),
            new Vector2(-0.707f * TouchRadius, -0.707f * TouchRadius), new Vector2(0.707f * TouchRadius, -0.707f * TouchRadius) };
    }

    /// <summary>
    /// The check runs before the BlockInputManager test in Update, so Escape is still handled while
    /// input is blocked.
    /// </summary>
    protected void CheckBackButton()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BackButtonController.Instance.BackButtonPressed();
        }
    }

    /// <summary>
    /// Looks for a touch whose finger is over the object first, then for one whose finger pressed
    /// it. It uses raw touch positions without the TouchSettings offset. It falls back to the mouse
    /// position when the object is not tracked or there are no touches.
    /// </summary>
    public Vector2 GetMousePosition(GameObject obj)
    {
        if (overedObjectsSet.Contains(obj))
        {
            for (int l = 0; l < Input.touchCount; l++)
            {
                if (overedObject.ContainsKey(Input.GetTouch(l).fingerId))
                {
                    if (overedObject[Input.GetTouch(l).fingerId] == obj)
                    {
                        return Input.GetTouch(l).position;
                    }
                }
            }
        }
        if (pressedObjectsSet.Contains(obj))
        {
            for (int l = 0; l < Input.touchCount; l++)
            {
                if (pressedObject.ContainsKey(Input.GetTouch(l).fingerId))
                {
                    if (pressedObject[Input.GetTouch(l).fingerId] == obj)
                    {
                        return Input.GetTouch(l).position;
                    }
                }
            }
        }
        return Input.mousePosition;
    }

    /// <summary>
    /// Uses the same lookup order as GetMousePosition but returns the finger id, or -1 when no
    /// current touch is tracked on the object.
    /// </summary>
    public int GetObjectFingerID(GameObject obj)
    {
        if (overedObjectsSet.Contains(obj))
        {
            for (int l = 0; l < Input.touchCount; l++)
            {
                if (overedObject.ContainsKey(Input.GetTouch(l).fingerId))
                {
                    if (overedObject[Input.GetTouch(l).fingerId] == obj)
                    {
                        return Input.GetTouch(l).fingerId;
                    }
                }
            }
        }
        if (pressedObjectsSet.Contains(obj))
        {
            for (int l = 0; l < Input.touchCount; l++)
            {
                if (pressedObject.ContainsKey(Input.GetTouch(l).fingerId))
                {
                    if (pressedObject[Input.GetTouch(l).fingerId] == obj)
                    {
                        return Input.GetTouch(l).fingerId;
                    }
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the raw touch position, or the mouse position when no current touch has that finger
    /// id, for example when fingerID is -1.
    /// </summary>
    public Vector2 GetFingerPosition(int fingerID)
    {
        for (int l = 0; l < Input.touchCount; l++)
        {
            if (Input.GetTouch(l).fingerId == fingerID)
            {
                return Input.GetTouch(l).position;
            }
        }
        return Input.mousePosition;
    }

    /// <summary>
    /// Matches the point that Update raycasts from: the touch position plus the finger's
    /// TouchSettings offset, when one is set.
    /// </summary>
    public Vector2 GetModifiedFingerPosition(int fingerID)
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (Input.GetTouch(i).fingerId == fingerID)
            {
                if (touchesSettings.ContainsKey(fingerID))
                {
                    return Input.GetTouch(i).position + touchesSettings[fingerID].offset;
                }
                else
                {
                    return Input.GetTouch(i).position;
                }
            }
        }
        return Input.mousePosition;
    }

    /// <summary>
    /// Registration ignores duplicates, so each zoomer is driven once per frame.
    /// </summary>
    public void ZoomObjectRegistration(CameraZoomer cz)
    {
        if (!ZoomObjectIsContains(cz))
        {
            zoomObjects.Add(cz);
        }
    }

    public void ZoomObjectRemove(CameraZoomer cz)
    {
        if (ZoomObjectIsContains(cz))
        {
            zoomObjects.Remove(cz);
        }
    }

    public bool ZoomObjectIsContains(CameraZoomer cz)
    {
        return zoomObjects.Contains(cz);
    }

    /// <summary>
    /// Drops zoomers that Unity has destroyed, since they compare equal to null. The index only
    /// advances when nothing is removed, so neighbours are not skipped. For example [A, null, null,
    /// B]: index 1 is removed twice, leaving [A, B].
    /// </summary>
    protected void CleanupZoomers()
    {
        int l = 0;
        while (l < zoomObjects.Count)
        {
            if (zoomObjects[l] == null)
            {
                zoomObjects.RemoveAt(l);
            }
            else
            {
                l++;
            }
        }
    }

    public void ResetMoveOfZoom(Vector2 pos)
    {
        for (int j = 0; j < zoomObjects.Count; j++)
        {
            zoomObjects[j].ResetMove(pos);
        }
    }

    public void ResetZoom()
    {
        for (int k = 0; k < zoomObjects.Count; k++)
        {
            zoomObjects[k].ResetZoom();
        }
    }

    /// <summary>
    /// Clears all four structures without sending exit or up messages; callers that need the
    /// messages, as in Update, send them first.
    /// </summary>
    public void ResetPressedAndOveredObjects()
    {
        overedObject.Clear();
        overedObjectsSet.Clear();
        pressedObject.Clear();
        pressedObjectsSet.Clear();
    }

    public void RaiseOnTouchStarted(int fingerID, Vector2 position, GameObject startedObject)
    {
        if (OnTouchStarted != null)
        {
            OnTouchStarted(fingerID, position, startedObject);
        }
    }

    public void RaiseOnTouchEnded(int fingerID, Vector2 position, GameObject lastObject)
    {
        if (OnTouchEnded != null)
        {
            OnTouchEnded(fingerID, position, lastObject);
        }
    }

    /// <summary>
    /// The keep-screen timer is reset before the block check, so touches keep the screen awake even
    /// while input is blocked.
    /// </summary>
    private void Update()
    {
        CheckBackButton();
        if (Input.touchCount > 0)
        {
            GlobalsBridge.ResetKeepScreenTimer();
        }
        if (BlockInputManager)
        {
            return;
        }
        if (Input.touchCount > 0)
        {
            // In this zoom-only branch no object gets messages. Cameras are recorded for
            // ProcessZoom, and ended touches still raise OnTouchEnded with a null object.
            bool oldModeUsed = BlockFullProcessing;
            if ((IsZooming() || IsMovingDuringZoom()) && !oldModeUsed)
            {
                for (var q = 0; q < Input.touchCount; q++)
                {
                    Touch touch = Input.GetTouch(q);
                    CurrentFingerID = touch.fingerId;
                    TouchSettings settings = null;
                    if (touchesSettings.ContainsKey(CurrentFingerID))
                    {
                        settings = touchesSettings[CurrentFingerID];
                    }
                    Vector2 centerPosition = touch.position;
                    if (settings != null)
                    {
                        centerPosition += settings.offset;
                    }
                    foreach (Camera eventCamera in GlobalsBridge.Instance.WindowsManager.sceneCameras)
                    {
                        // Null cameras and cameras with an empty culling mask are skipped.
                        if (eventCamera == null || (eventCamera != null && eventCamera.cullingMask == 0))
                        {
                            continue;
                        }
                        if (RaysCastObject(eventCamera, centerPosition, out HitObject))
                        {
                            // With a filter set, a hit object lacking that component is ignored
                            // and the next camera is tried.
                            if (settings != null)
                                if (settings.filter != null)
                                    if (HitObject.GetComponent(settings.filter) == null)
                                    {
                                        continue;
                                    }

                            // A background-tagged hit does not claim the camera, so a camera
                            // further in the list can still be found for this finger.
                            if (HitObject.tag != "HOBackgroundObject")
                            {
                                currentTouchHitCamera.Add(CurrentFingerID, eventCamera);
                                break;
                            }
                        }
                    }
                    if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                    {
                        if (touchesSettings.ContainsKey(CurrentFingerID))
                        {
                            touchesSettings.Remove(CurrentFingerID);
                        }
                    }
                    if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                    {
                        RaiseOnTouchEnded(CurrentFingerID, centerPosition, null);
                    }
                }
                // Returns without the zoom-start release at the end of Update, since a zoom was
                // already in progress.
                ProcessZoom();
                currentTouchHitCamera.Clear();
                return;
            }
            for (int l = 0; l < Input.touchCount; l++)
            {
                Touch touch = Input.GetTouch(l);
                CurrentFingerID = touch.fingerId;
                TouchSettings settings = null;
                if (touchesSettings.ContainsKey(CurrentFingerID))
                {
                    settings = touchesSettings[CurrentFingerID];
                }
                // Entries whose object was destroyed compare equal to null and are dropped, so no
                // message is sent to them.
                if (overedObject.ContainsKey(CurrentFingerID) && overedObject[CurrentFingerID] == null)
                {
                    overedObject.Remove(CurrentFingerID);
                }
                if (pressedObject.ContainsKey(CurrentFingerID) && pressedObject[CurrentFingerID] == null)
                {
                    pressedObject.Remove(CurrentFingerID);
                }
                Vector2 centerPosition = touch.position;
                if (settings != null)
                {
                    centerPosition += settings.offset;
                }
                GameObject newPressed = null;
                // Cameras are tried in list order, and the first non-background hit ends the
                // search through isHittedFirst. Background hits still get messages but let the
                // loop go on.
                foreach (Camera eventCamera in GlobalsBridge.Instance.WindowsManager.sceneCameras)
                {
                    if (eventCamera == null || (eventCamera != null && eventCamera.cullingMask == 0))
                    {
                        continue;
                    }
                    if (RaysCastObject(eventCamera, centerPosition, out HitObject))
                    {
                        if (settings != null)
                            if (settings.filter != null)
                                if (HitObject.GetComponent(settings.filter) == null)
                                {
                                    continue;
                                }
                        if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                        {
                            // The finger slid onto a different object: the old one gets an exit
                            // and leaves both structures before the new one can enter.
                            if (overedObject.ContainsKey(CurrentFingerID) && overedObject[CurrentFingerID] != HitObject)
                            {
                                overedObject[CurrentFingerID].SendMessage("OnMouseExitFromIM", SendMessageOptions.DontRequireReceiver);
                                overedObjectsSet.Remove(overedObject[CurrentFingerID]);
                                overedObject.Remove(CurrentFingerID);
                            }
                            // If another finger already over this object, no enter is sent and
                            // this finger gets no overed entry.
                            if (!overedObjectsSet.Contains(HitObject))
                            {
                                HitObject.SendMessage("OnMouseEnterFromIM", SendMessageOptions.DontRequireReceiver);
                                overedObjectsSet.Add(HitObject);
                                overedObject.Add(CurrentFingerID, HitObject);
                            }
                        }
                        // Press tracking starts only on Began, so a finger that slides onto an
                        // object never presses it.
                        if (touch.phase == TouchPhase.Began)
                        {
                            if (pressedObject.ContainsKey(CurrentFingerID) && pressedObject[CurrentFingerID] != HitObject)
                            {
                                pressedObject[CurrentFingerID].SendMessage("OnMouseUpFromIM", SendMessageOptions.DontRequireReceiver);
                                pressedObjectsSet.Remove(pressedObject[CurrentFingerID]);
                                pressedObject.Remove(CurrentFingerID);
                            }
                            if (!pressedObjectsSet.Contains(HitObject))
                            {
                                HitObject.SendMessage("OnMouseDownFromIM", SendMessageOptions.DontRequireReceiver);
                                pressedObjectsSet.Add(HitObject);
                                pressedObject.Add(CurrentFingerID, HitObject);
                                newPressed = HitObject;
                            }
                        }
                        if (touch.phase == TouchPhase.Moved)
                        {
                            if (overedObject.ContainsKey(CurrentFingerID) && overedObject[CurrentFingerID] == HitObject)
                            {
                                overedObject[CurrentFingerID].SendMessage("OnMouseOverFromIM", SendMessageOptions.DontRequireReceiver);
                            }
                        }

                        // On a lift over the object this finger pressed, OnMouseUpAsButtonFromIM
                        // is sent first. The exit and the OnMouseUpFromIM follow further down in
                        // this iteration.
                        if (touch.phase == TouchPhase.Ended)
                        {
                            if (pressedObject.ContainsKey(CurrentFingerID) && pressedObject[CurrentFingerID] == HitObject)
                            {
                                HitObject.SendMessage("OnMouseUpAsButtonFromIM", SendMessageOptions.DontRequireReceiver);
                            }
                        }
                        if (HitObject.tag != "HOBackgroundObject")
                        {
                            isHittedFirst = true;
                            isHittedAnything = true;
                            currentTouchHitCamera.Add(CurrentFingerID, eventCamera);
                        }
                    }
                    if (isHittedFirst)
                    {
                        isHittedFirst = false;
                        break;
                    }
                }
                // lastObject receives the overed object removed this frame, so OnTouchEnded can
                // report it; otherwise it stays null.
                GameObject lastObject = null;
                if (overedObject.ContainsKey(CurrentFingerID))
                {
                    GameObject overedObj = overedObject[CurrentFingerID];
                    // The exit is sent when a moving touch hit nothing but background, when the
                    // touch ends or is canceled, or when the object was deactivated or its
                    // collider disabled.
                    if ((touch.phase == TouchPhase.Moved && !isHittedAnything) ||
                        touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled || !overedObj.activeInHierarchy || (overedObj.collider != null && !overedObj.collider.enabled))
                    {
                        overedObj.SendMessage("OnMouseExitFromIM", SendMessageOptions.DontRequireReceiver);
                        lastObject = overedObj;
                        overedObjectsSet.Remove(overedObj);
                        overedObject.Remove(CurrentFingerID);
                    }
                }
                if (pressedObject.ContainsKey(CurrentFingerID))
                {
                    GameObject pressedObj = pressedObject[CurrentFingerID];
                    // A pressed object that becomes inactive or loses its enabled collider is
                    // dropped without an up message.
                    if (!pressedObj.activeInHierarchy || (pressedObj.collider != null && !pressedObj.collider.enabled))
                    {
                        pressedObjectsSet.Remove(pressedObj);
                        pressedObject.Remove(CurrentFingerID);
                    }
                    else
                    {
                        // Hold and drag are sent to the pressed object wherever the finger now is,
                        // even off the object.
                        if (touch.phase == TouchPhase.Stationary)
                        {
                            pressedObj.SendMessage("OnMouseHoldFromIM", SendMessageOptions.DontRequireReceiver);
                        }
                        if (touch.phase == TouchPhase.Moved)
                        {
                            pressedObj.SendMessage("OnMouseDragFromIM", SendMessageOptions.DontRequireReceiver);
                        }
                        if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                        {
                            pressedObj.SendMessage("OnMouseUpFromIM", SendMessageOptions.DontRequireReceiver);
                            pressedObjectsSet.Remove(pressedObj);
                            pressedObject.Remove(CurrentFingerID);
                        }
                    }
                }
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    if (touchesSettings.ContainsKey(CurrentFingerID))
                    {
                        touchesSettings.Remove(CurrentFingerID);
                    }
                }
                // newPressed is null unless this touch newly pressed an object this frame, for
                // example when it hit nothing or the object was already pressed by another finger.
                if (touch.phase == TouchPhase.Began)
                {
                    RaiseOnTouchStarted(CurrentFingerID, centerPosition, newPressed);
                }
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    RaiseOnTouchEnded(CurrentFingerID, centerPosition, lastObject);
                }
            }
            CurrentFingerID = -1;
            // Comparing the state before and after ProcessZoom finds the frame in which a zoom or
            // pan starts.
            bool wasZooming = IsZooming() || IsMovingDuringZoom();
            ProcessZoom();
            bool nowZooming = IsZooming() || IsMovingDuringZoom();
            if (!wasZooming && nowZooming)
            {
                // Release must read pressedObjectsSet and currentTouchHitCamera before the reset
                // and the clear below. After the reset, no later up-as-button, drag or hold
                // reaches the objects that were pressed.
                ReleasePressedObjects();
                ResetPressedAndOveredObjects();
            }
            isHittedAnything = false;
            currentTouchHitCamera.Clear();
        }
    }

    /// <summary>
    /// True when any registered zoomer reports zooming; a destroyed zoomer left in the list before
    /// CleanupZoomers runs would fail here.
    /// </summary>
    public bool IsZooming()
    {
        for (int j = 0; j < zoomObjects.Count; j++)
        {
            if (zoomObjects[j].IsZooming)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsMovingDuringZoom()
    {
        for (int j = 0; j < zoomObjects.Count; j++)
        {
            if (zoomObjects[j].IsMoving)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Sends an up message only to pressed objects whose containing camera no finger hit this
    /// frame. Objects under a camera the fingers are touching get no message here, but they are
    /// still dropped by the reset that follows.
    /// </summary>
    protected void ReleasePressedObjects()
    {
        foreach (GameObject obj in pressedObjectsSet)
        {
            Camera camWhereHit = WindowsManager.GetCameraThatContainsObject(obj);
            if (!currentTouchHitCamera.ContainsValue(camWhereHit))
            {
                obj.SendMessage("OnMouseUpFromIM", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Only exactly one or two touches reach zoomers. With three or more, nothing is moved or
    /// zoomed this frame.
    /// </summary>
    protected void ProcessZoom()
    {
        if (zoomObjects.Count > 0)
        {
            if (Input.touchCount == 1)
            {
                // A finger that hit a camera without a CameraZoomer cancels panning. A finger with
                // no recorded camera, one that hit only background or nothing, still pans.
                if (currentTouchHitCamera.ContainsKey(Input.GetTouch(0).fingerId))
                {
                    if (currentTouchHitCamera[Input.GetTouch(0).fingerId].GetComponent<CameraZoomer>() == null)
                    {
                        ResetMoveOfZoom(Input.GetTouch(0).position);
                        return;
                    }
                }
                if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(0).phase == TouchPhase.Stationary)
                {
                    if (!BlockMovingZoomEvents)
                    {
                        for (int j = 0; j < zoomObjects.Count; j++)
                        {
                            zoomObjects[j].Move(Input.GetTouch(0).position, true);
                        }
                    }
                }
                if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
                {
                    ResetMoveOfZoom(Input.GetTouch(0).position);
                }

                // A single finger cannot pinch, so any zoom left over from two fingers is ended.
                for (int k = 0; k < zoomObjects.Count; k++)
                {
                    if (zoomObjects[k].IsZooming)
                    {
                        zoomObjects[k].ResetZoom();
                    }
                }
            }
            if (Input.touchCount == 2)
            {
                // && binds tighter than ||, so either finger hitting a camera without a
                // CameraZoomer cancels both panning and zooming.
                if (currentTouchHitCamera.ContainsKey(Input.GetTouch(0).fingerId) && currentTouchHitCamera[Input.GetTouch(0).fingerId].GetComponent<CameraZoomer>() == null ||
                    currentTouchHitCamera.ContainsKey(Input.GetTouch(1).fingerId) && currentTouchHitCamera[Input.GetTouch(1).fingerId].GetComponent<CameraZoomer>() == null)
                {
                    ResetMoveOfZoom(Input.GetTouch(0).position);
                    ResetZoom();
                    return;
                }
                for (int j = 0; j < zoomObjects.Count; j++)
                {
                    // When one finger has just landed, the pan anchor is set to the other finger,
                    // which was already down.
                    if (Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        zoomObjects[j].ResetMove(Input.GetTouch(1).position);
                    }
                    if (Input.GetTouch(1).phase == TouchPhase.Began)
                    {
                        zoomObjects[j].ResetMove(Input.GetTouch(0).position);
                    }
                    if (zoomObjects[j].IsEnabled)
                    {
                        if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved ||
                            Input.GetTouch(0).phase == TouchPhase.Stationary || Input.GetTouch(1).phase == TouchPhase.Stationary)
                        {
                            zoomObjects[j].Zoom(Input.GetTouch(0).position, Input.GetTouch(1).position);
                        }
                        // moveEnd counts the fingers lifted or canceled this frame. Any lift ends
                        // the zoom, and exactly one lift marks the zoomer as moving, so the
                        // remaining finger goes on panning in the zoom-only branch of Update.
                        int moveEnd = 0;
                        if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
                        {
                            moveEnd++;
                        }
                        if (Input.GetTouch(1).phase == TouchPhase.Ended || Input.GetTouch(1).phase == TouchPhase.Canceled)
                        {
                            moveEnd++;
                        }
                        if (moveEnd > 0)
                        {
                            zoomObjects[j].ResetZoom();
                        }
                        if (moveEnd == 1)
                        {
                            zoomObjects[j].IsMoving = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the same camera order and casting as Update, but with no offset, no filter, no
    /// background-tag check and no messages. The first hit is returned, even a background object.
    /// </summary>
    public GameObject SimulateTouch(Vector2 position)
    {
        foreach (Camera eventCamera in GlobalsBridge.Instance.WindowsManager.sceneCameras)
        {
            if (eventCamera == null || (eventCamera != null && eventCamera.cullingMask == 0))
            {
                continue;
            }
            if (RaysCastObject(eventCamera, position, out HitObject))
            {
                return HitObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Tracking is cleared without messages, because objects from the previous level may be gone,
    /// and destroyed zoomers are removed.
    /// </summary>
    private void OnLevelLoaded(LevelsManager.Level loadedLevel)
    {
        ResetPressedAndOveredObjects();
        CleanupZoomers();      
    }

    private bool RaysCastObject(Camera rayCamera, Vector2 centerPosition, out GameObject HitGameObject)
    {
        if (rayCamera.isOrthoGraphic)
        {
            return RaysCastObjectOrtho(rayCamera, centerPosition, out HitGameObject);
        }
        else
        {
            return RaysCastObjectPersp(rayCamera, centerPosition, out HitGameObject);
        }
    }

    /// <summary>
    /// Casts the centre ray first, then the eight TouchDelta rays in array order. The first ray
    /// that hits decides the object, not the nearest of all the rays.
    /// </summary>
    private bool RaysCastObjectPersp(Camera rayCamera, Vector2 centerPosition, out GameObject HitGameObject)
    {
        Ray ray = rayCamera.ScreenPointToRay(centerPosition);
        float distance = rayCamera.farClipPlane;
        HitGameObject = null;
        if (Physics.Raycast(ray, out hit, distance))
        {
            HitGameObject = hit.transform.gameObject;
            return true;

        }
        for (int i = 0; i < TouchDelta.Length; i++)
        {
            ray = rayCamera.ScreenPointToRay(centerPosition + TouchDelta[i]);
            if (Physics.Raycast(ray, out hit, distance))
            {
                HitGameObject = hit.transform.gameObject;
                return true;
            }
        }
        return false;
    }

    private bool RaysCastObjectOrtho(Camera rayCamera, Vector2 centerPosition, out GameObject HitGameObject)
    {
        // The depth passed is the camera's z plus half its far clip plane.
        float radiusInUnits = CMHelper.returnUnitsFromPixelsInDepth(rayCamera, TouchRadius, rayCamera.transform.position.z + rayCamera.farClipPlane / 2);
        Vector3 origin = rayCamera.ScreenToWorldPoint(new Vector3(centerPosition.x, centerPosition.y, 0));
        // The origin is pulled back by one radius along -z before casting along world +z.
        origin = origin + new Vector3(0, 0, -radiusInUnits);
        float distance = rayCamera.farClipPlane;
        HitGameObject = null;
        if (Physics.SphereCast(origin, radiusInUnits, new Vector3(0, 0, 1), out hit, distance))
        {
            HitGameObject = hit.transform.gameObject;

            // For objects tagged HOObject, every object along the sphere path is collected, and
            // the one whose centre projects closest to the touch replaces the first hit. This
            // works whatever the tag of the replacement.
            if (HitGameObject.tag == "HOObject")
            {
                HitGameObject = ProcessRayAllOrtho(HitGameObject, rayCamera, origin, radiusInUnits, distance, centerPosition);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// The raycast form of the closest-to-touch choice: it falls back to defaultObj when the ray
    /// hits nothing.
    /// </summary>
    private GameObject ProcessRayAll(GameObject defaultObj, Camera rayCamera, Ray ray, float distance, Vector2 centerPosition)
    {
        var hitted = Physics.RaycastAll(ray, distance);
        GameObject closestObj = findClosestObject(rayCamera, hitted, centerPosition);
        if (closestObj != null)
        {
            return closestObj;
        }
        return defaultObj;
    }

    private GameObject ProcessRayAllOrtho(GameObject defaultObj, Camera rayCamera, Vector3 origin, float radius, float distance, Vector2 centerPosition)
    {
        var hitted = Physics.SphereCastAll(origin, radius, new Vector3(0, 0, 1), distance);
        GameObject closestObj = findClosestObject(rayCamera, hitted, centerPosition);
        if (closestObj != null)
        {
            return closestObj;
        }
        return defaultObj;
    }

    /// <summary>
    /// Compares the screen positions of the hit transforms' pivots, not the hit points. For
    /// example, with a touch at (100,100), pivots at (103,104) and (110,100) lie 5 and 10 pixels
    /// away, so the first wins. Ties keep the earlier hit, and an empty array returns null.
    /// </summary>
    private GameObject findClosestObject(Camera rayCamera, RaycastHit[] hitted, Vector2 centerPosition)
    {
        float minDistance = float.MaxValue;
        int nearestIndex = -1;
        for (int i = 0; i < hitted.Length; i++)
        {
            Vector2 centerObjPosition = rayCamera.WorldToScreenPoint(hitted[i].transform.position);
            float dist = (centerObjPosition - centerPosition).magnitude;
            if (dist < minDistance)
            {
                minDistance = dist;
                nearestIndex = i;
            }
        }
        if (nearestIndex != -1)
        {
            return hitted[nearestIndex].transform.gameObject;
        }
        return null;
    }

    private void OnDestroy()
    {
        // Without this, the static LevelsManager event would keep a reference to this destroyed
        // manager and still invoke OnLevelLoaded.
        LevelsManager.OnLevelLoaded -= OnLevelLoaded;
    }

    public delegate void OnTouchStartedDelegate(int fingerID, Vector2 position, GameObject startedObject);

    public delegate void OnTouchEndedDelegate(int fingerID, Vector2 position, GameObject lastObject);

    /// <summary>
    /// Per-finger input options. The offset shifts the point used for raycasts and events, and
    /// filter, when not null, limits hits in Update to objects that have that component.
    /// </summary>
    public class TouchSettings
    {
        public Type filter;

        public Vector2 offset = Vector2.zero;

        public TouchSettings(Vector2 touchOffset, Type objectsFilter)
        {
            offset = touchOffset;
            filter = objectsFilter;
        }
    }
}
