// Stand-in for Unity's UnityEngine: KeyCode.
using System;

namespace UnityEngine
{
	public enum KeyCode
	{
		Backspace,
		Return,
		Escape,
		Delete,
		KeypadEnter,
		RightArrow,
		LeftArrow,
		Home,
		End,
		Mouse0,
		Mouse6 = Mouse0 + 6	// Input takes Mouse0 to Mouse6 for the mouse buttons
	}
}
