/*
 * Exposes localized 2D Toolkit sprites: each item names a sprite within a collection and attaches
 * or switches it on game objects. The collection is loaded lazily for the current tk2d platform
 * and cached; every object given the sprite is tracked so that CleanUp can drop the cached
 * collection once all of them are destroyed. The loader reads tk2dSprite entries grouped under
 * collection elements in an XML index.
 */
using UnityEngine;
using System.Xml;
using System.IO;
using System.Collections.Generic;

public class Localizedtk2dSprite : LocalizedItem
{
	public tk2dSprite Sprite;
	public List<GameObject> Sprites = new List<GameObject>();

	protected tk2dSpriteCollectionData spriteCollection;
	public string CollectionName;
	public string SpriteName;
	protected string path;


	public Localizedtk2dSprite(string id, string collectionName, string spriteName, string relfPath)
		: base(id)
    {
		CollectionName = collectionName;
		SpriteName = spriteName;
		path = relfPath + "/" + CollectionName;
    }

	/// <summary>
	/// The first load by name only yields the list of platform variants; the matching variant's
	/// GUID, or the first one when no platform matches, is then loaded and cached.
	/// </summary>
	public tk2dSpriteCollectionData SpriteCollection
	{
		get
		{
			if (spriteCollection == null)
			{
				spriteCollection = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(CollectionName);
				string curPlatfrom = tk2dSystem.CurrentPlatform;
				string platformGuid = string.Empty;
				for (int i = 0; i < spriteCollection.spriteCollectionPlatforms.Length; i++)
				{
					if (spriteCollection.spriteCollectionPlatforms[i] == curPlatfrom)
					{
						platformGuid = spriteCollection.spriteCollectionPlatformGUIDs[i];
						break;
					}
				}
				if (platformGuid.Length == 0)
				{
					platformGuid = spriteCollection.spriteCollectionPlatformGUIDs[0];
				}
				spriteCollection = tk2dSystem.LoadResourceByGUID<tk2dSpriteCollectionData>(platformGuid);
			}
			return spriteCollection;
		}
		set
		{
			spriteCollection = value;
		}
	}

	public void UseSprite(GameObject obj)
	{
		if (!Sprites.Contains(obj))
		{
			Sprites.Add(obj);
		}
	}

	/// <summary>
	/// When the sprite name is not found, nothing is attached and the previously stored Sprite,
	/// possibly null, is returned.
	/// </summary>
	public tk2dSprite AddSpriteToObject(GameObject go)
	{
		int spriteID = SpriteCollection.GetSpriteIdByName(SpriteName);
		if (spriteID >= 0)
		{
			Sprite = tk2dSprite.AddComponent(go, SpriteCollection, spriteID);
			UseSprite(go);
		}
		else
		{
			Debug.Log("Name is not exist in collection!");
		}
		return Sprite;
	}

	/// <summary>
	/// Records the sprite's object so CleanUp keeps the collection loaded while that object exists.
	/// </summary>
	public void SwitchCollectionAndSprite(ref tk2dSprite msprite)
	{
		msprite.SwitchCollectionAndSprite(SpriteCollection, SpriteCollection.GetSpriteIdByName(SpriteName));
		UseSprite(msprite.gameObject);
	}

	/// <summary>
	/// Removes entries whose objects Unity reports as destroyed; with none left the cache is
	/// cleared and the next SpriteCollection access reloads it.
	/// </summary>
	public override void CleanUp()
	{
		int i = 0;
		while (i < Sprites.Count)
		{
			if (Sprites[i] == null)
			{
				Sprites.RemoveAt(i);
			}
			else
			{
				++i;
			}
		}
		if (Sprites.Count == 0)
		{
			SpriteCollection = null;
		}
	}
}

public class Localizedtk2dSpriteLoader : LocalizedAssetLoader
{
	public Localizedtk2dSpriteLoader() : base()
	{
	}

	public override bool IsPathApplies(string path)
	{
		// Unlike the other loaders, this comparison is case-sensitive.
		return string.Compare("tk2dSprites", path) == 0;
	}

	public override Dictionary<string, LocalizedItem> LoadAssets(string path)
	{
		Dictionary<string, LocalizedItem> newStorage = new Dictionary<string, LocalizedItem>();
		string locPath = path + "/localization";
		
		TextAsset locAsset = (TextAsset)Resources.Load(locPath, typeof(TextAsset));
		if (locAsset != null)
		{
			try
			{
				System.IO.MemoryStream defaultStream = new MemoryStream(locAsset.bytes);
				XmlTextReader reader = new XmlTextReader(defaultStream);
				reader.XmlResolver = null;
				
				reader.ReadStartElement("Resources");
				while (reader.IsStartElement())
				{
					if(string.Compare(reader.Name, "tk2dSpriteCollection", true) == 0 && reader.GetAttribute("id") != null)
					{
						string collectionId = reader.GetAttribute("id");
							
						bool isEndEl = false;
						while (reader.Read())
						{
							switch(reader.NodeType)
							{
								case XmlNodeType.Element:
									// Each tk2dsprite element under a collection gets the ID
									// collectionId_name, so sprite hero in collection ui becomes
									// ui_hero; duplicates keep the first and log a warning.
									if(string.Compare(reader.Name, "tk2dsprite", true) == 0 )
									{
										string spriteName = reader.GetAttribute("name");
										string spriteId = collectionId + "_" + spriteName;

										if (!newStorage.ContainsKey(spriteId))
										{
											newStorage.Add(spriteId, new Localizedtk2dSprite(spriteId, collectionId, spriteName,
											                                                 path + "/" + collectionId));
										}
										else
										{
											Debug.LogWarning("Item " + spriteId + " already exists.");
										}
									}
									break;
								case XmlNodeType.EndElement:
								{
									// Reading stops at the collection's end tag; the following
									// Skip then moves on to the next top-level element.
									if(string.Compare(reader.Name, "tk2dSpriteCollection", true) == 0)
									{
										isEndEl = true;
									}
									break;
								}
							}
							if(isEndEl)
							{
								break;
							}
						}
					}
					reader.Skip();
				}
				reader.ReadEndElement();
				
				reader.Close();
				defaultStream.Close();
			}
			catch (System.Exception e)
			{
				Debug.Log("Error loading localization " + locPath + ": " + e.Message);
			}
		}
		return newStorage;
	}
}
