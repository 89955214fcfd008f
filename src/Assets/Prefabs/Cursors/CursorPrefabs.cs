using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The cursor prefabs of Resources/Prefabs/Cursors are art that is not shipped here: each is made
/// as a blank sprite carrying the cursor class its code expects, and registered with the engine under its path.
/// The plain sprite prefabs the cursor and desk code loads (Cross, WayArrow, CrossLine) are made the same way,
/// and the particle prefabs of the hidden-object scene as a blank particle system.
/// </summary>
public static class CursorPrefabs
{
	public const string CollectionName = "Cursors";
	
	// cursor name -> rotation of the Direction sprite
	static readonly Dictionary<string, float> directions = new Dictionary<string, float>()
	{
		{"DirectTop", 0f},
		{"DirectLeft", 90f},
		{"DirectBottom", 180f},
		{"DirectRight", 270f}
	};
	
	static readonly string[] plainCursors = { "Arrow", "Zoom", "Hand", "Gears", "Teeth", "Direction" };
	
	static readonly string[] spritePrefabs = { "Prefabs/Cursors/Cross", "Prefabs/Cursors/WayArrow", "Prefabs/HiddenObject/CrossLine" };
	
	static readonly string[] particlePrefabs = { "HiddenObjectTail", "HiddenObjectHint", "HiddenObjectAntiClick" };
	
	/// <summary>
	/// Registers every cursor and sprite prefab.
	/// </summary>
	public static void RegisterAll()
	{
		string folder = CursorManager.CursorsPath;
		foreach (string cursorName in plainCursors)
			EngineHost.RegisterPrefab(folder + cursorName, () => MakeCursor(cursorName, cursorName, 0f));
		foreach (string cursorName in directions.Keys)
			EngineHost.RegisterPrefab(folder + cursorName, () => MakeCursor(cursorName, "Direction", directions[cursorName]));
		EngineHost.RegisterPrefab(folder + "Inventory", MakeInventoryCursor);
		foreach (string path in spritePrefabs)
		{
			string spriteName = path.Substring(path.LastIndexOf('/') + 1);
			EngineHost.RegisterPrefab(path, () => MakeSprite<tk2dSprite>(spriteName, spriteName).gameObject);
		}
		foreach (string particles in particlePrefabs)
			EngineHost.RegisterPrefab("Prefabs/Particles/HiddenObject/" + particles, () => new GameObject(particles, typeof(ParticleSystem), typeof(MeshRenderer)));
	}
	
	static T MakeSprite<T>(string objectName, string spriteName) where T : tk2dSprite
	{
		GameObject go = new GameObject(objectName);
		T sprite = go.AddComponent<T>();
		tk2dSpriteCollectionData collection = tk2dSpriteCollectionData.Get(CollectionName);
		sprite.SwitchCollectionAndSprite(collection, collection.GetSpriteIdByName(spriteName));
		return sprite;
	}
	
	static GameObject MakeCursor(string cursorName, string spriteName, float angle)
	{
		GameObject go = MakeSprite<tk2dSprite>(cursorName, spriteName).gameObject;
		go.transform.rotation = Quaternion.Euler(0f, 0f, angle);
		go.AddComponent<Cursor>();
		return go;
	}
	
	// the inventory cursor: an animated sprite with a clip per cursor type, and the carried object as "ActiveObject"
	static GameObject MakeInventoryCursor()
	{
		tk2dAnimatedSprite animated = MakeSprite<tk2dAnimatedSprite>("Inventory", "Arrow");
		GameObject go = animated.gameObject;
		tk2dSpriteAnimation anim = new tk2dSpriteAnimation();
		anim.name = "InventoryCursor";
		List<tk2dSpriteAnimationClip> clips = new List<tk2dSpriteAnimationClip>();
		foreach (string clipName in plainCursors)
		{
			tk2dSpriteAnimationFrame frame = new tk2dSpriteAnimationFrame();
			frame.spriteCollection = animated.Collection;
			frame.spriteId = animated.Collection.GetSpriteIdByName(clipName);
			tk2dSpriteAnimationClip clip = new tk2dSpriteAnimationClip();
			clip.name = clipName;
			clip.wrapMode = tk2dSpriteAnimationClip.WrapMode.Single;
			clip.frames = new tk2dSpriteAnimationFrame[] { frame };
			clips.Add(clip);
		}
		anim.clips = clips.ToArray();
		animated.anim = anim;
		
		AddChild(go, "ActiveObject", "ActiveObject", new Vector3(0f, 0f, -0.1f));
		bool touch = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
		if (touch)
		{
			InventoryTouchCursor cursor = go.AddComponent<InventoryTouchCursor>();
			cursor.wrongAppliance = AddChild(go, "WrongAppliance", "WrongAppliance", new Vector3(0f, 0f, -0.2f));
			cursor.circle = AddChild(go, "Circle", "Circle", new Vector3(0f, 0f, 0.1f));
		}
		else
		{
			go.AddComponent<InventoryCursor>();
		}
		return go;
	}
	
	static tk2dSprite AddChild(GameObject parent, string objectName, string spriteName, Vector3 localPosition)
	{
		tk2dSprite sprite = MakeSprite<tk2dSprite>(objectName, spriteName);
		sprite.transform.parent = parent.transform;
		sprite.transform.localPosition = localPosition;
		return sprite;
	}
}
