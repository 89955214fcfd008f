/*
 * Describes 2D Toolkit fonts and styles for localization and loads them from a tk2dFonts XML
 * index. The loader creates one font item per name and size and one style item per style element,
 * where a style refers to its font by ID. A style's Load confirms that reference resolves to a
 * tk2d font, and InstanciateFont then loads that font from Resources and builds a text mesh
 * object.
 */
using UnityEngine;
using System.Xml;
using System.IO;
using System.Collections.Generic;

public class Localizedtk2dFont : LocalizedBaseFont
{
	public int size;
	protected string path;

    public Localizedtk2dFont(string id, string fname, int fsize, string relPath)
		: base(id, fname)
    {
		path = relPath;
		size = fsize;
    }

	/// <summary>
	/// With path tk2dFonts/Arial/24, font Arial and size 24, the 1x asset is
	/// tk2dFonts/Arial/24/Arial24; for retina type 2x it first tries
	/// tk2dFonts/Arial/24@2x/Arial24@2x and falls back to the 1x asset, returning null if neither
	/// loads.
	/// </summary>
	public tk2dFont LoadFont()
	{
		tk2dFont loadedFont = null;
		string specPath = path + "/" + fontName + size.ToString();
		if (Platformer.CurRetinaType == "1x")
		{
			loadedFont = Resources.Load(specPath, typeof(tk2dFont)) as tk2dFont;
		}
		else
		{
			loadedFont = Resources.Load(path + "@" + Platformer.CurRetinaType + "/" + 
				fontName + size.ToString() + "@" + Platformer.CurRetinaType, typeof(tk2dFont)) as tk2dFont;
			if (loadedFont == null)
			{
				loadedFont = Resources.Load(specPath, typeof(tk2dFont)) as tk2dFont;
			}
		}
		return loadedFont;
	}
}

public class Localizedtk2dStyle : LocalizedBaseStyle
{
    public Localizedtk2dStyle(string id, string font, int fsize)
		: base(id, font, fsize)
    {
    }

	/// <summary>
	/// Null when the resolved font is not a tk2d font.
	/// </summary>
	public Localizedtk2dFont LocFont
	{
		get 
		{ 
			return locFont as Localizedtk2dFont; 
		}
	}

	public override bool Load(System.Collections.Generic.Dictionary<string, LocalizedItem> storage)
    {
        if (base.Load(storage))
        {
            return locFont is Localizedtk2dFont;
        }
        return false;
    }

	/// <summary>
	/// Returns null when the font is missing, is not a tk2d font or fails to load.
	/// </summary>
	public GameObject InstanciateFont(string name, string text)
	{
		if (locFont != null && locFont is Localizedtk2dFont)
		{
			tk2dFont loadedFont = (locFont as Localizedtk2dFont).LoadFont();
			if (loadedFont != null)
			{
				GameObject obj = new GameObject(name);
				tk2dTextMesh textMesh = obj.AddComponent<tk2dTextMesh>();
				textMesh.font = loadedFont.data;
				// The mesh is sized to the exact length of the initial text.
				textMesh.maxChars = text.Length;
				textMesh.text = text;
				textMesh.Commit();

				name = obj.name;
				// Appends 0, 1, 2 and so on to the object's name until GameObject.Find finds
				// nothing with the candidate name.
				int i = 0;
				while(GameObject.Find(name) != null)
				{
					name = obj.name + i++;
				}
				obj.name = name;

				return obj;
			}
			return null;
		}
		return null;
	}

	public GameObject InstanciateFont(string name)
	{
		return InstanciateFont(name, "Template");
	}
}

public class Localizedtk2dFontLoader : LocalizedAssetLoader
{
	public Localizedtk2dFontLoader() : base()
	{
	}

	public override bool IsPathApplies(string path)
	{
		return string.Compare("tk2dFonts", path, true) == 0;
	}

	public override Dictionary<string, LocalizedItem> LoadAssets(string path)
	{
		Dictionary<string, LocalizedItem> newStorage = new Dictionary<string, LocalizedItem>();
		string locPath = path + "/localization";
		
		TextAsset locAsset = (TextAsset)Resources.Load(locPath, typeof(TextAsset));
		if (locAsset != null)
		{
			try
			{
				System.IO.MemoryStream defaultStream = new MemoryStream(locAsset.bytes);
				XmlTextReader reader = new XmlTextReader(defaultStream);
				reader.XmlResolver = null;
				
				reader.ReadStartElement("Resources");
				while (reader.IsStartElement())
				{
					// Only tk2dfont elements with both id and name are read; their nested elements
					// are walked until that element's end tag.
					if(string.Compare(reader.Name, "tk2dfont", true) == 0 && reader.GetAttribute("id") != null)
					{
						string resourceName = reader.GetAttribute("id");
						if (reader.GetAttribute("name") != null)
						{
							string fontName = reader.GetAttribute("name");

							bool isNodeEnd = false;
							while (reader.Read())
							{
								switch(reader.NodeType)
								{
									case XmlNodeType.Element:
										if (string.Compare(reader.Name, "style", true) == 0 && reader.GetAttribute("id") != null)
										{
											string itemID = reader.GetAttribute("id");

											if(reader.GetAttribute("size") != null)
											{
												int fontSize = 0;
												// An unparsable size leaves fontSize at 0.
												int.TryParse(reader.GetAttribute("size"), out fontSize);

												// For id main and size 24 the font item is main_24,
												// shared by every style of that size, so only the
												// first one adds it.
												string fullID = resourceName + "_" + fontSize.ToString();
	
												if (!newStorage.ContainsKey(fullID))
												{
													newStorage.Add(fullID, new Localizedtk2dFont(fullID, fontName, fontSize,
													                                             path + "/" + fontName + "/" + fontSize.ToString()));
												}
												if (!newStorage.ContainsKey(itemID))
												{
													newStorage.Add(itemID, new Localizedtk2dStyle(itemID, fullID, fontSize));
												}
												else
												{
													Debug.LogWarning("Item " + itemID + " already exists.");
												}
											}
										}
										break;
									case XmlNodeType.EndElement:
									{
										if(string.Compare(reader.Name, "tk2dfont", true) == 0)
										{
											isNodeEnd = true;
										}
										break;
									}
								}
								if(isNodeEnd)
								{
									break;
								}
							}
						}
					}
					reader.Skip();
				}
				reader.ReadEndElement();
				
				reader.Close();
				defaultStream.Close();
			}
			catch (System.Exception e)
			{
				Debug.Log("Error loading localization " + locPath + ": " + e.Message);
			}
		}
		return newStorage;
	}
}
