/*
 * A localized text entry that may point at another string by ID. Load copies the referenced
 * entry's text into this one and reports whether it did.
 */
using System.Collections.Generic;

/// <summary>
/// Класс локализованной строки
/// </summary>
public class LocalizedString : LocalizedItem
{
	/// <summary>
	/// Конструктор класса
	/// </summary>
	/// <param name="id">идентификатор</param>
	/// <param name="txt"> текст, соответствующий переданному идентификатору</param>
	public LocalizedString(string id, string txt) : base(id)
	{
      text = txt;
      referenceId = string.Empty;
      styleID = string.Empty;
	}

	public LocalizedString(string id, string txt, string refId) : base(id)
	{
      text = txt;
      referenceId = refId;
      styleID = string.Empty;
	}

  public LocalizedString(string id, string txt, string refId, string style) : base(id)
  {
    text = txt;
    referenceId = refId;
    styleID = style;
  }

	public string text;
	public string referenceId;
  public string styleID;

  public override bool Load(Dictionary<string, LocalizedItem> storage)
  {
    // Returns false with no reference, an unknown ID or a non-string item. It copies the
    // referenced entry's current text, so chained references depend on the order Load runs in.
    if ((!string.IsNullOrEmpty(referenceId))&&(storage.ContainsKey(referenceId)))
      if (storage[referenceId] is LocalizedString)
    {
      text = (storage[referenceId] as LocalizedString).text;
      return true;
    }

    return false;
  }
}
