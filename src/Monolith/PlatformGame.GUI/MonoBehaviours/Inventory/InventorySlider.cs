/*
 * Runs a horizontal, paged strip of inventory items that scrolls with left/right buttons or by
 * dragging. Items sit in fixed-width slots inside SubstrateContainer, and scrolling moves the
 * container's world x to -position*currentShift. Button scrolls and drag snaps both run an iTween
 * value tween that calls ChangePointToRight/Left each frame and MoveComplete at the end.
 * MoveComplete snaps the container, refreshes the buttons and page dots, and plays any hint queued
 * by ShowObject. Hints wait until the inventory desk is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InventorySlider : MonoBehaviour
{
	/// <summary>
	/// Seconds per slot for button scrolls, so a six-slot page takes six times this; item
	/// repositioning uses twice this value.
	/// </summary>
	public float timeForMove = 1.0f;
	public GameObject SubstrateVisual;
	public GameObject SubstrateContainer;
	public InventoryButtonSenderMessage leftButton;
	public InventoryButtonSenderMessage rightButton;
	public GameObject pageIndicator;
	public GameObject subBlocker;
	[HideInInspector]
	public Int32 numberOfViewObjects = 6;
	public float flickrTime = 0.25f;
	public float flickrDistanceTreshold = 5.0f;

	protected List<GameObject> indicators = new List<GameObject>();
	protected List<InventoryFromPanelObject> _InventoryObjectsFrom = new List<InventoryFromPanelObject>();
	/// <summary>
	/// World size of the SubstrateVisual collider, used to place items in slots centred on the
	/// strip.
	/// </summary>
	private Vector2 sliderSize = Vector2.zero;
	[NonSerialized]
	public Int32 pageSize = 1;
	private float substrateWidth;
	private Int32 currentPosition;
	/// <summary>
	/// World width of one slot, equal to substrateWidth. Container x is always a multiple of
	/// -currentShift once a move completes.
	/// </summary>
	private float currentShift;
	private Boolean isMove;
	/// <summary>
	/// Item whose hint effect is waiting for a scroll or for the desk to be shown; the effect
	/// functions clear it.
	/// </summary>
	private GameObject sysToPlayOnMoveObject;
	private System.Action currentEffectFunction;
	protected Transform substrateTransform;
	/// <summary>
	/// Captured in Awake. Only its y is reused, by ConvertSubstratePosition.
	/// </summary>
	protected Vector3 substrateOrgPosition;
	protected Boolean isBlocked;

	public Boolean IsBlocked
	{
		get
		{
			return isBlocked;
		}
		// Blocking shows the blocker overlay and disables both buttons; unblocking recomputes the
		// buttons and indicators from the current position.
		set
		{
			isBlocked = value;
			subBlocker.SetActive(isBlocked);
			if (isBlocked) DisableButtons();
			else UpdateVisibleObjects();
		}
	}

	private float pageIndicatorWidth;
	private Boolean stopRotate = false;

	private GameObject effect;
	private GameObject newItemEffectTemplate;
	/// <summary>
	/// A zero value means no drag is in progress. DragSubstrateContainer records the time of the
	/// first sample here.
	/// </summary>
	private float dragStartTime = 0.0f;
	private float dragStartX = 0.0f;
	private Boolean isDragging;
	/// <summary>
	/// A value of -1 means there is no previous drag sample; otherwise it holds the last pointer x.
	/// </summary>
	private float deltaX = -1;

#region Properties
	public Boolean IsMove { get { return isMove; } set { isMove = value; } }
	public Int32 CurrentPosition { get { return currentPosition; } set { currentPosition = value; } }
	public List<InventoryFromPanelObject> InventoryObjectsFrom { get { return _InventoryObjectsFrom; } set { _InventoryObjectsFrom = value; } }
	public Int32 PageCount
	{
		get
		{
			// Rounds up so a partial page counts, e.g. 13 items with pageSize 6 give 3 pages; an
			// empty inventory gives 0.
			return Mathf.CeilToInt((Single)InventoryObjectsFrom.Count/(Single)(pageSize));
		}
	}
	/// <summary>
	/// Integer division: position 7 with pageSize 6 is page 1.
	/// </summary>
	public Int32 CurrentPage{ get { return CurrentPosition / pageSize; } }
#endregion

	private void Awake()
	{
		leftButton.LeftSendSingle += RotateToLeft;
		rightButton.RightSendSingle += RotateToRight;
		leftButton.StopMove += StopRotate;
		rightButton.StopMove += StopRotate;
		leftButton.timeSendMessage = timeForMove;
		rightButton.timeSendMessage = timeForMove;

		// Slot width is the collider width split evenly, e.g. 600 units over 6 slots gives 100 per
		// slot.
		sliderSize = SubstrateVisual.GetComponent<BoxCollider>().bounds.size;
		substrateWidth = sliderSize.x/numberOfViewObjects;
		currentShift = substrateWidth;
		pageSize = numberOfViewObjects;

		substrateTransform = SubstrateContainer.transform;
		substrateOrgPosition = substrateTransform.position;

		// OnUp and OnUpOutside both end a drag, so releasing the pointer on or off the strip
		// finishes it the same way.
		DeviceInput dInput = SubstrateVisual.GetComponent<DeviceInput>();
		dInput.OnUp += OnUpOutside;
		dInput.OnDrag += OnDrag;
		dInput.OnUpOutside += OnUpOutside;

		UpdateVisibleObjects();
	}

	/// <summary>
	/// Removes the DeviceInput handlers added in Awake.
	/// </summary>
	private void OnGameInterfaceDestroy()
	{
		DeviceInput dInput = SubstrateVisual.GetComponent<DeviceInput>();
		dInput.OnUp -= OnUpOutside;
		dInput.OnDrag -= OnDrag;
		dInput.OnUpOutside -= OnUpOutside;
	}

	public void ShowPageIndicators()
	{
		// With a single page every dot is hidden.
		if (PageCount == 1) {
			for(Int32 i=0; i<indicators.Count; i++) indicators[i].SetActive(false);
			return;
		}
		// The template's width is measured once and cached, with zero meaning not yet measured.
		if (pageIndicatorWidth == 0f) pageIndicatorWidth = pageIndicator.GetComponent<tk2dSprite>().GetUntrimmedBounds().size.x;
		Single totalWidth = pageIndicatorWidth*PageCount;
		Int32 activeID = pageIndicator.Sprite().Collection.GetSpriteIdByName("page_active");
		Int32 noactiveID = pageIndicator.Sprite().spriteId;
		// Indicators form a pool. Extra dots are hidden, and missing ones are cloned from the
		// template below.
		if (PageCount < indicators.Count)
		{
			for(Int32 i=PageCount; i<indicators.Count; i++) indicators[i].SetActive(false);
			for(Int32 i=0; i<PageCount; i++) if (!indicators[i].activeSelf) indicators[i].SetActive(true);
		}
		else
		{
			for(Int32 i=0; i<PageCount; i++)
			{
				if (i >= indicators.Count)
				{
					GameObject newObject = (GameObject)UnityEngine.Object.Instantiate(pageIndicator);
					// Clones are named by index in place of the "(Clone)" suffix.
					newObject.name = newObject.name.Replace("(Clone)", i.ToString());
					newObject.SetActive(true);
					newObject.transform.parent = SubstrateVisual.transform;
					indicators.Add(newObject);
				}
				else if (!indicators[i].activeInHierarchy)
				{
					indicators[i].SetActive(true);
					indicators[i].Sprite().spriteId = pageIndicator.Sprite().spriteId;
				}
			}
		}

		for(Int32 i=0; i<PageCount; i++)
		{
			if (i == CurrentPage)
			{
				if (indicators[i].Sprite().spriteId != activeID) indicators[i].Sprite().spriteId = activeID;
			}
			else
			{
				if (indicators[i].Sprite().spriteId != noactiveID) indicators[i].Sprite().spriteId = noactiveID;
			}
			// Dots are centred on the template's x origin. With width 10 and 3 pages the total is
			// 30, so the dots sit at -10, 0 and 10.
			indicators[i].transform.localPosition = new Vector3(-totalWidth/2f + pageIndicatorWidth/2f + pageIndicatorWidth*i, pageIndicator.transform.localPosition.y, pageIndicator.transform.localPosition.z);
		}
	}

	public void AddNewSubstrateItem(InventoryPanel.InternalInventoryInfo info, Boolean visible)
	{
		// The new item goes into the next free slot. With a width of 600 and 100 per slot, item 0
		// lands at -250 and item 7 at 450.
		Vector3 position = new Vector3(-sliderSize.x/2f + substrateWidth/2f + substrateWidth*InventoryObjectsFrom.Count, 0f, -3f);
		InventoryFromPanelObject newItem = InventoryFromPanelObject.CreateFromInventoryInfo(info, visible);
		newItem.name = info.name;
		newItem.transform.parent = SubstrateContainer.transform;
		newItem.transform.localScale = Vector3.one;
		newItem.transform.localPosition = position;
		// Capture runs only after the final local position is set, so the captured positions
		// reflect the slot.
		newItem.CapturePositions();
		UnityEngine.Object.DontDestroyOnLoad(newItem);
		LayerHelper.SetLayerRecursive(newItem.gameObject, 16);
		InventoryObjectsFrom.Add(newItem);
	}

	public void RemoveSubstrateItem(String sname)
	{
		// Lookup is by GameObject name, and only the first match is removed.
		Int32 pos = GetSubstrateItemPos(sname);
		if (pos != -1)
		{
			UnityEngine.Object.Destroy(InventoryObjectsFrom[pos].gameObject);
			InventoryObjectsFrom.RemoveAt(pos);
			// Items after the removed one slide one slot left to close the gap.
			RecalculateItemsPositions(pos);
		}
		// Runs even if nothing was removed, so the view is pulled back when it sits past the last
		// page.
		CorrectViewPosition();
	}

	public void CorrectViewPosition()
	{
		if (PageCount == 0) return;
		// With pageSize equal to numberOfViewObjects, the limit is the start of the last page. For
		// example, if 12 items leave 2 pages and the view is at 12, it scrolls back to 6.
		if (CurrentPosition > PageCount*pageSize - numberOfViewObjects) ShowObject(PageCount*pageSize - numberOfViewObjects, false);
	}

	public void RemoveSubstrateItems()
	{
		foreach (InventoryFromPanelObject obj in InventoryObjectsFrom)
		{
			UnityEngine.Object.Destroy(obj.gameObject);
		}
		InventoryObjectsFrom.Clear();
		// Only the index is reset; the container transform is not moved here.
		CurrentPosition = 0;
	}

	public InventoryFromPanelObject GetSubstrateItem(String sname)
	{
		for(Int32 i=0; i<InventoryObjectsFrom.Count; i++)
		{
			if (InventoryObjectsFrom[i].name == sname) return InventoryObjectsFrom[i];
		}
		return null;
	}

	public Int32 GetSubstrateItemPos(String sname)
	{
		for(Int32 i=0; i<InventoryObjectsFrom.Count; i++)
		{
			if (InventoryObjectsFrom[i].name == sname) return i;
		}
		return -1;
	}

	public void RecalculateItemsPositions(Int32 fromItem)
	{
		// Same slot origin as AddNewSubstrateItem: (-600+100)/2 = -250 for the earlier example.
		float edge = (-sliderSize.x + substrateWidth)/2f;
		for(Int32 i=fromItem; i<InventoryObjectsFrom.Count; i++)
		{
			Vector3 target = new Vector3(edge + substrateWidth*i, 0f, InventoryObjectsFrom[i].transform.localPosition.z);
			// Items before or inside the visible window get a completion callback that snaps them
			// pixel-perfect. Items beyond the window just move.
			if (i - currentPosition < numberOfViewObjects)
				iTween.MoveTo(InventoryObjectsFrom[i].gameObject, iTween.Hash("position", target, "time", (timeForMove*2f),
				"easetype", iTween.EaseType.easeInOutSine, "islocal", true, "oncomplete", "OnItemWasRepositioned", "oncompletetarget", this.gameObject, "oncompleteparams", i));
			else
				iTween.MoveTo(InventoryObjectsFrom[i].gameObject, iTween.Hash("position", target, "time", (timeForMove*2f),
				"easetype", iTween.EaseType.easeInOutSine, "islocal", true));
		}
	}

	public void OnItemWasRepositioned(Int32 i)
	{
		InventoryObjectsFrom[i].MakePixelPerfect();
	}

	public Vector3 GetMountPlace(InventoryPanel.InternalInventoryInfo info)
	{
		InventoryFromPanelObject obj = GetSubstrateItem(info.name);
		if (obj != null) return obj.transform.position;
		return Vector3.zero;
	}

	public Vector3 GetPreMountPlace(InventoryPanel.InventoryInfo info) 
	{
		InventoryFromPanelObject panelObj = GetSubstrateItem(info.name);
		// A null panelObj and a pos of -1 happen together, so pos is only used when the item
		// exists.
		Int32 pos = GetSubstrateItemPos(info.name);
		if (panelObj != null) 
		{
			// A visible item returns its own x and z, with y replaced by the strip's original y.
			if (pos >= CurrentPosition && pos < CurrentPosition + numberOfViewObjects) return ConvertSubstratePosition(panelObj.transform.position);
			// An off-screen item maps to the same column on the current page. For example, pos 14
			// with pageSize 6 gives column 2, which is clamped to the last item.
			Int32 pPos = pos - Mathf.FloorToInt((Single)pos/(Single)pageSize)*pageSize;
			return ConvertSubstratePosition(InventoryObjectsFrom[Mathf.Min(CurrentPosition + pPos, InventoryObjectsFrom.Count - 1)].transform.position);
		}
		return Vector3.zero;
	}

	private Vector3 ConvertSubstratePosition(Vector3 pos)
	{
		return new Vector3(pos.x, substrateOrgPosition.y, pos.z);
	}

	public void RotateTo(Int32 count)
	{
		// A positive count scrolls right; zero or negative scrolls left by its absolute value.
		if (count > 0) RotateToRight(count, timeForMove);
		else RotateToLeft(-1*count, timeForMove);
	}

	public void RotateToPosition(Int32 pos)
	{
		// Scrolls so the page containing pos starts the view. The count is measured from
		// CurrentPosition, which DragFinished sets to the container's actual slot.
		Int32 ppage = Mathf.FloorToInt((Single)pos/(Single)pageSize);
		if (ppage > CurrentPage) RotateToRight(ppage*pageSize - CurrentPosition, timeForMove);
		else RotateToLeft(CurrentPosition - ppage*pageSize, timeForMove);
	}

	public void RotateToRight(Int32 count)
	{
		// Duration scales with distance: timeForMove seconds per slot.
		RotateToRight(count, timeForMove*count);
	}

	public void RotateToLeft(Int32 count)
	{
		RotateToLeft(count, timeForMove*count);
	}

	public void RotateToRight(Int32 count, float time)
	{
		// Clamps the target so it never passes the item count.
		if (currentPosition+count > InventoryObjectsFrom.Count) count = InventoryObjectsFrom.Count - currentPosition;
		// Requests made while a tween is already running are dropped, but count may already have
		// been clamped.
		if (!isMove)
		{
			isMove = true;
			if (ToolTip.Instance != null) ToolTip.Instance.RemoveToolTip();
			float from = substrateTransform.position.x;
			// For example, from position 0 with count 6 and 100 per slot, the tween ends at x =
			// -600.
			float to = -(currentPosition + count)*currentShift;
			Hashtable ht = iTween.Hash("from", from, "to", to, "time", time, "onupdate", "ChangePointToRight", "easetype", iTween.EaseType.linear, 
				"oncomplete", "MoveComplete", "oncompletetarget", this.gameObject, "oncompleteparams", currentPosition+count);
			iTween.ValueTo(base.gameObject, ht);
		}
	}

	public void RotateToLeft(Int32 count, float time)
	{
		if (currentPosition-count < 0) count = currentPosition;
		if (!isMove)
		{
			isMove = true;
			if (ToolTip.Instance != null) ToolTip.Instance.RemoveToolTip();
			float from = substrateTransform.position.x;
			float to = -(currentPosition-count)*currentShift;
			Hashtable ht = iTween.Hash("from", from, "to", to, "time", time, "onupdate", "ChangePointToLeft", "easetype", iTween.EaseType.linear, 
				"oncomplete", "MoveComplete", "oncompletetarget", this.gameObject, "oncompleteparams", currentPosition-count);
			iTween.ValueTo(gameObject, ht);
		}
	}

	private void ChangePointToRight(float val)
	{
		substrateTransform.position = new Vector3(val, substrateTransform.position.y, substrateTransform.position.z);
		// Converts x to a slot index, rounding toward the start. For example, x = -650 gives
		// -ceil(-6.5) = 6. CurrentPosition only changes once a full page has been crossed.
		Int32 nPos = -Mathf.CeilToInt(val/currentShift);
		if (nPos >= CurrentPosition + pageSize)
		{
			CurrentPosition = nPos;
			ShowPageIndicators();
			// A released button stops the scroll at this page boundary instead of running to the
			// tween's end.
			if (stopRotate)
			{
				iTween.Stop(this.gameObject);
				MoveComplete(CurrentPosition);
			}
		}
	}

	private void ChangePointToLeft(float val)
	{
		substrateTransform.position = new Vector3(val, substrateTransform.position.y, substrateTransform.position.z);
		// Floor rounds toward the far end when moving left. For example, from 12, x = -550 gives 6
		// and counts as reaching the previous page.
		Int32 nPos = -Mathf.FloorToInt(val/currentShift);
		if (nPos <= CurrentPosition - pageSize)
		{
			CurrentPosition = nPos;
			ShowPageIndicators();
			if (stopRotate)
			{
				iTween.Stop(this.gameObject);
				MoveComplete(CurrentPosition);
			}
		}
	}

	public void StopRotate(Int32 count)
	{
		// Only sets a flag; the running tween ends at the next page boundary crossed by
		// ChangePointToRight/Left.
		if (IsMove) stopRotate = true;
	}

	private void MoveComplete(Int32 targetPos)
	{
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Sounds", "ScrollInventory");
		IsMove = false;
		stopRotate = false;
		// Either the tween's target or the boundary at which StopRotate cut the scroll short.
		currentPosition = targetPos;
		// Removes any drift from the linear tween or the drag so the container sits exactly on a
		// slot.
		SetContainerPrecisePosition();
		MakePixelPerfect();
		UpdateButtons();
		ShowPageIndicators();
		ShowHint();
	}

	public void MakePixelPerfect()
	{
		// Only the visible window is snapped, clipped to the list end.
		for(Int32 i=currentPosition; i<currentPosition + numberOfViewObjects; i++) 
		{
			if (i < InventoryObjectsFrom.Count)
				InventoryObjectsFrom[i].MakePixelPerfect();
		}
	}

	private void ShowHintWithInventoryDeskMoving()
	{
		if (sysToPlayOnMoveObject != null)
		{
			// The effect's z is set just in front of the pre-cutting camera.
			Vector3 pos = new Vector3(sysToPlayOnMoveObject.transform.position.x, sysToPlayOnMoveObject.transform.position.y, InventoryPanel.Instance.InventoryPreCuttingCamera.transform.position.z + 1.0f);
			if (sysToPlayOnMoveObject.GetComponent<InventoryFromPanelObject>().isVisible) RunInventoryHintParticalEffect(sysToPlayOnMoveObject, pos, 0);
			sysToPlayOnMoveObject = null;

			// After the item hint, a second hint (type 1) is played on the "Root/Objects/Item"
			// child of the window named by visibleUncompletedWindow, if it exists.
			String nodale = InventoryPanel.Instance.visibleUncompletedWindow;
			if (!String.IsNullOrEmpty(nodale))
			{
				Window window = GlobalsBridge.Instance.WindowsManager.GetWindow(nodale);
				if (window != null && window.transform.Find("Root/Objects/Item") != null)
				{
					sysToPlayOnMoveObject = window.transform.Find("Root/Objects/Item").gameObject;
					pos = new Vector3(sysToPlayOnMoveObject.transform.position.x, sysToPlayOnMoveObject.transform.position.y, InventoryPanel.Instance.InventoryPreCuttingCamera.transform.position.z + 1.0f);
					RunInventoryHintParticalEffect(sysToPlayOnMoveObject, pos, 1);
					sysToPlayOnMoveObject = null;
					currentEffectFunction = null;
				}
			}
		}
		// Unsubscribes itself, because ShowHint may have attached it to the desk-shown event.
		InventoryPanel.Instance.OnInventoryDeskWasShown -= ShowHintWithInventoryDeskMoving;
	}

	private void ShowNewItemWithInventoryDeskMoving()
	{
		if (sysToPlayOnMoveObject != null)
		{
			Vector3 pos = new Vector3(sysToPlayOnMoveObject.transform.position.x, sysToPlayOnMoveObject.transform.position.y, sysToPlayOnMoveObject.transform.position.z + 1.0f);
			if (sysToPlayOnMoveObject.GetComponent<InventoryFromPanelObject>().isVisible)
			{
				// If the desk starts hiding while the particles play, the effect is cut short.
				InventoryPanel.Instance.OnInventoryDeskHiding += OnInventoryDeskHiding;
				StartCoroutine(NewItemEffect(pos));
			}
			sysToPlayOnMoveObject = null;
			currentEffectFunction = null;
		}
		InventoryPanel.Instance.OnInventoryDeskWasShown -= ShowNewItemWithInventoryDeskMoving;
	}

	private void OnInventoryDeskHiding()
	{
		InventoryPanel.Instance.OnInventoryDeskHiding -= OnInventoryDeskHiding;
		StopCoroutine("NewItemEffect");
		StartCoroutine(DestroyNewItemEffect());
	}

	IEnumerator DestroyNewItemEffect()
	{
		// The null checks cover the effect already having been destroyed by NewItemEffect, or
		// before the one-second fade ends.
		if (effect == null)
			yield break;
		effect.GetComponent<ParticleSystem>().Stop();
		yield return new WaitForSeconds(1.0f);
		if (effect == null)
			yield break;
		UnityEngine.Object.Destroy(effect);
		effect = null;
	}

	IEnumerator NewItemEffect(Vector3 pos)
	{
		// The prefab is loaded from Resources once and cached.
		if (newItemEffectTemplate == null ) newItemEffectTemplate = Resources.Load("Prefabs/Particles/Inventory/InventoryShowNewObject") as GameObject;
		effect = UnityEngine.Object.Instantiate(newItemEffectTemplate, pos, Quaternion.identity) as GameObject;
		effect.transform.parent = transform;
		effect.transform.Translate(0f,0f,-21f);
		ParticleSystem PS = effect.GetComponent<ParticleSystem>();
		PS.Play();
		// Particles play for 4 s, then stop emitting and get 2 s to die out before the object is
		// destroyed.
		yield return new WaitForSeconds(4f);
		// Past this point the hiding handler no longer needs to cut the effect short.
		InventoryPanel.Instance.OnInventoryDeskHiding -= OnInventoryDeskHiding;
		if (effect == null)
			yield break;
		effect.GetComponent<ParticleSystem>().Stop();
		yield return new WaitForSeconds(2f);
		if (effect == null)
			yield break;
		UnityEngine.Object.Destroy(effect);
		effect = null;
	}

	private void ShowHint()
	{
		// If the desk is already shown, the queued effect runs now. Otherwise it is attached to
		// the desk-shown event, and the remove-then-add keeps it from being attached twice.
		if (InventoryPanel.Instance.DeskShowState == InventoryPanel.InventoryDeskShowState.SHOW)
		{
			if (currentEffectFunction != null) currentEffectFunction();
		}
		else
		{
			InventoryPanel.Instance.OnInventoryDeskWasShown -= currentEffectFunction;
			InventoryPanel.Instance.OnInventoryDeskWasShown += currentEffectFunction;
			InventoryPanel.Instance.ShowDesk(false);
		}
	}

	public void RunInventoryHintParticalEffect(GameObject dst, Vector3 position, Int32 current)
	{
		Vector3 half = new Vector3(Settings.curResolution.width/2.0f, Settings.curResolution.height/2.0f, 0.0f);
		Vector2 res = Vector2.zero;
		// The size vector comes from the sprite's renderer bounds, else the box collider, else the
		// first child box collider. It is passed through WorldToScreenPoint and offset by half the
		// resolution; res stays zero if none is found.
		if (dst.GetComponent<tk2dSprite>() != null) res = GameInterfaceManager.Instance.mainInterfaceCamera.WorldToScreenPoint(dst.GetComponent<tk2dSprite>().GetComponent<MeshRenderer>().bounds.size) - half;
		else if (dst.GetComponent<BoxCollider>() != null) res = GameInterfaceManager.Instance.mainInterfaceCamera.WorldToScreenPoint(dst.GetComponent<BoxCollider>().size) - half;
		else if (dst.transform.childCount > 0 && dst.transform.GetComponentInChildren<BoxCollider>() != null) res = GameInterfaceManager.Instance.mainInterfaceCamera.WorldToScreenPoint(dst.transform.GetComponentInChildren<BoxCollider>().size) - half;
		// Type 0 uses the inventory effecter; any other value uses the location effecter.
		if (current == 0) InventoryHintParticleEffecter.CreateEffect(current, dst, position, res);
		else LocationHintParticleEffecter.CreateEffect(current, dst, position, res);
	}

	private void SetContainerPrecisePosition()
	{
		substrateTransform.position = new Vector3(-CurrentPosition*currentShift, substrateTransform.position.y, substrateTransform.position.z);
	}

	public void UpdateVisibleObjects()
	{
		UpdateButtons();
		ShowPageIndicators();
	}

	public void UpdateButtons()
	{
		if (isBlocked)
		{
			DisableButtons();
			return;
		}
		// Right is disabled at or past the last page start. For example, 13 items give 3 pages,
		// and it is disabled from position 12.
		if (CurrentPosition >= PageCount*pageSize - numberOfViewObjects) rightButton.DeactivateButtonSender();
		else rightButton.ActivateButtonSender();

		// Left is enabled only strictly after 0 and no further than the last page start.
		if (CurrentPosition > 0 && CurrentPosition <= PageCount*pageSize - numberOfViewObjects) leftButton.ActivateButtonSender();
		else leftButton.DeactivateButtonSender();
	}

	public void DisableButtons()
	{
		rightButton.DeactivateButtonSender();
		leftButton.DeactivateButtonSender();
	}

	public void ShowNewObject(String sname)
	{
		Int32 pos = GetSubstrateItemPos(sname);
		if (pos == -1) return;
		ShowObject(pos, true, ShowNewItemWithInventoryDeskMoving);
	}

	public void ShowObject(String sname, Boolean showEffect)
	{
		Int32 pos = GetSubstrateItemPos(sname);
		if (pos == -1) return;
		ShowObject(pos, showEffect);
	}

	public void ShowObject(Int32 pos, Boolean showEffect)
	{
		ShowObject(pos, showEffect, ShowHintWithInventoryDeskMoving);
	}

	public void ShowObject(Int32 pos, Boolean showEffect, System.Action effectFunction)
	{
		// Indices past the list end are ignored.
		if (pos < InventoryObjectsFrom.Count)
		{
			// The effect is queued when requested and the item is visible, or when it is the
			// panel's active object.
			if ((showEffect && InventoryObjectsFrom[pos].isVisible) || (showEffect && InventoryPanel.Instance.ActiveObject != null && InventoryObjectsFrom[pos].name == InventoryPanel.Instance.ActiveObject.name))
			{
				sysToPlayOnMoveObject = InventoryObjectsFrom[pos].gameObject;
				currentEffectFunction = effectFunction;
			}
			// Inside the view the hint plays at once. Otherwise the strip scrolls, and
			// MoveComplete plays the hint through ShowHint.
			if (pos >= CurrentPosition && pos < CurrentPosition + numberOfViewObjects)
			{
				if (showEffect) ShowHint();
			}
			else RotateToPosition(pos);
		}
	}

	public void DragSubstrateContainer(float x)
	{
		// Dragging is disabled unless there is more than one page.
		if (PageCount <= 1) return;
		if (deltaX == -1f) deltaX = x;
		float tX = x - deltaX;
		// The pixel delta is converted to world units at the container's depth and divided by the
		// retina scale.
		float stX = CMHelper.returnUnitsFromPixelsInDepth(GameInterfaceManager.Instance.mainInterfaceCamera, tX, substrateTransform.position.z) / Platformer.CurRetinaScale;
		if (substrateTransform.position.x + stX >= 0)
		{
			// Rubber band past the first page: resistance grows with overshoot. With 6 slots of
			// 100 the divisor is 200, so at x = 100 the step is halved and at x = 200 it drops to
			// zero.
			float delitel = (numberOfViewObjects/2f-1f)*currentShift;
			float coef = 1 - (substrateTransform.position.x)/delitel;
			stX *= coef;
		}
		// Same resistance past the start of the last page, mirrored.
		if (substrateTransform.position.x + stX <= -(PageCount*pageSize - numberOfViewObjects)*currentShift)
		{
			float delitel = -(numberOfViewObjects/2f-1f)*currentShift;
			float coef = 1 - (substrateTransform.position.x + (PageCount*pageSize - numberOfViewObjects)*currentShift)/delitel;
			stX *= coef;
		}
		substrateTransform.Translate(stX ,0 , 0);
		deltaX = x;
		// Start time and x are recorded only on the first sample of a drag, and are used for flick
		// detection.
		if (dragStartTime == 0.0f) { dragStartTime = Time.realtimeSinceStartup; dragStartX = x;}
	}

	public void DragFinished()
	{
		float stX = substrateTransform.position.x;
		// Converts the container x into a fractional slot index.
		float destinationPos = -stX/currentShift;

		Int32 pageNumber = Mathf.FloorToInt(destinationPos/pageSize);
		// A short drag counts as a flick. Movement beyond the threshold to the right goes one page
		// back from CurrentPage, and to the left one page forward.
		if (Time.realtimeSinceStartup - dragStartTime < flickrTime)
		{
			if (deltaX - dragStartX > flickrDistanceTreshold && pageNumber > 0) pageNumber = CurrentPage - 1;
			if (deltaX - dragStartX < -flickrDistanceTreshold && pageNumber < PageCount - 1) pageNumber = CurrentPage + 1;
		}
		else {
			// A slow drag snaps to the nearer page. For example, with pageSize 6, 9.5 slots is 3.5
			// into page 1, which is more than 6/2 = 3, so it goes to page 2 if that page exists.
			if (destinationPos - pageNumber*pageSize > pageSize/2 && pageNumber + 1 < PageCount)
				pageNumber++;
		}
		// Position is set to where the container actually sits, so RotateToPosition's relative
		// count starts from there.
		currentPosition = Mathf.CeilToInt(destinationPos);
		RotateToPosition(pageNumber*pageSize);
		dragStartTime = 0.0f;
		deltaX = -1;
	}

	private void OnDrag(GameObject sender)
	{
		// Drags are ignored while the cursor is an InventoryCursor.
		if (GlobalsBridge.Instance.CursorManager.CurrentCursor is InventoryCursor) return;
		// The tooltip is removed only on the first event of a drag.
		if (!isDragging) ToolTip.Instance.RemoveToolTip();
		float mX = GlobalsBridge.Instance.InputManager.GetMousePosition(sender).x;
		DragSubstrateContainer(mX);
		isDragging = true;
	}

	private void OnUpOutside(GameObject sender)
	{
		if (isDragging)
		{
			DragFinished();
			isDragging = false;
		}
	}
}
