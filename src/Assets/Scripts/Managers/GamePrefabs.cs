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
		EngineHost.RegisterPrefab("Prefabs/Interface/PauseMenuWindow", PauseMenuWindow);
		EngineHost.RegisterPrefab("Prefabs/Effects/LocationHint/LocationHint", () => new GameObject("LocationHint", typeof(LocationHintParticleEffecter)));
		EngineHost.RegisterPrefab("Prefabs/Effects/PassTypeHint/PassTypeHint", () => new GameObject("PassTypeHint", typeof(LocationTransferHintParticalEffecter)));
		EngineHost.RegisterPrefab("Prefabs/Effects/InventoryHint/InventoryHint", () => new GameObject("InventoryHint", typeof(InventoryHintParticleEffecter)));
		foreach (string particles in new string[] { "Inventory/InventoryObjectHint", "Inventory/InventoryObjectHint1", "Inventory/InventoryTail",
			"Inventory/InventoryBum", "Inventory/InventoryShowNewObject", "Inventory/InventoryObjectSelection", "Scene/InteractiveObject", "MiniGames/MagicFlames" })
			EngineHost.RegisterPrefab("Prefabs/Particles/" + particles, Particles);
	}

	// a short burst of particles; the art of the effect is not here
	static GameObject Particles()
	{
		GameObject go = new GameObject("Particles", typeof(MeshRenderer));
		ParticleSystem ps = go.AddComponent<ParticleSystem>();
		ps.loop = false;
		ps.duration = 1f;
		ps.emissionRate = 120f;
		ps.startLifetime = 0.5f;
		return go;
	}

	static GameObject PauseMenuWindow()
	{
		GameObject go = new GameObject("PauseMenuWindow", typeof(Window));
		Child(go, "PauseMenu", typeof(PauseMenu));
		return go;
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
