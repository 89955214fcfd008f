/*
 * Runs a screen window whose content either sits under a child named "Root" (preloaded) or arrives
 * later from a level load through AttachObjects. Visibility is set by switching every collected
 * camera's culling mask between all layers (-1) and none (0); the GameObjects stay active. Cameras
 * are gathered recursively, sorted by z and given consecutive depths by SetCameraDepths. Lifecycle
 * events reach child components through BroadcastMessage, which WindowAppearance handles.
 * DeactivateWindow and ActivateWindow disable and restore colliders, remembering which were
 * already off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Window : MonoBehaviour
{
	public enum WindowStyle
	{
		Background,
		Normal,
		TopMost,
		Interface
	}
	
	/// <summary>
	/// WindowAppearance sets this: Hidden on creation, Showing and Visible around an animated show,
	/// Hiding during an animated removal.
	/// </summary>
	public enum State
	{
		None,		
		Hidden,
		Showing,
		Visible,
		Hiding
	}
	
	/// <summary>
	/// Payload for OnDelayedRemove: WindowAppearance uses Delay as the hide-tween duration and
	/// passes Destroy on to WindowsManager.RemoveWindow.
	/// </summary>
	public class DRCData
	{
		public float Delay;

		public bool Destroy;

		public DRCData(float delay, bool destroy)
		{
			this.Delay = delay;
			this.Destroy = destroy;
		}
	}

	[NonSerialized]
	public WindowsManager container;

	public WindowStyle style = WindowStyle.Normal;

	/// <summary>
	/// Passed to LevelsManager.GoByWay when the window is not preloaded.
	/// </summary>
	public string wayToLoad = string.Empty;

	[HideInInspector]
	public bool autoLoadOnStart;

	public bool preloaded;

	[NonSerialized]
	public Window.State windowState = Window.State.None;

	[NonSerialized]
	public bool waitingForLevel;

	/// <summary>
	/// Filled by ProcessAttachedObjects and kept sorted by ascending z; their culling masks carry
	/// the window's visibility.
	/// </summary>
	[NonSerialized]
	public List<Camera> cameras = new List<Camera>();
	
	[NonSerialized]
	public GameObject root;

	/// <summary>
	/// Show and Hide test this flag. When it is false, ProcessAttachedObjects blanks newly found
	/// cameras.
	/// </summary>
	public bool visible = true;

	[NonSerialized]
	public int id = -1;

	[NonSerialized]
	public bool activated = true;

	protected bool wasLoaded;

	/// <summary>
	/// Colliders that were already disabled when DeactivateWindow ran, so ActivateWindow leaves
	/// them off. It stays null until the first deactivation, and Show treats non-null as
	/// "deactivation has happened".
	/// </summary>
	private List<Collider> deactivatedColliders;

	/// <summary>
	/// Load inside Init may show a preloaded window, but InternalHide at the end still leaves every
	/// window hidden after Awake. OnWindowCreated is broadcast in between.
	/// </summary>
	private void Awake()
	{
		if (!this.wasLoaded)
		{
			this.Init();
		}
		base.BroadcastMessage("OnWindowCreated", this, SendMessageOptions.DontRequireReceiver);
		this.InternalHide();
	}

	public void Init()
	{
		if (this.autoLoadOnStart || this.preloaded)
		{
			this.Load();
		}
		if (this.container)
		{
			this.container.RefreshSceneCameras();
		}
	}

	/// <summary>
	/// Returns true when already loaded or when GoByWay started a level load; waitingForLevel then
	/// stays true until AttachObjects. Returns false for the preloaded path, and also when GoByWay
	/// fails; in that case wasLoaded stays false, so a later call tries again.
	/// </summary>
	public bool Load()
	{
		if (this.wasLoaded)
		{
			return true;
		}
		if (!this.preloaded)
		{
			if (GlobalsBridge.Instance.LevelsManager.GoByWay(this.wayToLoad))
			{
				this.waitingForLevel = true;
				this.wasLoaded = true;
				return true;
			}
		}
		else 
		{
			// A preloaded window needs a direct child named "Root"; without it, FindChild returns
			// null and reading .gameObject throws.
			this.root = gameObject.transform.FindChild("Root").gameObject;
			this.AttachPreloadedObjects();
			this.waitingForLevel = false;
			if (this.visible)
			{
				this.InternalShow();
			}
			else
			{
				this.InternalHide();
			}
			this.wasLoaded = true;
		}
		return false;
	}

	public void AttachPreloadedObjects()
	{
		this.cameras.Clear();
		this.ProcessAttachedObjects(base.gameObject);
		this.SortCameras();
	}

	/// <summary>
	/// Reparents loaded content under this window at its position and rebuilds the camera list.
	/// container must be set, because RemoveWindowCameras uses it before the null check below. The
	/// zero source point becomes an offset of minus half the screen size in WindowAppearance.
	/// </summary>
	public void AttachObjects(GameObject rootObj)
	{		
		root = rootObj;
		root.transform.position = base.transform.position;
		root.transform.parent = base.transform;
		this.cameras.Clear();
		this.container.RemoveWindowCameras(this);
		this.ProcessAttachedObjects(root);
		this.SortCameras();
		this.waitingForLevel = false;
		if (this.container)
		{
			this.container.ReorderWindows();
		}
		this.WindowWasAddedCallback(Vector2.zero);
	}
	
	/// <summary>
	/// Depth-first walk over the whole hierarchy. Each camera gets its tag cleared and joins the
	/// list. Clear flags that are neither Nothing nor Depth (so Skybox or SolidColor) become
	/// Nothing.
	/// </summary>
	public void ProcessAttachedObjects(GameObject parent)
	{
		if (parent.GetComponent<Camera>() != null)
		{
			parent.GetComponent<Camera>().tag = string.Empty;
			if (parent.GetComponent<Camera>().clearFlags != CameraClearFlags.Nothing && parent.GetComponent<Camera>().clearFlags != CameraClearFlags.Depth)
			{
				parent.GetComponent<Camera>().clearFlags = CameraClearFlags.Nothing;
			}
			if (!this.visible)
			{
				parent.GetComponent<Camera>().cullingMask = 0;
			}
			this.cameras.Add(parent.GetComponent<Camera>());
		}
		foreach (Transform transform in parent.transform)
		{
			this.ProcessAttachedObjects(transform.gameObject);
		}
	}

	/// <summary>
	/// -1 makes the cameras render every layer; InternalHide's 0 renders none.
	/// </summary>
	protected void InternalShow()
	{
		this.visible = true;
		for (int i = 0; i < this.cameras.Count; i++)
		{
			this.cameras[i].cullingMask = -1;
		}
	}

	protected void InternalHide()
	{
		this.visible = false;
		for (int i = 0; i < this.cameras.Count; i++)
		{
			this.cameras[i].cullingMask = 0;
		}
	}

	public void Show()
	{
		this.Show(true);
	}

	/// <summary>
	/// Does nothing if already visible. Colliders are reactivated, and the camera masks restored,
	/// before OnShowWindow is broadcast.
	/// </summary>
	public void Show(bool callback)
	{
		if (this.visible)
		{
			return;
		}
		if (this.deactivatedColliders != null)
		{
			this.ActivateWindow();
		}
		this.InternalShow();
		CameraZoomer.StopZoom(base.gameObject);
		if (callback)
		{
			base.BroadcastMessage("OnShowWindow", SendMessageOptions.DontRequireReceiver);
		}
	}

	public void Hide()
	{
		this.Hide(true);
	}

	/// <summary>
	/// OnHideWindow is broadcast while the cameras still render; the masks are cleared afterwards.
	/// </summary>
	public void Hide(bool callback)
	{
		if (!this.visible)
		{
			return;
		}
		if (callback)
		{
			base.BroadcastMessage("OnHideWindow", SendMessageOptions.DontRequireReceiver);
		}
		this.InternalHide();
		CameraZoomer.RunZoom(base.gameObject);
	}

	public void WindowWasAddedCallback(Vector2 srcPos)
	{
		base.BroadcastMessage("OnWindowWasAdded", srcPos, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Returns true when a child WindowAppearance has animatedHide. That component's hide tween
	/// then calls RemoveWindow itself from OnHidden.
	/// </summary>
	public bool DelayedRemoveCallback(Window.DRCData data)
	{
		base.BroadcastMessage("OnDelayedRemove", data, SendMessageOptions.DontRequireReceiver);
		if (base.GetComponentInChildren<WindowAppearance>() != null && base.GetComponentInChildren<WindowAppearance>().animatedHide)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// x is the largest camera z plus far clip, y the smallest camera z plus near clip, both
	/// relative to root z. Example: one camera at z=-10 with near 0.3 and far 100, root at 0, gives
	/// (90, -9.7). Null cameras are skipped, and an empty list returns zero. root must be set once
	/// any camera exists.
	/// </summary>
	public Vector2 GetDepth()
	{
		if (this.cameras.Count == 0)
		{
			return Vector2.zero;
		}
		float maxDepth = float.MinValue;
		float minDepth = float.MaxValue;
		for (int i = 0; i < this.cameras.Count; i++)
		{
			if (!(this.cameras[i] == null))
			{
				if (this.cameras[i].transform.position.z + this.cameras[i].farClipPlane - this.root.transform.position.z > maxDepth)
				{
					maxDepth = this.cameras[i].transform.position.z + this.cameras[i].farClipPlane - this.root.transform.position.z;
				}
				if (this.cameras[i].transform.position.z + this.cameras[i].nearClipPlane - this.root.transform.position.z < minDepth)
				{
					minDepth = this.cameras[i].transform.position.z + this.cameras[i].nearClipPlane - this.root.transform.position.z;
				}
			}
		}
		return new Vector2(maxDepth, minDepth);
	}

	/// <summary>
	/// Includes parent itself; the caller seeds res, e.g. float.MaxValue when min is true.
	/// </summary>
	public void GetMinMaxObjectsZ(Transform parent, ref float res, bool min)
	{
		if ((min && parent.position.z < res) || (!min && parent.position.z > res))
		{
			res = parent.position.z;
		}
		foreach (Transform child in parent)
		{
			this.GetMinMaxObjectsZ(child, ref res, min);
		}
	}

	private static int CompareCameras(Camera cx, Camera cy)
	{
		if (cx.transform.position.z < cy.transform.position.z)
		{
			return -1;
		}
		if (cx.transform.position.z > cy.transform.position.z)
		{
			return 1;
		}
		return 0;
	}

	public void SortCameras()
	{
		this.cameras.Sort(new Comparison<Camera>(Window.CompareCameras));
	}

	/// <summary>
	/// Example: startDepth 10 with three cameras gives depths 11, 12 and 13 and returns 13, the
	/// last depth used, so the next window's first camera gets 14.
	/// </summary>
	public float SetCameraDepths(float startDepth)
	{
		for (int i = 0; i < this.cameras.Count; i++)
		{
			this.cameras[i].depth = startDepth + 1f + (float)i;
		}
		return startDepth + (float)this.cameras.Count;
	}

	/// <summary>
	/// Searches Root/Objects (the node WindowAppearance builds) and falls back to the whole window.
	/// Colliders already disabled are recorded before all are switched off.
	/// </summary>
	public void DeactivateWindow()
	{
		if (!this.activated)
		{
			return;
		}
		if (this.deactivatedColliders == null)
		{
			this.deactivatedColliders = new List<Collider>();
		}
		this.deactivatedColliders.Clear();
		Transform transform = base.transform.Find("Root/Objects");
		if (transform == null)
		{
			transform = base.transform;
		}
		Collider[] colliders = transform.GetComponentsInChildren<Collider>();
		foreach (Collider collider in colliders)
		{
			if (!collider.enabled)
			{
				this.deactivatedColliders.Add(collider);
			}
		}
		ColliderWorker.UnActivateRecursivilityColliders(transform.gameObject);
		base.BroadcastMessage("OnDeactivateWindow", SendMessageOptions.DontRequireReceiver);
		this.activated = false;
	}

	/// <summary>
	/// Scans the whole window, not only Root/Objects, and re-enables each disabled collider that
	/// was not recorded as already off.
	/// </summary>
	public void ActivateWindow()
	{
		if (this.activated)
		{
			return;
		}
		if (this.deactivatedColliders == null)
		{
			this.deactivatedColliders = new List<Collider>();
		}
		Collider[] colliders = base.transform.GetComponentsInChildren<Collider>();
		foreach (Collider collider in colliders)
		{
			if (!this.deactivatedColliders.Contains(collider) && !collider.enabled)
			{
				collider.enabled = true;
			}
		}
		base.BroadcastMessage("OnActivateWindow", SendMessageOptions.DontRequireReceiver);
		this.activated = true;
	}
}
