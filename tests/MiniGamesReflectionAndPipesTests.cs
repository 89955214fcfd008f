using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// Mini-games played to a win through the mouse: ScaredTod (brush the powder off), Seal (turn the disks), and Pipe (turn the tubes).
	public class MiniGamesReflectionAndPipesTests : EngineTest
	{
		public MiniGamesReflectionAndPipesTests()
		{
			GlobalsBridge.Instance = null;
			// This class has no Dispose, so the static is cleared before each test instead.
			AHint.globalHintDelegate = null; // MGMainHandler's static subscription outlives a scene
			GamePrefabs.Register();
		}

		// The mini-game's level as its scene holds it: the level loaded, the camera (one unit a pixel) and the interface's hint.
		static Camera Level(string level)
		{
			InLevel(level);
			// An orthographic size of half the screen height gives one unit a pixel.
			Camera cam = SceneCamera(Screen.height / 2f, -100);
			MiniGameLevel();
			return cam;
		}

		static GameObject Sprite(string name, Transform parent, Vector3 position, tk2dSpriteCollectionData collection, params System.Type[] components)
		{
			GameObject go = new GameObject(name, typeof(BoxCollider));
			go.transform.parent = parent;
			go.transform.position = position;
			tk2dSprite.AddComponent(go, collection, 0);
			foreach (System.Type t in components)
				go.AddComponent(t);
			return go;
		}

		static void AssertManuallyCompleted(MGMainHandler handler, string level)
		{
			Assert.True(handler.isCompleted);
			Assert.Equal(TriggerManager.TriggerState.TrueState, Triggers.GetTriggerState(level + "_ManualCompleted"));
			Assert.Empty(EngineHost.Exceptions);
		}

		// ScaredTod: the brush (a MoveObject) is dragged over the powder; the powder's pixels under it lose their alpha.
		[Fact]
		public void ScaredTodIsWonByBrushingThePowderOff()
		{
			Camera cam = Level("SideStreet_MG_ScaredTod");
			Texture2D powder = new Texture2D(32, 32);
			Color[] full = new Color[32 * 32];
			for (int i = 0; i < full.Length; i++) full[i] = Color.white;
			// The powder starts fully opaque.
			powder.SetPixels(full);
			// A 320-unit powder sprite over a 32-texel texture makes one texel 10 units.
			tk2dSpriteCollectionData art = new tk2dSpriteCollectionData("Tod", new tk2dSpriteDefinition("powder", 320, 320, 1f), new tk2dSpriteDefinition("brush", 40, 40, 1f));
			art.materials[0].SetTexture("_GradientTex", powder);
			Transform tod = new GameObject("Tod").transform;
			MoveObject brush = Sprite("Brush", tod, new Vector3(0, 0, 10), art, typeof(tk2dSpritePositioner)).AddComponent<MoveObject>();
			brush.GetComponent<tk2dSprite>().spriteId = 1;
			brush.StartPosition = new Vector2(-200, -200);
			// The target is far off, so the brush never reaches it and snaps there.
			brush.TargetPosition = new Vector2(5000, 5000);
			ScaredTodHandler handler = Sprite("Powder", tod, new Vector3(0, 0, 20), art).AddComponent<ScaredTodHandler>();
			EngineHost.RunFrames(2);

			// grab the brush and sweep it over the powder, row by row
			Mouse(cam, new Vector3(-200, -200, 0), true);
			// Rows are 30 apart and columns 10 apart, covering -150 to 150 inside the sprite's
			// ±160.
			for (int y = -150; y <= 150 && !handler.isCompleted; y += 30)
				for (int x = -150; x <= 150; x += 10)
					Mouse(cam, new Vector3(x, y, 0), true);
			Mouse(cam, brush.transform.position, false);

			Assert.True(handler.cleanCount > handler.targetClean);
			// The row at y = -150 maps to texel (-150 + 160) / 10 = 1.
			Assert.True(powder.GetPixel(16, 1).a < 1f);
			AssertManuallyCompleted(handler, "SideStreet_MG_ScaredTod");
		}

		// Seal: each disk turns with its relative disk (at RelativeMultipler); a disk locks when both stand at zero.
		static void Turn(Camera cam, SealDisk disk, float degrees)
		{
			Vector3 c = disk.transform.position;
			// At most 10 degrees a step. For example, 360 degrees gives 37 steps.
			int steps = Mathf.CeilToInt(Mathf.Abs(degrees) / 10f) + 1;
			for (int i = 0; i <= steps; i++)
			{
				float a = (30f + degrees * i / steps) * Mathf.Deg2Rad;
				Mouse(cam, c + new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0) * (60f + i), true);
			}
			Mouse(cam, c, false);
		}

		static float ToNearest(float rotation, float period, float offset)
		{
			float r = Mathf.Repeat(rotation - offset, period);
			// Gives the signed turn to the nearest offset + k·period. With period 360 and offset
			// 0, a rotation of 100 gives -100 and a rotation of 300 gives 60.
			return r > period / 2 ? period - r : -r;
		}

		[Fact]
		public void SealOpensWhenEveryDiskAndItsRelativeDiskStandAtZero()
		{
			Camera cam = Level("Laboratory_MG");
			GameObject bolt = new GameObject("Bolt");
			bolt.transform.parent = new GameObject("Bolts").transform;
			bolt.transform.parent.parent = new GameObject("DiskFrame").transform;
			iTweenEvent open = bolt.AddComponent<iTweenEvent>();
			open.type = iTweenEvent.TweenType.MoveBy;
			open.values = iTween.Hash("x", 50f, "time", 0.5f);
			GameObject seal = new GameObject("Seal");
			SealDisk[] disks = new SealDisk[4];
			for (int i = 0; i < 4; i++)
			{
				// Inner disks have no collider, so they turn only through their outer disk.
				GameObject go = i < 2 ? new GameObject("Disk" + i, typeof(BoxCollider)) : new GameObject("Inner" + i);
				go.transform.parent = seal.transform;
				go.transform.position = new Vector3(i % 2 == 0 ? -200 : 200, 0, i < 2 ? 0 : 1);
				if (i < 2) ((BoxCollider)go.collider).size = new Vector3(200, 200, 1);
				disks[i] = go.AddComponent<SealDisk>();
			}
			for (int i = 0; i < 2; i++)
			{
				disks[i].RelativeDisk = disks[i + 2];
				disks[i + 2].isRandomRotationAtStart = false;
			}
			// Disk 0's inner disk turns at half speed, so both stand at zero only when disk 0 is
			// at 0 mod 720.
			disks[0].RelativeMultipler = 0.5f;
			SealHandler handler = seal.AddComponent<SealHandler>();
			EngineHost.RunFrames(2);

			// disk 0 at a full turn but its half-speed relative disk at 180: it does not lock
			Turn(cam, disks[0], ToNearest(disks[0].Rotation, 720, 360));
			Assert.False(disks[0].isTargetPosition);
			Turn(cam, disks[0], 360);
			Assert.True(disks[0].isTargetPosition && disks[2].isTargetPosition);
			Assert.False(handler.isCompleted);
			float locked = disks[0].Rotation;
			Turn(cam, disks[0], 90);
			// A locked disk ignores further turns.
			Assert.Equal(locked, disks[0].Rotation);

			Turn(cam, disks[1], ToNearest(disks[1].Rotation, 360, 0));
			Assert.True(handler.isGameCompleted);
			AssertManuallyCompleted(handler, "Laboratory_MG");
			EngineHost.RunSeconds(4f);
			// The MoveBy of x 50 takes 0.5 s, well within the 4 s waited.
			Assert.Equal(50f, bolt.transform.position.x, 1);
		}

		// Pipe: water runs from the start tube through every connected tube; with no open end left the game is won.
		[Fact]
		public void PipeIsWonWhenTheTurnedTubeClosesTheWaterWay()
		{
			Camera cam = Level("Parking_MG_TubesUnderHood");
			tk2dSpriteCollectionData art = new tk2dSpriteCollectionData("Tubes", new tk2dSpriteDefinition("tube", 86, 86, 1f));
			Sprite("CarryTemplate", null, new Vector3(0, 500, 0), art);
			Sprite("WaterTemplate", null, new Vector3(0, 500, 0), art, typeof(ParticleEmitter));
			Transform grid = new GameObject("Grid").transform;
			RotateTubeObject[] tubes = new RotateTubeObject[3];
			for (int x = 0; x < 3; x++)
			{
				tubes[x] = Sprite("Tube" + x, grid, new Vector3(-86 + 86 * x, 0, 0), art, typeof(tk2dSpritePositioner)).AddComponent<RotateTubeObject>();
				tubes[x].cellX = x;
				tubes[x].canRotate = x == 1;
			}
			// start: open to the right; a straight tube set across; end: open to the left
			tubes[0].baseDirect[(int)RotateTubeObject.Direct.Right] = true;
			tubes[1].baseDirect[(int)RotateTubeObject.Direct.Left] = tubes[1].baseDirect[(int)RotateTubeObject.Direct.Right] = true;
			// Index 1 stands the straight tube upright, so the water cannot pass.
			tubes[1].SetRotationIndex(1);
			tubes[2].baseDirect[(int)RotateTubeObject.Direct.Left] = true;
			TubesUnderHoodHandler handler = new GameObject("TubesUnderHood").AddComponent<TubesUnderHoodHandler>();
			handler.startTube = tubes[0];
			handler.endTube = tubes[2];
			EngineHost.RunSeconds(2f);
			Assert.True(tubes[0].isCarry);
			Assert.False(tubes[1].isCarry);
			Assert.False(handler.isCompleted);

			Mouse(cam, tubes[1].transform.position, true);
			Mouse(cam, tubes[1].transform.position, false);
			Assert.True(EngineHost.RunUntil(() => handler.isCompleted, 2f));
			// The click adds one quarter turn, taking the index from 1 to 2.
			Assert.Equal(2, tubes[1].rotationIndex);
			Assert.True(tubes[1].isCarry && tubes[2].isCarry);
			AssertManuallyCompleted(handler, "Parking_MG_TubesUnderHood");
		}
	}
}
