using UnityEngine;

/// <summary>
/// The collider ObjectPassType puts in front of a passage ("FalseCollider"): the first tap shows the passage's
/// cursor icon over it, the next tap passes (the tap is handed to the passage object).
/// </summary>
public class ObjectPassTypeBlocker : MonoBehaviour
{
	// the icon goes away by itself after this time
	public const float IconShowTime = 3f;
	public const float IconFadeTime = 0.25f;
	
	public GameObject parent;
	public ObjectPassType.PassType ObjType;
	public bool goBackTransfer = false;
	
	[HideInInspector]
	public GameObject ACursor;
	
	protected DeviceInput deviceInput;
	protected bool subscribed = false;
	
	void Start()
	{
		deviceInput = GetComponent<DeviceInput>();
		if (deviceInput == null)
		{
			deviceInput = gameObject.AddComponent<DeviceInput>();
		}
		deviceInput.OnUp += OnUp;
		deviceInput.OnEnter += OnEnter;
		deviceInput.OnExit += OnExit;
		
		LevelsManager.OnLevelStartEnding += OnLevelStartEnding;
		subscribed = true;
	}
	
	void OnUp(GameObject sender)
	{
		if (ACursor == null)
		{
			HideAll();
			Show(true, true);
			// without an icon to show the tap passes at once
			if (ACursor != null)
			{
				return;
			}
		}
		
		Hide(false);
		if (parent != null)
		{
			parent.SendMessage("OnMouseUpAsButtonFromIM", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	// the passage object still sets the cursor shape when the pointer comes over it
	void OnEnter(GameObject sender)
	{
		if (parent != null)
		{
			parent.SendMessage("OnMouseEnterFromIM", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void OnExit(GameObject sender)
	{
		if (parent != null)
		{
			parent.SendMessage("OnMouseExitFromIM", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Shows the cursor icon of the passage over it, in the cursor camera.
	/// </summary>
	public void Show(bool autoHide, bool fadeIn)
	{
		CancelInvoke("HideByTime");
		if (ACursor == null)
		{
			ACursor = CreateIcon();
			if (ACursor == null)
			{
				return;
			}
		}
		
		tk2dBaseSprite sprite = ACursor.GetComponent<tk2dBaseSprite>();
		if (fadeIn)
		{
			sprite.color = new Color(1f, 1f, 1f, 0f);
			iTween.ColorTo(ACursor, iTween.Hash("a", 1f, "time", IconFadeTime));
		}
		else
		{
			sprite.color = Color.white;
		}
		
		if (autoHide)
		{
			Invoke("HideByTime", IconShowTime);
		}
	}
	
	GameObject CreateIcon()
	{
		string cursorName = ObjectPassType.CursorsDict[ObjType];
		Cursor prefab = GlobalsBridge.Instance.CursorManager.GetCursorPrefab(cursorName);
		tk2dBaseSprite prefabSprite = prefab != null ? prefab.GetComponent<tk2dBaseSprite>() : null;
		Camera cursorCamera = GlobalsBridge.Instance.WindowsManager.guiCamera;
		if (prefabSprite == null || cursorCamera == null)
		{
			return null;
		}
		
		GameObject icon = new GameObject("ACursor");
		tk2dSprite sprite = icon.AddComponent<tk2dSprite>();
		sprite.SwitchCollectionAndSprite(prefabSprite.Collection, prefabSprite.spriteId);
		sprite.viewCamera = cursorCamera;
		
		// over the passage as its camera sees it; a back strip spans the screen, so there under the tap
		Vector3 screen;
		Camera sceneCamera = WindowsManager.GetCameraThatContainsObject(gameObject);
		if (goBackTransfer || sceneCamera == null)
		{
			screen = Input.mousePosition;
		}
		else
		{
			screen = sceneCamera.WorldToScreenPoint(transform.position);
		}
		icon.transform.parent = cursorCamera.transform;
		icon.transform.position = cursorCamera.ScreenToWorldPoint(new Vector3(screen.x, screen.y, cursorCamera.farClipPlane * 0.5f));
		icon.transform.rotation = prefab.transform.rotation;
		sprite.MakePixelPerfect();
		return icon;
	}
	
	void HideByTime()
	{
		Hide(false);
	}
	
	/// <summary>
	/// Removes the icon; with disable the blocker is switched off too (its passage is no passage any more).
	/// </summary>
	public void Hide(bool disable)
	{
		CancelInvoke("HideByTime");
		if (ACursor != null)
		{
			Destroy(ACursor);
			ACursor = null;
		}
		if (disable)
		{
			gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// The level is ending: no icon and no more taps.
	/// </summary>
	public void OnLevelStartEnding()
	{
		Unsubscribe();
		Hide(false);
		Collider[] colliders = GetComponentsInChildren<Collider>();
		for (int i = 0; i < colliders.Length; i++)
		{
			colliders[i].enabled = false;
		}
	}
	
	public void DeInit()
	{
		Unsubscribe();
		Hide(false);
		if (deviceInput != null)
		{
			deviceInput.OnUp -= OnUp;
			deviceInput.OnEnter -= OnEnter;
			deviceInput.OnExit -= OnExit;
		}
	}
	
	void Unsubscribe()
	{
		if (subscribed)
		{
			LevelsManager.OnLevelStartEnding -= OnLevelStartEnding;
			subscribed = false;
		}
	}
	
	void OnDestroy()
	{
		Unsubscribe();
		if (ACursor != null)
		{
			Destroy(ACursor);
		}
	}
	
	/// <summary>
	/// Hides the icons of all passages (a window is shown, another passage is tapped).
	/// </summary>
	public static void HideAll()
	{
		ObjectPassTypeBlocker[] blockers = FindObjectsOfType<ObjectPassTypeBlocker>();
		for (int i = 0; i < blockers.Length; i++)
		{
			blockers[i].Hide(false);
		}
	}
}
