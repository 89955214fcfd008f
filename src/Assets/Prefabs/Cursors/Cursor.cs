using UnityEngine;

/// <summary>
/// Base of the game's cursors: an object in front of the GUI camera that follows the pointer,
/// shifted by renderOffsetInPixel so that its hotspot is under the pointer. CursorManager makes and replaces it.
/// </summary>
public class Cursor : MonoBehaviour
{
	// from the pointer to the place of the cursor, in pixels of the base art
	public Vector2 renderOffsetInPixel = Vector2.zero;
	
	[System.NonSerialized]
	public string cursorName = string.Empty;
	[System.NonSerialized]
	public string cursorFamily = string.Empty;
	[System.NonSerialized]
	public int fingerID = -1;
	
	protected Camera myCamera;
	protected Transform trans;
	protected Vector3 realMousePosition = Vector3.zero;
	protected Vector3 previousTransform = Vector3.zero;
	// renderOffsetInPixel in pixels of the screen
	protected Vector2 renderOffset = Vector2.zero;
	protected bool renderOffsetChanged = true;
	
	protected virtual void Awake()
	{
		trans = transform;
		myCamera = GetGUICamera();
		InitNameMetrics();
		LevelsManager.OnLevelEnding += OnLevelEnding;
	}
	
	protected virtual void Start()
	{
		InitCursor();
	}
	
	protected virtual void Update()
	{
		MoveCursor();
	}
	
	protected virtual void OnDestroy()
	{
		LevelsManager.OnLevelEnding -= OnLevelEnding;
	}
	
	protected virtual void OnLevelEnding()
	{
		LevelsManager.OnLevelEnding -= OnLevelEnding;
	}
	
	protected Camera GetGUICamera()
	{
		WindowsManager wm = GlobalsBridge.Instance.WindowsManager;
		if (wm != null && wm.guiCamera != null)
			return wm.guiCamera;
		return myCamera;
	}
	
	/// <summary>
	/// The name is the prefab's name, the family the default one.
	/// </summary>
	public virtual void InitNameMetrics()
	{
		cursorName = name.Replace("(Clone)", string.Empty);
		cursorFamily = "DefaultFamily";
	}
	
	public virtual bool IsNameEqual(string cname)
	{
		return cursorName == cname;
	}
	
	/// <summary>
	/// Takes the GUI camera again (the windows may have changed it), hangs the cursor on it,
	/// shows the sprites through it and puts the cursor at the pointer.
	/// </summary>
	public void InitCursor()
	{
		myCamera = GetGUICamera();
		if (myCamera == null)
			return;
		
		if (trans.parent != myCamera.transform)
			trans.parent = myCamera.transform;
		
		UpdateRenderOffset();
		MoveCursor();
		
		tk2dBaseSprite[] sprites = GetComponentsInChildren<tk2dBaseSprite>(true);
		for (int i = 0; i < sprites.Length; i++)
		{
			sprites[i].viewCamera = myCamera;
			sprites[i].MakePixelPerfect();
		}
	}
	
	protected void UpdateRenderOffset()
	{
		renderOffset = renderOffsetInPixel * Platformer.CurRetinaScale;
		renderOffsetChanged = true;
	}
	
	public virtual void MoveCursor()
	{
		if (myCamera == null)
			return;
		
		Vector3 position = Input.mousePosition;
		if (renderOffsetChanged || previousTransform.x != position.x || previousTransform.y != position.y)
		{
			float depth = myCamera.farClipPlane / 2f;
			realMousePosition = myCamera.ScreenToWorldPoint(new Vector3(position.x + renderOffset.x, position.y + renderOffset.y, depth));
			trans.position = realMousePosition;
			realMousePosition.Set(realMousePosition.x, realMousePosition.y, depth);
			previousTransform = position;
			renderOffsetChanged = false;
		}
	}
	
	/// <summary>
	/// Called by CursorManager before the cursor is destroyed.
	/// </summary>
	public virtual void DeInit()
	{
		LevelsManager.OnLevelEnding -= OnLevelEnding;
	}
}
