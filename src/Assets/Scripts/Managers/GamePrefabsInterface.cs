using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game interface (Prefabs/Interface/GameInterface) and the art of the inventory items.
/// </summary>
public static partial class GamePrefabs
{
	static partial void RegisterInterface()
	{
		EngineHost.RegisterPrefab(GameInterfaceManager.PrefabPath, GameInterface);
	}

	// the interface window a game's first level loads: its camera (200 units high) and under it a group per interface state,
	// each holding the parts the game's code finds in it; the screen's edges are x = +-133, y = +-100
	static GameObject GameInterface()
	{
		GameObject go = new GameObject("GameInterface");
		Window wnd = go.AddComponent<Window>();
		wnd.style = Window.WindowStyle.Interface;
		wnd.preloaded = true;
		Camera cam = At(go, "Root", 0f, 0f, 0f, typeof(Camera)).GetComponent<Camera>();
		cam.isOrthoGraphic = true;
		cam.orthographicSize = 100f;
		cam.clearFlags = CameraClearFlags.Depth;
		cam.farClipPlane = 10f;
		GameInterfaceManager gim = go.AddComponent<GameInterfaceManager>();
		gim.mainInterfaceCamera = cam;

		GameObject inventory = Group(gim, GameInterfaceManager.InterfaceState.Inventory);
		InventoryPanel(inventory, cam);
		Tip(inventory);
		QuickReplicas(inventory, cam);
		Hint<LocationHint>(inventory);
		// the ways button, whose tips show the passages, and the journal button with the bubble counting new notes
		Button(At(inventory, "WaysButton", 120f, -60f, 0f), typeof(SpriteButton), typeof(PassTipInventoryInterface));
		GameObject journal = Button(At(inventory, "JournalButton", 120f, -85f, 0f), typeof(SpriteInventoryButton), typeof(JournalButton));
		GameObject bubble = At(journal, "Bubble", 8f, 8f, -1f, typeof(tk2dSprite), typeof(Animation));
		journal.GetComponent<JournalButton>().Bubble = bubble;
		bubble.AddComponent<JournalNumericInInventoryPanel>().numericText = At(bubble, "Number", 0f, 0f, -1f, typeof(tk2dTextMesh)).GetComponent<tk2dTextMesh>();

		GameObject hiddenObject = Group(gim, GameInterfaceManager.InterfaceState.HiddenObject);
		Desk(hiddenObject, cam);
		Hint<MGHint>(hiddenObject);
		Back<HOBackButton>(gim.GetObjectsOfState(GameInterfaceManager.InterfaceState.HiddenObject));

		GameObject miniGame = Group(gim, GameInterfaceManager.InterfaceState.MiniGame);
		Hint<MGHint>(miniGame);
		Back<MGBackButton>(gim.GetObjectsOfState(GameInterfaceManager.InterfaceState.MiniGame));
		// the instructions desk, a part that each level gets anew as the back buttons: off the left edge until a mini-game with
		// instructions places it and its arrows; until then neither takes a tap
		GameObject parts = gim.GetObjectsOfState(GameInterfaceManager.InterfaceState.MiniGame).levelParts;
		MGDesk instructions = Button(At(parts, "Instructions", -160f, 0f, 0f), typeof(MGDesk)).GetComponent<MGDesk>();
		instructions.arrowOpen = Button(At(instructions.gameObject, "ArrowOpen", 20f, 0f, -1f)).GetComponent<tk2dSprite>();
		instructions.arrowClose = Button(At(instructions.gameObject, "ArrowClose", 20f, 0f, -1f)).GetComponent<tk2dSprite>();
		foreach (Collider collider in instructions.GetComponentsInChildren<Collider>(true))
			collider.enabled = false;
		// one pause button for every state, outside the groups
		Pause(cam.gameObject);
		return go;
	}

	static GameObject Group(GameInterfaceManager gim, GameInterfaceManager.InterfaceState state)
	{
		GameObject group = At(gim.mainInterfaceCamera.gameObject, state.ToString(), 0f, 0f, 5f);
		group.SetActive(false);
		GameInterfaceManager.InterfaceStateObjects objects = new GameInterfaceManager.InterfaceStateObjects();
		objects.state = state;
		objects.objectsGroup = group;
		gim.statesObjects.Add(objects);
		return group;
	}

	// the inventory desk low on the screen: its tap button and arrows above it, the slider with its substrate (six cells
	// of 20 units), the container of the cells, the page buttons at its ends, the page indicator and the blocker
	static void InventoryPanel(GameObject group, Camera cam)
	{
		GameObject desk = At(group, "InventoryPanel", 0f, -85f, 0f, typeof(tk2dSprite));
		InventoryPanel panel = desk.AddComponent<InventoryPanel>();
		panel.InventoryPreCuttingCamera = PreCuttingCamera(cam, -85f);
		panel.InventoryTapButton = Button(At(desk, "TapButton", 0f, 15f, 0f), typeof(SpriteButton));
		panel.UpArrow = At(desk, "UpArrow", 0f, 15f, -1f, typeof(tk2dSprite));
		panel.DownArrow = At(desk, "DownArrow", 0f, 15f, -1f, typeof(tk2dSprite));
		InventorySlider slider = At(desk, "Slider", 0f, 0f, 0f).AddComponent<InventorySlider>();
		slider.SubstrateVisual = At(slider.gameObject, "Substrate", 0f, 0f, 1f, typeof(BoxCollider), typeof(DeviceInput));
		slider.SubstrateVisual.GetComponent<BoxCollider>().size = new Vector3(120f, 20f, 1f);
		slider.SubstrateContainer = At(slider.gameObject, "Container", 0f, 0f, 0f);
		slider.leftButton = Button(At(slider.gameObject, "LeftButton", -70f, 0f, 0f), typeof(SpriteInventoryButton), typeof(InventoryButtonSenderMessage)).GetComponent<InventoryButtonSenderMessage>();
		slider.rightButton = Button(At(slider.gameObject, "RightButton", 70f, 0f, 0f), typeof(SpriteInventoryButton), typeof(InventoryButtonSenderMessage)).GetComponent<InventoryButtonSenderMessage>();
		slider.pageIndicator = At(slider.gameObject, "Page", 0f, -12f, -1f, typeof(tk2dSprite));
		slider.subBlocker = At(slider.gameObject, "Blocker", 0f, 0f, 0f);
		panel.Slider = slider;
		// the blood ring at the desk's left: a sprite per lit stone, and its sparkles
		GameObject ring = At(desk, "SpriteRing", -80f, 0f, 0f, typeof(BoxCollider));
		tk2dSprite.AddComponent(ring, tk2dSpriteCollectionData.Get("Ring"), 0);
		At(ring, "Sparkles", 0f, 0f, 0f, typeof(ParticleSystem));
		ring.AddComponent<BloodRing>();
	}

	// the panel's own camera over the six-cell view at height Y, just in front of the interface camera: only it takes clicks on
	// the cells (layer 16, as the slider puts them), so a cell outside the view takes none
	static Camera PreCuttingCamera(Camera cam, float y)
	{
		Camera view = At(cam.gameObject, "InventoryPreCuttingCamera", 0f, y, -1f, typeof(Camera)).GetComponent<Camera>();
		view.isOrthoGraphic = true;
		view.orthographicSize = 10f;
		view.clearFlags = CameraClearFlags.Depth;
		view.farClipPlane = cam.farClipPlane;
		float width = 2f * cam.orthographicSize * Screen.width / Screen.height;
		view.rect = new Rect(0.5f - 60f / width, (cam.orthographicSize + y - 10f) / (2f * cam.orthographicSize), 120f / width, 10f / cam.orthographicSize);
		view.cullingMask = view.eventMask = 1 << 16;
		cam.eventMask = ~(1 << 16);
		return view;
	}

	static void Tip(GameObject group)
	{
		GameObject tip = At(group, "ToolTip", 0f, 0f, 0f, typeof(tk2dSlicedSprite));
		At(tip, "Text", 0f, 0f, -1f, typeof(tk2dTextMesh));
		tip.AddComponent<ToolTip>();
	}

	// the quick replica bar, parked above the screen; shown, it comes down from the top with its hero at its left
	static void QuickReplicas(GameObject group, Camera cam)
	{
		GameObject bar = At(group, "QuickReplica", 0f, 150f, 0f, typeof(tk2dSlicedSprite));
		bar.GetComponent<tk2dSlicedSprite>().viewCamera = cam;
		QuickReplicaController quick = bar.AddComponent<QuickReplicaController>();
		quick.viewCamera = cam;
		quick.textArea = At(bar, "TextArea", 0f, 0f, 0f, typeof(BoxCollider), typeof(DeviceInput)).collider;
		quick.leftDecor = At(bar, "LeftDecor", 0f, 0f, -1f, typeof(tk2dSprite));
		quick.rightDecor = At(bar, "RightDecor", 0f, 0f, -1f, typeof(tk2dSprite));
	}

	// the hint button low on the left: the substrate that fills as it charges and the ellipse on the Lens that rises with it
	static void Hint<T>(GameObject group) where T : AHint
	{
		GameObject go = At(group, "Hint", -115f, -75f, 0f, typeof(BoxCollider));
		go.GetComponent<BoxCollider>().size = new Vector3(30f, 40f, 1f);
		AHint hint = go.AddComponent<T>();
		hint.Substrate = At(go, "Substrate", 0f, 0f, 0f, typeof(tk2dSlicedSprite)).GetComponent<tk2dSlicedSprite>();
		hint.MaxSubstrateDimension = hint.Substrate.dimensions = new Vector2(40f, 80f);
		hint.Ellipse = At(At(go, "Lens", 0f, 0f, -1f), "Ellipse", 0f, 0f, 0f, typeof(tk2dSprite));
	}

	// the back buttons, the group's parts that each level gets anew (an inactive prefab): the one that takes the scene's way
	// back, and the second that its Start looks for
	static void Back<T>(GameInterfaceManager.InterfaceStateObjects objects) where T : MonoBehaviour
	{
		GameObject parts = new GameObject("BackButtons");
		parts.SetActive(false);
		Button(At(parts, "BackButton", -115f, 85f, 0f), typeof(ControlMiniGameObject), typeof(T)).GetComponent<ControlMiniGameObject>().enableFromUp = true;
		At(parts, "BackLink", -115f, 85f, 1f, typeof(T));
		objects.levelParts = parts;
	}

	// the pause button at the top right (as deep as the groups' parts) and the blocker over the screen that it shows while the
	// scene shakes
	static void Pause(GameObject root)
	{
		PauseMenuButton pause = Button(At(root, "PauseMenuButton", 115f, 85f, 5f), typeof(SpriteButton), typeof(PauseMenuButton)).GetComponent<PauseMenuButton>();
		pause.Blocker = At(root, "Blocker", 0f, 0f, 1f, typeof(BoxCollider));
		pause.Blocker.GetComponent<BoxCollider>().size = new Vector3(270f, 200f, 1f);
		pause.Blocker.SetActive(false);
	}

	// the hidden-object desk low on the screen: the sheets of names under RootOfSheet, the sheet indicator below them
	static void Desk(GameObject group, Camera cam)
	{
		GameObject go = At(group, "Desk", 0f, -80f, 0f, typeof(tk2dSprite), typeof(BoxCollider));
		DeskObject desk = go.AddComponent<DeskObject>();
		// its blank sprite as large as a sheet, which the collider fits
		go.GetComponent<tk2dSprite>().scale = new Vector3(desk.SheetSize.x, desk.SheetSize.y, 1f);
		go.AddComponent<DeskObjectSheetTurning>();
		desk.HOPreCuttingCamera = cam;
		desk.RootOfSheet = At(go, "RootOfSheet", 0f, 0f, -1f);
		DeskObjectSheetIndicator sheets = At(go, "SheetIndicator", 0f, -17f, -1f).AddComponent<DeskObjectSheetIndicator>();
		sheets.templateEmptyIndicator = At(sheets.gameObject, "Empty", 0f, 0f, 0f, typeof(tk2dSprite));
		sheets.templateFullIndicator = At(sheets.gameObject, "Full", 0f, 0f, -1f, typeof(tk2dSprite));
	}

	// a sprite button of the interface (20 units square) with its scripts
	static GameObject Button(GameObject go, params Type[] scripts)
	{
		go.AddComponent<tk2dSprite>();
		go.AddComponent<BoxCollider>().size = new Vector3(20f, 20f, 1f);
		go.AddComponent<DeviceInput>();
		foreach (Type script in scripts)
			go.AddComponent(script);
		return go;
	}

	static GameObject At(GameObject parent, string name, float x, float y, float z, params Type[] components)
	{
		GameObject go = Child(parent, name, components);
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	// a hero who speaks: blank art of a head's size (96 pixels), pixel-perfect in the interface and dialog cameras (200 units
	// high), as the quick replica bar measures it when it shows the hero
	static GameObject Hero(string hero)
	{
		GameObject go = new GameObject(hero, typeof(BoxCollider), typeof(HeroController));
		tk2dSprite sprite = go.AddComponent<tk2dSprite>();
		sprite.SwitchCollectionAndSprite(tk2dSpriteCollectionData.Register(new tk2dSpriteCollectionData(hero, new tk2dSpriteDefinition(hero, 96, 96, tk2dSpriteDefinition.DefaultTexel))), 0);
		sprite.scale = new Vector3(100f, 100f, 1f);
		return go;
	}

	// the items' art: a blank collection of each item's picture and its small picture on the panel, which takes clicks
	static tk2dSpriteCollectionData ItemArt()
	{
		List<tk2dSpriteDefinition> sprites = new List<tk2dSpriteDefinition>();
		foreach (string item in GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.Inventory.Keys)
		{
			tk2dSpriteDefinition small = new tk2dSpriteDefinition(item + "_small", 64, 64, tk2dSpriteDefinition.DefaultTexel);
			small.colliderType = tk2dSpriteDefinition.ColliderType.Box;
			sprites.Add(small);
			sprites.Add(new tk2dSpriteDefinition(item, 96, 96, tk2dSpriteDefinition.DefaultTexel));
		}
		return tk2dSpriteCollectionData.Register(new tk2dSpriteCollectionData("InventoryItems", sprites.ToArray()));
	}
}
