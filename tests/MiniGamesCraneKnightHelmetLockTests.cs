using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// Mini-games played to a win through the player's input: knight's fingers, helmet, lock.
	public class MiniGamesCraneKnightHelmetLockTests : EngineTest, System.IDisposable
	{
		/// <summary>
		/// Runs after every test in this class. The statics reset here live on in the process and
		/// would leak into the next test.
		/// </summary>
		public new void Dispose()
		{
			Random.seed = System.Environment.TickCount; // the lock's test seeds it
			AHint.globalHintDelegate = null; // the handlers' static subscription outlives the scene
			base.Dispose();
		}

		public MiniGamesCraneKnightHelmetLockTests()
		{
			// Each test starts without the previous test's globals. Touches are cleared and the
			// mouse button released so a press left over from another test is not read as a drag.
			GlobalsBridge.Instance = null;
			GamePrefabs.Register();
			Input.SetTouches();
			Input.SetMouseButton(0, false);
		}

		// The mini-game's scene: a pixel-sized ortho camera, the interface's hint, then the game's own objects.
		static void Load(string level, System.Action build)
		{
			EngineHost.RegisterScene(level, () =>
			{
				SceneCamera(320, -100); // 1 unit a pixel for the game's pixel positions
				MiniGameLevel();
				build();
			});
			Application.LoadLevel(level);
			// The load takes effect over frames, and the handler's own startup runs in them. The
			// assert fails if the level never became current.
			EngineHost.RunFrames(3);
			Assert.Equal(level, Application.loadedLevelName);
		}

		static GameObject Box(string name, float x, float y, float size)
		{
			GameObject go = new GameObject(name, typeof(BoxCollider));
			go.transform.position = new Vector3(x, y, 0);
			((BoxCollider)go.collider).size = new Vector3(size, size, 1);
			return go;
		}

		static Vector3 Screen(Vector3 world)
		{
			return Camera.main.WorldToScreenPoint(world);
		}

		// ---- Knight: the gauntlet's fingers open in one order; a wrong finger bends them all back.

		static KnightHandler Knight()
		{
			Load("Corridor_MG_Knight", () =>
			{
				for (int i = 0; i < 5; i++)
				{
					// Fingers sit at x = -200, -100, 0, 100, 200 and are 80 wide, which leaves 20
					// units between colliders, so a click hits one finger only.
					GameObject finger = Box("Finger" + (i + 1), -200 + 100 * i, 0, 80);
					finger.AddComponent<tk2dAnimatedSprite>();
					finger.AddComponent<TouchController>();
				}
				new GameObject("MGHandler").AddComponent<KnightHandler>();
			});
			// The handler registers itself as the instance. The cast fails if another handler took
			// that place.
			return (KnightHandler)MGMainHandler.instance;
		}

		[Fact]
		public void KnightOpensFingersInOrder()
		{
			KnightHandler knight = Knight();
			// This order is the one the handler accepts. Any other order is a wrong finger.
			foreach (int n in new[] { 2, 5, 1, 3, 4 })
				Click(Camera.main, GameObject.Find("Finger" + n));
			Assert.True(knight.isCompleted);
			Assert.Equal(new[] { true, true, true, true, true }, knight.isFingerFree);
			Assert.True(IsTrue("Corridor_MG_Knight_ManualCompleted"));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void KnightWrongFingerBendsAllBack()
		{
			KnightHandler knight = Knight();
			// Finger2 is the right first pick and Finger3 a wrong second one. The wrong finger
			// opens first (index 2), and within 0.5 s every finger is bent back and the sequence
			// restarts at 0.
			Click(Camera.main, GameObject.Find("Finger2"));
			Click(Camera.main, GameObject.Find("Finger3"));
			Assert.True(knight.isFingerFree[2]);
			EngineHost.RunSeconds(0.5f);
			Assert.Equal(0, knight.seqIndex);
			Assert.DoesNotContain(true, knight.isFingerFree);
			Assert.False(knight.isCompleted);
			Assert.Empty(EngineHost.Exceptions);
		}

		// ---- Lock: the pin is turned to its hidden angle, then the socket turned a quarter clockwise opens a bolt; three bolts.

		// presses at `from` degrees on a circle round the object, drags a degree a frame towards `to`, releases; true when `done` held
		static bool Turn(GameObject go, float from, float to, System.Func<bool> done)
		{
			Vector3 c = go.transform.position;
			// A point on a radius-80 circle round the object. For example, a = 90 gives c + (0,
			// 80).
			System.Func<float, Vector3> at = a => Screen(c + 80 * new Vector3(Mathf.Cos(a * Mathf.Deg2Rad), Mathf.Sin(a * Mathf.Deg2Rad), 0));
			float angle = from;
			Mouse(at(angle), true);
			while (angle != to && !done())
			{
				// Sign gives exactly one degree a frame. The loop stops as soon as done() holds.
				angle += Mathf.Sign(to - angle);
				Mouse(at(angle), true);
			}
			Mouse(at(angle), false);
			return done();
		}

		[Fact]
		public void LockOpensThreeBoltsWithThePinOnTarget()
		{
			// A fixed seed makes the pin's hidden angle repeat from run to run. Dispose reseeds
			// from the clock.
			Random.seed = 5;
			LockMGTutorialHandler tutorial = null;
			Load("OutDoors_MG_Lock", () =>
			{
				LockPin pin = Box("Pin", -200, 0, 200).AddComponent<LockPin>();
				pin.MinAngle = -90;
				pin.MaxAngle = 90;
				for (int i = 1; i <= 3; i++)
					Box("Bolt" + i, 300, 100 * i, 10);
				LockSocket socket = Box("Socket", 200, 0, 200).AddComponent<LockSocket>();
				// The socket moves between 270 and 360, so dragging from 0 down to -90 is the
				// quarter turn clockwise.
				socket.MinAngle = 270;
				socket.MaxAngle = 360;
				// the tutorial hand shows turning the pin
				tutorial = new GameObject("Tutorial").AddComponent<LockMGTutorialHandler>();
				tutorial.ArrowSocket = new GameObject("ArrowSocket", typeof(tk2dSprite));
				tutorial.ArrowPinLeft = new GameObject("ArrowPinLeft", typeof(tk2dSprite));
				tutorial.ArrowPinRight = new GameObject("ArrowPinRight", typeof(tk2dSprite));
				tutorial.wayPoints = new[] { new GameObject("WayPoint").transform, new GameObject("WayPoint").transform };
				tutorial.wayPoints[0].position = new Vector3(-120, 0, 0);
				tutorial.wayPoints[1].position = new Vector3(-200, 80, 0);
			});
			LockSocket lockSocket = (LockSocket)MGMainHandler.instance;
			LockPin lockPin = GameObject.Find("Pin").GetComponent<LockPin>();
			Assert.True(EngineHost.RunUntil(() => !tutorial.isActive, 5f));

			// with the pin off its angle the socket gives only a little and springs back
			Assert.True(lockPin.TargetDist > 4);
			Assert.False(Turn(lockSocket.gameObject, 0, -90, () => lockSocket.openBoltsCount > 0));
			float bolt1 = GameObject.Find("Bolt1").transform.position.x;
			for (int bolt = 1; bolt <= 3; bolt++)
			{
				EngineHost.RunSeconds(2.5f);
				// the player feels for the pin's angle (the socket's play is TargetDist), from where the pin stands
				float pinAngle = Mathf.DeltaAngle(0, lockPin.transform.eulerAngles.z);
				System.Func<bool> onTarget = () => lockPin.TargetDist < 1;
				// The first sweep goes from where the pin stands down to -90. If the target lies
				// above, the second sweep covers the pin's whole range of -90 to 90.
				Assert.True(Turn(lockPin.gameObject, pinAngle, -90, onTarget) || Turn(lockPin.gameObject, -90, 90, onTarget));
				Assert.True(Turn(lockSocket.gameObject, 0, -90, () => lockSocket.openBoltsCount == bolt));
			}
			Assert.True(lockSocket.isCompleted);
			EngineHost.RunSeconds(2f);
			// Bolt1 ends exactly boltMoveLength to the left, checked to 3 decimals.
			Assert.Equal(bolt1 - lockSocket.boltMoveLength, GameObject.Find("Bolt1").transform.position.x, 3);
			Assert.True(IsTrue("OutDoors_MG_Lock_ManualCompleted"));
			Assert.Empty(EngineHost.Exceptions);
		}

		// ---- Helmet: the visor's pieces dragged (and tapped round) onto their places open the helmet; picking the note wins.

		static void Drag(Vector3 from, Vector3 to)
		{
			// 21 points, i / 20 from 0 to 1, both ends included.
			for (int i = 0; i <= 20; i++)
				Mouse(Screen(Vector3.Lerp(from, to, i / 20f)), true);
			Mouse(Screen(to), false);
		}

		[Fact]
		public void HelmetPiecesOpenTheVisorAndTheNoteWins()
		{
			Load("Cemetery_MG_Helmet", () =>
			{
				GameObject handler = new GameObject("MGHandler");
				for (int i = 0; i < 2; i++)
				{
					GameObject piece = new GameObject("Piece" + i, typeof(tk2dSprite), typeof(BoxCollider), typeof(tk2dSpritePositioner));
					((BoxCollider)piece.collider).size = new Vector3(60, 60, 1);
					piece.transform.parent = handler.transform;
					MoveObject mo = piece.AddComponent<MoveObject>();
					mo.StartPosition = new Vector2(-200 + 400 * i, -150);
					mo.TargetPosition = new Vector2(-50 + 100 * i, 50);
					// Only piece 1 starts turned, by 45 degrees.
					mo.StartRotation = 45 * i;
				}
				foreach (string visor in new[] { "Visor_01_close", "Visor_02_close", "Visor_01_open", "Visor_02_open" })
					new GameObject(visor, typeof(tk2dSprite));
				GameObject skull = new GameObject("Skull", typeof(Animation));
				skull.animation.playAutomatically = false;
				skull.animation.clip = new AnimationClip { name = "SkullOpen", length = 1f };
				GameObject note = Box("Note", 0, -250, 60);
				note.AddComponent<tk2dSprite>();
				note.AddComponent<SpriteFader>().alpha = 0;
				note.AddComponent<DeviceInput>();
				note.transform.parent = skull.transform;
				new GameObject("SkullDown").transform.parent = skull.transform;
				handler.AddComponent<HelmetHandler>();
			});
			HelmetHandler helmet = (HelmetHandler)MGMainHandler.instance;
			MoveObject[] pieces = helmet.GetComponentsInChildren<MoveObject>();
			GameObject noteObject = GameObject.Find("Skull/Note");
			Vector3 visorStart = GameObject.Find("Visor_01_close").transform.position;
			// the turned piece is tapped round first, then both are dragged home
			Click(Camera.main, pieces[1].gameObject);
			// Gives the tap's turn time to finish before the drag.
			EngineHost.RunSeconds(0.5f);
			foreach (MoveObject piece in pieces)
				Drag(piece.transform.position, piece.TargetPosition);
			Assert.True(pieces[0].isTargetPosition && pieces[1].isTargetPosition);
			Assert.True(IsTrue("MG_Helmet_Finished"));
			// The note cannot be picked until the skull has opened.
			Assert.False(noteObject.collider.enabled);

			Assert.True(EngineHost.RunUntil(() => noteObject.collider.enabled, 6f));
			Assert.True(helmet.isHelmetOpen);
			// The closed visor has slid 60 to the left.
			Assert.Equal(visorStart.x - 60, GameObject.Find("Visor_01_close").transform.position.x, 3);
			Assert.Equal(1f, noteObject.GetComponent<tk2dSprite>().color.a);
			Assert.False(helmet.isCompleted);
			Click(Camera.main, noteObject);
			Assert.True(helmet.isCompleted);
			string code = GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.SittingRoomSecretCode;
			Assert.Matches("^[0-9]{4}$", code);
			// The code is four distinct digits.
			Assert.Equal(4, new System.Collections.Generic.HashSet<char>(code).Count);
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
