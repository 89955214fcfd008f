/*
 * Drives three mini-games (symbol matching, catapult garlic shooting and crossbow bat catching) to
 * a win or a fail using simulated mouse input in the engine host, and checks their fail rules.
 * Each region has a scene builder that creates bare game objects with fixed names, positions and
 * collider sizes, runs a few frames and returns the mini-game's handler. Each test then clicks or
 * drags, advances time with RunSeconds or RunUntil, and asserts the handler's counters and flags,
 * the saved values or labels, and that the host logged no exception. The constructor and Dispose
 * reset the static state shared between tests.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.Scenes;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Tests
{
	/// Mini-games played through the mouse to a win (and their fail rules): Symbols, GarlicShooting, BatCatch.
	public class MiniGamesSymbolsAndShootingTests : EngineTest, IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for every test, so this runs before each one. It clears the
		/// shared globals singleton and sets mouse button 0 to not held, so no press or state
		/// carries over from an earlier test.
		/// </summary>
		public MiniGamesSymbolsAndShootingTests()
		{
			GlobalsBridge.Instance = null;
			GamePrefabs.Register();
			Input.SetTouches();
			Input.SetMouseButton(0, false);
		}

		/// <summary>
		/// The class lists IDisposable itself, so the interface call that xUnit makes lands on this
		/// method, which hides the base one. It clears the static hint handler and then chains to
		/// base.Dispose.
		/// </summary>
		public new void Dispose()
		{
			AHint.globalHintDelegate = null; // the handler's static subscription outlives the scene
			base.Dispose();
		}

		// The mini-game's level as the interface leaves it: its camera, the mini-game hint and the tutorial hand (finished).
		static Camera Level(string level, float size)
		{
			InLevel(level);
			Camera cam = SceneCamera(size, -100);
			MiniGameLevel();
			new GameObject("TutorialHand").AddComponent<TutorialHandHandler>().TutorialFinished();
			return cam;
		}

		/// <summary>
		/// The parent is set before the position, so the position is in world space whatever the
		/// parent's transform is. The BoxCollider of the given size is what mouse clicks and
		/// physics hit.
		/// </summary>
		static GameObject Box(string name, Transform parent, Vector3 position, Vector3 size, params Type[] components)
		{
			GameObject go = new GameObject(name, components);
			go.transform.parent = parent;
			go.transform.position = position;
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = size;
			return go;
		}

		// a sprite collection of square sprites
		static tk2dSpriteCollectionData Sprites(string name, int pixels, params string[] sprites)
		{
			// Each definition is a square of pixels by pixels at the default texel size, so
			// MakePixelPerfect later gives sprites of that width.
			return new tk2dSpriteCollectionData(name, sprites.Select(n => new tk2dSpriteDefinition(n, pixels, pixels, tk2dSpriteDefinition.DefaultTexel)).ToArray());
		}

		#region Symbols: pick the same spider symbol in each of the three columns, four lines
		/// <summary>
		/// Builds 3 columns by 4 rows of symbols. The collection holds four plain sprites and four
		/// selected variants. Each symbol gets a child named Highlight before its SymbolObject is
		/// added. The three frames let the components initialise before the handler is returned.
		/// </summary>
		static SymbolsHandler SymbolsScene(out Camera cam)
		{
			cam = Level("Corridor_MG_Symbols", 384);
			SymbolsHandler handler = new GameObject("SymbolsHandler").AddComponent<SymbolsHandler>();
			tk2dSpriteCollectionData spiders = Sprites("Spiders", 30, "Symb1", "Symb2", "Symb3", "Symb4", "SymbSel1", "SymbSel2", "SymbSel3", "SymbSel4");
			for (int x = 0; x < 3; x++)
				for (int y = 0; y < 4; y++)
				{
					GameObject s = new GameObject("Symbol" + x + y, typeof(BoxCollider), typeof(tk2dSprite));
					s.transform.parent = handler.transform;
					// Columns sit 100 units apart and rows 48 apart. For example, x 2 and y 3 give
					// (100, -72, 0), and x 0 and y 0 give (-100, 72, 0).
					s.transform.position = new Vector3(-100 + 100 * x, 72 - 48 * y, 0);
					s.GetComponent<tk2dSprite>().Collection = spiders;
					s.GetComponent<tk2dSprite>().MakePixelPerfect();
					new GameObject("Highlight", typeof(tk2dSprite)).transform.parent = s.transform;
					SymbolObject symbol = s.AddComponent<SymbolObject>();
					symbol.posX = x;
					symbol.posY = y;
				}
			EngineHost.RunFrames(3);
			return handler;
		}

		static SymbolObject[] Column(SymbolsHandler handler, int x)
		{
			// Matched symbols are left out, so later lines only choose from what remains. Order
			// follows the hierarchy, and index 0 is the first remaining child of that column.
			return handler.GetComponentsInChildren<SymbolObject>().Where(s => s.posX == x && !s.isMatched).ToArray();
		}

		[Fact]
		public void SymbolsIsWonByMatchingEveryLine()
		{
			SymbolsHandler handler = SymbolsScene(out Camera cam);
			for (int line = 0; line < 4; line++)
			{
				// RunUntil returns false if the condition is not met within 5 seconds, so a
				// handler that stays locked fails the assert instead of hanging.
				Assert.True(EngineHost.RunUntil(() => !handler.isLocked, 5f));
				EngineHost.RunSeconds(1.2f); // the symbols slide to their rows
				// The id comes from the first symbol left in column 0. The First calls below throw
				// unless every column still holds a symbol with that id.
				int id = Column(handler, 0)[0].symbolId;
				for (int x = 0; x < 3; x++)
					Click(cam, Column(handler, x).First(s => s.symbolId == id).transform.position);
				// The count rises as soon as the third click lands, without waiting for any
				// animation.
				Assert.Equal(line + 1, handler.matchedLinesCount);
			}
			Assert.True(EngineHost.RunUntil(() => handler.isCompleted, 5f));
			Assert.Equal(0, handler.linesCount);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void SymbolsShufflesAWrongLineAndCountsNothing()
		{
			SymbolsHandler handler = SymbolsScene(out Camera cam);
			int id = Column(handler, 0)[0].symbolId;
			Click(cam, Column(handler, 0)[0].transform.position);
			Click(cam, Column(handler, 1).First(s => s.symbolId == id).transform.position);
			// The third click picks a symbol whose id differs from the first two. This makes the
			// line wrong after two correct picks.
			Click(cam, Column(handler, 2).First(s => s.symbolId != id).transform.position);
			Assert.True(handler.isLocked);
			Assert.Equal(0, handler.matchedLinesCount);
			Assert.All(handler.GetComponentsInChildren<SymbolObject>(), s => Assert.False(s.isSelected));
			// the symbols spin, get new places and unlock
			Assert.True(EngineHost.RunUntil(() => !handler.isLocked, 10f));
			Assert.False(handler.isCompleted);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void SymbolsKeepsAMatchedLineGoneThroughTheShuffleOfAWrongOne()
		{
			SymbolsHandler handler = SymbolsScene(out Camera cam);
			// the scene's glow template: a matched symbol fades out under it
			new GameObject("LightTemplate").AddComponent<tk2dSprite>().Collection = Column(handler, 0)[0].GetComponent<tk2dSprite>().Collection;
			int id = Column(handler, 0)[0].symbolId;
			for (int x = 0; x < 3; x++)
				Click(cam, Column(handler, x).First(s => s.symbolId == id).transform.position);
			// The matched symbols are captured now, before the next shuffle moves or fades them.
			SymbolObject[] matched = handler.GetComponentsInChildren<SymbolObject>().Where(s => s.isMatched).ToArray();
			Assert.True(EngineHost.RunUntil(() => !handler.isLocked, 5f));
			EngineHost.RunSeconds(1.2f);
			id = Column(handler, 0)[0].symbolId;
			Click(cam, Column(handler, 0)[0].transform.position);
			Click(cam, Column(handler, 1).First(s => s.symbolId == id).transform.position);
			Click(cam, Column(handler, 2).First(s => s.symbolId != id).transform.position);
			Assert.True(EngineHost.RunUntil(() => !handler.isLocked, 10f));
			// The extra wait lets the fade of the matched symbols finish before their alpha is
			// checked.
			EngineHost.RunSeconds(1.5f);
			Assert.Equal(1, handler.matchedLinesCount);
			Assert.All(matched, s => Assert.Equal(0f, s.GetComponent<tk2dSprite>().color.a));
			Assert.Empty(EngineHost.Exceptions);
		}
		#endregion

		#region GarlicShooting: pull the catapult's plate down and let go; each garlic hit counts
		/// <summary>
		/// The catapult and plate share one point below the view. The shell template sits at y -500
		/// with its collider disabled and a kinematic body, so it neither collides nor falls.
		/// </summary>
		static GSHandler GarlicScene(int shells, out Camera cam)
		{
			cam = Level("Pub_MG_GarlicShoot", 50);
			new GameObject("Catapult").transform.position = new Vector3(0, -30, -10);
			new GameObject("Plate").transform.position = new Vector3(0, -30, -10);
			foreach (string line in new[] { "Rope1", "Rope2", "ShellTracer" })
				new GameObject(line).AddComponent<LineRenderer>().material = new Material(Shader.Find("Particles/Additive"));
			new GameObject("GartlicLabel", typeof(tk2dTextMesh));
			new GameObject("ShellLabel", typeof(tk2dTextMesh));
			new GameObject("GarlicDestroyPices", typeof(ParticleEmitter));
			new GameObject("GarlicDestroyParticles", typeof(ParticleEmitter));
			GameObject shell = new GameObject("ShellTempalate", typeof(SphereCollider), typeof(Rigidbody), typeof(GSShell));
			shell.transform.position = new Vector3(0, -500, 0);
			shell.GetComponent<SphereCollider>().radius = 2;
			shell.collider.enabled = false;
			shell.rigidbody.isKinematic = true;
			GSHandler handler = new GameObject("GSHandler").AddComponent<GSHandler>();
			handler.shellCount = shells;
			// two garlic heads where the shots pulled fully down at x 0 and x 20 fly through
			Box("Garlic1", handler.transform, new Vector3(0, -25, 38), new Vector3(8, 8, 8));
			Box("Garlic2", handler.transform, new Vector3(24, -25, 38), new Vector3(8, 8, 8));
			// Iterating the handler's transform visits its two garlic children, and gives each one
			// a Smell particle child.
			foreach (Transform garlic in handler.transform)
				new GameObject("Smell", typeof(ParticleSystem)).transform.parent = garlic;
			// A 100 by 40 area in front of the catapult takes the mouse press and drag.
			Box("CatapultArea", null, new Vector3(0, -30, -50), new Vector3(100, 40, 1), typeof(GSCatapultCollider));
			EngineHost.RunFrames(3);
			return handler;
		}

		/// <summary>
		/// Moves to (x, -20) with the button up, presses there, and optionally holds still for
		/// aimSeconds. It then drags straight down in ten steps of 3 units, where i = 10 gives y
		/// -50, releases at -50 and waits 1.5 seconds for the flight.
		/// </summary>
		static void Shoot(Camera cam, float x, float aimSeconds = 0)
		{
			Mouse(cam, new Vector3(x, -20, 0), false);
			Mouse(cam, new Vector3(x, -20, 0), true);
			EngineHost.RunSeconds(aimSeconds);
			for (int i = 1; i <= 10; i++)
				Mouse(cam, new Vector3(x, -20 - 3 * i, 0), true);
			Mouse(cam, new Vector3(x, -50, 0), false);
			EngineHost.RunSeconds(1.5f);
		}

		[Fact]
		public void GarlicShootingIsWonByHittingEveryGarlic()
		{
			GSHandler handler = GarlicScene(20, out Camera cam);
			Shoot(cam, 0);
			// One of the two garlic heads is down.
			Assert.Equal(1, handler.targetCount);
			Shoot(cam, 20);
			Assert.Equal(0, handler.targetCount);
			// 20 shells minus the two shots leaves 18.
			Assert.Equal(18, handler.shellCount);
			Assert.True(handler.isCompleted);
			// Both shots hit, so the no-miss trigger is set to its true state.
			Assert.Equal(TriggerManager.TriggerState.TrueState, GlobalsBridge.Instance.TriggerManager.GetTriggerState("MGGartlicShotWithoutMiss"));
			Assert.Equal("x0", GameObject.Find("GartlicLabel").GetComponent<tk2dTextMesh>().text);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void GarlicShootingFailsWhenTheLastShellMisses()
		{
			GSHandler handler = GarlicScene(1, out Camera cam);
			// The garlic boxes are 8 wide, centred at x 0 and x 24, so they span -4 to 4 and 20 to
			// 28. A shot at x -30 misses both.
			Shoot(cam, -30);
			Assert.True(handler.isFailed);
			Assert.Equal(2, handler.targetCount);
			Shoot(cam, 0); // no shell is left to load
			Assert.Equal(2, handler.targetCount);
			Assert.False(handler.isCompleted);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void GarlicShootingIsWonByTheLastShellAimedSlowly()
		{
			GSHandler handler = GarlicScene(2, out Camera cam);
			Shoot(cam, 0);
			// The three-second hold happens after the press and before the drag starts.
			Shoot(cam, 20, 3); // the last shell, held three seconds before it is let go
			Assert.Equal(0, handler.shellCount);
			Assert.True(handler.isCompleted);
			Assert.False(handler.isFailed);
			Assert.Empty(EngineHost.Exceptions);
		}
		#endregion

		#region BatCatch: shoot nets from the crossbow at the bats flying in; ten bats win
		static Animation Clips(GameObject go, params string[] names)
		{
			// Reuses an Animation already on the object, or adds one. Each named clip is empty and
			// 0.5 seconds long.
			Animation animation = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
			foreach (string name in names)
				animation.AddClip(new AnimationClip { length = 0.5f }, name);
			return animation;
		}

		static BatCatchHandler BatScene(out Camera cam)
		{
			// A fixed seed makes the bat spawns repeat in every run, so the shot loop below
			// behaves the same each time.
			Random.seed = 7;
			cam = Level("Bog", 30);
			cam.transform.position = new Vector3(0, 0, -10);
			Transform gui = new GameObject("GUI").transform;
			new GameObject("NetsLabel", typeof(tk2dTextMesh)).transform.parent = gui;
			new GameObject("BatsLabel", typeof(tk2dTextMesh)).transform.parent = gui;
			new GameObject("GameFailedWindow", typeof(Window));
			GameObject crossbow = new GameObject("Crossbow");
			crossbow.transform.position = new Vector3(0, -10, 0);
			Clips(new GameObject("Model"), "CrossbowShot").transform.parent = crossbow.transform;
			new GameObject("ShellStartPoint").transform.parent = crossbow.transform;
			new GameObject("ShellEndPoint").transform.parent = crossbow.transform;
			crossbow.transform.Find("ShellStartPoint").localPosition = new Vector3(0, 0, 1);
			// The net's flight path runs from 1 to 15 units ahead of the crossbow along z.
			crossbow.transform.Find("ShellEndPoint").localPosition = new Vector3(0, 0, 15);
			// templates far below the view: a bat, and a net whose sprite is what catches
			Clips(Box("BatTemplate", null, new Vector3(0, -1000, 0), new Vector3(3, 3, 3)), "ModoAnim");
			// The net body is kinematic and has no gravity. Its child chain of Shell Locator,
			// Sprite and NetSprite carries the 10-unit box that meets the bats.
			GameObject shell = new GameObject("Crossbow_Shell", typeof(Rigidbody), typeof(ConstantForce));
			shell.transform.position = new Vector3(50, -1000, 0);
			shell.rigidbody.isKinematic = true;
			shell.rigidbody.useGravity = false;
			Clips(shell, "Start", "Fly", "End");
			Transform locator = new GameObject("Shell Locator").transform, sprite = new GameObject("Sprite").transform;
			locator.parent = shell.transform;
			sprite.parent = locator;
			tk2dSprite net = Box("NetSprite", sprite, shell.transform.position, new Vector3(10, 10, 10), typeof(tk2dSprite)).GetComponent<tk2dSprite>();
			net.Collection = Sprites("Nets", 100, "CatchingNet1", "CatchingNet2", "CatchingNet3");
			net.MakePixelPerfect();
			shell.AddComponent<BatCatchShell>();
			// the handler's own collider takes the clicks over the whole view
			return Box("MGHandler", null, new Vector3(0, 0, -5), new Vector3(200, 200, 0.1f), typeof(BatCatchHandler)).GetComponent<BatCatchHandler>();
		}

		static int Saved(Func<SaveGame, int> value)
		{
			// Reads a value from the current player's save, so the tests can check what the game
			// stored.
			return value(GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save);
		}

		[Fact]
		public void BatCatchIsWonByNettingTenBats()
		{
			BatCatchHandler handler = BatScene(out Camera cam);
			EngineHost.RunFrames(3);
			int shots = 0;
			// Shoots until the game is won or 20 nets are used, so a miss streak ends the loop
			// instead of running forever.
			while (!handler.isCompleted && shots < 20)
			{
				GameObject bat = null;
				// Waits up to 5 seconds for a root-level bat clone between z 18 and 32, the depth
				// where a net can reach it.
				Assert.True(EngineHost.RunUntil(() => (bat = Object.FindObjectsOfType<GameObject>().FirstOrDefault(
					b => b.name == "BatTemplate(Clone)" && b.transform.parent == null && b.transform.position.z < 32 && b.transform.position.z > 18)) != null, 5f));
				// aimed a little ahead of the bat, where the net will meet it
				Vector3 seen = bat.transform.position;
				EngineHost.Step();
				// The bat's speed is its movement over one frame divided by the frame time, and
				// the click leads it by 0.3 of that. For example, 0.5 units in a 0.02 frame gives
				// 25 units per second and a lead of 7.5 units.
				Click(cam, bat.transform.position + (bat.transform.position - seen) / EngineHost.FrameTime * 0.3f);
				shots++;
				EngineHost.RunSeconds(0.6f); // the net flies, the crossbow reloads
			}
			Assert.True(handler.isCompleted);
			handler.OnBatCatched(); // a net still in flight when the tenth was caught nets one more
			// The saved count is expected to stay at 10 even after the extra catch call above.
			Assert.Equal(10, Saved(s => s.MGBatCatcherBatCount));
			// Ammo is expected to start at 20 and drop by one per click.
			Assert.Equal(20 - shots, Saved(s => s.MGBatCatcherAmmoCount));
			Assert.Equal("10/10", GameObject.Find("GUI/BatsLabel").GetComponent<tk2dTextMesh>().text);
			Assert.Empty(EngineHost.Exceptions);
		}
		[Fact]
		public void BatCatchFailsWhenTheLastNetMissesAndRestocksTheNets()
		{
			BatCatchHandler handler = BatScene(out Camera cam);
			// The save is set to one net before the frames run, so the game starts with a single
			// shot.
			GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.MGBatCatcherAmmoCount = 1;
			EngineHost.RunFrames(3);
			// The click goes to the lower-left corner, away from where bats are expected, so the
			// last net misses.
			Click(cam, new Vector3(-28, -28, 0));
			EngineHost.RunSeconds(1.5f);
			Assert.True(handler.isFailed);
			// After the fail, the nets are set back to 20 and the bat count to 0.
			Assert.Equal(20, Saved(s => s.MGBatCatcherAmmoCount));
			Assert.Equal(0, Saved(s => s.MGBatCatcherBatCount));
			Assert.Empty(EngineHost.Exceptions);
		}
		#endregion
	}
}
