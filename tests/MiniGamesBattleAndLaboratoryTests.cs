/*
 * Plays two mini-games to a win using only synthesized input. Builders create the named
 * GameObjects of each scene, with parent chains such as Zack/Body/LeftArm. They give _MG_Handler a
 * MiniGame whose single action goes back by a way once StrategyMGType reports OnGameCompleted, and
 * they add the handler component. The tests press and drag through Mouse and Click and advance
 * time with EngineHost. They assert the handler's progress flags step by step and end when the
 * level named by the way has loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// Mini-games played to a win: the final battle with Zack (BattleHandler + BattleZack) and the laboratory (LaboratoryHandler).
	public class MiniGamesBattleAndLaboratoryTests : EngineTest
	{
		public MiniGamesBattleAndLaboratoryTests()
		{
			GamePrefabs.Register();
		}

		/// <summary>
		/// The parent is set before the position, so the position given is in world space whatever
		/// the parent's transform is.
		/// </summary>
		static GameObject Make(string name, Transform parent, Vector3 position, params Type[] components)
		{
			GameObject go = new GameObject(name, components);
			go.transform.parent = parent;
			go.transform.position = position;
			return go;
		}

		// The level as LevelsManager knows it, the interface's mini-game hint, and the handler's exit action (back by the way).
		static void StartLevel(string level)
		{
			InLevel(level);
			MiniGameLevel();
		}

		/// <summary>
		/// Unlike Scene in the MiniGame tests, this does not call Init or set MixName; it only
		/// replaces Actions with the one conditional exit action.
		/// </summary>
		static MiniGame ExitBy(GameObject handler, string way)
		{
			Condition completed = new Condition();
			completed.helper = new ConditionHelper("StrategyMGType", "OnGameCompleted");
			Action back = new Action();
			back.helper = new ActionHelper("LevelSystem", "GoByWay") { paramValues = new[] { way } };
			back.Conditions.Add(completed);
			MiniGame mg = handler.AddComponent<MiniGame>();
			mg.Actions = new List<Action> { back };
			return mg;
		}

		#region Battle of Battletown: Tod throws fireballs at Zack

		// ZackRoom_MG_FinalBattle as its scene holds it: Tod's view camera with the damage receiver, Tod's arm, the fireball and
		// explosion templates, the charge particles, the fire pad on the GUI camera, both health bars, Zack with his arms.
		static BattleZack BuildBattle()
		{
			StartLevel("ZackRoom_MG_FinalBattle");
			// Tagging it MainCamera makes Camera.main return this view, which the aiming in the
			// test reads.
			GameObject view = Make("TodsViewCamera", null, new Vector3(0, 0, -10), typeof(Camera));
			view.tag = "MainCamera";
			Make("DamageReciver", view.transform, new Vector3(0, -3, -8), typeof(BoxCollider), typeof(TriggerController));
			GameObject arm = Make("TodsArm", view.transform, new Vector3(0, -3, 0), typeof(tk2dAnimatedSprite));
			Make("FireStartPoint", arm.transform, new Vector3(0, -3, 0));
			// The fireball and explosion templates sit 1000 units to either side, away from the
			// play area between Tod and Zack.
			Make("FireBall", null, new Vector3(1000, 0, 0), typeof(SphereCollider), typeof(Rigidbody), typeof(ParticleSystem), typeof(FireBall));
			Make("Explosion", null, new Vector3(-1000, 0, 0), typeof(ParticleSystem));
			GameObject ball = Make("AccumulateBall", null, new Vector3(0, -3, 1), typeof(ParticleSystem));
			Make("Shine", ball.transform, ball.transform.position, typeof(ParticleSystem));
			GameObject gui = Make("GUICamera", null, new Vector3(500, 0, -11), typeof(Camera)); // in front of the view: its pad takes the touches
			gui.camera.orthographic = true;
			gui.camera.depth = 1;
			// The pad is centred at x 500 like the GUI camera and scaled to 20 by 20, so the
			// screen centre hits its collider.
			Make("FireController", null, new Vector3(500, 0, 0), typeof(BoxCollider), typeof(DeviceInput)).transform.localScale = new Vector3(20, 20, 1);
			foreach (string bar in new[] { "TodHealthBar", "ZackHealthBar" })
				Make(bar, null, new Vector3(500, 4, 0), typeof(tk2dSlicedSprite), typeof(ProgressBar)).GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(200, 20);
			GameObject zack = Make("Zack", null, new Vector3(0, 3, 30), typeof(BoxCollider));
			zack.transform.localScale = new Vector3(10, 10, 2);
			GameObject body = Make("Body", zack.transform, zack.transform.position, typeof(tk2dSprite));
			// Each of the six arm sprites gets its own FireStartPoint child, all placed at Zack's
			// position.
			foreach (string name in new[] { "LeftArm", "RightArm", "LeftArmDown", "LeftArmUp", "RightArmDown", "RightArmUp" })
				Make("FireStartPoint", Make(name, body.transform, zack.transform.position, typeof(tk2dAnimatedSprite)).transform, zack.transform.position);
			Make("Damaged", zack.transform, zack.transform.position, typeof(tk2dSprite));
			Make("Beaten", zack.transform, zack.transform.position, typeof(tk2dSprite));
			GameObject handler = Make("_MG_Handler", null, Vector3.zero);
			ExitBy(handler, "ZackRoom_MG_FinalBattle_To_ZackRoom");
			handler.AddComponent<BattleHandler>();
			// the tutorial hand shows one throw on the fire pad, then the player plays
			TutorialHandHandler tutorial = Make("TutorialHand", null, Vector3.zero).AddComponent<TutorialHandHandler>();
			tutorial.wayPoints = new[] { GameObject.Find("FireController").transform };
			tutorial.handCamera = gui.camera;
			// BattleZack is added last, after the handler and the tutorial hand exist, and is
			// returned so the test can read isAlive.
			return zack.AddComponent<BattleZack>();
		}

		[Fact]
		public void ChargedFireballsBeatZackAndTheBattleIsWon()
		{
			BattleZack zack = BuildBattle();
			// The cast assumes the BattleHandler added in BuildBattle is the one held in the
			// static MGMainHandler.instance.
			BattleHandler battle = (BattleHandler)MGMainHandler.instance;
			// Play starts only after the tutorial hand goes inactive, which may take up to five
			// seconds, plus one more second.
			Assert.True(EngineHost.RunUntil(() => !TutorialHandHandler.instance.isActive, 5f));
			EngineHost.RunSeconds(1f);
			Vector3 pad = new Vector3(Screen.width / 2, Screen.height / 2, 0);
			// At most 30 throws; the loop stops as soon as Zack is no longer alive.
			for (int throws = 0; throws < 30 && zack.isAlive; throws++)
			{
				Mouse(pad, true);
				EngineHost.RunSeconds(6f); // holding charges the fireball up to its full damage
				// aim: dragging along the pad turns Tod's view toward Zack, who dodges after hits
				Vector3 aim = pad + new Vector3((zack.transform.position.x - Camera.main.transform.position.x) * Screen.width / 66f, 0, 0);
				Mouse(aim, true);
				Mouse(aim, false);
				EngineHost.RunSeconds(1f);
			}
			Assert.False(zack.isAlive);
			Assert.True(battle.isCompleted);
			Assert.True(battle.isTodAlive);
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "ZackRoom", 10f));
			Assert.Empty(EngineHost.Exceptions);
			// Resets the static hint delegate that a handler subscription would otherwise keep
			// across tests.
			AHint.globalHintDelegate = null;
		}

		#endregion

		#region Laboratory: the drug is brewed from the herbarium

		static GameObject Sprite(string name, Transform parent, Vector3 position)
		{
			return Make(name, parent, position, typeof(tk2dSprite));
		}

		// A movable piece: start and target in pixels (1 pixel = 1 unit on this camera), collider, optional animation clips.
		static GameObject Piece(string name, Transform handler, Vector2 start, Vector2 target, params float[] clipLengths)
		{
			GameObject go = Make(name, handler, new Vector3(start.x, start.y, 20), typeof(tk2dSprite), typeof(BoxCollider), typeof(tk2dSpritePositioner));
			((BoxCollider)go.collider).size = new Vector3(40, 40, 1);
			MoveObject mo = go.AddComponent<MoveObject>();
			mo.StartPosition = start;
			mo.TargetPosition = target;
			mo.canRotate = false;
			// The clip names hold only the piece's own name and HerbariumPutToBottle, so at most
			// two lengths can be given. The first becomes the default clip and the second is added
			// by name, e.g. the Spoon gets clips of 3 s and 5 s.
			if (clipLengths.Length > 0)
			{
				Animation anim = go.AddComponent<Animation>();
				anim.playAutomatically = false;
				string[] clips = { name, "HerbariumPutToBottle" };
				for (int i = 0; i < clipLengths.Length; i++)
				{
					AnimationClip clip = new AnimationClip { name = clips[i], length = clipLengths[i] };
					if (i == 0) anim.clip = clip; else anim.AddClip(clip, clip.name);
				}
			}
			return go;
		}

		// A switch: its MiniGame calls the handler's method when clicked.
		static void Switch(string name, Transform handler, float x, string method)
		{
			// Switches sit at y 250 on the piece plane z 20; the test clicks them at (-350, 250)
			// and (-250, 250).
			GameObject go = Make(name, handler, new Vector3(x, 250, 20), typeof(BoxCollider), typeof(DeviceInput));
			((BoxCollider)go.collider).size = new Vector3(40, 40, 1);
			Sprite("Sprite1", go.transform, go.transform.position);
			Sprite("Sprite2", go.transform, go.transform.position);
			Action call = new Action();
			// On a ControlUpEvent the switch's MiniGame calls the named method on the object
			// called _MG_Handler.
			call.helper = new ActionHelper("MethodCaller", "CallMethodGlobal") { paramValues = new[] { "_MG_Handler", method } };
			call.Conditions.Add(Scenes.When("ControlEvent", "ControlUpEvent"));
			MiniGame mg = go.AddComponent<MiniGame>();
			mg.MixName = "VampiresMix";
			mg.Actions = new List<Action> { call };
			go.AddComponent<ControlMiniGameObject>().enableFromUp = true;
		}

		static LaboratoryHandler BuildLaboratory()
		{
			StartLevel("Laboratory_MG");
			GameObject cam = Make("Main Camera", null, new Vector3(0, 0, -100), typeof(Camera));
			cam.tag = "MainCamera";
			cam.camera.orthographic = true;
			// An orthographic size of 320 makes the view 640 units tall, centred on the origin,
			// for the pixel positions below.
			cam.camera.orthographicSize = 320;
			foreach (string ps in new[] { "Fire", "Water" })
				Make(ps, null, Vector3.zero, typeof(ParticleSystem));
			Sprite("WaterSprite", null, new Vector3(300, 150, 30));
			// A trigger volume 60 by 60 at (300, 150); the test drags Bottle1 to this point to
			// fill it with water.
			Make("WaterCollider", null, new Vector3(300, 150, 20), typeof(BoxCollider)).transform.localScale = new Vector3(60, 60, 40);
			GameObject.Find("WaterCollider").collider.isTrigger = true;
			Transform h = Make("_MG_Handler", null, Vector3.zero).transform;
			ExitBy(h.gameObject, "Laboratory_MG_To_Laboratory");
			Sprite("Herbarium1", h, new Vector3(-300, 0, 30));
			Sprite("Herbarium2", h, new Vector3(-300, 0, 30));
			Piece("Stick", h, new Vector2(-300, -200), new Vector2(-300, 0), 1f);
			Piece("Spoon", h, new Vector2(-150, -200), new Vector2(-250, 50), 3f, 5f);
			// The Drugs sprite in the pan sits at y -195, which is where the spoon is later
			// dragged to ladle the herbarium into Bottle1.
			Sprite("Drugs", Piece("Pan", h, new Vector2(0, -200), new Vector2(0, 0)).transform, new Vector3(0, -195, 20));
			Transform bottle = Piece("Bottle1", h, new Vector2(150, -200), new Vector2(150, 0)).transform;
			foreach (string part in new[] { "Drugs", "DrugsDust", "Water", "Fill" })
				Sprite(part, bottle, bottle.position);
			Make("Bubbles", bottle, bottle.position, typeof(ParticleSystem));
			// The neck is a kinematic trigger with a Rigidbody, since Unity reports trigger
			// contacts only when one of the colliders has a Rigidbody.
			GameObject neck = Make("Neck", bottle, bottle.position + new Vector3(0, -15, 0), typeof(BoxCollider), typeof(Rigidbody), typeof(TriggerController));
			neck.collider.isTrigger = true;
			neck.rigidbody.isKinematic = true;
			Sprite("Fill", Piece("Bottle2", h, new Vector2(300, -200), new Vector2(300, 0)).transform, new Vector3(300, -200, 20));
			Sprite("Pipe", h, new Vector3(220, 0, 30));
			Switch("Switch1", h, -350, "OnFireSwitchClicked");
			Switch("Switch2", h, -250, "OnWaterSwitchClicked");
			return h.gameObject.AddComponent<LaboratoryHandler>();
		}

		/// <summary>
		/// Looks up the piece by its path under _MG_Handler, presses on it, moves in ten equal
		/// steps (step 5 is halfway) and releases on the target. It then runs the engine for
		/// thenWait seconds.
		/// </summary>
		static void Drag(string piece, float x, float y, float thenWait)
		{
			Camera cam = Camera.main;
			Vector3 from = cam.WorldToScreenPoint(GameObject.Find("_MG_Handler/" + piece).transform.position);
			Vector3 to = cam.WorldToScreenPoint(new Vector3(x, y, 20));
			Mouse(from, true);
			for (int i = 1; i <= 10; i++)
				Mouse(Vector3.Lerp(from, to, i / 10f), true);
			Mouse(to, false);
			EngineHost.RunSeconds(thenWait);
		}

		[Fact]
		public void TheHerbariumIsPoundedFriedDissolvedAndDistilledAndTheGameIsWon()
		{
			// Each wait after a drag exceeds the clip lengths set in BuildLaboratory: 1.5 s after
			// the Stick's 1 s clip, 3.5 s after the Spoon's 3 s clip, and 5.5 s after its 5 s
			// HerbariumPutToBottle clip.
			LaboratoryHandler lab = BuildLaboratory();
			EngineHost.RunFrames(3);
			Drag("Stick", -300, 0, 1.5f);
			Assert.True(lab.wasHerbariumSticked);
			Drag("Spoon", -250, 50, 3.5f);
			Assert.True(lab.wasHerbariumOnPan);
			Click(Camera.main, new Vector3(-350, 250, 20)); // fire on
			Assert.True(lab.isFireEnabled);
			Drag("Pan", 0, 0, 3.5f);
			Assert.True(lab.wasHerbariumFried);
			Drag("Spoon", 0, -195, 5.5f);
			Assert.True(lab.isBottle1WithDrugs);
			Click(Camera.main, new Vector3(-250, 250, 20)); // water on
			Drag("Bottle1", 300, 150, 1.5f);
			Assert.True(lab.isBottle1WithWater);
			// Once Bottle1 holds water, the water switch is expected to be off again without a
			// second click.
			Assert.False(lab.isWaterEnabled);
			Drag("Bottle2", 300, 0, 0.5f);
			Drag("Bottle1", 150, 0, 6f);
			Assert.True(lab.isBottle1Fried);
			Assert.True(lab.isDrugsReady);
			// Distilling ends with the fire turned off and the game complete, after which the exit
			// way is expected to load Laboratory.
			Assert.False(lab.isFireEnabled);
			Assert.True(lab.isCompleted);
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Laboratory", 10f));
			Assert.Empty(EngineHost.Exceptions);
			AHint.globalHintDelegate = null;
		}

		#endregion
	}
}
