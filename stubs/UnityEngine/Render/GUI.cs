// Stand-in for Unity's UnityEngine: immediate-mode GUI, GUI styles and text, Event, GL and Gizmos (state and layout only, nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FontStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldAndItalic = 3
	}

	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8
	}

	public enum EventType
	{
		MouseDown,
		MouseUp,
		Repaint,
		Layout,
		Used
	}

	// The GUI event being handled; the host sets Event.current before running GUI code.
	public class Event
	{
		static Event cur = new Event();

		public EventType type = EventType.Layout;
		public Vector2 mousePosition;
		public int button;
		public int clickCount;
		public bool shift;

		public static Event current
		{
			get { return cur; }
			set { cur = value ?? new Event(); }
		}

		public void Use()
		{
			type = EventType.Used;
		}
	}

	public class Font : Object
	{
		public Font()
		{
		}
	}

	public class GUIContent
	{
		public string text = "";
		public Texture image;

		public GUIContent()
		{
		}

		public GUIContent(string text)
		{
			this.text = text ?? "";
		}
	}

	public class GUIStyle
	{
		public string name = "";
		public int fontSize;
		public float fixedWidth;
		public float fixedHeight;

		public GUIStyle()
		{
		}

		// A style named by a string is looked up in the current skin.
		public static implicit operator GUIStyle(string str)
		{
			return GUI.skin.GetStyle(str);
		}

		// Text is measured with a fixed advance of 0.6 em per character and 1.2 em per line.
		public Vector2 CalcSize(GUIContent content)
		{
			float em = fontSize > 0 ? fontSize : 12;
			string[] lines = (content != null ? content.text : "").Split('\n');
			int longest = 0;
			foreach (string line in lines)
				longest = Math.Max(longest, line.Length);
			float w = longest * em * 0.6f;
			float h = lines.Length * em * 1.2f;
			if (content != null && content.image != null)
			{
				w += content.image.width;
				h = Math.Max(h, content.image.height);
			}
			return new Vector2(fixedWidth > 0f ? fixedWidth : w, fixedHeight > 0f ? fixedHeight : h);
		}

		public void Draw(Rect position, GUIContent content, bool isHover, bool isActive, bool on, bool hasKeyboardFocus)
		{
		}

		public void Draw(Rect position, string text, bool isHover, bool isActive, bool on, bool hasKeyboardFocus)
		{
		}
	}

	public class GUISkin : Object
	{
		readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

		public GUIStyle FindStyle(string styleName)
		{
			GUIStyle style;
			return styleName != null && styles.TryGetValue(styleName, out style) ? style : null;
		}

		// A style the skin does not have yet is made (plain) and kept under that name.
		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle style = FindStyle(styleName);
			if (style == null)
			{
				style = new GUIStyle();
				style.name = styleName ?? "";
				styles[style.name] = style;
			}
			return style;
		}
	}

	public static class GUI
	{
		static GUISkin currentSkin;

		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		public static GUISkin skin
		{
			get
			{
				if (currentSkin == null)
					currentSkin = new GUISkin();
				return currentSkin;
			}
			set { currentSkin = value; }
		}

		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords)
		{
		}
	}

	// Lays rects out top to bottom; the layout starts over for each new event or frame.
	public static class GUILayoutUtility
	{
		static Event layoutEvent;
		static int layoutFrame = -1;
		static float nextY;

		public static Rect GetRect(GUIContent content, GUIStyle style)
		{
			if (Event.current != layoutEvent || Time.frameCount != layoutFrame)
			{
				layoutEvent = Event.current;
				layoutFrame = Time.frameCount;
				nextY = 0f;
			}
			Vector2 size = (style ?? new GUIStyle()).CalcSize(content);
			Rect r = new Rect(0f, nextY, size.x, size.y);
			nextY += size.y;
			return r;
		}
	}

	public class GUILayer : Behaviour
	{
	}

	public class GUIText : Behaviour
	{
		public string text = "";
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
	}

	// Immediate drawing: only the matrix stack is kept.
	public static class GL
	{
		public const int LINES = 1;

		static readonly Stack<Matrix4x4> stack = new Stack<Matrix4x4>();

		public static Matrix4x4 modelview = Matrix4x4.identity;

		public static void PushMatrix()
		{
			stack.Push(modelview);
		}

		public static void PopMatrix()
		{
			if (stack.Count > 0)
				modelview = stack.Pop();
		}

		public static void MultMatrix(Matrix4x4 mat)
		{
			modelview = modelview * mat;
		}

		public static void Begin(int mode)
		{
		}

		public static void End()
		{
		}

		public static void Color(Color c)
		{
		}

		public static void Vertex3(float x, float y, float z)
		{
		}

		public static void Vertex(Vector3 v)
		{
		}
	}

	public static class Gizmos
	{
		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawIcon(Vector3 center, string name, bool allowScaling)
		{
		}
	}
}
