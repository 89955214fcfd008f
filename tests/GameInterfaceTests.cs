using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// The game interface the program ships (Prefabs/Interface/GameInterface), booted as the start program boots, with only
	/// a level's scene objects built here: the mini-game hint, the inventory panel and its quick replicas, the location hint,
	/// journal and pause buttons, the hidden-object desk and back button.
	public class GameInterfaceTests : BootedGameTest
	{
		static Camera Interface { get { return GameInterfaceManager.Instance.mainInterfaceCamera; } }

		static GameObject Part(GameInterfaceManager.InterfaceState state, string name)
		{
			return GameInterfaceManager.Instance.GetObjectsOfState(state).objectsGroup.transform.Find(name).gameObject;
		}

		[Fact]
		public void AMiniGameStartsWithTheInterfacesHintWhichChargesAndAnswers()
		{
			GameObject lever = null;
			GoTo("Vault_MG_Puzzle", () =>
			{
				SceneCamera();
				Child(null, "MGLevel", typeof(MGLevel));
				Child(null, "_MG_Handler", typeof(MiniGame), typeof(MGMainHandler));
				lever = Target(null, "Lever", new Vector3(3f, 0f, 0f), null, null);
				lever.GetComponent<MiniGame>().Actions[0].helper = new ActionHelper("TriggerSystem", "SetTriggerTrue") { paramValues = new[] { "LeverPulled" } };
				BackWay("PassControlBack", "Vault_MG_Puzzle_To_Vault");
			});
			EngineHost.RunFrames(2);
			MGHint hint = Assert.IsType<MGHint>(AHint.instance);
			Assert.Same(Part(GameInterfaceManager.InterfaceState.MiniGame, "Hint"), hint.gameObject);
			Assert.True(hint.IsProcess);
			Assert.True(EngineHost.RunUntil(() => !hint.IsProcess, 120f));
			Assert.Empty(EngineHost.Exceptions);

			Click(Interface, hint.gameObject);
			Assert.True(IsTrue("HintWasUsed"));
			// the answer: the window that asks to skip the game, with time stopped; Skip solves the game
			EngineHost.RunFrames(2);
			Window skip = GlobalsBridge.Instance.WindowsManager.GetWindow("PauseMenuSkipMiniGame");
			Assert.True(skip.visible);
			Assert.Equal(0f, Time.timeScale);
			// a tap beside it reaches nothing behind; Escape answers as Cancel: time runs and the hint is ready again
			Click(Camera.main, lever);
			Assert.False(IsTrue("LeverPulled"));
			Assert.True(skip.visible);
			// the pause window over it, as the device's home button brings it; Escape closes the pause, yet the question holds
			// the game: time stays stopped and the interface's back button takes no tap
			GameObject globals = GameObject.Find("Globals");
			globals.SendMessage("OnApplicationPause", true);
			EngineHost.Step();
			globals.SendMessage("OnApplicationPause", false);
			Window pause = GlobalsBridge.Instance.WindowsManager.GetWindow("PauseMenuWindow");
			EngineHost.RunSeconds(1f);
			Assert.True(pause.visible);
			Escape();
			Assert.True(EngineHost.RunUntil(() => !pause.visible, 2f));
			Assert.True(skip.visible);
			Assert.Equal(0f, Time.timeScale);
			Click(Interface, Part(GameInterfaceManager.InterfaceState.MiniGame, "BackButtons/BackButton"));
			EngineHost.RunSeconds(1f);
			Assert.Equal("Vault_MG_Puzzle", Application.loadedLevelName);
			Assert.True(skip.visible);
			Escape();
			Assert.True(EngineHost.RunUntil(() => !skip.visible, 2f));
			Assert.Equal(1f, Time.timeScale);
			Assert.False(hint.IsProcess);
			Assert.Equal("Vault_MG_Puzzle", Application.loadedLevelName);
			Click(Interface, hint.gameObject);
			EngineHost.RunFrames(2);
			Assert.True(skip.visible);
			Click(skip.GetComponentInChildren<Camera>(), System.Array.Find(skip.GetComponentsInChildren<AButton>(), b => b.name == "Skip").gameObject);
			Assert.Equal(1f, Time.timeScale);
			MGMainHandler handler = Object.FindObjectOfType<MGMainHandler>();
			Assert.True(handler.isSolved);
			Assert.True(EngineHost.RunUntil(() => handler.isCompleted && !skip.visible, 2f));
			Assert.Empty(EngineHost.Exceptions);
		}

		// a door whose scripting uses the item it works with when that item is released on it
		static GameObject Door(Camera cam, string name, float x, string item, string trigger)
		{
			GameObject door = new GameObject(name, typeof(tk2dSprite), typeof(BoxCollider), typeof(DeviceInput), typeof(MiniGame));
			door.transform.position = new Vector3(x, 0f, 0f);
			door.GetComponent<tk2dSprite>().viewCamera = cam;
			door.AddComponent<ControlMiniGameObject>().enableFromUp = true;
			door.AddComponent<ObjectPassType>().worksWithObject = item;
			foreach (ActionHelper helper in new[] { new ActionHelper("Inventory", "UseActiveObject"), new ActionHelper("TriggerSystem", "SetTriggerTrue") { paramValues = new[] { trigger } } })
			{
				Action action = new Action { helper = helper };
				action.Conditions.Add(When("ControlEvent", "ControlUpEvent"));
				action.ConditionSigns.Add(SIGN_LOGIC.AND);
				action.Conditions.Add(When("Inventory", "GetActiveObject", item));
				door.GetComponent<MiniGame>().Actions.Add(action);
			}
			return door;
		}

		[Fact]
		public void APickedKeyFliesToThePanelIsRefusedWithAQuickReplicaByTheWrongDoorAndOpensItsOwn()
		{
			GoTo("JessRoom", () =>
			{
				Camera scene = SceneCamera();
				LocationScripting();
				GameObject key = Child(null, "Key", typeof(tk2dSprite), typeof(BoxCollider), typeof(DeviceInput));
				key.transform.position = new Vector3(4f, 0f, 0f);
				key.GetComponent<tk2dSprite>().viewCamera = scene;
				InventoryToPanelObject pick = key.AddComponent<InventoryToPanelObject>();
				pick.info = new InventoryPanel.InventoryInfo("Key", 1);
				pick.isPickedTrigger = "JessRoom_KeyPicked";
				Door(scene, "Cupboard", 0f, "Crowbar", "JessRoom_CupboardOpened");
				Door(scene, "Door", -4f, "Key", "JessRoom_DoorOpened");
			});
			EngineHost.RunSeconds(1f);
			Camera cam = Camera.main;
			InventoryPanel panel = InventoryPanel.Instance;
			GameObject key = GameObject.Find("Key");

			Click(cam, key);
			Assert.True(EngineHost.RunUntil(() => !key, 10f));
			Assert.True(IsTrue("JessRoom_KeyPicked"));
			InventoryFromPanelObject cell = panel.Slider.GetSubstrateItem("Key");
			Assert.True(cell.isVisible);
			EngineHost.RunSeconds(1f);

			Click(Interface, cell.transform.Find("Picture").gameObject);
			Assert.Equal("Key", panel.ActiveObject.name);
			EngineHost.RunSeconds(1f);
			// a second tap puts it back, a third takes it again: the selection's particles play on the new one
			Click(Interface, cell.transform.Find("Picture").gameObject);
			Assert.Null(panel.ActiveObject);
			EngineHost.RunSeconds(2f);
			Click(Interface, cell.transform.Find("Picture").gameObject);
			Assert.Equal("Key", panel.ActiveObject.name);
			Assert.True(Object.FindObjectOfType<InventoryToPanelObjectLite>().GetComponentInChildren<ParticleSystem>().isPlaying);
			EngineHost.RunSeconds(1f);
			Click(cam, GameObject.Find("Cupboard"));
			QuickReplicaController quick = Object.FindObjectOfType<QuickReplicaController>();
			Assert.StartsWith("WrongAppliance_", GlobalsBridge.Instance.DialogsManager.Dialogs.Find(d => d.Replicas.Contains(quick.curReplica)).Name);
			Assert.True(EngineHost.RunUntil(() => quick.curState == QuickReplicaController.ReplicaState.Showing, 3f));
			Assert.InRange(Interface.WorldToViewportPoint(quick.transform.position).y, 0f, 1f);
			Assert.True(EngineHost.RunUntil(() => quick.curState == QuickReplicaController.ReplicaState.Idle, 5f));
			// the hidden bar parks its hero above the screen
			Assert.True(Interface.WorldToViewportPoint(quick.GetComponentInChildren<HeroController>().collider.bounds.min).y > 1f);
			Assert.False(IsTrue("JessRoom_CupboardOpened"));
			Assert.Equal("Key", panel.ActiveObject.name);

			Click(cam, GameObject.Find("Door"));
			Assert.True(IsTrue("JessRoom_DoorOpened"));
			Assert.True(EngineHost.RunUntil(() => !panel.InventoryObjects.ContainsKey("Key"), 3f));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void ALocationsScriptingBringsItsInterfaceWhoseHintChargesADialogEndsAndAMiniGameReturnsToIt()
		{
			GoTo("Vault", () => { SceneCamera(); LocationScripting(); });
			Triggers.SetTriggerTrue("Tutorial_Was_Choosed");
			EngineHost.RunSeconds(1f);
			Assert.Equal(GameInterfaceManager.InterfaceState.Inventory, GameInterfaceManager.CurrentState);
			Assert.True(InventoryPanel.Instance.gameObject.activeInHierarchy);
			LocationHint hint = Assert.IsType<LocationHint>(AHint.instance);
			Assert.True(EngineHost.RunUntil(() => !hint.IsProcess, 300f));
			Click(Interface, hint.gameObject);
			Assert.True(IsTrue("HintWasUsed"));

			int finished = 0;
			DialogHelper.DialogProcess("Prison_Zack_Tod", () => finished++);
			Window dialog = GlobalsBridge.Instance.WindowsManager.GetWindow("DialogWindow");
			EngineHost.RunSeconds(4f);
			ReadDialog(dialog);
			Assert.True(EngineHost.RunUntil(() => finished == 1, 5f));

			// two mini-games in a row, each left by a tap on the interface's back button, which takes over its own scene's way
			// back (the back button of the level before, destroyed, hears no taps); the stone at the screen's centre takes
			// its tap in each (the instructions desk, moved there as the first game ended, takes none); the first has
			// instructions, whose desk its arrows open and close; in the second, without, the scene's object at the place of
			// the arrow takes its tap
			Vector3 arrow = Vector3.zero;
			foreach (string game in new[] { "Vault_MG_Puzzle", "Vault_MG_TwistStones" })
			{
				GameObject stone = null, under = null;
				GoTo(game, () =>
				{
					Camera cam = SceneCamera();
					Child(null, "MGLevel", typeof(MGLevel));
					Child(null, "_MG_Handler", typeof(MiniGame), typeof(MGMainHandler));
					BackWay("PassControlBack", game + "_To_Vault");
					stone = Target(null, "Stone", Vector3.zero, null, null);
					stone.GetComponent<MiniGame>().Actions[0].helper = new ActionHelper("TriggerSystem", "SetTriggerTrue") { paramValues = new[] { game + "_Stone" } };
					if (game == "Vault_MG_Puzzle")
						Child(null, "Instructions", typeof(MGInstructions));
					else
					{
						under = Target(null, "Under", cam.ScreenToWorldPoint(arrow - Vector3.forward * cam.transform.position.z), null, null);
						under.GetComponent<MiniGame>().Actions[0].helper = new ActionHelper("TriggerSystem", "SetTriggerTrue") { paramValues = new[] { "UnderTheArrow" } };
					}
				});
				Assert.Equal(GameInterfaceManager.InterfaceState.MiniGame, GameInterfaceManager.CurrentState);
				Click(Camera.main, stone);
				Assert.True(IsTrue(game + "_Stone"));
				if (under == null)
				{
					MGDesk desk = MGDesk.instance;
					Click(Interface, desk.arrowOpen.gameObject);
					Assert.True(EngineHost.RunUntil(() => desk.arrowClose.collider.enabled, 3f));
					Click(Interface, desk.arrowClose.gameObject);
					Assert.True(EngineHost.RunUntil(() => desk.arrowOpen.collider.enabled, 3f));
					arrow = Interface.WorldToScreenPoint(desk.arrowOpen.transform.position);
				}
				else
				{
					Click(Camera.main, under);
					Assert.True(IsTrue("UnderTheArrow"));
				}
				Vector2 back = Interface.WorldToScreenPoint(Part(GameInterfaceManager.InterfaceState.MiniGame, "BackButtons/BackButton").transform.position);
				Touch(TouchPhase.Began, back);
				Touch(TouchPhase.Ended, back);
				Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Vault" && !Loading.Instance.gameObject.activeSelf, 10f));
				Assert.Equal(GameInterfaceManager.InterfaceState.Inventory, GameInterfaceManager.CurrentState);
			}

			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void NineItemsPageByThePageButtonsAHeldItemGoesBackFromAnotherPageAndNoCellOutsideTheViewTakesAClick()
		{
			Items("Amber", "Ammo", "Amulet", "Apple", "Axe", "Bat", "Battaries", "Book", "Brick");
			GoTo("Prison", () => { SceneCamera(); LocationScripting(); });
			InventoryPanel panel = InventoryPanel.Instance;
			InventorySlider slider = panel.Slider;
			EngineHost.RunSeconds(1f);
			// the axe taken from the first page, the last page (three items) shown: a tap on the batteries sends the axe back and takes them
			Click(Interface, slider.GetSubstrateItem("Axe").transform.Find("Picture").gameObject);
			Assert.Equal("Axe", panel.ActiveObject.name);
			EngineHost.RunSeconds(1f);
			Click(Interface, slider.rightButton.gameObject);
			Assert.True(EngineHost.RunUntil(() => !slider.IsMove, 10f));
			Assert.Equal(6, slider.CurrentPosition);
			EngineHost.RunSeconds(1f);
			Click(Interface, slider.GetSubstrateItem("Battaries").transform.Find("Picture").gameObject);
			Assert.Equal("Battaries", panel.ActiveObject.name);
			EngineHost.RunSeconds(2f);
			Click(Interface, slider.leftButton.gameObject);
			Assert.True(EngineHost.RunUntil(() => !slider.IsMove, 10f));
			Assert.Equal(0, slider.CurrentPosition);
			Assert.Equal("Battaries", panel.ActiveObject.name);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void TheLocationFindsTheHintAndJournalButtonAndThePauseButtonOpensThePauseWindowWhoseExitDestroysTheInterfaceAndAfterContinueOnlyTheNewWaysButtonHearsALevelEnd()
		{
			EngineHost.RegisterScene("MainMenu", () => new GameObject("MainMenu").AddComponent<MainMenuScene>());
			GoTo("Prison", () => { SceneCamera(); LocationScripting(); });
			Triggers.SetTriggerTrue("Tutorial_Was_Choosed");
			EngineHost.RunSeconds(1f);
			Assert.Same(Part(GameInterfaceManager.InterfaceState.Inventory, "Hint"), Assert.IsType<LocationHint>(AHint.instance).gameObject);
			Assert.Same(Part(GameInterfaceManager.InterfaceState.Inventory, "JournalButton"), JournalButton.instance.gameObject);
			Assert.True(JournalButton.instance.collider.enabled);

			Click(Interface, Interface.transform.Find("PauseMenuButton").gameObject);
			EngineHost.Step();
			Assert.True(GlobalsBridge.Instance.WindowsManager.GetWindow("PauseMenuWindow").visible);
			Assert.True(PauseMenu.Instance.GetPause());
			// the way to the main menu: the interface, kept over the game's levels, goes there
			Window pause = GlobalsBridge.Instance.WindowsManager.GetWindow("PauseMenuWindow");
			EngineHost.RunSeconds(1f);
			Click(pause.GetComponentInChildren<Camera>(), System.Array.Find(pause.GetComponentsInChildren<AButton>(), b => b.name == "ExitToMainMenu").gameObject);
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "MainMenu", 5f));
			EngineHost.RunFrames(2);
			Assert.Null(GameInterfaceManager.Instance);
			Assert.Null(GameObject.Find("GameInterface"));
			// Continue, then a passage: the level's end reaches the ways button of the live interface only, once
			Continue("Prison");
			EngineHost.RegisterScene("Tunnel", () => { SceneCamera(); LocationScripting(); });
			Reached(GlobalsBridge.Instance.LevelsManager.GoByWay("Prison_To_Tunnel"), "Tunnel");
			EngineHost.RunSeconds(1f);
			System.Delegate ending = (System.Delegate)typeof(LevelsManager).GetField("OnLevelEnding", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
			Assert.Same(PassTipInventoryInterface.Instance, Assert.Single(ending.GetInvocationList(), handler => handler.Target is PassTipInventoryInterface).Target);
			Assert.True(PassTipInventoryInterface.Instance);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void AHiddenObjectScenesHintLightsAnObjectNotFoundTheSceneBlocksAfterTheAntiClickTapsAndTheBackButtonTakesItsWay()
		{
			// the scene entered again after a mini-game, whose group's pause button started after this scene's
			GoTo("Prison_HO_Pliers", () =>
			{
				Camera cam = SceneCamera(Screen.height / 2f);
				cam.gameObject.AddComponent<OrthoCameraZoomer>();
				Child(null, "AntiClick", typeof(HOAntiClick));
				GameObject scene = Child(null, "HOScene");
				foreach ((string name, float x) in new[] { ("Axe_1", -100f), ("Apple_1", 100f) })
				{
					GameObject go = Child(scene, name, typeof(tk2dSprite), typeof(BoxCollider));
					go.transform.position = new Vector3(x, 0f, 0f);
					go.AddComponent<tk2dSpritePositioner>().RepresentCamera = cam;
					go.AddComponent<HiddenObject>().LocalName = "I_" + name.Split('_')[0];
				}
				HiddenObjectGame game = scene.AddComponent<HiddenObjectGame>();
				game.NumberOfObjects = 2;
				// the item the scene yields once every object is found
				GameObject item = Child(null, "Pliers", typeof(tk2dSprite), typeof(BoxCollider), typeof(DeviceInput));
				item.GetComponent<tk2dSprite>().viewCamera = cam;
				InventoryToPanelObject pliers = item.AddComponent<InventoryToPanelObject>();
				pliers.isPickedTrigger = "Prison_HO_PliersPicked";
				game.TargetsObjectsList.Add(new HiddenObjectGame.TargetObjectData { inventObject = pliers, name = "Pliers", trigger = pliers.isPickedTrigger });
				BackWay("BackCamera", "Prison_HO_Pliers_To_Prison");
			});
			GoTo("Vault_MG_Puzzle", () => { SceneCamera(); MiniGameLevel(); });
			GoTo("Prison_HO_Pliers");
			EngineHost.RunFrames(2);
			Assert.Equal(GameInterfaceManager.InterfaceState.HiddenObject, GameInterfaceManager.CurrentState);
			// the hint charges; used after the axe is found, it lights the apple, the scene's no-hint award is lost, and it charges again
			MGHint hint = Assert.IsType<MGHint>(AHint.instance);
			Assert.Same(Part(GameInterfaceManager.InterfaceState.HiddenObject, "Hint"), hint.gameObject);
			Assert.True(hint.IsProcess);
			GameObject axe = GameObject.Find("Axe_1"), apple = GameObject.Find("Apple_1");
			Click(Camera.main, axe);
			Assert.True(EngineHost.RunUntil(() => !axe && !hint.IsProcess, 60f));
			Click(Interface, hint.gameObject);
			Assert.True(Save.AchievementsHO["Prison_HO_PliersPicked"]);
			Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), p => p.name == "HOHintParticalTemplate(Clone)" && p.transform.parent.position.x == apple.transform.position.x);
			Assert.True(hint.IsProcess);
			Assert.True(EngineHost.RunUntil(() => !hint.IsProcess, 60f));
			// taps on nothing: past five, the scene shakes and the interface's pause blocker, shown in every state, holds the
			// input until it stops
			Vector2 nothing = new Vector2(512f, 500f);
			Input.SetMousePosition(nothing);
			for (int i = 0; i < 6; i++)
			{
				Touch(TouchPhase.Began, nothing);
				Touch(TouchPhase.Ended, nothing);
			}
			GameObject blocker = PauseMenuButton.instance.Blocker;
			Assert.True(blocker.activeInHierarchy);
			Click(Camera.main, apple);
			Assert.True(apple);
			Assert.True(EngineHost.RunUntil(() => !blocker.activeSelf, 3f));

			Click(Interface, Part(GameInterfaceManager.InterfaceState.HiddenObject, "BackButtons/BackButton"));
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Prison", 5f));
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
