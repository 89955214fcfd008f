using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Класс шрифта для локализации, учитывающий особенности его представления на разных платформах
/// </summary>
public class LocalizedFont : LocalizedBaseFont
{
	/// <summary>
  	/// Конструктор класса
  	/// </summary>
  	/// <param name="id">идентификатор шрифта</param>
  	/// <param name="fname">имя шрифта</param>
  	/// <param name="relPath">путь к папке со шрифтом</param>
	public LocalizedFont(string id, string fname, string relPath) : base(id, fname)
	{
		path = relPath;
	}

  protected string path;
  public Font font;

  /// <summary>
  /// Loads once from Resources at path/fontName, for example "fonts/Arial", and later calls reuse
  /// it. The storage argument is not used.
  /// </summary>
  public override bool Load(Dictionary<string, LocalizedItem> storage)
  {
    if (font == null)
      font = Resources.Load(path + "/" +  fontName, typeof(Font)) as Font;
    return font != null;
  }
}
