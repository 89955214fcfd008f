using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The prefabs that the start of the game loads from Resources, in their plainest working form:
/// each one is the game's component with the children and fields its code reads. Art stays blank.
/// </summary>
public static partial class GamePrefabs
{
	public static void Register()
	{
		ProjectSettings.Apply();
		CursorPrefabs.RegisterAll();
		Manager<WindowsManager>();
		Manager<LevelsManager>();
		Manager<PlayersManager>();
		Manager<LocalizationManager>();
		EngineHost.RegisterPrefab("Globals/DialogsManager", DialogsManagerPrefab);
		foreach (string line in HeroDialogs)
		{
			string hero = line.Split(' ')[0].TrimEnd('*');
			EngineHost.RegisterPrefab("Prefabs/Dialogs/Heroes/" + hero, () => Hero(hero));
		}
		EngineHost.RegisterPrefab("Globals/LocatorManager", LocatorManagerPrefab);
		EngineHost.RegisterPrefab("Globals/AudioManager", AudioManagerPrefab);
		EngineHost.RegisterPrefab("Prefabs/Interface/LoadingScreen", LoadingScreen);
		EngineHost.RegisterPrefab("Prefabs/Inventory/InventoryObject", InventoryObject);
		EngineHost.RegisterPrefab("Prefabs/Dialogs/DialogWindow", DialogWindow);
		EngineHost.RegisterPrefab("Prefabs/Effects/LocationHint/LocationHint", () => new GameObject("LocationHint", typeof(LocationHintParticleEffecter)));
		EngineHost.RegisterPrefab("Prefabs/Effects/PassTypeHint/PassTypeHint", () => new GameObject("PassTypeHint", typeof(LocationTransferHintParticalEffecter)));
		EngineHost.RegisterPrefab("Prefabs/Effects/InventoryHint/InventoryHint", () => new GameObject("InventoryHint", typeof(InventoryHintParticleEffecter)));
		foreach (string particles in new string[] { "Inventory/InventoryObjectHint", "Inventory/InventoryObjectHint1", "Inventory/InventoryTail",
			"Inventory/InventoryBum", "Inventory/InventoryShowNewObject", "Inventory/InventoryObjectSelection", "Scene/InteractiveObject", "MiniGames/MagicFlames" })
			EngineHost.RegisterPrefab("Prefabs/Particles/" + particles, Particles);
		RegisterInterface();
		RegisterWindows();
		RegisterStory();
	}

	// each in its own file: the game interface, the windows and effects, the story's data
	static partial void RegisterInterface();
	static partial void RegisterWindows();
	static partial void RegisterStory();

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
		Child(go, "Picture", typeof(tk2dSprite), typeof(BoxCollider), typeof(DeviceInput)).GetComponent<tk2dSprite>().Collection = ItemArt();
		Child(Child(go, "Bubble", typeof(tk2dSprite)), "Number", typeof(tk2dTextMesh));
		Child(go, "Gear", typeof(tk2dSprite));
		return go;
	}

	// the dialog window: its camera, the replica panel with its text area, and the next, skip and done buttons below it;
	// behind them a collider over the screen takes the taps beside them
	static GameObject DialogWindow()
	{
		GameObject go = new GameObject("DialogWindow");
		Camera cam = PopupWindowRoot(go, Window.WindowStyle.TopMost);
		Blocker(cam);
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

	// a collider over the screen behind a window's buttons, which takes the taps beside them
	static void Blocker(Camera cam)
	{
		GameObject blocker = Child(cam.gameObject, "Blocker", typeof(BoxCollider));
		blocker.transform.localPosition = new Vector3(0f, 0f, 9f);
		blocker.GetComponent<BoxCollider>().size = new Vector3(ScreenCover, ScreenCover, 1f);
	}

	static void Manager<T>() where T : GlobalManager
	{
		EngineHost.RegisterPrefab("Globals/" + typeof(T).Name, () => new GameObject(typeof(T).Name, typeof(T)));
	}

	// the sound groups and sounds that the code plays by name ("*": the code keeps it playing until it stops it); the music
	// group holds the track of each playlist the code names ("Emotional", "Intro"). Each sound is a blank clip: 1 s, the music 10 s.
	static readonly string[] SoundGroups = {
		"Music: Emotional Intro",
		"Sounds: CircleOnMap Click Enter HintClicked hoCompleted hos_anticlick ItemFound ItemsToInventory ItemWasInstalled JournalTurnPage minigameCompleted QuickReplicaHide QuickReplicaShown RingDrinkBlood RingFlashStone RingToWindow ScrollInventory Walk WindowOpened WrongAppliance",
		"AntiquaryShop: ClawAccomplished ClawFail ClawFallingDown ClawMoving ClawStopped ClawTakingUp ClawToyFallen",
		"Bog: BatCatched LoadAmmo Shoot WoodDrop WorkSaw",
		"Bridge: HeartBeat",
		"Cemetery: FlyingCrow PlateHacking PlateThrowing ShovelDigging SkullOpen",
		"CenterStreet: AttachNote BreakingGlass BrickFlying BrickOnPhone DialDown DialUp DropCoin GlassMoving KeyInserted KeyTurnEven KeyTurnOdd LongBeep* OldManNewsPaperDown RightBallPosition SetCorkscrew SetSpoke ShortBeep*",
		"Corridor: CloseFinger ConfuseSpiders MatchSpiders OilWork OpenChest OpenFinger SelectSpider TakeSpear UnselectSpider",
		"JessHouse: AmuletFalling HiddenSymbolPicked MacheteAction MonocleActive MonocleDeactivated ScoopDigging StickApplied SymbolInstalled",
		"JessRoom: BallInstalled BallLighting BoardInstalled Circle_on_map CurtainsOff CuttingSeat FeedingSwine Fur HungrySwine MovingPaper Swine",
		"Laboratory: Discilation GazLoop* Generator Pounder Powder SocketPlug TorchBurning TurnOnLights WaterLoop*",
		"LawrenceHouse: BreakingRocks",
		"LawrenceRoom: BoilingAmber PutInAmber TorchBurning WoodBurning",
		"OutDoors: HacksawSharpening",
		"Parking: CarDrive CloseHoodIgnition DoorOpened GateOpening GearSlide OpenHood RotateTube SetGear SpinningGear1 TakeGear",
		"Prison: GrateOpen PliersAction",
		"Pub: Pub_AttachProjectorToWall Pub_Beer_Filled_Glasses Pub_Beer_Sliding_Glasses_Long Pub_Bingo Pub_InsertAnyItem Pub_Pouring_Glass Pub_Projector Pub_PushingProjectorScreen Pub_RewindFilm Pub_ShotGarlic",
		"SideStreet: BlindnessTod ManHoleMoving1 ManHoleMoving2 PipeInstalled StoppedWaterStream TodPowder WaterBoiling WaterStream WreckingPipe",
		"SittingRoom: CupboardPlay PictureFallen PressCodeButton StoneClick StoneMove StoneSet UnPressCodeButton ZackHide ZackUp",
		"TheLake: AxeAtGlass BoltDroped FishingLine MoveRod SqueezyDoor TryOpen Unlocked WoodBridge",
		"TheLakeBarn: AxeAtDoor",
		"Vault: ConstantineHide ConstantineShow doorDrop rebuildRocks stoneFix",
		"ZackRoom: BraceletsOpening Charging Damaged Explosion FallenGirder Fire Shot ZakShot Zak_Damaged",
	};

	static GameObject AudioManagerPrefab()
	{
		GameObject go = new GameObject("AudioManager", typeof(PlaylistContainer), typeof(SceneToPlaylistLinker));
		List<AudioManager.SoundGroup> groups = new List<AudioManager.SoundGroup>();
		foreach (string line in SoundGroups)
		{
			string[] names = line.Split(new[] { ':', ' ' }, StringSplitOptions.RemoveEmptyEntries);
			AudioManager.SoundGroup group = new AudioManager.SoundGroup(names[0]);
			AudioManager.SoundType type = names[0] == "Music" ? AudioManager.SoundType.Music : AudioManager.SoundType.SoundFX;
			for (int i = 1; i < names.Length; i++)
			{
				string name = names[i].TrimEnd('*');
				string path = "Audio/" + names[0] + "/" + name;
				EngineHost.RegisterAsset(path, AudioClip.Create(name, (type == AudioManager.SoundType.Music ? 10 : 1) * 44100, 2, 44100, false));
				group.AddSound(new AudioManager.Sound(name, type) { path = path, loop = names[i].EndsWith("*") });
			}
			groups.Add(group);
		}
		List<PlaylistContainer.Playlist> playlists = new List<PlaylistContainer.Playlist>();
		foreach (string name in new[] { "Emotional", "Intro" })
		{
			PlaylistContainer.Playlist playlist = new PlaylistContainer.Playlist { Name = name };
			playlist.Tracks.Add(new PlaylistContainer.Sound { Name = name, Group = "Music" });
			playlists.Add(playlist);
		}
		go.GetComponent<PlaylistContainer>().PlaylistsData = playlists;
		go.GetComponent<SceneToPlaylistLinker>().links = new SceneToPlaylistLinker.MusicLink[0];
		go.AddComponent<AudioManager>().soundGroups = groups.ToArray();
		return go;
	}

	// the heroes who speak ("*": the main hero, Tod) and the dialogs and quick replicas the code starts by name, each one
	// replica said by the hero of its line, its text the localization id "D_" + the dialog's name; a dialog whose name
	// names Tod beside the hero of its line holds a replica of each, in the order named, the second's text "D_" + name + "_2"
	static readonly string[] HeroDialogs = {
		"Tod* Bog_Sticks_Crochet_Replica Bog_Sticks_Nests_Replica Bridge_TodFirstDialog CenterStreet_Tod_Replica_2 CenterStreet_Tod_Replica_3 CenterStreet_Tod_Replica_4 CenterStreet_WrongPhoneNumber_Replica Corridor_Knight DarkForest_AlreadyWasHere DarkForest_Crow_Replica DarkForest_SoDark InventorySaw JessHouse_Tod_Replica_2 JessRoom_Tod_Replica_1 JessRoom_Tod_Replica_2 JessRoom_Tod_Replica_4 Laboratory_Tod_Replica_1 Pub_Tod_Replica_1 Pub_Tod_Replica_2 SideStreet_GartlicInPub SideStreet_SunBurn TheLakeBoat_Tod_Replica_2 ZackRoom_Tod_Replica_1 WrongAppliance_0 WrongAppliance_1 WrongAppliance_2",
		"Lawrence Bridge_LawrenceBlood_2 Bridge_Lawrence_BatCatch_1 Bridge_TalkDialog Bridge_TalkDialog_2 CenterStreet_Tod_Law_1 JessHouse_Tod_Law_1 JessHouse_Tod_Law_4 JessRoom_Tod_Law_1 JessRoom_Tod_Law_2 JessRoom_Tod_Law_3 JessRoom_Tod_Law_4 Parking_Tod_Law_1 TheLake_Law_Dialog1",
		"Konstantin JessRoom_Tod_Const_1 JessRoom_Tod_Const_3 JessRoom_Tod_Const_4 Vault_Constantin",
		"Zack Prison_Zack_Tod SittingRoom_Zack_Tod ZackRoom_FristDialog ZackRoom_SecondDialog",
		"OldMan CenterStreet5_Talk_Old CenterStreet_Tod_Old_1 CenterStreet_Tod_Old_2 CenterStreet_Tod_Old_3",
		"Barman Pub_Tod_Bar_1 Pub_Tod_Bar_2 Pub_Tod_Bar_21 Pub_Tod_Bar_3 Pub_Tod_Bar_41 Pub_Tod_Bar_42 Pub_Tod_Bar_5",
	};

	static GameObject DialogsManagerPrefab()
	{
		GameObject go = new GameObject("DialogsManager");
		DialogsManager dialogs = go.AddComponent<DialogsManager>();
		foreach (string line in HeroDialogs)
		{
			string[] names = line.Split(' ');
			string hero = names[0].TrimEnd('*');
			dialogs.Heroes.Add(new DialogsManager.Hero(hero, null, names[0].EndsWith("*")) { visualRepresentationPath = "Prefabs/Dialogs/Heroes/" + hero });
			for (int i = 1; i < names.Length; i++)
			{
				DialogsManager.Dialog dialog = new DialogsManager.Dialog(names[i]);
				List<string> speakers = new List<string> { hero };
				if (hero != "Tod" && (names[i] + "_").Contains("_Tod_"))
					speakers.Insert(names[i].EndsWith("_Tod") ? 1 : 0, "Tod");
				for (int s = 0; s < speakers.Count; s++)
					dialog.Replicas.Add(new DialogsManager.Replica(speakers[s], "D_" + names[i] + (s > 0 ? "_2" : string.Empty), 1f));
				dialogs.Dialogs.Add(dialog);
			}
		}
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
