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
		EngineHost.RegisterPrefab("Prefabs/Inventory/InventoryObject", InventoryObject);
		EngineHost.RegisterPrefab("Prefabs/Dialogs/DialogWindow", DialogWindow);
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

	// a cell of the inventory panel: the item's picture (the part that takes clicks), the count bubble, the gear of an unfinished item
	static GameObject InventoryObject()
	{
		GameObject go = new GameObject("InventoryObject", typeof(InventoryFromPanelObject));
		Child(go, "Picture", typeof(tk2dSprite), typeof(BoxCollider), typeof(DeviceInput)).GetComponent<tk2dSprite>().Collection = tk2dSpriteCollectionData.Get("InventoryItems");
		Child(Child(go, "Bubble", typeof(tk2dSprite)), "Number", typeof(tk2dTextMesh));
		Child(go, "Gear", typeof(tk2dSprite));
		return go;
	}

	// the dialog window: its camera, the replica panel with its text area, and the next, skip and done buttons below it
	static GameObject DialogWindow()
	{
		GameObject go = new GameObject("DialogWindow");
		Window wnd = go.AddComponent<Window>();
		wnd.style = Window.WindowStyle.TopMost;
		wnd.preloaded = true;
		Camera cam = Child(go, "Root", typeof(Camera)).GetComponent<Camera>();
		cam.isOrthoGraphic = true;
		cam.orthographicSize = 100f;
		cam.farClipPlane = 10f;
		cam.clearFlags = CameraClearFlags.Depth;
		GameObject panel = Child(cam.gameObject, "Panel", typeof(tk2dSprite));
		panel.transform.localPosition = new Vector3(0f, 0f, 5f);
		DialogController dialog = panel.AddComponent<DialogController>();
		dialog.viewCamera = cam;
		dialog.textArea = Child(panel, "TextArea", typeof(BoxCollider)).collider;
		dialog.nextButton = DialogButton(cam.gameObject, "Next", 60f);
		dialog.skipButton = DialogButton(cam.gameObject, "Skip", -60f);
		dialog.doneButton = DialogButton(cam.gameObject, "Done", 0f);
		return go;
	}

	static TextButton DialogButton(GameObject root, string name, float x)
	{
		GameObject go = Child(root, name, typeof(tk2dTextMesh), typeof(BoxCollider), typeof(DeviceInput), typeof(TextButton));
		go.transform.localPosition = new Vector3(x, -60f, 4f);
		go.GetComponent<BoxCollider>().size = new Vector3(40f, 10f, 1f);
		return go.GetComponent<TextButton>();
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
