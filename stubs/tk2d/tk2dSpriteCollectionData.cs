// Stand-in for 2D Toolkit (tk2d): tk2dSpriteCollectionData, a sprite collection, its registry and blank placeholders.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteCollectionData : UnityEngine.Object
{
	static readonly Dictionary<string, tk2dSpriteCollectionData> registry = new Dictionary<string, tk2dSpriteCollectionData>();

	public string spriteCollectionName;
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
	public Material[] materials = new Material[0];
	public Material[] materialInsts;
	public string dataGuid;
	public string[] spriteCollectionPlatforms = new string[0];
	public string[] spriteCollectionPlatformGUIDs = new string[0];
	// Half the screen height, in pixels, the collection was made for (the game's target is 640).
	public float halfTargetHeight = 320f;
	// A placeholder makes up a unit-size sprite for any name or id asked of it.
	public bool isPlaceholder;

	public tk2dSpriteCollectionData()
	{
	}

	public tk2dSpriteCollectionData(string collectionName, params tk2dSpriteDefinition[] definitions)
	{
		name = collectionName;
		spriteCollectionName = collectionName;
		dataGuid = Guid.NewGuid().ToString("N");
		spriteDefinitions = definitions ?? new tk2dSpriteDefinition[0];
		Material mat = new Material(Shader.Find("tk2d/BlendVertexColor"));
		mat.name = collectionName + " material";
		materials = new Material[] { mat };
		materialInsts = materials;
		foreach (tk2dSpriteDefinition def in spriteDefinitions)
			if (def != null && def.material == null)
				def.material = mat;
		spriteCollectionPlatforms = new string[] { tk2dSystem.CurrentPlatform };
		spriteCollectionPlatformGUIDs = new string[] { dataGuid };
	}

	// Host side: makes the collection known by its name and GUID (to tk2dSystem as well).
	public static tk2dSpriteCollectionData Register(tk2dSpriteCollectionData collection)
	{
		registry[collection.spriteCollectionName] = collection;
		tk2dSystem.Register(collection.spriteCollectionName, collection.dataGuid, collection);
		return collection;
	}

	// The registered collection of that name, or a blank placeholder made (and registered) now.
	public static tk2dSpriteCollectionData Get(string collectionName)
	{
		if (string.IsNullOrEmpty(collectionName))
			collectionName = "Placeholder";
		tk2dSpriteCollectionData found;
		if (registry.TryGetValue(collectionName, out found) && found)
			return found;
		found = new tk2dSpriteCollectionData(collectionName);
		found.isPlaceholder = true;
		return Register(found);
	}

	public int GetSpriteIdByName(string spriteName)
	{
		for (int i = 0; i < spriteDefinitions.Length; i++)
			if (spriteDefinitions[i] != null && spriteDefinitions[i].name == spriteName)
				return i;
		if (!isPlaceholder || spriteName == null)
			return -1;
		Add(spriteName);
		return spriteDefinitions.Length - 1;
	}

	public tk2dSpriteDefinition GetSpriteDefinition(string spriteName)
	{
		int id = GetSpriteIdByName(spriteName);
		return id >= 0 ? spriteDefinitions[id] : null;
	}

	// The definition for an id; a placeholder grows to hold it, a real collection gives null when out of range.
	public tk2dSpriteDefinition Definition(int id)
	{
		if (id < 0)
			return null;
		while (isPlaceholder && id >= spriteDefinitions.Length)
			Add("sprite" + spriteDefinitions.Length);
		return id < spriteDefinitions.Length ? spriteDefinitions[id] : null;
	}

	void Add(string spriteName)
	{
		int pixels = Mathf.RoundToInt(1f / tk2dSpriteDefinition.DefaultTexel);
		tk2dSpriteDefinition def = new tk2dSpriteDefinition(spriteName, pixels, pixels, tk2dSpriteDefinition.DefaultTexel);
		def.material = materials.Length > 0 ? materials[0] : null;
		tk2dSpriteDefinition[] grown = new tk2dSpriteDefinition[spriteDefinitions.Length + 1];
		Array.Copy(spriteDefinitions, grown, spriteDefinitions.Length);
		grown[spriteDefinitions.Length] = def;
		spriteDefinitions = grown;
	}
}
