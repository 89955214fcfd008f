/*
 * Turns the inventory touch cursor into a torch. The cursor object is moved by the pointer, and
 * LightOnScene is kept at the matching position in the main camera's view. Start replaces the base
 * edge strips with fixed borders, hides the circle, and removes the held item's tween and a child
 * collider. In Update, a press (unless blocked by a window hit) or a held pointer farther than the
 * sensitive radius jumps the torch there. A held pointer that is closer drags the torch by the
 * pointer delta and runs the edge-scroll logic. With no press, the torch follows the pointer while
 * the current cursor is an InventoryTouchCursor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TorchLightCursor : InventoryTouchCursor
{
    public GameObject LightOnScene;

    private Transform TR;

    /// <summary>
    /// Set on a press that no window blocks, and cleared on release by AllStop.
    /// </summary>
    private bool isDown;

    /// <summary>
    /// Pointer distance in pixels below which the torch is dragged rather than jumped; half of it
    /// is the edge-test radius in MoveCursor.
    /// </summary>
    protected float SensitiveRadiusInPixels = 250f;

    /// <summary>
    /// Previous pointer position for OnDrag; zero means no drag sample has been taken yet.
    /// </summary>
    private Vector2 LastPoint = Vector2.zero;

    protected override void Awake()
    {
        base.Awake();
        this.TR = base.transform;
    }

    protected override void Start()
    {
        base.Start();
        // Drops the strips base.Start built and rebuilds them as 100-pixel borders times the
        // retina scale (200 at scale 2), with the top and bottom strips spanning the full screen
        // width.
        this.MOVE_AREAS.Clear();
        if (this.MOVE_AREAS.Count == 0)
        {
            Vector2 vector = new Vector2(100f, 100f);
            vector *= Platformer.CurRetinaScale;
            Rect sensitiveAreaRect = CameraZoomer.instance.SensitiveAreaRect;
            this.MOVE_AREA_TOP = new Rect(0f, (float)Screen.height - vector.y, (float)Screen.width, vector.y);
            this.MOVE_AREAS.Add(this.MOVE_AREA_TOP);
            this.MOVE_AREA_BOTTOM = new Rect(0f, sensitiveAreaRect.yMin, (float)Screen.width, vector.y);
            this.MOVE_AREAS.Add(this.MOVE_AREA_BOTTOM);
            this.MOVE_AREA_RIGHT = new Rect((float)Screen.width - vector.x, sensitiveAreaRect.yMin, vector.x, (float)Screen.height);
            this.MOVE_AREAS.Add(this.MOVE_AREA_RIGHT);
            this.MOVE_AREA_LEFT = new Rect(0f, sensitiveAreaRect.yMin, vector.x, (float)Screen.height);
            this.MOVE_AREAS.Add(this.MOVE_AREA_LEFT);
        }
        // Puts the cursor at local (0, 0, 1), makes the circle transparent, and removes the held
        // item's iTween and the first BoxCollider found among the children.
        base.gameObject.transform.localPosition = new Vector3(0f, 0f, 1f);
        this.circle.gameObject.Transparent();
        UnityEngine.Object.Destroy(this.activeObject.GetComponent<iTween>());
        BoxCollider componentInChildren = base.GetComponentInChildren<BoxCollider>();
        UnityEngine.Object.Destroy(componentInChildren);
    }

    private void AllStop()
    {
        this.isDown = false;
        this.LastPoint = Vector2.zero;
    }

    protected override void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Each new press blocks zoom gestures.
            GlobalsBridge.Instance.InputManager.BlockMovingZoomEvents = true;
            // Raycasts from the first scene camera with the ray origin moved to that camera's z. A
            // hit on an object outside the zoom camera stops the press before isDown is set,
            // unless that object sits under a Window that is not visible.
            float z = GlobalsBridge.Instance.WindowsManager.sceneCameras[0].transform.position.z;
            Ray ray = GlobalsBridge.Instance.WindowsManager.sceneCameras[0].ScreenPointToRay(Input.mousePosition);
            ray.origin = new Vector3(ray.origin.x, ray.origin.y, z);
            RaycastHit[] array = Physics.RaycastAll(ray);
            if (array.Length > 0)
            {
                for (int i = 0; i < array.Length; i++)
                {
                    Transform transform = array[i].transform;
                    if (transform != null && CameraZoomer.instance.camera != WindowsManager.GetCameraThatContainsObject(transform.gameObject))
                    {
                        Window window = transform.root.GetComponent<Window>();
                        if (window == null)
                        {
                            window = transform.root.GetComponentInChildren<Window>();
                        }
                        if (window != null && window.visible)
                        {
                            return;
                        }
                        if (window == null)
                        {
                            return;
                        }
                    }
                }
            }
            // A press farther than SensitiveRadiusInPixels from the torch and inside the sensitive
            // area jumps the torch to it, at half the far clip depth in front of the cursor
            // camera, and moves the light to the converted point for Camera.main.
            Vector2 vector = this.myCamera.WorldToScreenPoint(this.TR.position);
            if (Vector2.Distance(vector, Input.mousePosition) > this.SensitiveRadiusInPixels && CameraZoomer.instance.SensitiveAreaRect.Contains(Input.mousePosition))
            {
                this.TR.position = this.myCamera.ScreenToWorldPoint(Input.mousePosition);
                this.TR.position = new Vector3(this.TR.position.x, this.TR.position.y, this.myCamera.transform.position.z + this.myCamera.farClipPlane * 0.5f);
                this.LightOnScene.transform.position = WindowsManager.ConvertPosition(this.TR.position, this.myCamera, Camera.main, this.LightOnScene.transform.position.z);
            }
            // Returning here skips the rest of Update on the press frame.
            this.isDown = true;
            return;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            this.AllStop();
        }
        if (this.isDown)
        {
            // On other platforms, dragging only follows when exactly one touch is down; in the
            // editor and the Windows player, the mouse is always accepted.
            if (Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer || Input.touchCount == 1)
            {
                Vector2 vector2 = this.myCamera.WorldToScreenPoint(base.transform.position);
                // Far moves inside the sensitive area jump the torch; all others drag it and run
                // the edge logic.
                if (Vector2.Distance(vector2, Input.mousePosition) > this.SensitiveRadiusInPixels && CameraZoomer.instance.SensitiveAreaRect.Contains(Input.mousePosition))
                {
                    base.transform.position = this.myCamera.ScreenToWorldPoint(Input.mousePosition);
                }
                else
                {
                    this.OnDrag();
                    this.MoveCursor();
                }
            }
        }
        else if (GlobalsBridge.Instance.CursorManager.CurrentCursor is InventoryTouchCursor)
        {
            // With no press active, the torch tracks the pointer while the current cursor is an
            // InventoryTouchCursor.
            this.TR.position = this.myCamera.ScreenToWorldPoint(Input.mousePosition);
            this.TR.position = new Vector3(this.TR.position.x, this.TR.position.y, this.myCamera.transform.position.z + this.myCamera.farClipPlane * 0.5f);
            this.LightOnScene.transform.position = WindowsManager.ConvertPosition(this.TR.position, this.myCamera, Camera.main, this.LightOnScene.transform.position.z);
        }
        // While a hint effect camera exists, the torch depth is pushed to 90% of that camera's far
        // clip, and the light is placed through that camera, overriding the position set above.
        if (LocationHint.HintFXCamera != null)
        {
            this.TR.position = new Vector3(this.TR.position.x, this.TR.position.y, LocationHint.HintFXCamera.transform.position.z + LocationHint.HintFXCamera.farClipPlane * 0.9f);
            this.LightOnScene.transform.position = WindowsManager.ConvertPosition(this.TR.position, LocationHint.HintFXCamera, Camera.main, this.LightOnScene.transform.position.z);
        }
    }

    /// <summary>
    /// The first call only records the pointer. Later calls translate the torch by the pointer
    /// delta, converted from pixels to world units at the torch's depth and divided by the retina
    /// scale; the delta is negated because it is last minus current. The light follows the torch.
    /// </summary>
    private void OnDrag()
    {
        if (this.LastPoint.magnitude == 0f)
        {
            this.LastPoint = Input.mousePosition;
            return;
        }
        Vector2 a = this.LastPoint - (Vector2)Input.mousePosition;
        if (a.sqrMagnitude > 0f)
        {
            this.LastPoint = Input.mousePosition;
            Vector3 vector = CMHelper.returnSizeInUnitsFromPixelsInDepth(this.myCamera, a.x, a.y, base.gameObject.transform.position.z - this.myCamera.transform.position.z) / Platformer.CurRetinaScale;
            base.gameObject.transform.Translate(new Vector3(-vector.x, -vector.y, 0f));
            this.LightOnScene.transform.position = WindowsManager.ConvertPosition(base.gameObject.transform.position, this.myCamera, Camera.main, this.LightOnScene.transform.position.z);
        }
    }

    /// <summary>
    /// Uses the same edge-scroll rules as the base, but it never changes the touch offset or moves
    /// the cursor transform; only realMousePosition and previousTransform are updated.
    /// </summary>
    protected override void MoveCursor(Vector3 position, Vector2 SensitiveRadius)
    {
        if (CameraZoomer.instance != null && CameraZoomer.instance.CurrentZoom > 100f)
        {
            List<Rect> list = this.WhatAProhibitionSideScreenHitAnObject(this.myCamera.WorldToScreenPoint(this.activeObject.transform.position), SensitiveRadius);
            if (list.Count > 0)
            {
                Vector3 vector = position - this.previousTransform;
                Vector3 v = position;
                float num = Time.deltaTime * 300f * Platformer.CurRetinaScale;
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i] == this.MOVE_AREA_LEFT && vector.x < 0f)
                    {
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
                    }
                    else if (list[i] == this.MOVE_AREA_BOTTOM && vector.y < 0f)
                    {
                        v.Set(v.x, this.previousTransform.y, 0f);
                        this.movePosition = new Vector3(this.movePosition.x, this.movePosition.y - num, 0f);
                    }
                }
                if (this.movePosition.sqrMagnitude > 0f)
                {
                    CameraZoomer.instance.MoveFromHint(CameraZoomer.instance.camera.WorldToScreenPoint(CameraZoomer.instance.transform.position) - this.movePosition);
                }
                position = v;
                list = null;
            }
            else if (this.movePosition.sqrMagnitude > 0f)
            {
                CameraZoomer.instance.ResetMove(Vector2.zero);
                this.movePosition = Vector3.zero;
            }
        }
        if (this.previousTransform.x != position.x || this.previousTransform.y != position.y)
        {
            if (this.myCamera != null)
            {
                this.realMousePosition = this.myCamera.ScreenToWorldPoint(new Vector3(position.x, position.y, this.myCamera.farClipPlane / 2f));
                this.realMousePosition.Set(this.realMousePosition.x, this.realMousePosition.y, this.myCamera.farClipPlane / 2f);
                this.previousTransform = position;
            }
        }
    }

    /// <summary>
    /// Uses the torch's own screen position, with half the sensitive radius (125 pixels by default)
    /// as the edge-test radius.
    /// </summary>
    public override void MoveCursor()
    {
        Vector3 position = this.myCamera.WorldToScreenPoint(this.TR.position);
        Vector2 SensitiveRadius = new Vector2(this.SensitiveRadiusInPixels * 0.5f, this.SensitiveRadiusInPixels * 0.5f);
        this.MoveCursor(position, SensitiveRadius);
    }

    /// <summary>
    /// Deinitialises and destroys the torch when the level ends.
    /// </summary>
    protected override void OnLevelEnding()
    {
        base.OnLevelEnding();
        this.DeInit();
        UnityEngine.Object.Destroy(base.gameObject);
    }

    public void SetCustomTargetPosition(Vector3 vec)
    {
    }
}
