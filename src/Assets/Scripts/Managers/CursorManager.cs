using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the current cursor: a cursor is changed by name, the new one is made from its prefab
/// in Resources/Prefabs/Cursors and the old one is destroyed.
/// </summary>
public class CursorManager
{
	public const string CursorsPath = "Prefabs/Cursors/";
	
	public delegate void OnCursorChangedDelegate(Cursor before, Cursor now);
	
	public event OnCursorChangedDelegate OnCursorChanged;
	
	protected Cursor currentCursor = null;
	protected Dictionary<string, Cursor> prefabs = new Dictionary<string, Cursor>();
	protected bool isCursorEnabled = true;
	
	public Cursor CurrentCursor
	{
		get
		{
			if (currentCursor == null)
				return null;
			return currentCursor;
		}
	}
	
	public bool IsCursorEnabled
	{
		get { return isCursorEnabled; }
		set { isCursorEnabled = value; }
	}
	
	/// <summary>
	/// Makes the named cursor current. True when it is current afterwards.
	/// </summary>
	public bool SetCursor(string cursorName)
	{
		Cursor before = CurrentCursor;
		// Asking for the current cursor again instantiates nothing and raises no event.
		if (before != null && before.IsNameEqual(cursorName))
			return true;
		
		Cursor prefab = GetCursorPrefab(cursorName);
		if (prefab == null)
		{
			Debug.LogWarning("CursorManager: no cursor " + cursorName);
			return false;
		}
		
		if (before != null)
		{
			// DeInit may give back the inventory object, which asks for the arrow again: the old cursor is no longer current
			currentCursor = null;
			before.DeInit();
			Object.Destroy(before.gameObject);
			// A cursor set from inside DeInit is destroyed too, so the named one replaces it.
			if (currentCursor != null)
				Object.Destroy(currentCursor.gameObject);
		}
		
		GameObject go = (GameObject)Object.Instantiate(prefab.gameObject);
		// Instantiate appends "(Clone)" to the name; this puts the prefab's name back.
		go.name = prefab.gameObject.name;
		currentCursor = go.GetComponent<Cursor>();
		
		if (OnCursorChanged != null)
			OnCursorChanged(before, currentCursor);
		
		// A handler of OnCursorChanged may have set another cursor, so this checks again.
		return CurrentCursor != null && CurrentCursor.IsNameEqual(cursorName);
	}
	
	public Cursor GetCursorPrefab(string cursorName)
	{
		Cursor prefab;
		// A cached prefab that Unity has destroyed compares equal to null, so it is loaded again.
		if (prefabs.TryGetValue(cursorName, out prefab) && prefab != null)
			return prefab;
		
		GameObject go = Resources.Load(CursorsPath + cursorName, typeof(GameObject)) as GameObject;
		prefab = go != null ? go.GetComponent<Cursor>() : null;
		if (prefab != null)
			prefabs[cursorName] = prefab;
		return prefab;
	}
	
	// the inventory code tells when the cursor takes up or lets go of an item: nothing in the game listens for it
	public void RaiseOnCursorChangedActiveObjectEnable(InventoryPanel.InternalInventoryInfo info)
	{
	}
	
	public void RaiseOnCursorChangedActiveObjectDisable(InventoryPanel.InternalInventoryInfo info)
	{
	}
}
