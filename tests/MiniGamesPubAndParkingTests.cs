/*
 * Plays four mini-games (Thimblerig, BeerBar, GearEngine, TubesUnderHood) to a win by building
 * each scene by hand from named GameObjects, colliders and components. Each scene is then driven
 * with simulated clicks, mouse drags and stepped frames from EngineHost, and the tests assert the
 * handler's state. Level loads the level, adds the mini-game interface and makes the camera; Box
 * and Named place objects, and PlayButton ties a SpriteButton click to a handler method. Every
 * test ends by asserting that EngineHost recorded no exceptions.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// Mini-games of the center street, the pub and the parking, played to a win through mouse input and frames.
	public class MiniGamesPubAndParkingTests : EngineTest, System.IDisposable
	{
		public MiniGamesPubAndParkingTests()
		{
			// Runs before any test builds its scene, since xUnit constructs a new instance of the
			// class for each test.
			GamePrefabs.Register();
		}

		/// <summary>
		/// An explicit IDisposable implementation: the static delegate is cleared first, then
		/// EngineTest's own teardown runs.
		/// </summary>
		void System.IDisposable.Dispose()
		{
			AHint.globalHintDelegate = null; // the handler's static subscription outlives the scene
			base.Dispose();
		}

		// The mini-game's level with the interface's mini-game hint and a pixel-sized orthographic camera.
		static Camera Level(string level, float cameraSize = 384f)
		{
			// The level is loaded and the mini-game interface added before the camera is made; the
			// camera is returned so a test can move it, as the GearEngine test does.
			InLevel(level);
			MiniGameLevel();
			return SceneCamera(cameraSize, -500f, "Camera");
		}

		/// <summary>
		/// Square box: the size sets X and Y while the collider depth stays 10, so Box(name, p,
		/// 150f) gets a 150 × 150 × 10 collider.
		/// </summary>
		static GameObject Box(string name, Vector3 position, float size, params System.Type[] components)
		{
			return Box(name, position, new Vector3(size, size, 10f), components);
		}

		/// <summary>
		/// The listed components come with the GameObject, and the BoxCollider is added after them.
		/// </summary>
		static GameObject Box(string name, Vector3 position, Vector3 size, params System.Type[] components)
		{
			GameObject go = new GameObject(name, components);
			go.transform.position = position;
			go.AddComponent<BoxCollider>().size = size;
			return go;
		}

		/// <summary>
		/// Like Box but with no collider.
		/// </summary>
		static GameObject Named(string name, Vector3 position, params System.Type[] components)
		{
			GameObject go = new GameObject(name, components);
			go.transform.position = position;
			return go;
		}

		// a play button as the scene wired it (a click sends OnPlayButtonClick to the handler)
		static GameObject PlayButton(Vector3 position, float size, System.Action onClick)
		{
			// The lambda drops the sender and calls onClick, so any parameterless handler method
			// can be wired to the button.
			GameObject button = Box("PlayButton", position, size, typeof(tk2dSprite), typeof(SpriteButton));
			button.GetComponent<SpriteButton>().OnButtonClicked += sender => onClick();
			return button;
		}

		#region Thimblerig
		[Fact]
		public void ThimblerigIsWonByFindingTheBallFiveTimesAndAMissScoresNothing()
		{
			Level("CenterStreet_MG_Thimblerig");
			ThimblerigHandler handler = new GameObject("ThimblerigHandler").AddComponent<ThimblerigHandler>();
			// The three slots are 250 apart; each cup gets a clickable 150 × 150 box and Sprite
			// and Shadow children.
			Vector3[] slots = { new Vector3(-250f, 0f, 0f), new Vector3(0f, 0f, 0f), new Vector3(250f, 0f, 0f) };
			for (int i = 0; i < 3; i++)
			{
				GameObject cup = Box("Cup" + (i + 1), slots[i], 150f, typeof(DeviceInput), typeof(ThimbleCup));
				new GameObject("Sprite", typeof(tk2dSprite)).transform.parent = cup.transform;
				new GameObject("Shadow", typeof(tk2dSprite)).transform.parent = cup.transform;
			}
			// Five ball icons start with alpha 0; the end of the test waits for the fifth to reach
			// alpha 1.
			for (int i = 1; i <= 5; i++)
				new GameObject("BallIcon" + i, typeof(tk2dSprite)).GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);
			// PathAB moves the cup of slot A to slot B over an arc; Path.1 goes one way, Path.2 back
			int[][] pairs = { new[] { 0, 1 }, new[] { 1, 2 }, new[] { 0, 2 } };
			// For pair p and way w the path runs between the pair's two slots through a midpoint
			// raised 80 on the way out and lowered 80 on the way back: Path11 goes (-250,0) →
			// (-125,80) → (0,0), and Path12 goes (0,0) → (-125,-80) → (-250,0).
			for (int p = 0; p < 3; p++)
				for (int w = 0; w < 2; w++)
				{
					Vector3 from = slots[pairs[p][w]], to = slots[pairs[p][1 - w]];
					iTweenPath path = new GameObject("Path" + (p + 1) + (w + 1)).AddComponent<iTweenPath>();
					path.nodes.AddRange(new[] { from, (from + to) / 2f + new Vector3(0f, w == 0 ? 80f : -80f, 0f), to });
				}
			GameObject ball = new GameObject("Ball", typeof(tk2dSprite));
			// The ball starts 30 below the middle cup.
			ball.transform.position = slots[1] + new Vector3(0f, -30f, 0f);
			GameObject play = PlayButton(new Vector3(0f, -300f, 0f), 100f, handler.OnPlayButtonClick);
			EngineHost.RunFrames(2);

			// The first round picks a wrong cup on purpose; the loop runs until five wins, so six
			// rounds are played in all.
			bool missed = false;
			while (handler.playerWinCount < 5)
			{
				Click(Camera.main, play.transform.position);
				// Each round starts from the play button and waits, within the limit of 20, until
				// the handler accepts a pick.
				Assert.True(EngineHost.RunUntil(() => handler.isWaitingSelect, 20f));
				Assert.True(ball.activeSelf);
				// the player sees the ball under one cup once they stop
				ThimbleCup right = handler.cups.OrderBy(c => Vector3.Distance(c.transform.position, ball.transform.position)).First();
				// The win count is read before the click so each branch checks exactly what that
				// one click changed.
				int wins = handler.playerWinCount;
				if (!missed)
				{
					missed = true;
					// Any cup but the nearest one is a miss: the count must not move, and the
					// right cup must open within 3.
					Click(Camera.main, handler.cups.First(c => c != right).transform.position);
					Assert.Equal(wins, handler.playerWinCount);
					Assert.True(EngineHost.RunUntil(() => right.isOpen, 3f));
				}
				else
				{
					Click(Camera.main, right.transform.position);
					Assert.Equal(wins + 1, handler.playerWinCount);
				}
				EngineHost.RunSeconds(2.5f);
			}
			// After five wins the game is completed and no longer active, the fifth ball icon
			// becomes fully opaque, and a further play click starts no cup movement.
			Assert.True(handler.isCompleted);
			Assert.False(handler.isActive);
			Assert.True(EngineHost.RunUntil(() => GameObject.Find("BallIcon5").GetComponent<tk2dSprite>().color.a == 1f, 2f));
			Click(Camera.main, play.transform.position);
			Assert.False(handler.isCupsMoving);
			Assert.Empty(EngineHost.Exceptions);
		}
		#endregion

		#region BeerBar
		[Fact]
		public void BeerBarIsWonByFillingFourGlassesUnderTheStreamingTaps()
		{
			// The objects here lie within about a dozen units of the origin, so the camera size is
			// 10 instead of the default 384.
			Level("Pub_MG_BeerBar", 10f);
			BeerBarHandler handler = new GameObject("BeerBarHandler").AddComponent<BeerBarHandler>();
			new GameObject("TutorialHand").AddComponent<TutorialHandHandler>();
			GameObject[] taps = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				// Taps stand at x -8, 0 and 8 at height 6, each with a trigger stream box 1 wide
				// and 12 tall and a particle pool at y -6.
				float x = 8f * (i - 1);
				taps[i] = Named("Tap" + (i + 1), new Vector3(x, 6f, 0f));
				// the stream falls from the tap down to the counter, behind the glass
				GameObject stream = Box("BeerStream" + (i + 1), new Vector3(x, 0f, 2f), new Vector3(1f, 12f, 4f), typeof(MeshRenderer));
				stream.collider.isTrigger = true;
				stream.renderer.sharedMaterial = new Material();
				stream.AddComponent<BeerStream>();
				Named("BeerPool" + (i + 1), new Vector3(x, -6f, 0f), typeof(ParticleSystem));
			}
			for (int i = 1; i <= 4; i++)
				Named("StatGlass" + i, new Vector3(-12f + i, 8f, 0f), typeof(tk2dSprite)).GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0.3f);
			Named("Arrow", new Vector3(10f, 8f, 0f));
			GameObject play = PlayButton(new Vector3(0f, 3f, -1f), 2f, handler.OnPlayButtonClick);
			// The glass is a kinematic 3 × 4 × 2 box at (0,-5), so physics does not move it; only
			// the drags below do.
			GameObject glass = Box("BeerGlass", new Vector3(0f, -5f, 0f), new Vector3(3f, 4f, 2f), typeof(MeshRenderer), typeof(Rigidbody));
			glass.rigidbody.isKinematic = true;
			Named("FXNode", Vector3.zero);
			Named("BeerGlassBack", Vector3.zero, typeof(MeshRenderer));
			GameObject fill = Named("BeerFill", Vector3.zero, typeof(MeshRenderer), typeof(MeshFilter));
			fill.renderer.sharedMaterial = new Material();
			// The fill mesh is a single quad from -1 to 1 on x and -2 to 2 on y.
			fill.GetComponent<MeshFilter>().mesh.vertices = new[] { new Vector3(-1f, -2f, 0f), new Vector3(1f, -2f, 0f), new Vector3(-1f, 2f, 0f), new Vector3(1f, 2f, 0f) };
			foreach (string name in new[] { "Sphere11", "Sphere15" })
				Named(name, new Vector3(name == "Sphere11" ? -1f : 1f, -3f, 0f), typeof(Rigidbody)).rigidbody.isKinematic = true;
			Named("SupportNode", new Vector3(0f, -7f, 0f));
			for (int i = 1; i <= 5; i++)
				Named("Bubbles" + i, Vector3.zero, typeof(ParticleEmitter));
			Named("BeerBubbles", Vector3.zero, typeof(ParticleEmitter));
			// BeerGlass is added after all the named objects above exist, with the glass itself as
			// its sprite.
			glass.AddComponent<BeerGlass>().glassSprite = glass;
			EngineHost.RunFrames(2);
			BeerGlass beerGlass = glass.GetComponent<BeerGlass>();

			Click(Camera.main, play.transform.position);
			// At most 60 × 120 = 7200 steps, ending early once the handler completes or fails.
			for (int frame = 0; frame < 60 * 120 && !handler.isCompleted && !handler.isFailed; frame++)
			{
				EngineHost.Step();
				// a tap shakes just before it pours: the player drags the glass under it
				GameObject tap = taps.FirstOrDefault(t => Mathf.Abs(Mathf.DeltaAngle(t.transform.eulerAngles.z, 0f)) > 1f);
				// A tap counts as shaking when its z angle is more than 1 degree from 0; the glass
				// is dragged only while it is active and more than 0.1 away from that tap on x.
				if (tap != null && beerGlass.isActive && Mathf.Abs(glass.transform.position.x - tap.transform.position.x) > 0.1f)
				{
					// The drag presses on the glass, passes the midpoint and releases over the
					// tap's x, keeping the glass's height.
					Vector3 from = glass.transform.position;
					Mouse(Camera.main, from, true);
					Mouse(Camera.main, (from + new Vector3(tap.transform.position.x, from.y, 0f)) / 2f, true);
					Mouse(Camera.main, new Vector3(tap.transform.position.x, from.y, 0f), true);
					Mouse(Camera.main, new Vector3(tap.transform.position.x, from.y, 0f), false);
				}
			}
			// Winning means exactly four filled glasses with a beer reserve above 0.001 and at
			// most 1.
			Assert.True(handler.isCompleted);
			Assert.Equal(4, handler.fillGlassCount);
			Assert.InRange(handler.beerReserve, 0.001f, 1f);
			Assert.Empty(EngineHost.Exceptions);
		}
		#endregion

		#region GearEngine
		static GearObject Gear(string name, Vector3 position, int layer)
		{
			// Each gear is a 4 × 4 × 0.4 box on the given layer with a gravity-free rigidbody, 12
			// cogs between radius 1.5 and 2, and StartPosition set to where it is placed; the test
			// later checks that a wrong drop returns it there.
			GameObject go = Box(name, position, new Vector3(4f, 4f, 0.4f), typeof(Rigidbody));
			go.layer = layer;
			go.rigidbody.useGravity = false;
			GearObject gear = go.AddComponent<GearObject>();
			gear.CogCount = 12;
			gear.MinRadius = 1.5f;
			gear.MaxRadius = 2f;
			gear.StartPosition = position;
			return gear;
		}

		/// <summary>
		/// Four mouse events: press at from, move through the midpoint to to, then release there.
		/// </summary>
		static void Drag(Vector3 from, Vector3 to)
		{
			Mouse(Camera.main, from, true);
			Mouse(Camera.main, (from + to) / 2f, true);
			Mouse(Camera.main, to, true);
			Mouse(Camera.main, to, false);
		}

		[Fact]
		public void GearEngineOpensTheGateOnceTheGearJoinsTheDrivenGearToTheRack()
		{
			Level("Parking_MG_GearEngine", 10f).transform.position = new Vector3(5f, 0f, -10f);
			// The current player's save is set to ADVANCE mode before the handler is created.
			GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.gameModeType = HintSettings.TYPE_OF_GAME.ADVANCE;
			GearEngineHandler handler = new GameObject("__MG_Handler").AddComponent<GearEngineHandler>();
			// the rack sits over the free axis; the driven gear turns it only through a gear on that axis
			GameObject rack = Box("RackAndCog", new Vector3(14f, 4.5f, 0f), new Vector3(24f, 0.4f, 0.4f), typeof(RackGearObject));
			rack.layer = 9;
			Named("RackGear1", Vector3.zero);
			Named("RackGear2", Vector3.zero);
			Named("GateAxis", Vector3.zero);
			GearObject driven = Gear("_Gear01", Vector3.zero, 9);
			// The driven gear cannot be dragged and is frozen in position and in X/Y rotation,
			// while a constant torque of 5 about z acts on it.
			driven.CanMove = false;
			driven.rigidbody.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
			driven.gameObject.AddComponent<ConstantForce>().torque = new Vector3(0f, 0f, 5f);
			// From the driven gear at the origin the axis is √(2.5² + 2.5²) ≈ 3.54 away, between
			// the two gears' summed minimum radii 3 and summed maximum radii 4.
			Vector3 axisAt = new Vector3(2.5f, 2.5f, 0.3f);
			GearAxis axis = Box("_Axis1", axisAt, new Vector3(1f, 1f, 0.2f), typeof(GearAxis)).GetComponent<GearAxis>();
			GearObject gear = Gear("_Gear02", new Vector3(8f, -6f, 0f), 9);
			// The target keeps the axis's x and y but z 0, the plane of the gears.
			gear.TargetPosition = new Vector3(axisAt.x, axisAt.y, 0f);
			handler.AutoRotateAlign = true;
			handler.TargetRotateAlign = gear;
			EngineHost.RunFrames(2);
			EngineHost.RunSeconds(1f);
			// With no gear on the axis, the rack is still at x 14 after a second.
			Assert.Equal(14f, rack.transform.position.x);

			// dropped away from any axis, the gear goes back where it lay
			Drag(gear.transform.position, new Vector3(8f, 0f, 0f));
			Assert.Equal(gear.StartPosition, gear.transform.position);
			Assert.False(gear.isFixedToAxis);

			// Dragging by TargetPosition - StartPosition moves the gear from (8,-6) by (-5.5, 8.5)
			// onto (2.5, 2.5, 0), where it must lock to the axis, close it and sit exactly on the
			// target.
			Drag(gear.transform.position, gear.transform.position + (gear.TargetPosition - gear.StartPosition));
			Assert.True(gear.isFixedToAxis);
			Assert.True(axis.IsClosed);
			Assert.Equal(gear.TargetPosition, gear.transform.position);
			// Completion follows within 10, and the driven gear's torque is then zero.
			Assert.True(EngineHost.RunUntil(() => handler.isCompleted, 10f));
			Assert.Equal(Vector3.zero, driven.constantForce.torque);
			Assert.Empty(EngineHost.Exceptions);
		}
		#endregion

		#region TubesUnderHood
		static RotateTubeObject Tube(Transform grid, int x, int y, bool canRotate, params RotateTubeObject.Direct[] open)
		{
			// Cell (x, y) maps to (86x - 344, 86y - 258), one 86 square a cell: cells (0,3), (1,3)
			// and (2,3) land at x -344, -258 and -172 on y 0. Each listed direction sets that
			// side's baseDirect flag.
			GameObject go = Box("Tube" + x + y, new Vector3(86f * x - 344f, 86f * y - 258f, 0f), 86f, typeof(tk2dSprite), typeof(tk2dSpritePositioner));
			go.transform.parent = grid;
			RotateTubeObject tube = go.AddComponent<RotateTubeObject>();
			tube.cellX = x;
			tube.cellY = y;
			tube.canRotate = canRotate;
			foreach (RotateTubeObject.Direct d in open)
				tube.baseDirect[(int)d] = true;
			return tube;
		}

		[Fact]
		public void TubesUnderHoodIsWonWhenTheWaterReachesTheEndWithoutALeak()
		{
			Level("Parking_MG_TubesUnderHood");
			TubesUnderHoodHandler handler = new GameObject("TubesUnderHoodHandler").AddComponent<TubesUnderHoodHandler>();
			// Both templates sit at y 1000, away from the grid.
			Named("CarryTemplate", new Vector3(0f, 1000f, 0f), typeof(tk2dSprite));
			Named("WaterTemplate", new Vector3(0f, 1000f, 0f), typeof(ParticleEmitter));
			Transform grid = new GameObject("Grid").transform;
			// start -> a straight tube standing upright -> end: the water leaks until the middle tube is turned
			handler.startTube = Tube(grid, 0, 3, false, RotateTubeObject.Direct.Right);
			RotateTubeObject middle = Tube(grid, 1, 3, true, RotateTubeObject.Direct.Up, RotateTubeObject.Direct.Down);
			handler.endTube = Tube(grid, 2, 3, false, RotateTubeObject.Direct.Left);
			// After 1.5 the start tube carries water and has a ParticleEmitter child, but the
			// upright middle tube does not carry and the game is not complete.
			EngineHost.RunSeconds(1.5f);
			Assert.True(handler.startTube.isCarry);
			Assert.False(middle.isCarry);
			Assert.NotNull(handler.startTube.GetComponentInChildren<ParticleEmitter>());
			Assert.False(handler.isCompleted);

			// One click turns the middle tube one step, to rotationIndex 1 and -90 degrees about
			// z, and the water reaches the end tube.
			Click(Camera.main, middle.transform.position);
			Assert.True(EngineHost.RunUntil(() => handler.isCompleted, 2f));
			Assert.Equal(1, middle.rotationIndex);
			Assert.True(handler.endTube.isCarry);
			Assert.Equal(-90f, Mathf.DeltaAngle(0f, middle.transform.eulerAngles.z), 3);
			// A click after completion leaves rotationIndex at 1.
			Click(Camera.main, middle.transform.position);
			EngineHost.RunSeconds(1f);
			Assert.Equal(1, middle.rotationIndex);
			Assert.Empty(EngineHost.Exceptions);
		}
		#endregion
	}
}
