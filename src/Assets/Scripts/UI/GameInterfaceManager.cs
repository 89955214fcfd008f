using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The in-game interface window kept across levels: one object group per interface state
/// (inventory panel, hidden-object desk, mini-game desk), of which at most one is shown.
/// </summary>
public class GameInterfaceManager : MonoBehaviour
{
	public const string PrefabPath = "Prefabs/Interface/GameInterface";

	public enum InterfaceState
	{
		None,
		Inventory,
		HiddenObject,
		MiniGame
	}

	// older name of the states; Hidden is None
	public static class GameInterfaceState
	{
		public const InterfaceState Hidden = InterfaceState.None;
	}

	[Serializable]
	public class InterfaceStateObjects
	{
		public InterfaceState state;
		public GameObject objectsGroup;
	}

	public delegate void OnInterfaceEventDelegate();
	public static event OnInterfaceEventDelegate OnMainInterfaceLoaded;
	public static event OnInterfaceEventDelegate OnInterfaceEnabled;

	public static GameInterfaceManager Instance = null;

	public Camera mainInterfaceCamera;
	public List<InterfaceStateObjects> statesObjects = new List<InterfaceStateObjects>();

	private static InterfaceState currentState = InterfaceState.None;

	public static InterfaceState CurrentState
	{
		get { return currentState; }
		set
		{
			if(currentState == value)
				return;
			InterfaceState prev = currentState;
			currentState = value;
			if(Instance != null)
				Instance.SwitchState(prev, value);
		}
	}

	public static void LoadInterface()
	{
		if(Instance != null)
			return;

		GameObject go = null;
		GameObject prefab = Resources.Load(PrefabPath, typeof(GameObject)) as GameObject;
		if(prefab != null && prefab.GetComponentsInChildren<GameInterfaceManager>(true).Length > 0)
		{
			go = (GameObject)Instantiate(prefab);
			go.name = go.name.Replace("(Clone)", string.Empty);
		}
		else
		{
			go = CreateInterface();
		}
		DontDestroyOnLoad(go);

		Instance = go.GetComponentsInChildren<GameInterfaceManager>(true)[0];

		Window wnd = go.GetComponent<Window>();
		if(wnd != null)
			GlobalsBridge.Instance.WindowsManager.ShowWindow(wnd, null);

		Instance.ApplyState();

		if(OnMainInterfaceLoaded != null)
			OnMainInterfaceLoaded();
	}

	// the interface built in code when no prefab holds it: a preloaded interface window with
	// its camera and an empty group per state under Root
	static GameObject CreateInterface()
	{
		GameObject go = new GameObject("GameInterface");
		Window wnd = go.AddComponent<Window>();
		wnd.style = Window.WindowStyle.Interface;
		wnd.preloaded = true;
		wnd.visible = true;

		GameObject root = new GameObject("Root");
		root.transform.parent = go.transform;
		root.transform.localPosition = Vector3.zero;

		Camera cam = root.AddComponent<Camera>();
		cam.isOrthoGraphic = true;
		cam.orthographicSize = 100.0f;
		cam.clearFlags = CameraClearFlags.Depth;
		cam.farClipPlane = 10.0f;

		GameInterfaceManager gim = go.AddComponent<GameInterfaceManager>();
		gim.mainInterfaceCamera = cam;
		foreach(InterfaceState state in Enum.GetValues(typeof(InterfaceState)))
		{
			if(state == InterfaceState.None)
				continue;
			GameObject group = new GameObject(state.ToString());
			group.transform.parent = root.transform;
			group.transform.localPosition = new Vector3(0, 0, 5);
			group.SetActive(false);

			InterfaceStateObjects objects = new InterfaceStateObjects();
			objects.state = state;
			objects.objectsGroup = group;
			gim.statesObjects.Add(objects);
		}
		return go;
	}

	public InterfaceStateObjects GetObjectsOfState(InterfaceState state)
	{
		for(int i = 0; i < statesObjects.Count; ++i)
		{
			if(statesObjects[i].state == state)
				return statesObjects[i];
		}
		return null;
	}

	// shows the stored state's group only (on load)
	void ApplyState()
	{
		for(int i = 0; i < statesObjects.Count; ++i)
		{
			if(statesObjects[i].objectsGroup != null && statesObjects[i].state != currentState)
				statesObjects[i].objectsGroup.SetActive(false);
		}
		EnableState(currentState);
	}

	void SwitchState(InterfaceState prev, InterfaceState next)
	{
		InterfaceStateObjects old = GetObjectsOfState(prev);
		if(old != null && old.objectsGroup != null && old.objectsGroup.activeSelf)
		{
			old.objectsGroup.BroadcastMessage("OnDisableInterface", SendMessageOptions.DontRequireReceiver);
			old.objectsGroup.SetActive(false);
		}
		EnableState(next);
	}

	void EnableState(InterfaceState state)
	{
		InterfaceStateObjects objects = GetObjectsOfState(state);
		if(objects != null && objects.objectsGroup != null)
		{
			objects.objectsGroup.SetActive(true);
			objects.objectsGroup.BroadcastMessage("OnEnableInterface", SendMessageOptions.DontRequireReceiver);
		}
		if(state != InterfaceState.None && OnInterfaceEnabled != null)
			OnInterfaceEnabled();
	}

	public void DestroyAllGameInterface()
	{
		GameObject root = transform.root.gameObject;
		root.BroadcastMessage("OnGameInterfaceDestroy", SendMessageOptions.DontRequireReceiver);

		Window wnd = root.GetComponent<Window>();
		if(wnd != null)
			GlobalsBridge.Instance.WindowsManager.RemoveWindow(wnd, true);
		else
			Destroy(root);

		if(Instance == this)
			Instance = null;
	}

	void OnDestroy()
	{
		if(Instance == this)
			Instance = null;
	}
}
