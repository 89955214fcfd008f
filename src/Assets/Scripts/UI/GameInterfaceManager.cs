using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The in-game interface window of a level (destroyed as the level ends): one object group per interface state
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

		GameObject go = (GameObject)Instantiate(Resources.Load(PrefabPath, typeof(GameObject)));
		go.name = go.name.Replace("(Clone)", string.Empty);
		DontDestroyOnLoad(go);

		Instance = go.GetComponentsInChildren<GameInterfaceManager>(true)[0];

		Window wnd = go.GetComponent<Window>();
		if(wnd != null)
		{
			GlobalsBridge.Instance.WindowsManager.ShowWindow(wnd, null);
			// the interface stays shown over every level: it does not hold the scene's zoom as a popup does
			CameraZoomer.RunZoom(go);
		}

		Instance.ApplyState();

		if(OnMainInterfaceLoaded != null)
			OnMainInterfaceLoaded();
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
		// the shown group lets go first, as a switch of state does
		CurrentState = InterfaceState.None;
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
