/*
 * Builds a dictionary of localized strings from a localization.xml for the strings folder. A loose
 * file under the application data path is used when present; otherwise the TextAsset at
 * path/localization in Resources is read. Each string element with an id becomes a LocalizedString
 * built from either a literal text or a textRef, with an optional style.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.IO;

public class LocalizedStringLoader : LocalizedAssetLoader
{
	public LocalizedStringLoader() : base()
	{
	}

	/// <summary>
	/// Case-insensitive, so Strings or STRINGS also match.
	/// </summary>
	public override bool IsPathApplies(string path)
	{
		return string.Compare("strings", path, true) == 0;
	}
	
	public override Dictionary<string, LocalizedItem> LoadAssets(string path)
	{
		Dictionary<string, LocalizedItem> newStorage = new Dictionary<string, LocalizedItem>();
		string locPath = path + "/localization";
		byte[] data = null;
		if (File.Exists(Application.dataPath + "/" + path + "/localization.xml"))
		{
			FileStream fs = File.OpenRead(Application.dataPath + "/" + path + "/localization.xml");
			if (fs != null)
			{
				data = new byte[fs.Length];
				fs.Read(data, 0, (int)fs.Length);
				fs.Close();
			}
		}
		else
		{
			TextAsset locAsset = (TextAsset)Resources.Load(locPath, typeof(TextAsset));
			if (locAsset != null)
			{
				data = locAsset.bytes;
			}
		}

		if (data != null)
		{
			try
			{
				System.IO.MemoryStream defaultStream = new MemoryStream(data);
				XmlTextReader reader = new XmlTextReader(defaultStream);
				reader.XmlResolver = null;

				reader.ReadStartElement("Resources");
				while (reader.IsStartElement())
				{
					// Elements without an id, or with neither text nor textRef, are skipped; text
					// takes priority when both are set.
					if (string.Compare(reader.Name, "string", true) == 0 && reader.GetAttribute("id") != null)
					{
						string idString = reader.GetAttribute("id");
						if (reader.GetAttribute("text") != null)
						{
							string txt = reader.GetAttribute("text");
							string s = reader.GetAttribute("style");
							// On a duplicate id the first entry is kept and a warning is logged.
							if (newStorage.ContainsKey(idString))
							{
								Debug.LogWarning("Item " + idString + " already exists.");
							}
							else if (string.IsNullOrEmpty(s))
							{
								newStorage.Add(idString, new LocalizedString(idString, txt));
							}
							else
							{
								newStorage.Add(idString, new LocalizedString(idString, txt, string.Empty, s));
							}
						}
						else if (reader.GetAttribute("textRef") != null)
						{
							string txtRef = reader.GetAttribute("textRef");
							string s = reader.GetAttribute("style");
							if (newStorage.ContainsKey(idString))
							{
								Debug.LogWarning("Item " + idString + " already exists.");
							}
							else if (string.IsNullOrEmpty(s))
							{
								newStorage.Add(idString, new LocalizedString(idString, string.Empty, txtRef));
							}
							else
							{
								newStorage.Add(idString, new LocalizedString(idString, string.Empty, txtRef, s));
							}
						}
					}
					// Skip moves past the whole element, including any children, to its next
					// sibling.
					reader.Skip();
				}
				reader.ReadEndElement();

				reader.Close();
				defaultStream.Close();
			}
			catch (System.Exception e)
			{
				// A parse error is only logged; entries read before it stay in the returned
				// dictionary.
				Debug.Log("Error loading localization " + locPath + ": " + e.Message);
			}
		}
		return newStorage;
	}
}
