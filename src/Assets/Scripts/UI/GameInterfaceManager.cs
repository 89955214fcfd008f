using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The in-game interface window of a game (kept across its levels; the main menu destroys it): one object group per
/// interface state (inventory panel, hidden-object desk, mini-game desk), of which at most one is shown.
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
		// the prefab of the group's parts that each level gets anew (the back buttons, whose Start takes over the level's way back)
		public GameObject levelParts;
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
		Instance.RenewLevelParts();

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

	void Awake()
	{
		LevelsManager.OnLevelEnding += OnLevelEnding;
	}

	// as a level ends, the shown group lets go (the next level's scene shows its state again) and the level parts are made anew
	void OnLevelEnding()
	{
		CurrentState = InterfaceState.None;
		RenewLevelParts();
	}

	void RenewLevelParts()
	{
		for(int i = 0; i < statesObjects.Count; ++i)
		{
			GameObject prefab = statesObjects[i].levelParts;
			if(prefab == null)
				continue;
			Transform group = statesObjects[i].objectsGroup.transform;
			Transform last = group.Find(prefab.name);
			if(last != null)
				Destroy(last.gameObject);
			GameObject parts = (GameObject)Instantiate(prefab);
			parts.name = prefab.name;
			parts.transform.parent = group;
			parts.transform.localPosition = Vector3.zero;
			parts.SetActive(true);
		}
	}

	public void DestroyAllGameInterface()
	{
		// the shown group hears of it first, then lets go, as a switch of state does
		GameObject root = transform.root.gameObject;
		root.BroadcastMessage("OnGameInterfaceDestroy", SendMessageOptions.DontRequireReceiver);
		CurrentState = InterfaceState.None;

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
		LevelsManager.OnLevelEnding -= OnLevelEnding;
		if(Instance == this)
			Instance = null;
	}
}
