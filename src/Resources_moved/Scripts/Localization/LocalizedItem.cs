using System.Collections.Generic;

/// <summary>
/// Базовый элемент локализации: строка, шрифт, стиль или спрайт с идентификатором
/// </summary>
public class LocalizedItem
{
	/// <summary>
	/// Конструктор класса
	/// </summary>
	/// <param name="id">идентификатор элемента</param>
	public LocalizedItem(string id)
	{
		this.id = id;
	}

	public string id;

	/// <summary>
	/// Связывание элемента с другими элементами хранилища (ссылки, шрифты стилей)
	/// </summary>
	/// <param name="storage">все элементы текущей локализации</param>
	/// <returns>True, если элемент готов к использованию</returns>
	public virtual bool Load(Dictionary<string, LocalizedItem> storage)
	{
		return true;
	}

	/// <summary>
	/// Освобождение ресурсов, которые больше не используются
	/// </summary>
	public virtual void CleanUp()
	{
	}
}
