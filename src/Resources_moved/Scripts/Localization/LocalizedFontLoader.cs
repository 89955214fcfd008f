/*
 * Builds a dictionary of font and style items from the XML TextAsset named localization inside the
 * given Resources folder, and IsPathApplies accepts only the folder name fonts. Fonts keep the
 * folder path so they can load their asset later. Styles refer to fonts by ID and resolve them
 * through their own Load against the finished dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using UnityEngine;

/// <summary>
/// Класс загрузчика шрифтов для локализации
/// </summary>
public class LocalizedFontLoader : LocalizedAssetLoader
{
  /// <summary>
  /// Проверка на соответствие пути загрузчику
  /// </summary>
  /// <param name="path"> путь </param>
  /// <returns>True, если путь подходит для этого загрузчика</returns>
  public override bool IsPathApplies(string path)
  {
    // The comparison ignores case, so Fonts or FONTS match too and any other path is rejected.
    return string.Compare("fonts", path, true) == 0;
  }


  /// <summary>
  /// Загрузка ассетов для локализации из пути
  /// </summary>
  /// <param name="path"> путь к файду, содержащему rcc-ресурсы </param>
  /// <returns></returns>
  public override Dictionary<string, LocalizedItem> LoadAssets(string path)
  {
    Dictionary<string, LocalizedItem> localization = new Dictionary<string, LocalizedItem>();
    string resourceFileName = path + "/localization";
    // When the asset is missing, parsing is skipped and the dictionary comes back empty.
    TextAsset localizationStyleAssets = (TextAsset)Resources.Load(resourceFileName, typeof(TextAsset));
    {
      if (localizationStyleAssets != null)
      {
        try
        {
          MemoryStream ms = new MemoryStream(localizationStyleAssets.bytes);
          XmlTextReader reader = new XmlTextReader(ms);
          // Leaves the resolver unset so no external entities or DTDs are fetched while reading.
          reader.XmlResolver = null;

          // The root must be a Resources element; any other root throws and is caught below, which
          // returns an empty dictionary.
          reader.ReadStartElement("Resources");

          while (reader.IsStartElement())
          {
            // Чтение фонтов во внутреннее хранилище
            if (string.Compare(reader.Name, "font", true) == 0)
            {
              if (reader.GetAttribute("id") != null)
              {
                string fontID = reader.GetAttribute("id");
                if (reader.GetAttribute("name") != null)
                {
                  string fontName = reader.GetAttribute("name");
                  // Fonts and styles share one ID space, and the first entry for an ID wins, so a
                  // later font or style with the same ID is only warned about.
                  if (!localization.ContainsKey(fontID))
                  {
                    localization.Add(fontID, new LocalizedFont(fontID, fontName, path));
                  }
                  else {
                    Debug.LogWarning("Item " + fontID + " already exists.");
                  }
                }
              }
            }
            // Чтение стилей во внутреннее хранилище
            else if (string.Compare(reader.Name, "style", true) == 0)
            {
              if (reader.GetAttribute("id") != null)
              {
                string styleID = reader.GetAttribute("id");
                if (reader.GetAttribute("font") != null)
                {
                  string font = reader.GetAttribute("font");
                  if (reader.GetAttribute("size") != null)
                  {
                    int size = 0;
                    // A size that does not parse stays 0 and the style is still added; bold and
                    // italic likewise stay false when absent or unparsable.
                    int.TryParse(reader.GetAttribute("size"), out size);
                    bool bold = false;
                    if (reader.GetAttribute("bold") != null)
                      bool.TryParse(reader.GetAttribute("bold"), out bold);
                    bool italic = false;
                    if (reader.GetAttribute("italic") != null)
                      bool.TryParse(reader.GetAttribute("italic"), out italic);

                    if (!localization.ContainsKey(styleID))
                      localization.Add(styleID, new LocalizedStyle(styleID, font, size, bold, italic));
                    else
                      Debug.LogWarning("Item " + styleID + " already exists."); 
                  }
                }
              }
            }
            // Skip moves past the whole element, children included, so unknown elements and
            // entries missing a required attribute are passed over.
            reader.Skip();
          }
          reader.ReadEndElement(); // </Resources>
          reader.Close();
          ms.Close();
        }
        catch (Exception e)
        {
          // After a parse error, the items read before the failure are still returned.
          Debug.Log("Error loading localization " + resourceFileName + ": " + e.Message);
        }
      }
    }
    return localization;
  }

}
