using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// The whole game booted and past its splash; it quits as the game does at the end, so nothing of it outlives the test.
	public abstract class BootedGameTest : EngineTest, IDisposable
	{
		/// <summary>
		/// Kept so a restart boots from the same data folder.
		/// </summary>
		protected string data;

		protected BootedGameTest()
		{
			data = Application.persistentDataPath;
			GlobalsBridge.Instance = null;
			// Events and tags recorded by an earlier test are cleared first.
			Apsalar.SentEvents.Clear();
			PushNotificationsAndroid.Tags.Clear();
			Boot(data);
		}

		// booted as the start program boots, in the main menu
		public static void Boot(string data)
		{
			Start.Program.Boot(data);
			// Booting counts as done only when the main menu is loaded and the loading screen
			// hidden, within 15 s.
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "MainMenu" && !Loading.Instance.gameObject.activeSelf, 15));
			// a first run's player, as the main menu's name window makes it
			if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer == null)
			{
				(GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer = GlobalsBridge.Instance.PlayersManager.Players.AddPlayer("Player")).Load();
				GlobalsBridge.Instance.TriggerManager.UpdateTriggersToCurrentPlayer();
			}
		}

		// The game ends as on quitting, and starts again from the same data folder.
		protected void Restart()
		{
			Application.Quit();
			GlobalsBridge.Instance = null;
			EngineHost.Reset();
			Boot(data);
		}

		/// <summary>
		/// IDisposable is restated so xUnit's call reaches this method; the quit runs while the
		/// globals still exist.
		/// </summary>
		public new void Dispose()
		{
			Application.Quit();
			GlobalsBridge.Instance = null;
			base.Dispose();
		}
	}

	/// Saving through the game's own paths (PlayersManager, MGMainHandler).
	public class SaveTests : BootedGameTest
	{
		static PlayersManager Players
		{
			get { return GlobalsBridge.Instance.PlayersManager; }
		}

		[Fact]
		public void PlayerSaveWrittenOnQuitReadsBackAfterRestart()
		{
			PlayersManager.Player anna = Players.Players.AddPlayer("Anna");
			// as the main menu's player list makes a new player current
			Players.Players.CurrentPlayer = anna;
			Players.Save();
			anna.Load();
			GlobalsBridge.Instance.TriggerManager.UpdateTriggersToCurrentPlayer();
			SaveGame save = anna.save;
			GlobalsBridge.Instance.TriggerManager.SetTrigger("Prison_DoorOpened", true);
			// Two keys, tied to the inventory's own Key entry.
			save.InventoryObjects.Add("Key", new InventoryPanel.InternalInventoryInfo(save.Inventory["Key"], 2));

			Restart();

			// Player was made on the first boot and Anna after it.
			Assert.Equal(new[] { "Player", "Anna" }, Players.Players.Players.ConvertAll(p => p.name));
			Assert.Equal(3u, Players.Players.curMaxID);
			Assert.Equal("Anna", Players.Players.CurrentPlayer.name);
			SaveGame back = Players.Players.CurrentPlayer.save;
			Assert.Equal(TriggerManager.TriggerState.TrueState, GlobalsBridge.Instance.TriggerManager.GetTriggerState("Prison_DoorOpened"));
			Assert.Equal(2, back.InventoryObjects["Key"].count);
			// After the reload the slot refers to the very same Key entry as the inventory, not to
			// a copy of it.
			Assert.Same(back.Inventory["Key"], back.InventoryObjects["Key"].info);
			Assert.Empty(EngineHost.Exceptions);
		}

		// The puzzle as its scene holds it: camera, hint button, the handler and two pieces with start and target (pixels).
		static void BuildPuzzle()
		{
			// Piece0 runs from (-100, -50) to (-100, 50) and Piece1 from (100, -50) to (100, 50).
			SceneCamera(z: -100);
			MiniGameLevel();
			GameObject handler = new GameObject("MGHandler");
			for (int i = 0; i < 2; i++)
			{
				GameObject piece = new GameObject("Piece" + i, typeof(tk2dSprite), typeof(BoxCollider), typeof(tk2dSpritePositioner));
				piece.transform.parent = handler.transform;
				MoveObject mo = piece.AddComponent<MoveObject>();
				mo.StartPosition = new Vector2(-100 + 200 * i, -50);
				mo.TargetPosition = new Vector2(-100 + 200 * i, 50);
			}
			handler.AddComponent<MoveObjectHandler>();
		}

		[Fact]
		public void HalfSolvedMiniGameComesBackWhenItsLevelIsLoadedAgain()
		{
			EngineHost.RegisterScene("Vault_MG_Puzzle", BuildPuzzle);
			EngineHost.RegisterScene("Vault", () => new GameObject("Vault"));
			GoTo("Vault_MG_Puzzle");
			MoveObject piece = GameObject.Find("MGHandler/Piece1").GetComponent<MoveObject>();
			Vector3 start = piece.transform.position;
			// dropped on its place: the piece mounts itself
			piece.transform.position = new Vector3(piece.TargetPosition.x, piece.TargetPosition.y, start.z);
			EngineHost.RunFrames(2);
			Assert.True(piece.isTargetPosition);
			Vector3 mounted = piece.transform.position;

			GoTo("Vault");
			// Leaving the level stores the puzzle's state under the level's name.
			Assert.True(Players.Players.CurrentPlayer.save.MGSerializedData.ContainsKey("Vault_MG_Puzzle"));
			GoTo("Vault_MG_Puzzle");

			piece = GameObject.Find("MGHandler/Piece1").GetComponent<MoveObject>();
			MoveObject other = GameObject.Find("MGHandler/Piece0").GetComponent<MoveObject>();
			Assert.True(piece.isTargetPosition);
			Assert.Equal(mounted, piece.transform.position);
			// The mounted piece comes back with its collider off, the loose one with its collider
			// on.
			Assert.False(piece.collider.enabled);
			Assert.False(other.isTargetPosition);
			Assert.True(other.collider.enabled);
			// With one piece of two mounted the puzzle is not complete.
			Assert.False(MGMainHandler.instance.isCompleted);
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
