/*
 * Keeps every UI window in one ordered list and turns that order into depth. ReorderWindows stacks
 * windows along negative z by style (Background, then Normal, TopMost and Interface), and
 * RefreshSceneCameras gives every camera a rendering depth from its z, so cameras at lower z draw
 * later. A persistent orthographic camera is kept just in front of the lowest-z scene camera. A
 * preloaded Background window carries the camera for location hint effects; it is created at
 * startup in the editor and after every level load. Normal windows shown through ShowWindow are
 * also pushed on currentPopupWindow so the newest can be closed first. Adding and showing a window
 * end in a reorder, which is skipped while any window waits for its level.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class WindowsManager : GlobalManager
{
	
	[System.NonSerialized]
	public Camera guiCamera;	// the first menu camera is used for rendering positions of objects for the rest cameras
	[System.NonSerialized]
	public Camera hintFXCamera;
	
	/// <summary>
	/// List order is stacking order within a style: a later entry is placed further along negative
	/// z by RedorderWindowsByStyle.
	/// </summary>
	protected List<Window> windows = new List<Window>();
	
	// distance between cameras rendering level and screen
	public float firstWndZ = -20f;
	/// <summary>
	/// Gap left between consecutive windows and between style groups.
	/// </summary>
	public float distanceBetweenWindows = 1f;
	
	// all cameras from current level
	[System.NonSerialized]
	public List<Camera> sceneCameras = new List<Camera>();
	
	[System.NonSerialized]
	public List<Window> currentPopupWindow = new List<Window>();
	
	public List<Window> Windows { get { return windows; } }
	
	void Awake()
	{
		// Only the editor creates the hint window at startup; OnLevelLoaded creates it on every
		// platform once a level loads.
		if(Application.isEditor) 
		{ 
			CreateHintCamera(); 
		}
		
		CreateGUICamera();
	}
	
	void Start()
	{
		LevelsManager.OnLevelLoaded += OnLevelLoaded;
	}
	
	public Window CreateWindow(string name)
	{
		GameObject go = new GameObject(name);
		Window wnd = go.AddComponent<Window>();
		
		// Unlike AddWindow, this neither initialises, positions nor shows the window, and it does
		// not reorder.
		wnd.container = this;
		windows.Add(wnd);
		
		return wnd;
	}
	
	public void AddWindow(Window wnd, GameObject src)
	{
		// Adding a window that is already listed is ignored, so Init runs once while it stays in
		// the list.
		if(windows.Contains(wnd)) { return; }
		windows.Add(wnd);
		
		wnd.container = this;
		wnd.Init();
		
		// The window opens from the screen centre unless some camera sees src; in that case src's
		// projected screen point is used.
		Vector2 pos = new Vector2(Screen.width / 2, Screen.height / 2);
		
		Camera cam = null;
		if(src != null)
			cam = GetCameraThatContainsObject(src);
		
		if(cam != null) { pos = cam.WorldToScreenPoint(src.transform.position); }
		
		wnd.WindowWasAddedCallback(pos);
		ReorderWindows();
		
		if(wnd.visible) { wnd.Show(); }
	}

	public Window GetWindow(string wname)
	{
		for(int i = 0; i < windows.Count; ++i) {
			if(windows[i].name == wname) 
				return windows[i];
		}
		
		return null;
	}
	
	public void ShowWindow(Window window, GameObject src = null)
	{
		if(!Windows.Contains(window))
			AddWindow(window, src);
		else
		{
			// A listed window that is already visible is left as it is; a hidden one is moved to
			// the end of the list so the reorder puts it in front of its style group.
			if(window.visible) { return; }
			
			windows.Remove(window);
			windows.Add(window);
			ReorderWindows();
		}
		
		
		window.Show();
		ObjectPassTypeBlocker.HideAll();
		
		if(window.style == Window.WindowStyle.Normal)
		{
			// Showing a popup again moves it to the top of the stack instead of adding a second
			// entry.
			if(currentPopupWindow.Contains(window))	
				currentPopupWindow.Remove(window);
			
			currentPopupWindow.Add(window);
		}
	}
	
	// Public Method for Delayed Opening of Windows
	public void ShowWindowDelayed(Window window, GameObject src = null)
	{
		StartCoroutine(ShowWindowCoroutine(window, src));
	}
	
	// Private
	IEnumerator<YieldInstruction> ShowWindowCoroutine(Window window, GameObject src)
	{
		if(!Windows.Contains(window))
			AddWindow(window,src);
		else
		{
			if(window.visible) { yield break; }
			
			windows.Remove(window);
			windows.Add(window);
			ReorderWindows();
		}
		
		// The added window gets one frame before the platform-specific text correction and the
		// final ShowWindow, which then finds it already listed.
		yield return new WaitForEndOfFrame();
		
		if(Application.platform == RuntimePlatform.Android || 
			Application.platform == RuntimePlatform.IPhonePlayer || 
			Application.platform == RuntimePlatform.OSXEditor ||
			Application.platform == RuntimePlatform.OSXPlayer)
		{
			TextFormer.CorrectObjectRec(window.gameObject);
		}
		
		ShowWindow(window, src);
	}
	
	public void RemoveWindow(string name, bool destroy)
	{
		// Only the first window with this name is removed.
		for(int i = 0; i < windows.Count; ++i) {
			if(windows[i].name == name) {
				RemoveWindow(windows[i], destroy);
				return;
			}
		}
	}
	
	public void RemoveWindow(Window wnd, bool destroy = true)
	{
		if(windows.Contains(wnd))
		{
			// Preloaded windows are only hidden and dropped from the popup stack; they leave the
			// list and are destroyed only when destroy is set. Other windows always leave the
			// list, and destroy decides only whether their object goes too.
			if(wnd.preloaded) {
				wnd.Hide();
				
				if(currentPopupWindow.Contains(wnd)) { currentPopupWindow.Remove(wnd); }
				
				if(destroy) {
					windows.Remove(wnd);
					Destroy(wnd.gameObject);
					RemoveWindowCameras(wnd);
				}
				
				return;
			}
			
			windows.Remove(wnd);
			if(destroy) { Destroy(wnd.gameObject); }
			RemoveWindowCameras(wnd);
		}
	}
	
	public void RemoveWindow(Window wnd, float delay, bool destroy = false)
	{
		// The window may handle the delayed removal itself; only when its callback returns false
		// does this manager wait and then remove it.
		if(!wnd.DelayedRemoveCallback(new Window.DRCData(delay, destroy)))
			StartCoroutine(WaitRemove(wnd, delay, destroy));
	}
	
	public void RemovePopUpWindow(string name, float time, bool destroy = false)
	{
		// Every window with this name gets the delayed removal, not just the first.
		foreach(Window wnd in Windows)
		{
			if(wnd.name == name)
			{
				RemoveWindow(wnd, time, destroy);
			}
		}
	}
	
	public void RemoveCurrentPopUpWindow(float time)
	{
		if(currentPopupWindow.Count > 0)
		{
			// The stack entry is popped at once, even though the window itself is removed after
			// the delay.
			RemoveWindow(currentPopupWindow[currentPopupWindow.Count - 1], time, false);
				currentPopupWindow.RemoveAt(currentPopupWindow.Count - 1);
		}
	}
	
	private IEnumerator<YieldInstruction> WaitRemove(Window window, float seconds, bool destroy)
	{
		yield return new WaitForSeconds(seconds);
		RemoveWindow(window, destroy);
	}
	
	private IEnumerator<YieldInstruction> WaitRemove(string name, float seconds, bool destroy)
	{
		yield return new WaitForSeconds(seconds);
		RemoveWindow(name, destroy);
	}

	public Window GetFirstWaitingWindow()
	{
		for(int i = 0; i < windows.Count; ++i)
			if(windows[i].waitingForLevel) { return windows[i]; }
		
		return null;
	}
	
	public void ReorderWindows()
	{
		// Depth is not recomputed while any window waits for its level; a later call does the
		// work.
		if(GetFirstWaitingWindow() != null) { return; }
		
		ClearDestroyedWindows();
		
		float dist = firstWndZ;
		// The groups follow one another toward negative z with a gap between them. With firstWndZ
		// -20, a gap of 1 and two Background windows whose GetDepth is (2, -1), the first window
		// sits at z -22 and the running z ends at -23. The second sits at -26 and the running z
		// ends at -27, so the Normal group starts from -28.
		dist = RedorderWindowsByStyle(dist, Window.WindowStyle.Background);
		dist = RedorderWindowsByStyle(dist - distanceBetweenWindows, Window.WindowStyle.Normal);
		dist = RedorderWindowsByStyle(dist - distanceBetweenWindows, Window.WindowStyle.TopMost);
		dist = RedorderWindowsByStyle(dist - distanceBetweenWindows, Window.WindowStyle.Interface);
		
		RefreshSceneCameras();
		UpdateGUICamera();
	}

	private static int CompareCameras(Camera cam1, Camera cam2)
	{
		// Ascending z, so the camera with the lowest z comes first.
		return cam1.transform.position.z.CompareTo(cam2.transform.position.z);
	}
	
	public List<Camera> RefreshSceneCameras()
	{
		sceneCameras.Clear();
		
		Camera[] cams = (Camera[])FindObjectsOfType(typeof(Camera));
		foreach(Camera cam in cams) { sceneCameras.Add(cam); }
		
		sceneCameras.Sort(CompareCameras);
		
		// Cameras are sorted by ascending z and depths are handed out from the largest z down, so
		// the lowest z draws last. For cameras at z -20, -25 and -30 the depths become -99, -98
		// and -97.
		int depth = -99;
		for(int i = sceneCameras.Count - 1; i >= 0; --i)
		{
			sceneCameras[i].depth = depth++;
			
			if(Application.platform == RuntimePlatform.Android)
			{
				// On Android every camera's event mask is cleared, so no camera sends mouse events
				// to objects.
				sceneCameras[i].eventMask = 0;
			}
		}
		
		// The current cursor, if there is one, is initialised again after each refresh.
		if(GlobalsBridge.Instance.CursorManager.CurrentCursor != null)
			GlobalsBridge.Instance.CursorManager.CurrentCursor.InitCursor();
		
		return sceneCameras;
	}
	
	public void RemoveWindowCameras(Window wnd)
	{
		if(Application.isLoadingLevel) { return; } //during level loading - windows are destroyed
		
		for(int i = 0; i < wnd.cameras.Count; ++i)
		{
			if(sceneCameras.Contains(wnd.cameras[i]))
				sceneCameras.Remove(wnd.cameras[i]);
		}
	}
	
	public float RedorderWindowsByStyle(float startDist, Window.WindowStyle style)
	{
		int n = 0;
		float dist = startDist;
		
		for(int i = 0; i < windows.Count; ++i)
		{
			if(windows[i].style == style)
			{
				// x is subtracted from the running z to place the window, and x minus y is the
				// span the window takes from it.
				Vector2 bounds = windows[i].GetDepth();
				
				if(n == 0)
				{
					windows[i].transform.position = new Vector3(0.0f, 0.0f, dist - bounds.x);
					dist -= bounds.x - bounds.y;
				}
				else
				{
					windows[i].transform.position = new Vector3(0.0f, 0.0f, dist - distanceBetweenWindows - bounds.x);
					dist -= distanceBetweenWindows + (bounds.x - bounds.y);
				}
				
				n++;
			}
		}
		
		return dist;
	}
	
	public Window GetFirstWindow()
	{
		if(windows.Count == 0) { return null; }
		
		// Returns the window with the greatest z, which after a reorder is the first one placed;
		// on a tie the earlier one in the list wins.
		float pos = float.MinValue;
		int index = 0;
		
		for(int i = 0; i < windows.Count; ++i)
		{
			if(windows[i].transform.position.z > pos) 
			{
				pos = windows[i].transform.position.z;
				index = i;
			}
		}
		
		return windows[index];
	}
	
	public Window GetLastWindow()
	{
		if(windows.Count == 0) { return null; }
		
		// Returns the window with the smallest z, which after a reorder is the one placed furthest
		// toward negative z.
		float pos = float.MaxValue;
		int index = 0;
		
		for(int i = 0; i < windows.Count; ++i)
		{
			if(windows[i].transform.position.z < pos) 
			{
				pos = windows[i].transform.position.z;
				index = i;
			}
		}
		
		return windows[index];
	}
	
	//checking of viewing of object by camera
	public static Camera GetCameraThatContainsObject(GameObject obj)
	{
		// Bounds come from the renderer, else the collider, else a 0.01 box at the position; a
		// zero-size result also falls back to that box so the frustum test still has a volume.
		Bounds bounds = new Bounds(obj.transform.position, new Vector3(0.01f, 0.01f, 0.01f));
		if(obj.renderer != null) 
		{
			bounds = obj.renderer.bounds;
		}
		else if(obj.collider != null) 
		{
			bounds = obj.collider.bounds;
		}
		
		if(bounds.size.magnitude == 0.0f) 
		{
			bounds = new Bounds(obj.transform.position, new Vector3(0.01f, 0.01f, 0.01f));
		}

		Camera[] allCameras = Camera.allCameras;
		foreach(Camera  cam in allCameras)
		{
			// Cameras with an empty viewport are skipped; the first camera, in Camera.allCameras
			// order, whose frustum meets the bounds is returned.
			if(cam.rect.height == 0.0f || cam.rect.width == 0.0f) { continue; }
			
			Plane[] planes = GeometryUtility.CalculateFrustumPlanes(cam);
			if(GeometryUtility.TestPlanesAABB(planes, bounds)) { return cam; }
		}

		return null;
	}
	
	// because we see HUD tags through walls
	void CreateGUICamera()
	{
		if(guiCamera != null) { return; }
		
		GameObject go = new GameObject("CursorCamera");
		Camera menuCamera = go.AddComponent<Camera>();
		
		// flags
		menuCamera.isOrthoGraphic = true;
		menuCamera.orthographicSize = 100.0f;
		// Fully transparent background; clear flags depend on the level, Skybox on level 0 and
		// Nothing elsewhere, and OnLevelLoaded applies the same rule.
		menuCamera.backgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);

		if(Application.loadedLevel == 0)
			menuCamera.clearFlags = CameraClearFlags.Skybox;
		else
			menuCamera.clearFlags = CameraClearFlags.Nothing;
		
		
		// depth (highest cause always must be in front of any other camera)
		menuCamera.depth = 100.0f;
		menuCamera.farClipPlane = 10.0f;
		
		// position
		menuCamera.transform.position = Vector3.zero;
		
		// make it global
		guiCamera = menuCamera;
		
		// move in z axis
		if(sceneCameras.Count > 0)
		{
			// Places the camera farClipPlane units before the first listed scene camera;
			// UpdateGUICamera repeats this placement on every reorder.
			menuCamera.transform.Translate(0.0f, 0.0f, sceneCameras[0].transform.position.z - menuCamera.farClipPlane);
		}
		
		// RefreshSceneCameras assigns a depth to this camera like any other camera it finds.
		RefreshSceneCameras();
		// Kept across level loads, so OnLevelLoaded only moves it and resets its clear flags.
		DontDestroyOnLoad(guiCamera.gameObject);
	}
	
	// create hint FX camera for top window
	void CreateHintCamera()
	{
		if(GetWindow("HintFXWindow") != null) { return; }
		
		GameObject go = new GameObject("HintFXWindow");
		Window wnd = go.AddComponent<Window>();
		
		// Preloaded means RemoveWindow only hides it unless destroy is set; visible means
		// AddWindow shows it at once.
		wnd.style = Window.WindowStyle.Background;
		wnd.preloaded = true;
		wnd.visible = true;
		
		// make Child camera
		GameObject camGO = new GameObject("Root");
		Camera cam = camGO.AddComponent<Camera>();
		camGO.AddComponent<GUILayer>();
		
		// flags
		cam.isOrthoGraphic = true;
		cam.orthographicSize = 100.0f;
		cam.clearFlags = CameraClearFlags.Nothing;
		
		// RefreshSceneCameras replaces this depth from the camera's z whenever a reorder refreshes
		// the cameras.
		cam.depth = -100.0f;
		cam.farClipPlane = 10.0f;
		
		cam.transform.parent = wnd.transform;
		cam.transform.localPosition = Vector3.zero;
			
		AddWindow(wnd, null);
		// so we add hint window behind background windows but above them
		for(int i = 0; i < windows.Count; ++i)
		{
			if(windows[i] != wnd && windows[i].style == Window.WindowStyle.Background)
			{
				Window bkgWnd = windows[i];
				windows.Remove(wnd);
				// Moving it before the first other Background window gives it the earliest slot of
				// that group, and so the greatest z of any window.
				windows.Insert(windows.IndexOf(bkgWnd), wnd);
				break;
			}
		}
		
		ReorderWindows();
		
		// The camera is given both to LocationHint and to this manager's hintFXCamera.
		LocationHint.HintFXCamera = cam;
		hintFXCamera = cam;
	}

	void UpdateGUICamera()
	{
		if(guiCamera != null)
		{
			float z = 0.0f;
			float offset = guiCamera.farClipPlane;
			
			// The GUI camera is taken out of the list, placed farClipPlane before the lowest-z
			// remaining camera with a depth one above that camera's, and put back at the front. A
			// first camera at z -30 with depth -97 and a far plane of 10 put it at z -40 with
			// depth -96.
			if(sceneCameras.Contains(guiCamera))  
				sceneCameras.Remove(guiCamera);
			if(sceneCameras.Count > 0) 
				z = sceneCameras[0].transform.position.z;
			
			guiCamera.transform.position = new Vector3(0.0f, 0.0f, z - offset);
			guiCamera.depth = sceneCameras[0].depth + 1.0f;
			sceneCameras.Insert(0, guiCamera);
			
			if(GlobalsBridge.Instance.CursorManager.CurrentCursor != null)
				GlobalsBridge.Instance.CursorManager.CurrentCursor.BroadcastMessage("MakePixelPerfect",
					SendMessageOptions.DontRequireReceiver);
		}
	}

	void ClearDestroyedWindows()
	{
		int index = 0;
		// Destroyed Unity objects compare equal to null; the index advances only when nothing was
		// removed, so runs of destroyed entries are all cleared.
		while(index < windows.Count)
		{
			if(windows[index] == null)
			{
				windows.RemoveAt(index);
			}
			else
			{
				index++;
			}
		}
		
		index = 0;
		while(index < currentPopupWindow.Count)
		{
			if(currentPopupWindow[index] == null)
			{
				currentPopupWindow.RemoveAt(index);
			}
			else
			{
				index++;
			}
		}
	}

	public void DestroyAllWindows()
	{
		// Destroys every window, preloaded ones included, and empties the list;
		// ClearDestroyedWindows later clears the popup stack's dead entries.
		while(windows.Count > 0)
		{
			Destroy (windows[0].gameObject);
			windows.RemoveAt(0);
		}
	}
	
	void OnLevelLoaded(LevelsManager.Level loadedLevel)
	{
		// After a load: drop windows destroyed with the old level, recreate the hint window if it
		// is gone, and place the GUI camera again.
		ClearDestroyedWindows();
		CreateHintCamera();
		UpdateGUICamera();
		if(Application.loadedLevel == 0)
			guiCamera.clearFlags = CameraClearFlags.Skybox;
		else
			guiCamera.clearFlags = CameraClearFlags.Nothing;
	}
	
	void OnDestroy()
	{
		LevelsManager.OnLevelLoaded -= OnLevelLoaded;
	}
	
	public bool IsInterfaceVisible()
	{
		for(int i = 0; i < windows.Count; ++i)
		{
			if(windows[i].style == Window.WindowStyle.Interface && windows[i].visible)
				return true;
		}
		
		return false;
	}
	
	// this function converts position that seen one camera to position that seen other camera (z does not change)
	public static Vector3 ConvertPosition(Vector3 pos, Camera src, Camera dst, float z)
	{
		Vector3 scrPos = src.WorldToScreenPoint(pos);
		Vector3 wrldPos = dst.ScreenToWorldPoint(scrPos);
		
		return new Vector3(wrldPos.x, wrldPos.y, z);
	}

	public static bool IsObjectInWindow(GameObject obj)
	{
		// True when the object's top-level ancestor carries a Window.
		if(obj.transform.root != null && obj.transform.root.GetComponent<Window>() != null)
			return true;
		
		return false;
	}
	
	public Window[] GetVisibleWindowsOfType(Window.WindowStyle wtype)
	{
		int size = 0;
		for(int i = 0; i < windows.Count; ++i)
		{
			if(windows[i].style == wtype && windows[i].visible) { size++; }
		}
		
		// Returns null rather than an empty array when no visible window has this style; otherwise
		// a first pass sizes the array and a second fills it in list order.
		if(size == 0) { return null; }
		
		Window[] wnds = new Window[size];
		int n = 0;
		for(int i = 0; i < windows.Count; ++i)
		{
			if(windows[i].style == wtype && windows[i].visible)
			{
				wnds[n] = windows[i];
				n++;
			}
		}
		
		return wnds;
	}
}
