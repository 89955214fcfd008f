using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Менеджер локализации: загружает строки, шрифты, стили и спрайты текущего языка
/// из папки Resources/Localization/ЯЗЫК и отдает их по идентификатору
/// </summary>
public class LocalizationManager : GlobalManager
{
	public enum Languages
	{
		EN
	}

	/// <summary>
	/// Загруженная локализация одного языка
	/// </summary>
	public class Localization
	{
		private Dictionary<string, LocalizedItem> storage;
		private Languages language;

		public Localization(Languages lang, Dictionary<string, LocalizedItem> items)
		{
			language = lang;
			storage = items;
		}

		/// <summary>
		/// Язык локализации; его имя - префикс идентификаторов коллекций спрайтов
		/// </summary>
		public Languages Language
		{
			get { return language; }
		}

		public bool ContainsKey(string id)
		{
			return id != null && storage.ContainsKey(id);
		}

		/// <summary>
		/// Элемент по идентификатору или null, если его нет
		/// </summary>
		public LocalizedItem GetItem(string id)
		{
			LocalizedItem item = null;
			if (id != null)
				storage.TryGetValue(id, out item);
			return item;
		}

		public T GetItem<T>(string id) where T : LocalizedItem
		{
			return GetItem(id) as T;
		}

		public void CleanUp()
		{
			foreach (LocalizedItem item in storage.Values)
				item.CleanUp();
		}
	}

	// папки с ресурсами внутри папки языка, в порядке загрузки
	protected static readonly string[] assetFolders = { "strings", "fonts", "tk2dFonts", "tk2dSprites" };

	public string localizationFolder = "Localization";
	public Languages language = Languages.EN;

	protected Localization curLocalization = null;

	/// <summary>
	/// Текущая локализация (null, если для языка ничего не загружено)
	/// </summary>
	public Localization CurLocalization
	{
		get { return curLocalization; }
	}

	public override bool Init()
	{
		if (initialized)
			return true;

		curLocalization = Load(language);
		return base.Init();
	}

	/// <summary>
	/// Загрузка всех ресурсов языка; при совпадении идентификаторов остается первый загруженный элемент
	/// </summary>
	protected Localization Load(Languages lang)
	{
		string langPath = localizationFolder + "/" + lang.ToString();
		List<LocalizedAssetLoader> loaders = new List<LocalizedAssetLoader>();
		loaders.Add(new LocalizedStringLoader());
		loaders.Add(new LocalizedFontLoader());
		loaders.Add(new Localizedtk2dFontLoader());
		loaders.Add(new Localizedtk2dSpriteLoader());

		Dictionary<string, LocalizedItem> storage = new Dictionary<string, LocalizedItem>();
		foreach (string folder in assetFolders)
		{
			foreach (LocalizedAssetLoader loader in loaders)
			{
				if (!loader.IsPathApplies(folder))
					continue;

				foreach (KeyValuePair<string, LocalizedItem> pair in loader.LoadAssets(langPath + "/" + folder))
				{
					if (storage.ContainsKey(pair.Key))
						Debug.LogWarning("Item " + pair.Key + " already exists.");
					else
						storage.Add(pair.Key, pair.Value);
				}
			}
		}

		if (storage.Count == 0)
		{
			Debug.LogWarning("No localization found in " + langPath);
			return null;
		}

		foreach (LocalizedItem item in storage.Values)
			item.Load(storage);

		Debug.Log("Localization " + lang.ToString() + ": " + storage.Count + " items loaded.");
		return new Localization(lang, storage);
	}

	/// <summary>
	/// Освобождение неиспользуемых ресурсов локализации (вызывается при загрузке уровня)
	/// </summary>
	public void Cleanup()
	{
		if (curLocalization != null)
			curLocalization.CleanUp();
	}
}
