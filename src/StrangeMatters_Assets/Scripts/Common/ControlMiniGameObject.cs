/*
 * Relays pointer events from a DeviceInput on the same object to the owning MiniGame. Each
 * handler, when its enable flag is set, raises a matching from flag, calls CheckGame
 * synchronously, then clears the flag, so code run during CheckGame can tell which event fired.
 * Awake finds the input and the mini-game before subscribing.
 */
using UnityEngine;

[AddComponentMenu("Vampires/ControlMiniGameObject")]
public class ControlMiniGameObject : MonoBehaviour
{
    protected DeviceInput devInput;
    protected MiniGame mg;

    public bool fromDown;
    public bool fromUp;
    public bool fromEnter;
    public bool fromExit;
	public bool fromOver;
	public bool fromDouble;

    public bool enableFromDown;
    public bool enableFromUp;
    public bool enableFromEnter;
    public bool enableFromExit;
	public bool enableFromOver;
	public bool enableFromDouble;

	protected CursorManager cm;

	public DeviceInput DevInput
	{
		get { return devInput; }
		set { devInput = value; }
	}

    void Awake()
    {
        // Without a DeviceInput on this object, ConnectMouseEvent subscribes nothing and no events
        // reach CheckGame.
        DevInput = gameObject.GetComponent<DeviceInput>();
        InitMiniGame();
        ConnectMouseEvent();

		cm = GlobalsBridge.Instance.CursorManager;
    }
	
	/// <summary>
	/// Looks on this object first, then only on the direct parent; a MiniGame found earlier is
	/// kept.
	/// </summary>
	public void InitMiniGame()
	{
        if (mg == null)
        {
			mg = GetComponent<MiniGame>();
        }
		if (mg == null && gameObject.transform.parent != null)
		{
			mg = gameObject.transform.parent.GetComponent<MiniGame>();
		}
	}

    void Start()
    {
    }

    public void ConnectMouseEvent()
    {
        if (DevInput != null)
        {
            DevInput.OnDown += OnDown;
            DevInput.OnUp += OnUp;
            DevInput.OnEnter += OnEnter;
            DevInput.OnExit += OnExit;
			DevInput.OnOver += OnOver;
			DevInput.OnDrag += OnDrag;
			DevInput.OnDouble += OnDouble;
        }
    }

	/// <summary>
	/// Unsubscribes from whatever DevInput holds now, so it must still be the component that was
	/// subscribed to.
	/// </summary>
	public void DisconnectMouseEvent()
	{
		if (DevInput != null)
		{
			DevInput.OnDown -= OnDown;
			DevInput.OnUp -= OnUp;
			DevInput.OnEnter -= OnEnter;
			DevInput.OnExit -= OnExit;
			DevInput.OnOver -= OnOver;
			DevInput.OnDrag -= OnDrag;
			DevInput.OnDouble -= OnDouble;
		}
	}

    void OnDown(GameObject sender)
    {
        if (enableFromDown)
        {
            fromDown = true;
            fromUp = false;
            mg.CheckGame();
            fromDown = false;
        }
    }

    /// <summary>
    /// Clears fromDown as well, so a press and a release are never both reported during one check.
    /// </summary>
    void OnUp(GameObject sender)
    {
        if (enableFromUp)
        {
            fromDown = false;
            fromUp = true;
            mg.CheckGame();
            fromUp = false;
        }
    }

	void OnDouble(GameObject sender)
	{
		if (enableFromDouble)
		{
			fromDouble = true;
			mg.CheckGame();
			fromDouble = false;
		}
	}

    void OnEnter(GameObject sender)
    {
        if (enableFromEnter)
        {
            fromEnter = true;
            fromExit = false;
            mg.CheckGame();
            fromEnter = false;
        }
    }

    void OnExit(GameObject sender)
    {
        if (enableFromExit)
        {
            fromEnter = false;
            fromExit = true;
			fromOver = false;
            mg.CheckGame();
            fromExit = false;
        }
    }

	void OnOver(GameObject sender)
	{
		if (enableFromOver)
		{
			fromOver = true;
			fromEnter = false;
			fromExit = false;
			mg.CheckGame();
			fromOver = false;
		}
	}

	/// <summary>
	/// Dragging is reported as hovering, and so is gated by enableFromOver.
	/// </summary>
	void OnDrag(GameObject sender)
	{
		OnOver(sender);
	}
}
