/*
 * Checks parts of the booted game that other objects start: the main menu's playlist, a pinch
 * answering the zoom tutorial message, a dragged physics piece locking on its target, and an item
 * pick-up's sound. The constructor sends every Debug output line into log. When no player is
 * current, it adds and loads one and points the trigger manager at it, so each test runs with a
 * current player.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// Parts that only their joins start, booted as the start program boots: the menu's music, the zoom tutorial, the
	/// physical drag piece, the pick-up sound.
	public class JoinsTests : BootedGameTest
	{
		/// <summary>
		/// xUnit builds a fresh instance per test, so this list holds only the current test's
		/// lines; the pick-up test searches it.
		/// </summary>
		readonly List<string> log = new List<string>();

		public JoinsTests()
		{
			Debug.Output = (text, type) => log.Add(text);
			// a first run's new player, made current as the main menu makes it
			PlayersManager.PlayersData players = GlobalsBridge.Instance.PlayersManager.Players;
			if (players.CurrentPlayer == null)
			{
				players.CurrentPlayer = players.AddPlayer("Ann");
				players.CurrentPlayer.Load();
				// Called after Load so the trigger manager follows the player just made current.
				GlobalsBridge.Instance.TriggerManager.UpdateTriggersToCurrentPlayer();
			}
		}

		[Fact]
		public void TheMainMenuPlaysIntro()
		{
			// No playlistName is set here, and Intro is expected within a second.
			new GameObject("Music").AddComponent<PlaylistStarter>();
			EngineHost.RunSeconds(1f);
			SoundObject playing = GlobalsBridge.Instance.AudioManager.CurrentPlayList.CurPlaying;
			Assert.Equal("Intro", playing.sound.name);
			Assert.True(playing.audio.isPlaying);
		}

		[Fact]
		public void APinchDuringTheZoomMessageMovesTheTutorialPastHO()
		{
			OrthoCameraZoomer zoomer = RefreshedCamera().gameObject.AddComponent<OrthoCameraZoomer>();
			GameObject message = new GameObject("TutorialHO");
			Child(message, "Text", typeof(tk2dTextMesh));
			message.AddComponent<TutorialMessage>().phaseName = "HO";
			message.AddComponent<ZoomListener>().type = ZoomListener.ListenType.ZoomIn;
			EngineHost.Step();
			// The tutorial flag is raised after the Step that starts the message's components and
			// before the HO phase is shown.
			Save.isTutorialActive = true;
			StrategyVampiresTutorial.ShowPhase(TutorialMessage.Phases.HO);
			EngineHost.RunSeconds(1f);

			Pinch();
			Assert.True(zoomer.IsZoom);
			Assert.Equal(TutorialMessage.Phases.Hint, StrategyVampiresTutorial.GetCurrentPhase());
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void APhysicalPieceDraggedOntoItsTargetLocksThereWithItsParticles()
		{
			Camera cam = SceneCamera(Screen.height / 2f, -100);	// one unit a pixel
			new GameObject("RotationMarkerTemplate", typeof(MeshRenderer), typeof(TrailRenderer));
			GameObject piece = new GameObject("Piece", typeof(tk2dSprite), typeof(BoxCollider), typeof(Rigidbody), typeof(tk2dSpritePositioner));
			((BoxCollider)piece.collider).size = new Vector3(60, 60, 1);
			piece.rigidbody.useGravity = false;
			piece.GetComponent<tk2dSpritePositioner>().RepresentCamera = cam;
			MovePhysObject move = piece.AddComponent<MovePhysObject>();
			move.StartPosition = new Vector2(-200, -100);
			move.TargetPosition = new Vector2(100, 50);
			EngineHost.RunFrames(2);

			// the positioner's pixels are the art's (640 high): the target lies that much further on the screen
			Vector3 from = piece.transform.position, to = from + (Vector3)(move.TargetPosition - move.StartPosition) * (Screen.height / (float)CMHelper.targetHeight);
			// Thirty-one samples, i from 0 to 30, hold the button down along the straight line.
			for (int i = 0; i <= 30; i++)
				Mouse(cam, Vector3.Lerp(from, to, i / 30f), true);
			// Locking shows as the body turning kinematic; the button is released only after that.
			Assert.True(EngineHost.RunUntil(() => piece.rigidbody.isKinematic, 5f));
			Mouse(cam, to, false);
			Assert.Equal(move.TargetPosition, piece.GetComponent<tk2dSpritePositioner>().Position);
			Assert.False(piece.collider.enabled);
			Assert.NotNull(piece.GetComponentInChildren<ParticleSystem>());
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void APickUpPlaysItsSoundWithNoFailureLogged()
		{
			Camera cam = SceneCamera();
			Items(("Key", 0));
			Panel();
			GameObject key = new GameObject("Key", typeof(tk2dSprite), typeof(BoxCollider), typeof(DeviceInput));
			key.GetComponent<tk2dSprite>().viewCamera = cam;
			key.AddComponent<InventoryToPanelObject>().info = new InventoryPanel.InventoryInfo("Key", 1);
			EngineHost.RunFrames(3);

			Click(cam, key);
			Assert.NotNull(GameObject.Find("SoundItemsToInventory"));
			Assert.DoesNotContain(log, line => line.StartsWith("Failed to play"));
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
