using System;
using UnityEngine;

/// <summary>
/// The prefabs that the start of the game loads from Resources, in their plainest working form:
/// each one is the game's component with the children and fields its code reads. Art stays blank.
/// </summary>
public static class GamePrefabs
{
	public static void Register()
	{
		CursorPrefabs.RegisterAll();
		Manager<WindowsManager>();
		Manager<LevelsManager>();
		Manager<PlayersManager>();
		Manager<LocalizationManager>();
		Manager<DialogsManager>();
		Manager<JournalManager>();
		Manager<LocatorManager>();
		EngineHost.RegisterPrefab("Globals/AudioManager", AudioManagerPrefab);
		EngineHost.RegisterPrefab("Prefabs/Interface/LoadingScreen", LoadingScreen);
		EngineHost.RegisterPrefab("Prefabs/Interface/FPS", () => new GameObject("FPS", typeof(tk2dTextMesh)));
	}

	static void Manager<T>() where T : GlobalManager
	{
		EngineHost.RegisterPrefab("Globals/" + typeof(T).Name, () => new GameObject(typeof(T).Name, typeof(T)));
	}

	static GameObject AudioManagerPrefab()
	{
		GameObject go = new GameObject("AudioManager", typeof(PlaylistContainer), typeof(SceneToPlaylistLinker));
		go.GetComponent<PlaylistContainer>().PlaylistsData = new System.Collections.Generic.List<PlaylistContainer.Playlist>();
		go.AddComponent<AudioManager>().soundGroups = new AudioManager.SoundGroup[0];
		return go;
	}

	static GameObject LoadingScreen()
	{
		GameObject go = new GameObject("LoadingScreen", typeof(tk2dSprite), typeof(BoxCollider));
		Loading loading = go.AddComponent<Loading>();
		loading.text = Child(go, "Text", typeof(tk2dTextMesh)).GetComponent<tk2dTextMesh>();
		loading.bottle = Child(go, "Bottle", typeof(tk2dSprite)).GetComponent<tk2dSprite>();
		loading.blood = Child(go, "Blood", typeof(tk2dSprite)).GetComponent<tk2dSprite>();
		loading.cap = Child(go, "Cap", typeof(tk2dSprite)).GetComponent<tk2dSprite>();
		loading.cap.transform.localPosition = new Vector3(0, 0.5f, 0);
		return go;
	}

	static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		GameObject child = new GameObject(name, components);
		child.transform.parent = parent.transform;
		return child;
	}
}
