/// <summary>
/// Базовый класс для описания шрифта, используемого при локализации и учитывающий особенности платформы, на которой он был создан
/// </summary>
public class LocalizedBaseFont : LocalizedItem
{
	/// <summary>
  	/// Конструктор класса
  	/// </summary>
  	/// <param name="id">идентификатор шрифта</param>
  	/// <param name="fname">имя шрифта</param>
	public LocalizedBaseFont(string id, string fname) : base(id)
	{
		fontName = fname;
	}

  /// <summary>
  /// LocalizedFont loads the asset by this name from its folder.
  /// </summary>
  public string fontName;
}
