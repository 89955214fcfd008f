// Stand-in for Unity's UnityEngine: Shader, Material, Texture and Texture2D (state only, nothing is drawn).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGBA32,
		ARGB32
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();

		public Shader()
		{
		}

		// Every name is known here: the same shader object comes back for the same name.
		public static Shader Find(string name)
		{
			// Unity's Shader.Find gives null for a name it has no shader for, but this stub makes
			// and keeps a shader for any name that is not null.
			if (name == null)
				return null;
			Shader shader;
			if (!known.TryGetValue(name, out shader) || shader == null)
			{
				shader = new Shader();
				shader.name = name;
				known[name] = shader;
			}
			return shader;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

		internal Renderer instanceOf;

		public Shader shader;

		public Material()
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "";
		}

		// Old Unity let a material be made from shader source text: the shader takes the name the text declares.
		public Material(string contents)
		{
			Match m = Regex.Match(contents ?? "", "Shader\\s*\"([^\"]*)\"");
			shader = Shader.Find(m.Success ? m.Groups[1].Value : "Custom");
			name = shader.name;
		}

		public Material(Material source)
		{
			CopyPropertiesFromMaterial(source);
			if (source != null)
			{
				shader = source.shader;
				name = source.name;
			}
		}

		public void CopyPropertiesFromMaterial(Material mat)
		{
			if (mat == null)
				return;
			Copy(mat.colors, colors);
			Copy(mat.textures, textures);
			Copy(mat.offsets, offsets);
			Copy(mat.scales, scales);
		}

		static void Copy<T>(Dictionary<string, T> from, Dictionary<string, T> to)
		{
			to.Clear();
			foreach (KeyValuePair<string, T> pair in from)
				to[pair.Key] = pair.Value;
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		// A colour never set reads as white (the usual default of colour properties).
		public Color GetColor(string propertyName)
		{
			Color c;
			return colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}

		public void SetColor(string propertyName, Color color)
		{
			colors[propertyName] = color;
		}

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			textures[propertyName] = texture;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			offsets[propertyName] = offset;
		}

		// Nothing is drawn; the pass exists when the material has a shader.
		public bool SetPass(int pass)
		{
			return shader != null && pass == 0;
		}
	}

	public class Texture : Object
	{
		public virtual int width
		{
			get { return 0; }
		}

		public virtual int height
		{
			get { return 0; }
		}

		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		int w, h;

		public TextureFormat format { get; private set; }
		public int mipmapCount { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			Allocate(width, height, format, mipmap);
		}

		void Allocate(int width, int height, TextureFormat format, bool mipmap)
		{
			w = Math.Max(0, width);
			h = Math.Max(0, height);
			this.format = format;
			mipmapCount = mipmap ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(w, h)), 2)) : 1;
			pixels = new Color[w * h];
		}

		public override int width
		{
			get { return w; }
		}

		public override int height
		{
			get { return h; }
		}

		int Index(int x, int y)
		{
			if (wrapMode == TextureWrapMode.Clamp)
			{
				x = Mathf.Clamp(x, 0, w - 1);
				y = Mathf.Clamp(y, 0, h - 1);
			}
			else
			{
				x = ((x % w) + w) % w;
				y = ((y % h) + h) % h;
			}
			return y * w + x;
		}

		public Color GetPixel(int x, int y)
		{
			if (w == 0 || h == 0)
				return new Color(0f, 0f, 0f, 0f);
			return pixels[Index(x, y)];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (w == 0 || h == 0)
				return;
			pixels[Index(x, y)] = color;
		}

		public Color[] GetPixels()
		{
			return (Color[])pixels.Clone();
		}

		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != pixels.Length)
				throw new UnityException("Texture2D.SetPixels: array size does not match the texture (" + w + "x" + h + ")");
			Array.Copy(colors, pixels, pixels.Length);
		}

		public Color32[] GetPixels32()
		{
			Color32[] result = new Color32[pixels.Length];
			for (int i = 0; i < pixels.Length; i++)
				result[i] = pixels[i];
			return result;
		}

		public void SetPixels32(Color32[] colors)
		{
			if (colors == null || colors.Length != pixels.Length)
				throw new UnityException("Texture2D.SetPixels32: array size does not match the texture (" + w + "x" + h + ")");
			for (int i = 0; i < pixels.Length; i++)
				pixels[i] = colors[i];
		}

		// Pixels live in one buffer here; there is no separate GPU copy to upload to.
		public void Apply()
		{
		}

		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			// Resizing here leaves every pixel as a zeroed Color (transparent black), whereas
			// Unity leaves the contents of a resized texture undefined.
			Allocate(width, height, format, hasMipMap);
			return true;
		}
	}
}
