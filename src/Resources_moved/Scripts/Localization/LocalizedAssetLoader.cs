using System.Collections.Generic;

/// <summary>
/// Локализованный загрузчик ассетов, являющийся общим классом для специализированных загрузчиков
/// </summary>
public abstract class LocalizedAssetLoader
{
  /// <summary>
  /// Проверка на соответствие пути загрузчику ассетов
  /// </summary>
  /// <param name="path"> путь к asset-файлу </param>
  /// <returns></returns>
  public abstract bool IsPathApplies(string path);

  /// <summary>
  /// Загрузка ассетов из файла с пользовательской сборкой ресурсов для локализации
  /// </summary>
  /// <param name="path"> путь к файлу с пользовательской сборкой ресурсов для локализации </param>
  /// <returns></returns>
  public abstract Dictionary<string, LocalizedItem> LoadAssets(string path);
}
