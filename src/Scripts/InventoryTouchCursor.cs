/*
 * Drives a touch-held inventory cursor. The held item follows the finger at an offset that is
 * registered with InputManager for that finger, and when the camera zoom is past 100, screen-edge
 * strips stop outward motion and scroll the camera instead. Start computes the offset, builds the
 * four strips, sets InputManager's blocking flags and subscribes to touch ends; DeInit returns the
 * item and undoes those flags. A circle sprite pulses through iTween while the type is Gears and
 * fades otherwise. Ending the touch in any other type plays a wrong-use effect that sends the item
 * back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InventoryTouchCursor : InventoryCursor
{
    public tk2dSprite wrongAppliance;

    public tk2dSprite circle;

    /// <summary>
    /// Pixel offset from the finger to the held item, already multiplied by the retina scale; it is
    /// what gets stored in InputManager.touchesSettings for fingerID.
    /// </summary>
    protected Vector2 touchOffset = Vector2.zero;

    /// <summary>
    /// Offset captured at Start; ResetOffset restores touchOffset to it after edge scrolling has
    /// replaced it.
    /// </summary>
    protected Vector2 oldTouchOffset = Vector2.zero;

    [HideInInspector]
    public List<Rect> MOVE_AREAS = new List<Rect>();

    [HideInInspector]
    public Rect MOVE_AREA_TOP;

    [HideInInspector]
    public Rect MOVE_AREA_BOTTOM;

    [HideInInspector]
    public Rect MOVE_AREA_RIGHT;

    [HideInInspector]
    public Rect MOVE_AREA_LEFT;

    /// <summary>
    /// Accumulated camera scroll in screen pixels while the item presses against an edge; any
    /// non-zero value is handed to CameraZoomer and cleared through ResetMove once no strip is hit.
    /// </summary>
    protected Vector3 movePosition = Vector3.zero;

    /// <summary>
    /// True only while the simulated tap in ChangeType is being sent, so a nested ChangeType call
    /// made during that tap starts the wrong-use effect instead of simulating another tap.
    /// </summary>
    private bool changingType;

    /// <summary>
    /// Set when the wrong-use effect starts and never cleared, so the effect runs at most once per
    /// cursor.
    /// </summary>
    private Coroutine wrongCoroutine;

    /// <summary>
    /// Circle alpha seen by the previous OnUpdate, used to tell whether the pulse is rising or
    /// falling.
    /// </summary>
    private float tmpa;

    protected override void Awake()
    {
        base.Awake();
        // Both sprites are drawn through the cursor camera; the wrong mark stays hidden until
        // StartWrong.
        this.wrongAppliance.viewCamera = this.myCamera;
        this.wrongAppliance.gameObject.SetActive(false);
        this.circle.viewCamera = this.myCamera;
    }

    protected override void Start()
    {
        // DeInit clears this flag and the zoom block set further down.
        GlobalsBridge.Instance.InputManager.BlockFullProcessing = true;
        base.Start();
        // Converts the held item's local x and y from world units at the cursor's depth into
        // pixels, then multiplies by the retina scale; a scale of 2 doubles the offset.
        this.touchOffset = CMHelper.returnSizeInPixelsFromUnitsInDepth(this.myCamera, this.activeObject.transform.localPosition.x, this.activeObject.transform.localPosition.y, this.trans.position.z) * Platformer.CurRetinaScale;
        // Only a finger id other than -1 gets an offset entry.
        if (this.fingerID != -1)
        {
            GlobalsBridge.Instance.InputManager.touchesSettings.Add(this.fingerID, new InputManager.TouchSettings(this.touchOffset, null));
        }
        this.oldTouchOffset = this.touchOffset;
        // The circle starts transparent at half scale; the pulse raises alpha and OnUpdate grows
        // the scale from there.
        this.circle.color = new Color(1f, 1f, 1f, 0f);
        this.circle.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
        this.circle.MakePixelPerfect();
        // Fake inventory entries get no tooltip.
        if (ToolTip.Instance != null && this.inventoryInfo != null && !this.inventoryInfo.isFake)
        {
            ToolTip.Instance.MakeToolTip(this.inventoryInfo.info.GetToolTipName(), this.activeObject);
            ToolTip.Instance.PositionTooltip(this.activeObject.transform.position, this.activeObject.Sprite().GetUntrimmedBounds());
        }
        // Clearing first makes the Count check below always pass, so the strips are rebuilt on
        // every Start.
        this.MOVE_AREAS.Clear();
        if (this.MOVE_AREAS.Count == 0)
        {
            tk2dSprite component = this.activeObject.Sprite();
            // Half the item sprite's size in world units, turned into pixels and scaled by
            // Screen.height over the collection's target height; a 1536-pixel-tall screen with
            // halfTargetHeight 384 gives a factor of 2.
            Vector2 vector = this.activeObject.Sprite().GetBounds().size * 0.5f;
            float num = (float)((float)Screen.height / (component.Collection.halfTargetHeight * 2f));
            Vector2 v = num * CMHelper.returnSizeInPixelsFromUnitsInDepth(this.myCamera, vector.x, vector.y, 1f);
            Rect sensitiveAreaRect = CameraZoomer.instance.SensitiveAreaRect;
            // The top strip spans the sensitive area's width and is half an item tall at the top
            // of the screen; the left and right strips are half an item wide and a full screen
            // high.
            this.MOVE_AREA_TOP = new Rect(sensitiveAreaRect.xMin, (float)Screen.height - v.y, sensitiveAreaRect.width, v.y);
            this.MOVE_AREAS.Add(this.MOVE_AREA_TOP);
            // The bottom strip's height is 1.2 times the vertical touch offset times the retina
            // scale; an offset of 100 at scale 2 gives 240 pixels.
            this.MOVE_AREA_BOTTOM = new Rect(sensitiveAreaRect.xMin, sensitiveAreaRect.y, sensitiveAreaRect.width, Mathf.Abs(this.touchOffset.y * 1.2f) * Platformer.CurRetinaScale);
            this.MOVE_AREAS.Add(this.MOVE_AREA_BOTTOM);
            this.MOVE_AREA_RIGHT = new Rect(sensitiveAreaRect.xMax - v.x, sensitiveAreaRect.yMin, v.x, (float)Screen.height);
            this.MOVE_AREAS.Add(this.MOVE_AREA_RIGHT);
            this.MOVE_AREA_LEFT = new Rect(sensitiveAreaRect.xMin, sensitiveAreaRect.yMin, v.x, (float)Screen.height);
            this.MOVE_AREAS.Add(this.MOVE_AREA_LEFT);
        }
        // Zoom and pan gestures stay blocked for as long as this cursor is dragging.
        GlobalsBridge.Instance.InputManager.BlockMovingZoomEvents = true;
        GlobalsBridge.Instance.InputManager.OnTouchEnded += this.OnTouchEnded;
    }

    /// <summary>
    /// Lifting the dragging finger while the cursor is in any type other than Gears counts as a
    /// wrong use and sends the item back with the wrong-use effect.
    /// </summary>
    private void OnTouchEnded(int finger, Vector2 position, GameObject lastObject)
    {
        if (this.fingerID == finger && this.cursorName != "InventoryGears" && this.wrongCoroutine == null)
        {
            this.wrongCoroutine = base.StartCoroutine(this.WrongCoroutine());
        }
    }

    /// <summary>
    /// Does nothing when the type is unchanged. Switching to Gears starts the pulse, and any other
    /// type fades the circle out.
    /// </summary>
    public override void ChangeType(string typeName)
    {
        if (this.cursorName != "Inventory" + typeName)
        {
            if (typeName == "Gears")
            {
                base.StartCoroutine(this.PulseCoroutine());
            }
            else
            {
                base.StartCoroutine(this.FadeCoroutine());
            }
            // When the single touch has just ended while the cursor is leaving the Gears type, the
            // release is replayed as a tap on whatever InputManager finds under the finger, by
            // sending the down, up-as-button and exit messages in that order.
            if (Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Ended && this.cursorName == "InventoryGears")
                {
                    // A nested call made while that simulated tap is still being sent counts as a
                    // wrong use instead of tapping again.
                    if (this.changingType)
                    {
                        if (this.wrongCoroutine == null)
                        {
                            this.wrongCoroutine = base.StartCoroutine(this.WrongCoroutine());
                        }
                    }
                    else
                    {
                        Vector2 fingerPosition = GlobalsBridge.Instance.InputManager.GetModifiedFingerPosition(this.fingerID);
                        GameObject obj = GlobalsBridge.Instance.InputManager.SimulateTouch(fingerPosition);
                        if (obj != null)
                        {
                            this.changingType = true;
                            obj.SendMessage("OnMouseDownFromIM", SendMessageOptions.DontRequireReceiver);
                            obj.SendMessage("OnMouseUpAsButtonFromIM", SendMessageOptions.DontRequireReceiver);
                            obj.SendMessage("OnMouseExitFromIM", SendMessageOptions.DontRequireReceiver);
                            this.changingType = false;
                        }
                    }
                }
            }
            // The name is stored after the checks above, so those checks compare against the
            // previous type.
            this.cursorName = "Inventory" + typeName;
        }
    }

    /// <summary>
    /// Stops any running circle tween and waits for the end of the frame, then ping-pongs alpha to
    /// 1 over 0.5 s, with OnUpdate called on this object each step to scale the circle along with
    /// it.
    /// </summary>
    private IEnumerator PulseCoroutine()
    {
        iTween.Stop(this.circle.gameObject);
        yield return new WaitForEndOfFrame();
        Hashtable args = new Hashtable();
        args.Add("a", 1f);
        args.Add("time", 0.5f);
        args.Add("looptype", iTween.LoopType.pingPong);
        args.Add("onupdate", "OnUpdate");
        args.Add("onupdatetarget", base.gameObject);
        iTween.ColorTo(this.circle.gameObject, args);
        yield break;
    }

    /// <summary>
    /// Fades the circle to transparent over 0.5 s, then calls GearsDissapeared to reset its scale
    /// and the stored alpha.
    /// </summary>
    private IEnumerator FadeCoroutine()
    {
        iTween.Stop(this.circle.gameObject);
        yield return new WaitForEndOfFrame();
        Hashtable args = new Hashtable();
        args.Add("a", 0f);
        args.Add("time", 0.5f);
        args.Add("oncomplete", "GearsDissapeared");
        args.Add("oncompletetarget", base.gameObject);
        iTween.ColorTo(this.circle.gameObject, args);
        yield break;
    }

    /// <summary>
    /// Starts the wrong-use effect first, then fades the circle out and shrinks it to zero over
    /// 0.25 s.
    /// </summary>
    private IEnumerator WrongCoroutine()
    {
        this.StartWrong();
        iTween.Stop(this.circle.gameObject);
        yield return new WaitForEndOfFrame();
        Hashtable args = new Hashtable();
        args.Add("a", 0f);
        args.Add("time", 0.25f);
        iTween.ColorTo(this.circle.gameObject, args);
        Hashtable args2 = new Hashtable();
        args2.Add("scale", Vector3.zero);
        args2.Add("time", 0.25f);
        iTween.ScaleTo(this.circle.gameObject, args2);
        yield break;
    }

    /// <summary>
    /// Maps pulse alpha to scale. While alpha rises, the scale goes from 0.5 to 0.75; while it
    /// falls (or stays equal), the scale goes from 0.75 up to 1.0 as alpha drops. For alpha 0.4,
    /// that gives 0.6 when rising and 0.9 when falling.
    /// </summary>
    private void OnUpdate()
    {
        float a = this.circle.color.a;
        if (a > this.tmpa)
        {
            this.circle.transform.localScale = new Vector3(0.5f + 0.25f * a, 0.5f + 0.25f * a, 1f);
        }
        else
        {
            this.circle.transform.localScale = new Vector3(0.75f + 0.25f * (1f - a), 0.75f + 0.25f * (1f - a), 1f);
        }
        this.tmpa = a;
    }

    private void GearsDissapeared()
    {
        this.circle.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
        this.tmpa = 0f;
    }

    /// <summary>
    /// Shows the wrong mark just behind the held item at z + 1. The local position is set while it
    /// is still parented, and detaching then keeps that world position. It fades in over 0.5 s and,
    /// after a 0.75 s delay, fades out over 0.5 s, and iTween destroys it at the end. The sound
    /// then plays and the item is returned.
    /// </summary>
    private void StartWrong()
    {
        this.wrongAppliance.gameObject.SetActive(true);
        this.wrongAppliance.transform.localPosition = new Vector3(this.activeObject.transform.localPosition.x, this.activeObject.transform.localPosition.y, this.activeObject.transform.localPosition.z + 1f);
        this.wrongAppliance.transform.parent = null;
        Hashtable args = new Hashtable();
        args.Add("a", 1f);
        args.Add("time", 0.5f);
        iTween.ColorTo(this.wrongAppliance.gameObject, args);
        Hashtable args2 = new Hashtable();
        args2.Add("a", 0f);
        args2.Add("time", 0.5f);
        args2.Add("delay", 0.75f);
        args2.Add("oncompletedestroy", true);
        iTween.ColorTo(this.wrongAppliance.gameObject, args2);
        GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Sounds", "WrongAppliance");
        this.ReturnActiveObjectBack(false);
    }

    /// <summary>
    /// Each frame moves the cursor from the finger and keeps the tooltip on the item.
    /// </summary>
    protected override void Update()
    {
        this.MoveCursor();
        if (ToolTip.Instance != null && this.inventoryInfo != null && !this.inventoryInfo.isFake)
        {
            ToolTip.Instance.PositionTooltip(this.activeObject.transform.position, this.activeObject.Sprite().GetUntrimmedBounds());
        }
    }

    /// <summary>
    /// Reads the raw finger position for fingerID from InputManager.
    /// </summary>
    public override void MoveCursor()
    {
        Vector3 position = GlobalsBridge.Instance.InputManager.GetFingerPosition(this.fingerID);
        this.MoveCursor(position);
    }

    protected virtual void MoveCursor(Vector3 position)
    {
        this.MoveCursor(position, Vector2.zero);
    }

    protected virtual void MoveCursor(Vector3 position, Vector2 SensitiveRadius)
    {
        // Edge handling applies only when zoomed past 100; the strips are tested against the held
        // item's screen position widened by SensitiveRadius.
        if (CameraZoomer.instance != null && CameraZoomer.instance.CurrentZoom > 100f)
        {
            List<Rect> list = this.WhatAProhibitionSideScreenHitAnObject(this.myCamera.WorldToScreenPoint(this.activeObject.transform.position), SensitiveRadius);
            if (list.Count > 0)
            {
                // The finger's movement since the last applied position; a strip only stops motion
                // heading outward, so dragging back toward the centre is never held.
                Vector3 vector = position - this.previousTransform;
                Vector3 v = position;
                // Scroll speed is 300 pixels per second times the retina scale; at 60 fps and
                // scale 1 that is 5 pixels per frame.
                float num = Time.deltaTime * 300f * Platformer.CurRetinaScale;
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i] == this.MOVE_AREA_LEFT && vector.x < 0f)
                    {
                        // Freezes the blocked axis at its previous value and grows movePosition,
                        // so the camera keeps scrolling on every frame the item stays pushed at
                        // the edge.
                        v.Set(this.previousTransform.x, v.y, 0f);
                        this.movePosition = new Vector3(this.movePosition.x - num, this.movePosition.y, 0f);
                    }
                    else if (list[i] == this.MOVE_AREA_RIGHT && vector.x > 0f)
                    {
                        v.Set(this.previousTransform.x, v.y, 0f);
                        this.movePosition = new Vector3(this.movePosition.x + num, this.movePosition.y, 0f);
                    }
                    else if (list[i] == this.MOVE_AREA_TOP && vector.y > 0f)
                    {
                        v.Set(v.x, this.previousTransform.y, 0f);
                        this.movePosition = new Vector3(this.movePosition.x, this.movePosition.y + num, 0f);
                        // Vertical scrolling re-measures the touch offset from the current
                        // finger-to-item distance.
                        this.ProcessOffset();
                    }
                    else if (list[i] == this.MOVE_AREA_BOTTOM && vector.y < 0f)
                    {
                        v.Set(v.x, this.previousTransform.y, 0f);
                        this.movePosition = new Vector3(this.movePosition.x, this.movePosition.y - num, 0f);
                        this.ProcessOffset();
                    }
                }
                if (this.movePosition.sqrMagnitude > 0f)
                {
                    // The camera target is its own centre in screen space minus the accumulated
                    // scroll, so movePosition acts as a total displacement from the current view.
                    CameraZoomer.instance.MoveFromHint(CameraZoomer.instance.camera.WorldToScreenPoint(CameraZoomer.instance.transform.position) - this.movePosition);
                }
                position = v;
                list = null;
            }
            else
            {
                // Leaving all strips ends any camera scroll and restores the offset captured at
                // Start.
                if (this.movePosition.sqrMagnitude > 0f)
                {
                    CameraZoomer.instance.ResetMove(Vector2.zero);
                    this.movePosition = Vector3.zero;
                }
                this.ResetOffset();
            }
        }
        // Skips the work when the position is unchanged; otherwise it places the cursor at half
        // the far clip depth and remembers the screen position for the next frame's movement.
        if (this.previousTransform.x != position.x || this.previousTransform.y != position.y)
        {
            if (this.myCamera != null)
            {
                this.realMousePosition = this.myCamera.ScreenToWorldPoint(new Vector3(position.x, position.y, this.myCamera.farClipPlane / 2f));
                this.realMousePosition.Set(this.realMousePosition.x, this.realMousePosition.y, this.myCamera.farClipPlane / 2f);
                this.trans.localPosition = this.realMousePosition;
                this.previousTransform = position;
            }
        }
    }

    /// <summary>
    /// True if the screen point lies inside any of the strips.
    /// </summary>
    protected bool HitAMoveArea(Vector2 pos)
    {
        for (int i = 0; i < this.MOVE_AREAS.Count; i++)
        {
            if (this.MOVE_AREAS[i].Contains(pos))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Each strip is checked only along its own axis. Left is hit if vec.x minus the radius is at
    /// or left of its right edge, right if vec.x plus the radius reaches its left edge, and bottom
    /// and top likewise on y. With a 100-pixel left strip and a radius of 125, an item at x = 200
    /// hits it. The continue statements add each strip at most once.
    /// </summary>
    protected List<Rect> WhatAProhibitionSideScreenHitAnObject(Vector2 vec, Vector2 SensitiveRadius)
    {
        List<Rect> list = new List<Rect>();
        for (int i = 0; i < this.MOVE_AREAS.Count; i++)
        {
            if (this.MOVE_AREAS[i] == this.MOVE_AREA_LEFT)
            {
                if (this.MOVE_AREAS[i].xMax >= vec.x - SensitiveRadius.x)
                {
                    list.Add(this.MOVE_AREAS[i]);
                    continue;
                }
            }
            if (this.MOVE_AREAS[i] == this.MOVE_AREA_RIGHT)
            {
                if (this.MOVE_AREAS[i].xMin <= vec.x + SensitiveRadius.x)
                {
                    list.Add(this.MOVE_AREAS[i]);
                    continue;
                }
            }
            if (this.MOVE_AREAS[i] == this.MOVE_AREA_BOTTOM)
            {
                if (this.MOVE_AREAS[i].yMax >= vec.y - SensitiveRadius.y)
                {
                    list.Add(this.MOVE_AREAS[i]);
                    continue;
                }
            }
            if (this.MOVE_AREAS[i] == this.MOVE_AREA_TOP)
            {
                if (this.MOVE_AREAS[i].yMin <= vec.y + SensitiveRadius.y)
                {
                    list.Add(this.MOVE_AREAS[i]);
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Puts the original offset back before a new one is measured.
    /// </summary>
    protected void ProcessOffset()
    {
        this.ResetOffset();
        this.MakeOffset();
    }

    /// <summary>
    /// Measures the current finger-to-item distance in world units at half the far clip depth,
    /// converts it to retina-scaled pixels and stores it for the finger, creating the entry if it
    /// is missing.
    /// </summary>
    protected void MakeOffset()
    {
        if (this.fingerID != -1)
        {
            InputManager inputManager = GlobalsBridge.Instance.InputManager;
            Vector2 fingerPos = inputManager.GetFingerPosition(this.fingerID);
            Vector2 a = this.myCamera.ScreenToWorldPoint(new Vector3(fingerPos.x, fingerPos.y, this.myCamera.farClipPlane / 2f));
            Vector2 b = this.activeObject.transform.position;
            Vector2 a2 = a - b;
            if (a2.sqrMagnitude != this.touchOffset.sqrMagnitude)
            {
                this.touchOffset = CMHelper.returnSizeInPixelsFromUnitsInDepth(this.myCamera, a2.x, a2.y, this.trans.position.z) * Platformer.CurRetinaScale;
                if (inputManager.touchesSettings.ContainsKey(this.fingerID))
                {
                    inputManager.touchesSettings[this.fingerID] = new InputManager.TouchSettings(this.touchOffset, null);
                }
                else
                {
                    inputManager.touchesSettings.Add(this.fingerID, new InputManager.TouchSettings(this.touchOffset, null));
                }
            }
        }
    }

    /// <summary>
    /// Restores the offset from Start and pushes it to InputManager only when it had changed.
    /// </summary>
    protected void ResetOffset()
    {
        if (this.oldTouchOffset != this.touchOffset)
        {
            this.touchOffset = this.oldTouchOffset;
            if (this.fingerID != -1)
            {
                InputManager inputManager = GlobalsBridge.Instance.InputManager;
                if (inputManager.touchesSettings.ContainsKey(this.fingerID))
                {
                    inputManager.touchesSettings[this.fingerID] = new InputManager.TouchSettings(this.touchOffset, null);
                }
                else
                {
                    inputManager.touchesSettings.Add(this.fingerID, new InputManager.TouchSettings(this.touchOffset, null));
                }
            }
        }
    }

    /// <summary>
    /// Outlines a screen rectangle as a gizmo by projecting its corners into world space one unit
    /// in front of the cursor camera.
    /// </summary>
    private void DrawRect(Rect rc)
    {
        if (this.myCamera != null)
        {
            Gizmos.DrawLine(this.myCamera.ScreenToWorldPoint(new Vector3(rc.xMin, rc.yMin, 1f)), this.myCamera.ScreenToWorldPoint(new Vector3(rc.xMax, rc.yMin, 1f)));
            Gizmos.DrawLine(this.myCamera.ScreenToWorldPoint(new Vector3(rc.xMax, rc.yMin, 1f)), this.myCamera.ScreenToWorldPoint(new Vector3(rc.xMax, rc.yMax, 1f)));
            Gizmos.DrawLine(this.myCamera.ScreenToWorldPoint(new Vector3(rc.xMax, rc.yMax, 1f)), this.myCamera.ScreenToWorldPoint(new Vector3(rc.xMin, rc.yMax, 1f)));
            Gizmos.DrawLine(this.myCamera.ScreenToWorldPoint(new Vector3(rc.xMin, rc.yMax, 1f)), this.myCamera.ScreenToWorldPoint(new Vector3(rc.xMin, rc.yMin, 1f)));
        }
    }

    private void OnDrawGizmos()
    {
        if (this.MOVE_AREAS.Count > 0)
        {
            foreach (Rect rc in this.MOVE_AREAS)
            {
                this.DrawRect(rc);
            }
        }
    }

    /// <summary>
    /// Returns the held item if there is one, removes the tooltip, clears both InputManager blocks
    /// set in Start and unsubscribes from touch ends.
    /// </summary>
    public override void DeInit()
    {
        if (this.activeObject != null)
        {
            this.ReturnActiveObjectBack(false);
        }
        if (ToolTip.Instance != null)
        {
            ToolTip.Instance.RemoveToolTip(true);
        }
        GlobalsBridge.Instance.InputManager.BlockFullProcessing = false;
        GlobalsBridge.Instance.InputManager.BlockMovingZoomEvents = false;
        GlobalsBridge.Instance.InputManager.OnTouchEnded -= this.OnTouchEnded;
    }
}
