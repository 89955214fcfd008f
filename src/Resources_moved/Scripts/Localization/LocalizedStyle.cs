/*
 * A font style that keeps bold and italic flags, derives the matching Unity FontStyle from them,
 * and exposes its resolved font as a LocalizedFont.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Класс стиля шрифта для локализации
/// </summary>
public class LocalizedStyle : LocalizedBaseStyle
{
  public LocalizedStyle(string id, string font, int fsize) : base(id, font, fsize)
  {
    bold = false;
    italic = false;
    fontStyle = FontStyle.Normal;
  }

  public LocalizedStyle(string id, string font, int fsize, bool fbold) : base(id, font, fsize)
  {
    bold = fbold;
    italic = false;
    fontStyle = fbold ? FontStyle.Bold : FontStyle.Normal;
  }

  public LocalizedStyle(string id, string font, int fsize, bool fbold, bool fitalic) : base(id, font, fsize)
  {
    bold = fbold;
    italic = fitalic;
    // Both flags give BoldAndItalic and italic alone reaches the last branch and gives Italic;
    // otherwise the bold flag picks Bold or Normal.
    if (fbold && fitalic)
      fontStyle = FontStyle.BoldAndItalic;
    else if (!fitalic)
      fontStyle = fbold ? FontStyle.Bold : FontStyle.Normal;
    else
      fontStyle = fitalic ? FontStyle.Italic : FontStyle.Normal;
  }

  public bool bold;
  public bool italic;
  public FontStyle fontStyle;

  public LocalizedFont LocFont
  {
    get { return locFont as LocalizedFont; }
  }

  public override bool Load(Dictionary<string, LocalizedItem> storage)
  {
    // True only when the font ID resolves to a LocalizedFont, so LocFont is non-null after a true
    // result.
    if (base.Load(storage))
      return locFont is LocalizedFont;
    return false;
  }
}
