using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// The map's places: the Globals/LocatorManager prefab with its destinations, one a location that the journal lists,
/// each leading where levels.xml's ways between those locations lead (a way's "triggers" must be set to take it).
/// </summary>
public static partial class GamePrefabs
{
	static GameObject LocatorManagerPrefab()
	{
		GameObject go = new GameObject("LocatorManager");
		LocatorManager locator = go.AddComponent<LocatorManager>();
		// the journal, loaded before the locator, lists the map's locations
		if (GlobalsBridge.Instance.JournalManager == null)
			return go;
		XmlDocument doc = new XmlDocument();
		doc.LoadXml((Resources.Load(LevelsManager.DataPath) as TextAsset).text);
		foreach (XmlNode level in doc.DocumentElement.SelectNodes("level"))
		{
			string name = level.Attributes["name"].Value;
			if (!JournalManager.locations.ContainsKey(name))
				continue;
			LocatorDestination place = new LocatorDestination(name);
			foreach (XmlNode way in level.SelectNodes("way"))
			{
				string to = way.Attributes["to"].Value;
				XmlAttribute triggers = way.Attributes["triggers"];
				// as serialized: the destination by its name, linked up when the locator starts
				if (to != name && JournalManager.locations.ContainsKey(to))
					place.ToDestinations.Add(new ToDestination(new LocatorDestination(to),
						triggers == null ? new List<string>() : new List<string>(triggers.Value.Split(' '))));
			}
			locator.Destinations.Add(place);
		}
		return go;
	}
}
