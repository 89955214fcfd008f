/*
 * Debug helpers for timing and for finding what stays loaded. An instance times a span with the
 * real-time clock. Each static Log method snapshots every loaded texture, material, audio clip or
 * GameObject as name and instance id. The matching Difference method then lists which entries are
 * gone and which remain, naming the sprite collection for textures and materials, and clears the
 * snapshot.
 */
using UnityEngine;

public class Profiling
{
	/// <summary>
	/// A snapshot entry; both name and id must match for an object to count as still loaded.
	/// </summary>
	public class T{
		public T(string n, int i){
			name = n;
			id = i;
		}
		public string name;
		public int id;
	};
	/// <summary>
	/// Each array is null until its Log method runs, and again after its Difference method reports.
	/// </summary>
	static public T[] texs = null;
	static public T[] mats = null;
	static public T[] sounds = null;
	static public T[] objs = null;
	/// <summary>
	/// Holds the start time until EndProfile replaces it with the elapsed seconds, so call
	/// BeginProfile before timing again.
	/// </summary>
	private float t;

	/// <summary>
	/// Construction starts timing at once.
	/// </summary>
	public Profiling()
	{
		BeginProfile();
	}
	
	
	public void BeginProfile()
	{
		t = Time.realtimeSinceStartup;
	}
	
	
	public void EndProfile()
	{
		t = Time.realtimeSinceStartup - t;
		Debug.Log("Time: " + t);
	}
	
	static public void LogTextures() {
		// FindObjectsOfTypeAll returns every loaded object of the type, not only those in the open
		// scene.
		Texture2D[] texessAll = (Texture2D[])Resources.FindObjectsOfTypeAll(typeof(Texture2D));
		texs = new T[texessAll.Length];
		for (int i = 0; i < texessAll.Length; ++i) {
			texs[i] = new T(texessAll[i].name, texessAll[i].GetInstanceID());
		}
		Debug.Log("Textures: " + texessAll.Length);
	}
	
	static public void LogTexturesDifference() {
		Texture2D[] texessAll = (Texture2D[])Resources.FindObjectsOfTypeAll(typeof(Texture2D));
		tk2dSpriteCollectionData[] collAll = (tk2dSpriteCollectionData[])Resources.FindObjectsOfTypeAll(typeof(tk2dSpriteCollectionData));
		string log = string.Empty;
		string log2 = string.Empty;
		bool found = false;
		string coll = string.Empty;
		// LogTextures must have run first, since reading texs.Length on a null snapshot throws
		// NullReferenceException.
		for (int i = 0; i < texs.Length; ++i) {
			for (int j = 0; j < texessAll.Length; ++j) {
				// Each entry is compared with live textures until one matches on both name and id,
				// so the cost grows with the product of the counts.
				if (texs[i].name == texessAll[j].name && texs[i].id == texessAll[j].GetInstanceID()) {
					found = true;
					// The collection name is empty when no collection's materials use this
					// texture.
					coll = GetCollectionFromTexture(collAll, texessAll[j]);
					break;
				}
			}
			if (!found) {
				log += texs[i].name + "\n";
			}
			else {
				log2  += texs[i].name + " from " + coll + "\n";
			}
			// found is cleared for each entry; coll is read only when found was set for that
			// entry.
			found = false;
		}
		// Because the snapshot is cleared here, each diff needs a fresh LogTextures call.
		texs = null;
		Debug.Log("***Textures***\nUnloaded:\n" + log + "\nNot Unloaded:\n" + log2 + "\nTextures Count: " + texessAll.Length + "\n***Textures***");
	}
	
	static public void LogMaterials() {
		Material[] AllMaterials = (Material[])Resources.FindObjectsOfTypeAll(typeof(Material));
		mats = new T[AllMaterials.Length];
		for (int i = 0; i < AllMaterials.Length; ++i) {
			mats[i] = new T(AllMaterials[i].name, AllMaterials[i].GetInstanceID());
		}
		Debug.Log("Materials: " + AllMaterials.Length);
	}
	
	static string GetCollectionFromMaterial(tk2dSpriteCollectionData[] colls, Material mat) {
		for (int i = 0; i < colls.Length; ++i) {
			// Within each collection, instanced materials are checked before shared ones, and the
			// first match returns; with no match, the result is an empty string.
			if (colls[i].materialInsts != null) {
				for (int j = 0; j < colls[i].materialInsts.Length; ++j) {
					if (colls[i].materialInsts[j] != null && colls[i].materialInsts[j] == mat) {
						return colls[i].spriteCollectionName;
					}
				}
			}
			if (colls[i].materials != null) {
				for (int j = 0; j < colls[i].materials.Length; ++j) {
					if (colls[i].materials[j] != null && colls[i].materials[j] == mat) {
						return colls[i].spriteCollectionName;
					}
				}
			}
		}
		return string.Empty;
	}
	
	static string GetCollectionFromTexture(tk2dSpriteCollectionData[] colls, Texture2D tex) {
		for (int i = 0; i < colls.Length; ++i) {
			if (colls[i].materialInsts != null) {
				for (int j = 0; j < colls[i].materialInsts.Length; ++j) {
					// Same search as the material lookup, but it matches each material's main
					// texture.
					if (colls[i].materialInsts[j] != null && colls[i].materialInsts[j].mainTexture == tex) {
						return colls[i].spriteCollectionName;
					}
				}
			}
			if (colls[i].materials != null) {
				for (int j = 0; j < colls[i].materials.Length; ++j) {
					if (colls[i].materials[j] != null && colls[i].materials[j].mainTexture == tex) {
						return colls[i].spriteCollectionName;
					}
				}
			}
		}
		return string.Empty;
	}
	
	static public void LogMaterialsDifference() {
		Material[] mtsAll = (Material[])Resources.FindObjectsOfTypeAll(typeof(Material));
		tk2dSpriteCollectionData[] collAll = (tk2dSpriteCollectionData[])Resources.FindObjectsOfTypeAll(typeof(tk2dSpriteCollectionData));
		string log = string.Empty;
		string log2 = string.Empty;
		bool found = false;
		string coll = string.Empty;
		// Works like the texture diff, needs LogMaterials first, and names the collection that
		// holds the material itself.
		for (int i = 0; i < mats.Length; ++i) {
			for (int j = 0; j < mtsAll.Length; ++j) {
				if (mats[i].name == mtsAll[j].name && mats[i].id == mtsAll[j].GetInstanceID()) {
					found = true;
					coll = GetCollectionFromMaterial(collAll, mtsAll[j]);
					break;
				}
			}
			if (!found) {
				log += mats[i].name + "\n";
			}
			else {
				log2  += mats[i].name + " from " + coll + "\n";
			}
			found = false;
		}
		mats = null;
		Debug.Log("***Materials***\nUnloaded:\n" + log + "\nNot Unloaded:\n" + log2 + "\nMaterials Count: " + mtsAll.Length + "\n***Materials***");
	}
	
	static public void LogSounds() {
		AudioClip[] SoundsAll = (AudioClip[])Resources.FindObjectsOfTypeAll(typeof(AudioClip));
		sounds = new T[SoundsAll.Length];
		for (int i = 0; i < SoundsAll.Length; ++i) {
			sounds[i] = new T(SoundsAll[i].name, SoundsAll[i].GetInstanceID());
		}
		Debug.Log("Sounds: " + SoundsAll.Length);
	}
	
	static public void LogSoundsDifference() {
		AudioClip[] clpsAll = (AudioClip[])Resources.FindObjectsOfTypeAll(typeof(AudioClip));
		string log = string.Empty;
		string log2 = string.Empty;
		bool found = false;
		// Same name-and-id matching with no collection lookup; LogSounds must have run first.
		for (int i = 0; i < sounds.Length; ++i) {
			for (int j = 0; j < clpsAll.Length; ++j) {
				if (sounds[i].name == clpsAll[j].name && sounds[i].id == clpsAll[j].GetInstanceID()) {
					found = true;
					break;
				}
			}
			if (!found) {
				log += sounds[i].name + "\n";
			}
			else {
				log2  += sounds[i].name + "\n";
			}
			found = false;
		}
		sounds = null;
		Debug.Log("***Sounds***\nUnloaded:\n" + log + "\nNot Unloaded:\n" + log2 + "\nSounds Count: " + clpsAll.Length + "\n***Sounds***");
	}
	
	static public void LogGOs() {
		GameObject[] AllScriptableObjects = (GameObject[])Resources.FindObjectsOfTypeAll(typeof(GameObject));
		objs = new T[AllScriptableObjects.Length];
		for (int i = 0; i < AllScriptableObjects.Length; ++i) {
			objs[i] = new T(AllScriptableObjects[i].name, AllScriptableObjects[i].GetInstanceID());
		}
		Debug.Log("GameObjects: " + AllScriptableObjects.Length);
	}
	
	static public void LogGOsDifference() {
		Debug.Log(string.Empty);
		GameObject[] objsAll = (GameObject[])Resources.FindObjectsOfTypeAll(typeof(GameObject));
		string log = string.Empty;
		string log2 = string.Empty;
		bool found = false;
		// LogGOs must have run first; entries still present are listed by name only.
		for (int i = 0; i < objs.Length; ++i) {
			for (int j = 0; j < objsAll.Length; ++j) {
				if (objs[i].name == objsAll[j].name && objs[i].id == objsAll[j].GetInstanceID()) {
					found = true;
					break;
				}
			}
			if (!found) {
				log += objs[i].name + "\n";
			}
			else {
				log2 += objs[i].name + "\n";
			}
			found = false;
		}
		objs = null;
		Debug.Log("***GameObjects***\nUnloaded:\n" + log + "\nNot Unloaded:\n" + log2 + "\nGameObjects Count: " + objsAll.Length + "\n***GameObjects***");
	}
	
	static public void TakeSnapshot() {
	}
	
	static public void DiffSnapshot() {
	}
}
