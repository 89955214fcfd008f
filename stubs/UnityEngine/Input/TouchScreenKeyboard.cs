// Stand-in for Unity's UnityEngine: TouchScreenKeyboard (on-screen keyboard state, fed by the host).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchScreenKeyboardType
	{
		Default
	}

	public class TouchScreenKeyboard
	{
		// Host: the keyboard opened last (its text/done can be set to simulate typing).
		public static TouchScreenKeyboard lastOpened { get; private set; }
		public static bool hideInput { get; set; }

		public static bool visible
		{
			get { return lastOpened != null && lastOpened.active; }
		}

		bool isActive;
		bool isDone;

		public string text { get; set; }
		public TouchScreenKeyboardType type { get; private set; }

		public bool active
		{
			get { return isActive; }
			set
			{
				isActive = value;
				if (value) isDone = false;
			}
		}

		// Host: finishing the input closes the keyboard.
		public bool done
		{
			get { return isDone; }
			set
			{
				isDone = value;
				if (value) isActive = false;
			}
		}

		// Engine: while the keyboard is open, typed text and Backspace edit its text.
		internal static void EngineType(string typed)
		{
			if (visible)
				lastOpened.text += typed;
		}

		internal static void EngineKey(KeyCode key)
		{
			if (visible && key == KeyCode.Backspace && lastOpened.text.Length > 0)
				lastOpened.text = lastOpened.text.Substring(0, lastOpened.text.Length - 1);
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true)
		{
			TouchScreenKeyboard kb = new TouchScreenKeyboard();
			kb.text = text ?? string.Empty;
			kb.type = keyboardType;
			kb.isActive = true;
			lastOpened = kb;
			return kb;
		}
	}
}
