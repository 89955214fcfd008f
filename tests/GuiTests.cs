/*
 * These tests drive interface pieces with simulated pointer input. Each test builds its own
 * orthographic UI camera and objects, then moves or presses the pointer with Mouse at offsets from
 * Center. It asserts sprite names, the current cursor, collider states or sprite alpha. Button and
 * Sequencer hold the setup the tests share, and the managers are read through
 * GlobalsBridge.Instance.
 */
using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// Buttons, cursors and sprite sequences of the game's interface.
	public class GuiTests : EngineTest
	{
		/// <summary>
		/// xUnit makes a new instance of the class for every test, so prefabs are registered and
		/// the globals are cleared before each one.
		/// </summary>
		public GuiTests()
		{
			GamePrefabs.Register();
			GlobalsBridge.Instance = null;
		}

		// an orthographic camera looking at z > 0, one unit a pixel; screen centre is world (0, 0)
		static Camera UICamera()
		{
			Camera cam = new GameObject("UICamera").AddComponent<Camera>();
			cam.orthographic = true;
			cam.orthographicSize = Screen.height / 2f;
			cam.transform.position = new Vector3(0f, 0f, -10f);
			return cam;
		}

		static SpriteButton Button(string name, Transform parent)
		{
			// The 100 by 50 scale sizes the click target, and the tests expect Center plus (300,
			// 300) to be off it.
			GameObject go = new GameObject(name, typeof(tk2dSprite), typeof(BoxCollider));
			go.transform.parent = parent;
			go.transform.localScale = new Vector3(100f, 50f, 1f);
			SpriteButton button = go.AddComponent<SpriteButton>();
			tk2dSprite sprite = go.GetComponent<tk2dSprite>();
			// The three ids come from the sprite's own collection, and the sprite starts on the
			// default one, so SpriteName reads "Close" before any input.
			button.buttonDefaultSpriteId = sprite.GetSpriteIdByName("Close");
			button.buttonHoverSpriteId = sprite.GetSpriteIdByName("CloseHover");
			button.buttonDownSpriteId = sprite.GetSpriteIdByName("CloseDown");
			sprite.spriteId = button.buttonDefaultSpriteId;
			return button;
		}

		static string SpriteName(Component c)
		{
			return c.GetComponent<tk2dSprite>().CurrentSprite.name;
		}

		[Fact]
		public void ButtonShowsHoverDownDefaultAndItsClickClosesTheWindow()
		{
			UICamera();
			WindowsManager windows = GlobalsBridge.Instance.WindowsManager;
			Window window = windows.CreateWindow("Popup");
			SpriteButton button = Button("CloseButton", window.transform);
			button.gameObject.AddComponent<CloseButton>();
			// The pointer is parked off the button first, so the move to Center that follows is an
			// entry onto it.
			Mouse(Center + new Vector2(300f, 300f), false);

			// The expected cycle is hover on entry, down while pressed, hover on release and
			// default once the pointer leaves. The release over the button is the click that
			// CloseButton turns into closing the window, and the test allows two seconds for that.
			Mouse(Center, false);
			Assert.Equal("CloseHover", SpriteName(button));
			Mouse(Center, true);
			Assert.Equal("CloseDown", SpriteName(button));
			Mouse(Center, false);
			Assert.Equal("CloseHover", SpriteName(button));
			Mouse(Center + new Vector2(300f, 300f), false);
			Assert.Equal("Close", SpriteName(button));

			Assert.True(EngineHost.RunUntil(() => !windows.Windows.Contains(window), 2f));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void DisabledButtonIgnoresClicks()
		{
			UICamera();
			SpriteButton button = Button("Button", null);
			int clicks = 0;
			button.OnButtonClicked += sender => clicks++;
			Mouse(Center + new Vector2(300f, 300f), false);
			button.Enabled = false;

			Mouse(Center, false);
			Mouse(Center, true);
			Mouse(Center, false);
			Assert.Equal(0, clicks);
			Assert.Equal("Close", SpriteName(button));

			// The pointer is still over the button, so one press and release give exactly one
			// click without a new entry.
			button.Enabled = true;
			Mouse(Center, true);
			Mouse(Center, false);
			Assert.Equal(1, clicks);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void APassageShowsItsCursorWhichFollowsThePointerAndTheArrowOffIt()
		{
			UICamera();
			GameObject door = new GameObject("Door", typeof(BoxCollider));
			door.transform.localScale = new Vector3(100f, 50f, 1f);
			door.AddComponent<ObjectPassType>().Type = ObjectPassType.PassType.LevelForward;
			CursorManager cursors = GlobalsBridge.Instance.CursorManager;
			// Both -20 and +20 lie inside the door's 100 pixel width, so the cursor stays
			// DirectTop while its x follows the pointer rightwards.
			Mouse(Center + new Vector2(-20f, 0f), false);
			Mouse(Center + new Vector2(-20f, 0f), false);
			Assert.Equal("DirectTop", cursors.CurrentCursor.name);
			float x = cursors.CurrentCursor.transform.position.x;
			Mouse(Center + new Vector2(20f, 0f), false);
			Mouse(Center + new Vector2(20f, 0f), false);
			Assert.True(cursors.CurrentCursor.transform.position.x > x);
			Mouse(Center + new Vector2(300f, 300f), false);
			Assert.Equal("Arrow", cursors.CurrentCursor.name);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void ASwitchSwapsTheLampForTheBrokenOne()
		{
			UICamera();
			GameObject lamp = new GameObject("Lamp", typeof(tk2dSprite), typeof(BoxCollider));
			// The lamp sits 300 pixels to the right, away from the switch that the clicks at
			// Center hit, and the broken lamp starts fully transparent.
			lamp.transform.position = new Vector3(300f, 0f, 0f);
			GameObject broken = new GameObject("BrokenLamp", typeof(tk2dSprite));
			broken.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);
			SwapSprites swap = new GameObject("Switch", typeof(BoxCollider)).AddComponent<SwapSprites>();
			swap.transform.localScale = new Vector3(100f, 50f, 1f);
			swap.firstItem = lamp;
			swap.secondItem = broken;
			Mouse(Center, false);
			Mouse(Center, true);
			Mouse(Center, false);
			// The collider goes off at once, while the swap is checked after 1.1 s: the lamp's
			// alpha is 0 to three decimals and the broken lamp is opaque white.
			Assert.False(lamp.collider.enabled);
			EngineHost.RunSeconds(1.1f);
			Assert.Equal(0f, lamp.GetComponent<tk2dSprite>().color.a, 3);
			Assert.Equal(Color.white, broken.GetComponent<tk2dSprite>().color);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void GatesOpenThroughTheirSequencersAndEndOnTheLastPhase()
		{
			// The trigger is set before the gates exist. The left gate has 3 phases over 1 s and
			// the right gate 4 phases over 1.5 s.
			GlobalsBridge.Instance.TriggerManager.SetTriggerTrue("Parking_MG_GearEnginePassed");
			GatesAnimation gates = new GameObject("Gates").AddComponent<GatesAnimation>();
			gates.carControl = new GameObject("Car", typeof(BoxCollider));
			gates.leftGate = Sequencer("LeftGate", 3, 1f);
			gates.rightGate = Sequencer("RightGate", 4, 1.5f);

			// At 2.25 s the car collider is off and the left gate's second phase is part-way
			// faded. At 3.75 s in all, both gates show only their last phase and the car collider
			// is on again.
			EngineHost.RunSeconds(2.25f);
			Assert.False(gates.carControl.collider.enabled);
			Assert.InRange(gates.leftGate.phases[1].color.a, 0.2f, 0.8f);

			EngineHost.RunSeconds(1.5f);
			foreach (SmoothSpritesSequencer gate in new[] { gates.leftGate, gates.rightGate })
			{
				for (int i = 0; i < gate.phases.Length; i++)
					Assert.Equal(i == gate.phases.Length - 1 ? 1f : 0f, gate.phases[i].color.a);
			}
			Assert.True(gates.carControl.collider.enabled);
			Assert.Empty(EngineHost.Exceptions);
		}

		/// <summary>
		/// Phases are children of the sequencer, named by index, e.g. LeftGate0 to LeftGate2 for
		/// three.
		/// </summary>
		static SmoothSpritesSequencer Sequencer(string name, int phases, float time)
		{
			SmoothSpritesSequencer seq = new GameObject(name).AddComponent<SmoothSpritesSequencer>();
			seq.animationTime = time;
			seq.phases = new tk2dSprite[phases];
			for (int i = 0; i < phases; i++)
			{
				seq.phases[i] = new GameObject(name + i).AddComponent<tk2dSprite>();
				seq.phases[i].transform.parent = seq.transform;
			}
			return seq;
		}
	}
}
