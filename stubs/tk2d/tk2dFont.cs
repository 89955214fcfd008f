// Stand-in for 2D Toolkit (tk2d): tk2dFont, tk2dFontData and tk2dFontChar (glyph advances, line height), with blank placeholders.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dFont : UnityEngine.Object
{
	static readonly Dictionary<string, tk2dFont> registry = new Dictionary<string, tk2dFont>();

	[SerializeField] tk2dFontData _data;

	// A font asset with no data yet gets a placeholder named after it.
	public tk2dFontData data
	{
		get
		{
			// Unlike tk2d, where a font's data is a plain field that stays null until set, this
			// stub fills it with a placeholder on first read.
			if (_data == null)
				_data = tk2dFontData.Get(name);
			return _data;
		}
		set { _data = value; }
	}

	public static tk2dFont Register(string fontName, tk2dFontData fontData)
	{
		tk2dFont font = new tk2dFont();
		font.name = fontName;
		font._data = fontData;
		registry[fontName] = font;
		tk2dSystem.Register(fontName, null, font);
		return font;
	}

	public static tk2dFont Get(string fontName)
	{
		tk2dFont font;
		if (fontName != null && registry.TryGetValue(fontName, out font) && font)
			return font;
		return Register(fontName ?? "Placeholder", tk2dFontData.Get(fontName));
	}
}

public class tk2dFontData : UnityEngine.Object
{
	static readonly Dictionary<string, tk2dFontData> registry = new Dictionary<string, tk2dFontData>();

	public tk2dFontChar[] chars = new tk2dFontChar[0];
	public Dictionary<int, tk2dFontChar> charDict = new Dictionary<int, tk2dFontChar>();
	public bool useDictionary;
	public float lineHeight;
	// World units per texel of the font texture.
	public Vector2 texelSize = new Vector2(tk2dSpriteDefinition.DefaultTexel, tk2dSpriteDefinition.DefaultTexel);
	public Material material;

	public static tk2dFontData Register(string fontName, tk2dFontData fontData)
	{
		fontData.name = fontName;
		registry[fontName] = fontData;
		tk2dSystem.Register(fontName, null, fontData);
		return fontData;
	}

	// The registered font data of that name, or a placeholder with fixed advances made now.
	public static tk2dFontData Get(string fontName)
	{
		if (string.IsNullOrEmpty(fontName))
			fontName = "Placeholder";
		tk2dFontData found;
		if (registry.TryGetValue(fontName, out found) && found)
			return found;
		return Register(fontName, Placeholder(fontName));
	}

	// Every code point up to Cyrillic gets an advance of 10 texels; lines are 20 texels high.
	static tk2dFontData Placeholder(string fontName)
	{
		tk2dFontData fontData = new tk2dFontData();
		float texel = tk2dSpriteDefinition.DefaultTexel;
		fontData.lineHeight = 20f * texel;
		fontData.chars = new tk2dFontChar[0x500];
		for (int i = 0; i < fontData.chars.Length; i++)
		{
			tk2dFontChar c = new tk2dFontChar();
			c.advance = i < 32 ? 0f : 10f * texel;
			fontData.chars[i] = c;
		}
		fontData.material = new Material(Shader.Find("tk2d/BlendVertexColor"));
		fontData.material.name = fontName + " font material";
		return fontData;
	}

	// Advance of one character in local units (0 for characters the font lacks).
	internal float Advance(char ch)
	{
		tk2dFontChar c = null;
		if (useDictionary)
			charDict.TryGetValue(ch, out c);
		else if (ch < chars.Length)
			c = chars[ch];
		return c != null ? c.advance : 0f;
	}
}

[Serializable]
public class tk2dFontChar
{
	public float advance;
}
