/*
 * Shows a row of collected pieces and a localized counter of the pieces still missing, and starts
 * a level transition when the set is complete. Start builds the counter text mesh from the
 * localized style and attaches it under the header. OnShowWindow hides every piece and then fades
 * in as many as GetItemsCount reports. AquireCurrentActiveObjects adds the matching active
 * inventory object, stores the capped total through SetItemsCount and refreshes the display. One
 * second after pieces are shown, ItemsWereShown checks for completion. Count storage belongs to
 * subclasses, since the base getter returns 0 and the setter does nothing.
 */
using UnityEngine;

public class PreviewWithMultipleItems : MonoBehaviour
{
	public GameObject[] objectsToShow;
	public int neededPiecesCount = 5;
	
	public string neededObjectName = "PieceOfHelmet";
	public string wayToLoad = "Cemetery_To_Cemetery_MG_Helmet";
	
	public bool showText = true;
	public string localizationTag = "G_Cemetery_Grave_MiniGame_Counter";
	/// <summary>
	/// Format pattern whose one placeholder receives the number of missing pieces; the localized
	/// text replaces it when one is found.
	/// </summary>
	protected string refText = "{0} elements needed.";
	
	protected tk2dTextMesh counterText;
	public GameObject header;
	
	public Camera viewCamera;
	public tk2dSprite closeButton;
	
	void Start()
	{
		if (showText)
		{
			if (GlobalsBridge.Instance.LocalizationManager.CurLocalization != null)
			{
				LocalizedString localLabel = GlobalsBridge.Instance.LocalizationManager.CurLocalization.GetItem(localizationTag) as LocalizedString;

				if (localLabel != null)
				{
					refText = localLabel.text;

					Localizedtk2dStyle fontID = GlobalsBridge.Instance.LocalizationManager.CurLocalization.GetItem(localLabel.styleID) as Localizedtk2dStyle;
					if (fontID != null)
					{					
						GameObject font = fontID.InstanciateFont("WindowItemsCounter");				
						counterText = font.GetComponent<tk2dTextMesh>();
						counterText.anchor = TextAnchor.MiddleCenter;
						counterText.text = refText;
						// maxChars is set to the length of the current text so the mesh has room
						// for exactly this string; every later text change resets it the same way.
						counterText.maxChars = counterText.text.Length;
						font.transform.parent = header.transform;					
						font.transform.localPosition = new Vector3(0, 0, -1);
						counterText.MakePixelPerfect();
						counterText.Commit();
					}
				}
			}
		}
	}
	
	void OnShowWindow()
	{
		if (showText)
		{
			if ((counterText != null) && (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null))
			{
				int itemsCount = GetItemsCount();			
				// With neededPiecesCount 5 and 2 collected pieces, the counter shows 3.
				counterText.text = string.Format(refText, neededPiecesCount - itemsCount);
				counterText.maxChars = counterText.text.Length;
				counterText.Commit();
			}
		}
		
		// Every piece is first hidden at once, so ShowItems fades in only the pieces owned now,
		// from a clean state each time the window opens.
		HideItems();
		
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null)
		{
			int itemsCount = GetItemsCount();
			ShowItems(itemsCount);
		}
	}
	
	protected void ShowItems(int count)
	{
		// Indexes past the end of the array are skipped, so a count larger than objectsToShow
		// shows every object. Objects that are already active are left alone, so repeated calls
		// don't restart their fade.
		for (int i = 0; i < count; i++)
		{
			if (i < objectsToShow.Length)
			{
				if (!objectsToShow[i].activeInHierarchy)
				{
					objectsToShow[i].SetActive(true);
					iTween.ColorTo(objectsToShow[i], Color.white, 1.0f);
				}
			}
		}

        // The one-second delay matches the one-second fade above, so the completion check runs
        // once the last piece has appeared.
        if(count > 0 && objectsToShow.Length >0)// need for last objectsToShow to show correctly
        {
            Invoke("ItemsWereShown", 1.0f);
        }
	}
	
	protected void HideItems()
	{
		for (int i = 0; i < objectsToShow.Length; i++)
		{
			if (i < objectsToShow.Length)
			{
				// A zero-time tween resets the piece to opaque white before it is deactivated,
				// ready for the next fade-in.
				iTween.ColorTo(objectsToShow[i], Color.white, 0.0f);
				objectsToShow[i].SetActive(false);
				
			}
		}		
	}
	
	/// <summary>
	/// Fades every piece to transparent over the given time but leaves the objects active.
	/// </summary>
	protected void HideItemsSlowly(float time)
	{
		for (int i = 0; i < objectsToShow.Length; i++)
		{
			if (i < objectsToShow.Length)
			{
				iTween.ColorTo(objectsToShow[i], new Color(1, 1, 1, 0), time);
			}
		}	
	}
	
	protected void AquireCurrentActiveObjects()
	{
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null)
		{
			int itemsCount = GetItemsCount();

			// Only an active inventory object whose name equals neededObjectName is used, and its
			// whole count is added. For example, 3 stored plus an active stack of 4 gives 7, which
			// the cap below lowers to 5 when neededPiecesCount is 5.
			if ((InventoryPanel.Instance.ActiveObject != null) && (InventoryPanel.Instance.ActiveObject.name == neededObjectName))
			{
				itemsCount += InventoryPanel.Instance.ActiveObject.count;
				InventoryPanel.Instance.UseCurrentObject();
			}
			
			if (itemsCount > neededPiecesCount)
				itemsCount = neededPiecesCount;
			
			// The capped total is stored before ShowItems, so the delayed ItemsWereShown reads the
			// new value.
			SetItemsCount(itemsCount);	
			ShowItems(itemsCount);
			
			if (showText)
			{
				if (counterText != null)
				{
					counterText.text = string.Format(refText, neededPiecesCount - itemsCount);
					counterText.maxChars = counterText.text.Length;
					counterText.Commit();
				}
			}
		}
	}
	
	protected void ItemsWereShown()
	{
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null)
		{
			int itemsCount = GetItemsCount();
			
			// Reaching or passing the required count starts the transition.
			if (itemsCount >= neededPiecesCount)
				AllItemsWereInstalled();
		}
	}
	
	/// <summary>
	/// By default follows the level way named by wayToLoad; subclasses may override this.
	/// </summary>
	protected virtual void AllItemsWereInstalled()
	{
		GlobalsBridge.Instance.LevelsManager.GoByWay(wayToLoad);
	}
	
	/// <summary>
	/// Returns 0 here, so without an override no pieces are shown and the counter reports all
	/// neededPiecesCount pieces as missing.
	/// </summary>
	public virtual int GetItemsCount()
	{		
		return 0;
	}
	
	public virtual void SetItemsCount(int count)
	{
	}
}
