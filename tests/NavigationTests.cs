using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// Level navigation in the booted game: the ways levels.xml ships, the current level while a scene wakes, the resume level
	/// of each player, and the map's destinations that lead the way from one location to another.
	public class NavigationTests : BootedGameTest
	{
		static LevelsManager Levels { get { return GlobalsBridge.Instance.LevelsManager; } }

		[Fact]
		public void TheBridgePassReachesCenterStreet()
		{
			Triggers.SetTriggerTrue("BloodRing_1_DrinkAmpula");
			Triggers.SetTriggerTrue("Bridge_TalkDialog_2");
			EngineHost.RegisterScene("Bridge", () =>
			{
				SceneCamera();
				GameObject paralax = Child(null, "Paralax", typeof(iTweenPath), typeof(Paralax));
				// nodeCount must match the two nodes, from the origin to z 5.
				paralax.GetComponent<iTweenPath>().nodes = new List<Vector3> { Vector3.zero, new Vector3(0f, 0f, 5f) };
				paralax.GetComponent<iTweenPath>().nodeCount = 2;
				paralax.AddComponent<iTweenEvent>().values = new System.Collections.Hashtable { { "path", paralax.GetComponent<iTweenPath>().nodes.ToArray() }, { "time", 1f } };
				new GameObject("BridgeLevel").AddComponent<BridgeLevel>();
				// A release on the pass calls PassToCenterStreet on the object named BridgeLevel.
				Target(null, "PassControlToCenterStreet", Vector3.zero, "BridgeLevel", "PassToCenterStreet");
			});
			GoTo("Bridge");
			Click(Camera.main, GameObject.Find("PassControlToCenterStreet"));
			Reached(true, "CenterStreet");
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void ThePubFilmUnlocksItsMapLocation()
		{
			GoTo("Pub");
			// GoByWay returns whether a move started; Reached asserts it.
			Reached(Levels.GoByWay("Pub_To_Pub_Film"), "Pub_Film");
			// what the map's cross of the pub film reads
			Assert.True(Triggers.GetLevelTriggerState("Pub_Film", "Active") == TriggerManager.TriggerState.TrueState);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void TheBogsCrossbowAndAmmoLeadByItsWayToTheBatCatch()
		{
			EngineHost.RegisterScene("Bog", () =>
			{
				BatsStarter starter = new GameObject("BatsWindow").AddComponent<BatsStarter>();
				starter.level = "Bog";
				starter.wayToLoad = "Bog_To_Bog_MG_BatCatch";
				// The starter's fields take the Arbalet and Ammo sprites under the names they
				// have.
				starter.pin = Child(starter.gameObject, "Arbalet", typeof(tk2dSprite)).GetComponent<tk2dSprite>();
				starter.screwdriver = Child(starter.gameObject, "Ammo", typeof(tk2dSprite)).GetComponent<tk2dSprite>();
			});
			GoTo("Bog");
			// Set after the level is loaded and before the drop, with the ammo at zero.
			Save.BogLockWindowArbalet = true;
			Save.MGBatCatcherAmmoCount = 0;
			GameObject.Find("BatsWindow").GetComponent<BatsStarter>().ScrewdriverDropped();
			Reached(true, "Bog_MG_BatCatch");
			// Taking the way refills the ammo to twenty.
			Assert.Equal(20, Save.MGBatCatcherAmmoCount);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void AMiniGamesTriggersCarryItsOwnLevelsName()
		{
			EngineHost.RegisterScene("CenterStreet_MG_Thimblerig", () =>
			{
				SceneCamera();
				MiniGameLevel();
				new GameObject("MGHandler").AddComponent<MGMainHandler>();
			});
			GoTo("CenterStreet");
			Reached(Levels.GoByWay("CenterStreet_To_CenterStreet_MG_Thimblerig"), "CenterStreet_MG_Thimblerig");
			MGMainHandler.instance.OnGameCompleted(0.5f);
			// The completion trigger carries the mini-game's full level name, not its location's.
			Assert.True(IsTrue("CenterStreet_MG_Thimblerig_ManualCompleted"));
			Assert.False(IsTrue("CenterStreet_ManualCompleted"));
			AHint.globalHintDelegate = null; // the handler's static subscription outlives the scene
			Assert.Empty(EngineHost.Exceptions);
		}

		// the main menu as the player chooses: the player made current, her save and triggers taken up
		static void Become(PlayersManager.Player player)
		{
			PlayersManager players = GlobalsBridge.Instance.PlayersManager;
			players.Players.CurrentPlayer = player;
			players.Save();
			if (player.save == null)
				player.Load();
			Triggers.UpdateTriggersToCurrentPlayer();
		}

		[Fact]
		public void ContinueTakesANewPlayerToTheFirstLevelAndAnOldOneToHersWhereEscapeLeavesAMiniGameByItsWay()
		{
			PlayersManager.Player old = GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer;
			GoTo("JessHouse");
			Continue("JessHouse");

			Become(GlobalsBridge.Instance.PlayersManager.Players.AddPlayer("Anna"));
			// A player with no saved level resumes at Prison.
			Continue("Prison");

			Become(old);
			// The earlier player still resumes where she left off.
			Continue("JessHouse");

			// resumed straight into a mini-game, Escape leaves it by its scene's way back, as its back button does
			EngineHost.RegisterScene("Vault_MG_Puzzle", () => { SceneCamera(); MiniGameLevel(); BackWay("PassControlBack", "Vault_MG_Puzzle_To_Vault"); });
			GoTo("Vault_MG_Puzzle");
			// Going into the mini-game made it the resume level.
			Continue("Vault_MG_Puzzle");
			Escape();
			Reached(true, "Vault");
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void TheMapsDestinationsLeadFromThePrisonThroughTheTunnelToTheVault()
		{
			EngineHost.RegisterScene("Prison", () => Pass("Prison_To_Tunnel", ObjectPassType.PassType.LevelForward, "Tunnel"));
			EngineHost.RegisterScene("Tunnel", () =>
			{
				Pass("Tunnel_To_Prison", ObjectPassType.PassType.LevelBackward, "Prison");
				Pass("Tunnel_To_Vault", ObjectPassType.PassType.LevelForward, "Vault");
			});
			LocatorManager locator = GlobalsBridge.Instance.LocatorManager;
			Assert.Null(locator.ShortPath("Prison", "Vault"));	// the grate is shut
			Triggers.SetLevelTriggerTrue("Prison", "GrateOpen");
			Assert.Null(locator.ShortPath("Prison", "VaultExit"));	// the vault door is shut
			Triggers.SetTriggerTrue("Vault_DoorOpen");
			// With both triggers true, the path runs through Tunnel.
			Assert.Equal(new[] { "Prison", "Tunnel", "Vault" }, locator.ShortPath("Prison", "Vault").ConvertAll(d => d.Name));

			GoTo("Prison");
			List<string> visited = new List<string> { "Prison" };
			// The visited count caps the walk at three moves if no pass leads on.
			while (Levels.CurLevel.GetName() != "Vault" && visited.Count < 4)
			{
				// the hint's way there: the scene's passage toward the next place on the path, taken by its way
				ObjectPassType pass = locator.FindPassWay("Vault");
				Assert.NotNull(pass);
				// A pass object is named after its way, so its name is the way to take.
				Reached(Levels.GoByWay(pass.name), pass.Destination);
				visited.Add(Levels.CurLevel.GetName());
			}
			Assert.Equal(new[] { "Prison", "Tunnel", "Vault" }, visited);
			Assert.Empty(EngineHost.Exceptions);
		}

		// a passage of the scene, named after its way, toward the destination level
		static void Pass(string way, ObjectPassType.PassType type, string destination)
		{
			if (Camera.main == null)
				SceneCamera();
			ObjectPassType pass = Child(null, way, typeof(tk2dSprite), typeof(BoxCollider), typeof(DeviceInput)).AddComponent<ObjectPassType>();
			pass.Type = type;
			pass.Destination = destination;
		}
	}
}
