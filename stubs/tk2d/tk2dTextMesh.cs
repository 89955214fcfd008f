// Stand-in for 2D Toolkit (tk2d): tk2dTextMesh, text laid out with a font's advances (wrap, measure, anchor, colors).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField] string _text = "";
	[SerializeField] Color _color = Color.white;
	[SerializeField] Color _color2 = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;
	[SerializeField] TextAnchor _anchor = TextAnchor.LowerLeft;
	[SerializeField] tk2dFontData _font;
	[NonSerialized] Mesh mesh;
	[NonSerialized] bool dirty = true;

	// Characters drawn at most; the rest of the text is cut off.
	public int maxChars = 16;
	// Line width for formatting, in texels of the font.
	public int wordWrapWidth;
	// When set, the text is word-wrapped to wordWrapWidth as it is drawn.
	public bool formatting;
	public Camera viewCamera;

	public string text
	{
		get { return _text; }
		set { _text = value ?? ""; dirty = true; }
	}

	// No font given: a placeholder with fixed advances.
	public tk2dFontData font
	{
		get
		{
			if (_font == null)
				_font = tk2dFontData.Get(null);
			return _font;
		}
		set { _font = value; dirty = true; }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public Color color2
	{
		get { return _color2; }
		set { _color2 = value; }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set { _scale = value; dirty = true; }
	}

	public TextAnchor anchor
	{
		get { return _anchor; }
		set { _anchor = value; dirty = true; }
	}

	// What is drawn: the text, wrapped when formatting, cut at maxChars.
	public string DisplayedText
	{
		get
		{
			string shown = formatting ? FormatText() : _text;
			return shown.Length > maxChars ? shown.Substring(0, Mathf.Max(0, maxChars)) : shown;
		}
	}

	public Camera GetCamera()
	{
		return viewCamera != null ? viewCamera : Camera.main;
	}

	// Breaks the text into lines no wider than wordWrapWidth texels, at spaces.
	public string FormatText()
	{
		if (wordWrapWidth <= 0)
			return _text;
		tk2dFontData f = font;
		float limit = wordWrapWidth * f.texelSize.x;
		StringBuilder result = new StringBuilder();
		string[] paragraphs = _text.Split('\n');
		for (int p = 0; p < paragraphs.Length; p++)
		{
			if (p > 0)
				result.Append('\n');
			float width = 0f;
			string[] words = paragraphs[p].Split(' ');
			for (int w = 0; w < words.Length; w++)
			{
				float wordWidth = Width(f, words[w]);
				if (w > 0)
				{
					float space = f.Advance(' ');
					if (width + space + wordWidth > limit)
					{
						result.Append('\n');
						width = 0f;
					}
					else
					{
						result.Append(' ');
						width += space;
					}
				}
				result.Append(words[w]);
				width += wordWidth;
			}
		}
		return result.ToString();
	}

	// Size of the string as this mesh draws it (up to maxChars): widest line by the font's advances,
	// line count by its line height, times scale; y goes down so it is negative.
	public Vector2 GetMeshDimensionsForString(string str)
	{
		if (str == null)
			str = "";
		if (str.Length > maxChars)
			str = str.Substring(0, Mathf.Max(0, maxChars));
		tk2dFontData f = font;
		string[] lines = str.Split('\n');
		float widest = 0f;
		foreach (string line in lines)
			widest = Mathf.Max(widest, Width(f, line));
		return new Vector2(widest * _scale.x, -lines.Length * f.lineHeight * _scale.y);
	}

	static float Width(tk2dFontData f, string line)
	{
		float width = 0f;
		foreach (char c in line)
			width += f.Advance(c);
		return width;
	}

	public void MakePixelPerfect()
	{
		Camera cam = GetCamera();
		if (cam == null)
			return;
		scale = tk2dPixelPerfectHelper.WithSigns(_scale, tk2dPixelPerfectHelper.ScaleFor(cam, transform.position.z));
		Commit();
	}

	// Rebuilds the mesh box from the displayed text and the anchor.
	public void Commit()
	{
		dirty = false;
		if (gameObject == null)
			return;
		Vector2 dims = GetMeshDimensionsForString(DisplayedText);
		float w = Mathf.Abs(dims.x);
		float h = Mathf.Abs(dims.y);
		float x = 0f;
		float y = 0f;
		switch (_anchor)
		{
			case TextAnchor.UpperLeft: x = w / 2f; y = -h / 2f; break;
			case TextAnchor.UpperCenter: y = -h / 2f; break;
			case TextAnchor.UpperRight: x = -w / 2f; y = -h / 2f; break;
			case TextAnchor.MiddleLeft: x = w / 2f; break;
			case TextAnchor.MiddleRight: x = -w / 2f; break;
			case TextAnchor.LowerLeft: x = w / 2f; y = h / 2f; break;
			case TextAnchor.LowerCenter: y = h / 2f; break;
			case TextAnchor.LowerRight: x = -w / 2f; y = h / 2f; break;
		}
		tk2dBaseSprite.ApplyMesh(this, ref mesh, new Bounds(new Vector3(x, y, 0f), new Vector3(w, h, 0f)), font.material);
	}

	internal override void OnEngineAdded()
	{
		base.OnEngineAdded();
		mesh = null;
		Commit();
	}

	void LateUpdate()
	{
		if (dirty)
			Commit();
	}
}
