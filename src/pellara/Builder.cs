/*
 * Keeps a default font, two open/closed flags and lists of excluded scene names and sprite
 * collections; Contains reports whether a given collection counts as excluded.
 */
using System.Collections.Generic;
using UnityEngine;

public class Builder : MonoBehaviour
{
	public tk2dFont defaultFont;
	
	public bool sceneListOpened = false;
	public bool collectionsListOpened = false;
	
	public List<string> excludedScenes = new List<string>();
	public List<tk2dSpriteCollectionData> excludedCollections = new List<tk2dSpriteCollectionData>();
	
	public bool Contains(tk2dSpriteCollectionData data)
	{
		if (excludedCollections.Contains(data))
			return true;
		// A collection also counts as excluded when its dataGuid is among the platform GUIDs of
		// any listed collection; the lookup yields -1 when absent.
		for (int index = 0; index < excludedCollections.Count; index++)
		{
			if (excludedCollections[index].spriteCollectionPlatformGUIDs.FindIndex(data.dataGuid) != -1)
				return true;
		}
		return false;
	}
}
