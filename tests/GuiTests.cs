using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// Buttons, cursors and sprite sequences of the game's interface.
	public class GuiTests : EngineTest
	{
		public GuiTests()
		{
			GamePrefabs.Register();
			CursorPrefabs.RegisterAll();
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

		static void Mouse(float x, float y, bool down)
		{
			Input.SetMousePosition(new Vector3(Screen.width / 2f + x, Screen.height / 2f + y, 0f));
			Input.SetMouseButton(0, down);
			EngineHost.Step();
		}

		static SpriteButton Button(string name, Transform parent)
		{
			GameObject go = new GameObject(name, typeof(tk2dSprite), typeof(BoxCollider));
			go.transform.parent = parent;
			go.transform.localScale = new Vector3(100f, 50f, 1f);
			SpriteButton button = go.AddComponent<SpriteButton>();
			tk2dSprite sprite = go.GetComponent<tk2dSprite>();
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
			Mouse(300f, 300f, false);

			Mouse(0f, 0f, false);
			Assert.Equal("CloseHover", SpriteName(button));
			Mouse(0f, 0f, true);
			Assert.Equal("CloseDown", SpriteName(button));
			Mouse(0f, 0f, false);
			Assert.Equal("CloseHover", SpriteName(button));
			Mouse(300f, 300f, false);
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
			Mouse(300f, 300f, false);
			button.Enabled = false;

			Mouse(0f, 0f, false);
			Mouse(0f, 0f, true);
			Mouse(0f, 0f, false);
			Assert.Equal(0, clicks);
			Assert.Equal("Close", SpriteName(button));

			button.Enabled = true;
			Mouse(0f, 0f, true);
			Mouse(0f, 0f, false);
			Assert.Equal(1, clicks);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void InventoryCursorReplacesTheArrowAndFiresOnCursorChanged()
		{
			CursorManager cursors = GlobalsBridge.Instance.CursorManager;
			List<(Cursor before, Cursor now)> changes = new List<(Cursor, Cursor)>();
			cursors.OnCursorChanged += (before, now) => changes.Add((before, now));

			Assert.True(cursors.SetCursor("Arrow"));
			EngineHost.Step();
			Cursor arrow = cursors.CurrentCursor;
			Assert.True(cursors.SetCursor("Inventory"));
			EngineHost.Step();

			Assert.IsType<InventoryCursor>(cursors.CurrentCursor);
			Assert.False(arrow);
			Assert.Equal(2, changes.Count);
			Assert.Same(arrow, changes[1].before);
			Assert.Same(cursors.CurrentCursor, changes[1].now);
			Assert.Same(GlobalsBridge.Instance.WindowsManager.guiCamera.transform, cursors.CurrentCursor.transform.parent);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void SetCursorKeepsTheSameOneRefusesAnUnknownOneAndTheCursorFollowsThePointer()
		{
			CursorManager cursors = GlobalsBridge.Instance.CursorManager;
			int changes = 0;
			cursors.OnCursorChanged += (before, now) => changes++;
			Assert.True(cursors.SetCursor("Hand"));
			Cursor hand = cursors.CurrentCursor;
			Assert.True(cursors.SetCursor("Hand"));
			Assert.False(cursors.SetCursor("NoSuchCursor"));
			Assert.Same(hand, cursors.CurrentCursor);
			Assert.Equal(1, changes);

			hand.renderOffsetInPixel = new Vector2(10f, -20f);
			hand.InitCursor();
			Input.SetMousePosition(new Vector3(100f, 200f, 0f));
			EngineHost.RunFrames(2);
			Camera gui = GlobalsBridge.Instance.WindowsManager.guiCamera;
			Vector3 expected = gui.ScreenToWorldPoint(new Vector3(100f + 10f * Platformer.CurRetinaScale, 200f - 20f * Platformer.CurRetinaScale, gui.farClipPlane / 2f));
			Assert.Equal(expected.x, hand.transform.position.x, 3);
			Assert.Equal(expected.y, hand.transform.position.y, 3);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void GatesOpenThroughTheirSequencersAndEndOnTheLastPhase()
		{
			GlobalsBridge.Instance.TriggerManager.SetTriggerTrue("Parking_MG_GearEnginePassed");
			GatesAnimation gates = new GameObject("Gates").AddComponent<GatesAnimation>();
			gates.carControl = new GameObject("Car", typeof(BoxCollider));
			gates.leftGate = Sequencer("LeftGate", 3, 1f);
			gates.rightGate = Sequencer("RightGate", 4, 1.5f);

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
