// Stand-in for Unity's UnityEngine: Input (host-fed mouse, keys, text, touches) and OnMouse* dispatch.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Vector3 mouse = Vector3.zero;
		static readonly bool[] buttons = new bool[7];
		static readonly bool[] buttonsDown = new bool[7];
		static readonly bool[] buttonsUp = new bool[7];
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		static string typed = string.Empty;
		static Touch[] current = new Touch[0];
		static GameObject hovered, pressed;
		static bool touchHeld;

		public static Vector3 mousePosition { get { return mouse; } }
		public static string inputString { get { return typed; } }
		public static int touchCount { get { return current.Length; } }

		public static Touch GetTouch(int index)
		{
			return current[index];
		}

		public static bool GetMouseButton(int button) { return button >= 0 && button < buttons.Length && buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return button >= 0 && button < buttons.Length && buttonsDown[button]; }
		public static bool GetMouseButtonUp(int button) { return button >= 0 && button < buttons.Length && buttonsUp[button]; }

		static int MouseIndex(KeyCode key)
		{
			return key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6 ? key - KeyCode.Mouse0 : -1;
		}

		public static bool GetKey(KeyCode key)
		{
			int m = MouseIndex(key);
			return m >= 0 ? GetMouseButton(m) : keys.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			int m = MouseIndex(key);
			return m >= 0 ? GetMouseButtonDown(m) : keysDown.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			int m = MouseIndex(key);
			return m >= 0 ? GetMouseButtonUp(m) : keysUp.Contains(key);
		}

		// ---- host side ----

		public static void SetMousePosition(Vector3 position)
		{
			mouse = new Vector3(position.x, position.y, 0f);
		}

		public static void SetMouseButton(int button, bool down)
		{
			if (buttons[button] == down) return;
			buttons[button] = down;
			if (down) buttonsDown[button] = true;
			else buttonsUp[button] = true;
		}

		public static void SetKey(KeyCode key, bool down)
		{
			int m = MouseIndex(key);
			if (m >= 0) { SetMouseButton(m, down); return; }
			// A key press fed here changes only key state, and Backspace also edits the open
			// on-screen keyboard's text, but it adds nothing to inputString; in Unity, Backspace
			// and Return also appear in inputString as '\b' and '\n', so a host imitating typing
			// must send that text itself through AddInputString.
			if (down)
			{
				if (keys.Add(key)) keysDown.Add(key);
				TouchScreenKeyboard.EngineKey(key);
			}
			else if (keys.Remove(key)) keysUp.Add(key);
		}

		public static void AddInputString(string text)
		{
			typed += text;
			TouchScreenKeyboard.EngineType(text);
		}

		// As on a device, the first touch drives the mouse: its position, and the left button held while it lasts.
		public static void SetTouches(params Touch[] list)
		{
			current = list != null ? (Touch[])list.Clone() : new Touch[0];
			bool held = current.Length > 0 && current[0].phase != TouchPhase.Ended && current[0].phase != TouchPhase.Canceled;
			if (current.Length > 0)
				mouse = current[0].position;
			if (held || touchHeld)
				SetMouseButton(0, held);
			touchHeld = held;
		}

		// ---- engine side ----

		// A fresh input state, as at the player's start.
		internal static void EngineReset()
		{
			mouse = Vector3.zero;
			Array.Clear(buttons, 0, buttons.Length);
			keys.Clear();
			current = new Touch[0];
			hovered = pressed = null;
			touchHeld = false;
			EngineEndFrame();
		}

		// End of frame: drop this frame's edges and text; ended touches go, the rest become stationary.
		internal static void EngineEndFrame()
		{
			Array.Clear(buttonsDown, 0, buttonsDown.Length);
			Array.Clear(buttonsUp, 0, buttonsUp.Length);
			keysDown.Clear();
			keysUp.Clear();
			typed = string.Empty;
			List<Touch> left = new List<Touch>();
			foreach (Touch t in current)
			{
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) continue;
				Touch s = t;
				s.phase = TouchPhase.Stationary;
				s.deltaPosition = Vector2.zero;
				left.Add(s);
			}
			current = left.ToArray();
		}

		static GameObject PickUnderMouse()
		{
			Camera[] cams = Camera.allCameras;
			for (int i = cams.Length - 1; i >= 0; i--)
			{
				Camera cam = cams[i];
				Rect p = cam.pixelRect;
				if (mouse.x < p.x || mouse.y < p.y || mouse.x > p.x + p.width || mouse.y > p.y + p.height) continue;
				RaycastHit hit;
				int mask = cam.cullingMask & cam.eventMask & Physics.DefaultRaycastLayers;
				if (Physics.Raycast(cam.ScreenPointToRay(mouse), out hit, cam.farClipPlane, mask))
					return hit.collider.gameObject;
			}
			return null;
		}

		static void Send(GameObject target, string message)
		{
			if (target != null) target.SendMessage(message, null, SendMessageOptions.DontRequireReceiver);
		}

		// Before Update: OnMouseEnter/Over/Exit/Down/Drag/Up/UpAsButton to the collider under the mouse (no touches only).
		internal static void EngineDispatchMouse()
		{
			if (current.Length > 0) return;
			GameObject under = PickUnderMouse();
			if (hovered == null) hovered = null;
			if (under != hovered)
			{
				Send(hovered, "OnMouseExit");
				hovered = under;
				Send(hovered, "OnMouseEnter");
			}
			Send(hovered, "OnMouseOver");
			if (buttonsDown[0])
			{
				pressed = hovered;
				Send(pressed, "OnMouseDown");
			}
			else if (buttons[0])
			{
				Send(pressed, "OnMouseDrag");
			}
			if (buttonsUp[0])
			{
				GameObject was = pressed;
				pressed = null;
				Send(was, "OnMouseUp");
				if (was != null && was == hovered) Send(was, "OnMouseUpAsButton");
			}
		}
	}
}
