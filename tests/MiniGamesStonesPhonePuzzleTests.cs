using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// Mini-games played to a win through the mouse: picture stones, the phone dial, the puzzle, the drag-object pile.
	public class MiniGamesStonesPhonePuzzleTests : EngineTest, IDisposable
	{
		Camera cam;

		public MiniGamesStonesPhonePuzzleTests()
		{
			GlobalsBridge.Instance = null;
			GamePrefabs.Register();
			Input.SetTouches();
			Input.SetMouseButton(0, false);
			// Fresh globals after the reset, so players and their save exist.
			GlobalsBridge.CreateGlobals();
		}

		public new void Dispose()
		{
			AHint.globalHintDelegate = null; // the handler's static subscription outlives the scene
			base.Dispose();
		}

		// The mini-game's level loaded, its camera and the interface's hint button, as its scene holds them.
		void Scene(string level)
		{
			InLevel(level);
			cam = SceneCamera(320, -10); // the game's pixel camera (in front of the windows): a unit is a pixel of its 640-high screen
			MiniGameLevel();
		}

		// A sprite of the given pixel size with its collider.
		static GameObject Sprite(string name, Vector3 at, float size, params Type[] more)
		{
			GameObject go = new GameObject(name, typeof(tk2dSprite), typeof(BoxCollider));
			go.GetComponent<tk2dSprite>().scale = new Vector3(size, size, 1);
			go.transform.position = at;
			foreach (Type t in more)
				go.AddComponent(t);
			return go;
		}

		// Presses at one point, drags there in small steps and lets go.
		void Drag(Vector3 from, Vector3 to)
		{
			Mouse(cam, from, true);
			for (int i = 1; i <= 20; i++)
				Mouse(cam, Vector3.Lerp(from, to, i / 20f), true);
			Mouse(cam, to, false);
		}

		// ---- Picture stones: each stone clicked flies to its place in the picture; all placed wins ----

		[Fact]
		public void PictureStonesAllClickedIntoThePictureWin()
		{
			Scene("SittingRoom_MG_PictureStones");
			GameObject handlerObj = new GameObject("MGHandler");
			handlerObj.transform.parent = new GameObject("MiniGame").transform;
			GameObject stones = new GameObject("Stones");
			SwitchObject[] switches = new SwitchObject[2];
			for (int i = 0; i < 2; i++)
			{
				// Places stand at (-150,200) and (150,200), with their stones 400 below.
				GameObject place = Sprite("Place" + i, new Vector3(300 * i - 150, 200, 5), 120);
				place.transform.parent = handlerObj.transform;
				GameObject stone = Sprite("Stone" + i, new Vector3(300 * i - 150, -200, 0), 80);
				stone.transform.parent = stones.transform;
				new GameObject("HintParticles", typeof(ParticleSystem)).transform.parent = stone.transform;
				switches[i] = stone.AddComponent<SwitchObject>();
				switches[i].SwitchToObject = place;
				switches[i].SwitchAndMove = true;
			}
			PictureStonesHandler handler = handlerObj.AddComponent<PictureStonesHandler>();
			handler.startObjectsParent = stones;
			EngineHost.RunFrames(2);
			// A place stays hidden until its stone is switched.
			Assert.False(switches[0].SwitchToObject.activeSelf);

			Click(cam, switches[0].transform.position);
			Assert.True(switches[0].isSwitched);
			Assert.True(EngineHost.RunUntil(() => switches[0].isOnTarget, 5));
			Assert.Equal(1, handler.onTargetCount);
			Assert.False(handler.isCompleted);
			Click(cam, switches[1].transform.position);
			Assert.True(EngineHost.RunUntil(() => handler.isCompleted, 5));
			for (int i = 0; i < 2; i++)
			{
				// the picture's piece shows at its own place, brought there from the stone
				Assert.True(switches[i].SwitchToObject.activeSelf);
				Assert.True(Vector2.Distance(new Vector2(300 * i - 150, 200), switches[i].SwitchToObject.transform.position) < 0.01f);
			}
			Assert.Empty(EngineHost.Exceptions);
		}

		// ---- Phone: the lever makes the dial show four numbers; dialing them back wins, a wrong one does not ----

		// Drags the dial clockwise from the hole of digit n (30 degrees a digit from the right) to the finger stop.
		void Dial(Transform disc, int n)
		{
			Func<float, Vector3> at = deg => disc.position + 150 * new Vector3(Mathf.Cos(deg * Mathf.Deg2Rad), Mathf.Sin(deg * Mathf.Deg2Rad), 0);
			// Hole n sits at 30·(n-1) degrees: digit 1 at 0, digit 3 at 60.
			Mouse(cam, at(30 * (n - 1)), true);
			// Steps of 5 degrees clockwise down to the stop at -30, which is a 30·n turn in all.
			for (int deg = 30 * (n - 1) - 5; deg >= -30; deg -= 5)
				Mouse(cam, at(deg), true);
			Mouse(cam, at(-30), false);
			// Lets the dial roll back before the next digit.
			EngineHost.RunSeconds(3);
		}

		// The digits the dial shows, read as the player does: how far it turns each time before rolling back.
		static List<int> Watch(Transform disc, int count)
		{
			List<int> shown = new List<int>();
			float least = 360;
			Assert.True(EngineHost.RunUntil(() =>
			{
				float z = disc.eulerAngles.z;
				// Within 1 degree of 0 counts as at rest, which ends one digit.
				if (z > 1 && z < 359)
					least = Mathf.Min(least, z);
				else if (least < 360)
				{
					// A turn of 30·n reads back as n. For example, a least z of 270 gives (360 -
					// 270) / 30 = 3.
					shown.Add(Mathf.RoundToInt((360 - least) / 30));
					least = 360;
				}
				return shown.Count == count;
			}, 60));
			return shown;
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void PhoneDialingTheShownNumberWins(bool right)
		{
			Scene("CenterStreet");
			GameObject lever = new GameObject("Lever", typeof(BoxCollider), typeof(TouchController));
			lever.transform.position = new Vector3(250, 58, 0);
			lever.GetComponent<BoxCollider>().size = new Vector3(40, 80, 1);
			GameObject disc = new GameObject("Disc", typeof(BoxCollider));
			disc.GetComponent<BoxCollider>().size = new Vector3(400, 400, 1);
			PhoneHandler handler = disc.AddComponent<PhoneHandler>();
			EngineHost.RunFrames(2);

			Click(cam, lever.transform.position);
			List<int> shown = Watch(disc.transform, 4);
			// Lets the dial settle after the last digit shown.
			EngineHost.RunSeconds(1);
			if (!right)
				shown[2] = shown[2] % 10 + 1;
			Click(cam, disc.transform.position + new Vector3(150, 0, 0)); // a tap that turns nothing dials nothing
			foreach (int n in shown)
				Dial(disc.transform, n);
			Assert.Equal(right, handler.isCompleted);
			Assert.Empty(EngineHost.Exceptions);
		}

		// ---- Puzzle: pieces dragged onto their places mount there; a piece dropped elsewhere does not; all mounted wins ----

		[Fact]
		public void PuzzlePiecesDraggedToTheirPlacesWin()
		{
			Scene("Vault_MG_Puzzle");
			GameObject picture = new GameObject("FullPicture");
			picture.SetActive(false);
			GameObject handlerObj = new GameObject("MGHandler");
			MoveObject[] pieces = new MoveObject[2];
			for (int i = 0; i < 2; i++)
			{
				GameObject piece = Sprite("Piece" + i, Vector3.zero, 100, typeof(tk2dSpritePositioner));
				piece.transform.parent = handlerObj.transform;
				pieces[i] = piece.AddComponent<MoveObject>();
				pieces[i].StartPosition = new Vector2(-200 + 400 * i, -150);
				pieces[i].TargetPosition = new Vector2(-60 + 120 * i, 100);
			}
			PuzzleHandler handler = handlerObj.AddComponent<PuzzleHandler>();
			handler.fullPicture = picture;
			EngineHost.RunFrames(2);

			// piece 0 dropped on piece 1's place stays loose
			Drag(pieces[0].transform.position, new Vector3(60, 100, 0));
			EngineHost.RunFrames(2);
			// A piece dropped off its own place stays within 1 of where it fell.
			Assert.True(Vector2.Distance(new Vector2(60, 100), pieces[0].transform.position) < 1);
			Assert.False(pieces[0].isTargetPosition);
			Drag(pieces[0].transform.position, new Vector3(-60, 100, 0));
			EngineHost.RunFrames(2);
			Assert.True(pieces[0].isTargetPosition);
			Assert.False(handler.isCompleted);
			// Dropped 5 off its place, the piece still mounts and ends exactly on its target.
			Drag(pieces[1].transform.position, new Vector3(55, 95, 0));
			Assert.True(EngineHost.RunUntil(() => handler.isCompleted, 2));
			for (int i = 0; i < 2; i++)
			{
				Assert.Equal(pieces[i].TargetPosition, (Vector2)pieces[i].transform.position);
				// Mounted pieces cannot be grabbed again.
				Assert.False(pieces[i].collider.enabled);
			}
			Assert.True(picture.activeSelf);
			Assert.Empty(EngineHost.Exceptions);
		}

		// ---- Drag objects: papers fallen on the key are pushed aside until the key shows; clicking it wins ----

		[Fact]
		public void DragObjectsUncoveredTargetClickedWins()
		{
			Scene("JessRoom");
			GameObject handlerObj = new GameObject("MGHandler");
			// The key is deepest at z 5. The magazine at z 3 is nearest the camera at z -10, then
			// the newspaper at z 4.
			GameObject target = Sprite("Key", new Vector3(-40, 0, 5), 40, typeof(ObjectPassType));
			GameObject[] papers = { Sprite("Magazine", new Vector3(-30, 0, 3), 100), Sprite("Newspaper", new Vector3(-40, 0, 4), 100) };
			// the table, the key and the papers a unit thick
			Sprite("Table", new Vector3(0, 0, 7), 640).GetComponent<BoxCollider>().size += Vector3.forward;
			foreach (GameObject paper in new[] { target, papers[0], papers[1] })
			{
				paper.GetComponent<BoxCollider>().size += Vector3.forward;
				paper.transform.parent = handlerObj.transform;
				// Only the key is the target.
				paper.AddComponent<DragObject>().isTargetObject = paper == target;
				paper.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
				paper.rigidbody.drag = 10; // friction slows them
			}
			DragObjectHandler handler = handlerObj.AddComponent<DragObjectHandler>();
			// gravity turned to +z: the key falls onto the table, each paper onto the one below
			EngineHost.RunSeconds(1);

			// a click on the pile takes the paper on top
			Click(cam, target.transform.position);
			Assert.False(handler.isCompleted);
			// each paper pushed aside, held there a moment: the key is not found while one covers it
			foreach (GameObject paper in papers)
			{
				Assert.Equal(ObjectPassType.PassType.None, target.GetComponent<ObjectPassType>().Type);
				Vector3 from = paper.transform.position, to = from + new Vector3(160, 0, 0);
				Mouse(cam, from, true);
				for (int i = 1; i <= 20; i++)
					Mouse(cam, Vector3.Lerp(from, to, i / 20f), true);
				// Held 2 s before release.
				EngineHost.RunSeconds(2);
				Mouse(cam, to, false);
			}
			EngineHost.RunFrames(2);
			Assert.Equal(ObjectPassType.PassType.Item, target.GetComponent<ObjectPassType>().Type);

			Click(cam, target.transform.position);
			Assert.True(handler.isCompleted);
			// A destroyed object compares equal to null.
			Assert.True(EngineHost.RunUntil(() => target == null, 2)); // it fades out and goes
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
