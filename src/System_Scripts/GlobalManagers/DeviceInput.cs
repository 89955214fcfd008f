using UnityEngine;

/// <summary>
/// Input events of one object: from InputManager's touch messages (...FromIM) or, with the mouse, from the engine's OnMouse* messages.
/// </summary>
public class DeviceInput : MonoBehaviour
{
    public delegate void MouseEvent(GameObject sender);

    public event MouseEvent OnDown;

    public event MouseEvent OnUp;

    public event MouseEvent OnUpOutside;

    public event MouseEvent OnEnter;

    public event MouseEvent OnExit;

    public event MouseEvent OnOver;

    public event MouseEvent OnDrag;

    public event MouseEvent OnHold;

    public event MouseEvent OnDouble;

    // two releases closer than this make a double click
    protected const float DoubleClickTime = 0.35f;

    protected float lastUpTime = float.NegativeInfinity;

    protected bool isMouseOver;

    protected Vector3 lastDragPosition;

    private void Raise(MouseEvent handler)
    {
        if (handler != null)
        {
            handler(gameObject);
        }
    }

    private void RaiseUp()
    {
        Raise(OnUp);
        // real time: a paused game (timeScale 0) still tells a double click from two clicks
        float now = Time.realtimeSinceStartup;
        if (now - lastUpTime <= DoubleClickTime)
        {
            lastUpTime = float.NegativeInfinity;
            Raise(OnDouble);
        }
        else
        {
            lastUpTime = now;
        }
    }

    // Messages from InputManager (touches), the tutorial hand and the key parser

    void OnMouseDownFromIM()
    {
        Raise(OnDown);
    }

    void OnMouseUpAsButtonFromIM()
    {
        RaiseUp();
    }

    void OnMouseUpFromIM()
    {
        Raise(OnUpOutside);
    }

    void OnMouseEnterFromIM()
    {
        Raise(OnEnter);
    }

    void OnMouseExitFromIM()
    {
        Raise(OnExit);
    }

    void OnMouseOverFromIM()
    {
        Raise(OnOver);
    }

    void OnMouseDragFromIM()
    {
        Raise(OnDrag);
    }

    void OnMouseHoldFromIM()
    {
        Raise(OnHold);
    }

    // Messages from the engine (mouse only: touches come through InputManager)

    void OnMouseDown()
    {
        if (Input.touchCount > 0)
        {
            return;
        }
        lastDragPosition = Input.mousePosition;
        Raise(OnDown);
    }

    void OnMouseUp()
    {
        if (Input.touchCount > 0)
        {
            return;
        }
        if (isMouseOver)
        {
            RaiseUp();
        }
        Raise(OnUpOutside);
    }

    void OnMouseEnter()
    {
        if (Input.touchCount > 0)
        {
            return;
        }
        isMouseOver = true;
        Raise(OnEnter);
    }

    void OnMouseExit()
    {
        if (Input.touchCount > 0)
        {
            return;
        }
        isMouseOver = false;
        Raise(OnExit);
    }

    void OnMouseOver()
    {
        if (Input.touchCount > 0)
        {
            return;
        }
        isMouseOver = true;
        Raise(OnOver);
    }

    void OnMouseDrag()
    {
        if (Input.touchCount > 0)
        {
            return;
        }
        if (Input.mousePosition != lastDragPosition)
        {
            lastDragPosition = Input.mousePosition;
            Raise(OnDrag);
        }
        else
        {
            Raise(OnHold);
        }
    }
}
