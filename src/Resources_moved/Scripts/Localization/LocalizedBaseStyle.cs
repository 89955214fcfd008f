using System.Collections.Generic;

/// <summary>
/// Базовый класс для описания стиля шрифта, учитывающий особенности реализации на разных платформах
/// </summary>
public class LocalizedBaseStyle : LocalizedItem
{
	/// <summary>
  	/// Конструктор класса
  	/// </summary>
  	/// <param name="id">идентификатор стиля</param>
  	/// <param name="font">идентификатор шрифта</param>
  	/// <param name="fsize">размер шрифта</param>
	public LocalizedBaseStyle(string id, string font, int fsize) : base(id)
	{
		fontName = font;
		size  = fsize;
	}

  public string fontName;
  public int size;

  public LocalizedBaseFont locFont;

  /// <summary>
  /// Resolves fontName against storage. It returns false when the id is absent or is not a font
  /// entry. If the id is absent, locFont keeps its previous value.
  /// </summary>
  public override bool Load(Dictionary<string, LocalizedItem> storage)
  {
    if (storage.ContainsKey(fontName))
      locFont = storage[fontName] as LocalizedBaseFont;
    return locFont != null;
  }
}
