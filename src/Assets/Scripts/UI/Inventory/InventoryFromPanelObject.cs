/*
 * A Unity component for one inventory slot. The static helpers load a template prefab and a
 * selection-particle prefab from Resources once. CreateFromInventoryInfo clones the template, Init
 * binds the child sprites, and ConnectMouseEvent subscribes to DeviceInput, which Init must have
 * found first. HideItem and ShowItem fade the slot out and in. Pointer events tell three cases
 * apart: a short hold on a completed item picks it up as the inventory cursor, a drag past 20
 * units scrolls the panel slider, and a tap either activates the item or opens its window. Select
 * lifts a detached dummy copy with particles, and its callbacks reshow the slot or drop the dummy.
 */
using System;
using System.Collections;
using UnityEngine;

public class InventoryFromPanelObject : MonoBehaviour, IToolTip
{
 public delegate void OnItemWasHiddenDelegate(InventoryFromPanelObject sender);
 /// <summary>
 /// Raised by OnWasHidden when HideItem's fade completes, so only for a slot that was visible when
 /// hidden.
 /// </summary>
 public event OnItemWasHiddenDelegate OnItemWasHidden;
 /// <summary>
 /// Null until LoadInventoryTemplateObject has loaded the template, since both prefabs are loaded
 /// together.
 /// </summary>
 public static GameObject SelectionParticles;
 /// <summary>
 /// Taken from the Picture child in Init; ConnectMouseEvent and DisconnectMouseEvent dereference
 /// it, so they need Init first.
 /// </summary>
 protected DeviceInput DevInput;

 protected tk2dSprite sprite;
 protected tk2dSprite bubble;
 protected tk2dSprite gear;
 protected tk2dTextMesh number;

 protected InventoryPanel.InternalInventoryInfo info;
 public InventoryPanel.InternalInventoryInfo Info
 {
  get {
   return info;
  }
  set {
   info = value;
  }
 }
 /// <summary>
 /// Cached by OnUp for uncompleted items and reused on later taps instead of being looked up or
 /// instantiated again.
 /// </summary>
 protected Window itemWindow;


 /// <summary>
 /// HideItemCo and ShowItemCo check this flag to skip fades toward a state the slot is already in.
 /// </summary>
 [NonSerialized]
 public bool isVisible;

 /// <summary>
 /// Guards Select and Deselect so each acts only on a real change of state.
 /// </summary>
 [NonSerialized]
 public bool isSelected;

	/// <summary>
	/// Appended to info.name to pick the slot's sprite, e.g. "key" becomes "key_small";
	/// GetItemSprite uses the bare name.
	/// </summary>
	public string tailName = "_small";
	
 public static GameObject InventoryTemplateObject;

 public static float increaseFactor = 1.2f;

 /// <summary>
 /// The load is skipped once the template is set; if the template load returns null, both loads are
 /// retried on the next call.
 /// </summary>
 public static void LoadInventoryTemplateObject()
 {
  if (InventoryTemplateObject == null)
  {    
   InventoryTemplateObject = Resources.Load("Prefabs/Inventory/InventoryObject") as GameObject;
   SelectionParticles = Resources.Load("Prefabs/Particles/Inventory/InventoryObjectSelection") as GameObject;
  } 
 }

 /// <summary>
 /// Reads the named sprite's definition from the template's Picture collection and scales
 /// boundsData[0] (centre) and boundsData[1] (size) by the Picture's scale. For example, centre
 /// (2,4,0) with scale (0.5,0.5,1) gives (1,2,0). Unit bounds come back when Picture or its sprite
 /// is missing.
 /// </summary>
 public static Bounds GetBoundsForItemSprite(InventoryPanel.InventoryInfo invInfo)
 {
  LoadInventoryTemplateObject();
  Transform childTransform = InventoryTemplateObject.transform.FindChild("Picture");
  if (childTransform != null)
  {
   tk2dSprite childSprite = childTransform.gameObject.Sprite();
   if (childSprite != null)
   {
    tk2dSpriteDefinition spriteDefinition = childSprite.Collection.GetSpriteDefinition(invInfo.name);
    return new Bounds(new Vector3(spriteDefinition.boundsData[0].x * childSprite.scale.x,spriteDefinition.boundsData[0].y * childSprite.scale.y, spriteDefinition.boundsData[0].z * childSprite.scale.z), new Vector3(spriteDefinition.boundsData[1].x * childSprite.scale.x,spriteDefinition.boundsData[1].y * childSprite.scale.y, spriteDefinition.boundsData[1].z * childSprite.scale.z));
   }
  }
  return new Bounds(Vector3.one, Vector3.one);
 }

 /// <summary>
 /// Clones only the Picture child, not the whole template, and selects the sprite by invInfo.name
 /// without tailName; the caller owns the returned clone. Returns null when Picture or its sprite
 /// is absent.
 /// </summary>
 public static GameObject GetItemSprite(InventoryPanel.InventoryInfo invInfo)
 {
  LoadInventoryTemplateObject();
  Transform childTransform = InventoryTemplateObject.transform.FindChild("Picture"); 
  if (childTransform != null)
  {
   tk2dSprite childSprite = childTransform.gameObject.Sprite();
   if (childSprite != null)
   {
    GameObject result = Instantiate((childTransform.gameObject)) as GameObject;
    result.Sprite().spriteId = childSprite.GetSpriteIdByName(invInfo.name);
    return result;
   }
  }
  return null;
 }

 /// <summary>
 /// Returns null when the template prefab could not be loaded. Init runs before ConnectMouseEvent
 /// because DevInput is assigned in Init.
 /// </summary>
 public static InventoryFromPanelObject CreateFromInventoryInfo(InventoryPanel.InternalInventoryInfo info, bool visible)
 {
  LoadInventoryTemplateObject();
  if (InventoryTemplateObject != null)
  {
   GameObject inventoryObject = (GameObject)Instantiate(InventoryTemplateObject);
   InventoryFromPanelObject invObject = inventoryObject.GetComponent<InventoryFromPanelObject>();
   invObject.Init(info, visible);
   invObject.ConnectMouseEvent();

   return invObject;
  }
  return null;
 }

 public void Init(InventoryPanel.InternalInventoryInfo info, bool visible)
 {
  // The child names are fixed: Picture, Bubble, Bubble/Number and Gear. A missing child makes
  // GetComponent fail on null.
  this.sprite = gameObject.transform.FindChild("Picture").GetComponent<tk2dSprite>();
  this.bubble = gameObject.transform.FindChild("Bubble").GetComponent<tk2dSprite>();
  this.number = this.bubble.transform.FindChild("Number").GetComponent<tk2dTextMesh>();
  this.gear = gameObject.transform.FindChild("Gear").GetComponent<tk2dSprite>();

  sprite.SwitchCollectionAndSprite(sprite.Collection, sprite.GetSpriteIdByName(info.name + tailName));

  sprite.viewCamera = GameInterfaceManager.Instance.mainInterfaceCamera;
  bubble.viewCamera = GameInterfaceManager.Instance.mainInterfaceCamera;
  number.viewCamera = GameInterfaceManager.Instance.mainInterfaceCamera;
  gear.viewCamera = GameInterfaceManager.Instance.mainInterfaceCamera;
  
  // Starts hidden; SetNumber turns it on only when the count or the needed amount exceeds one.
  bubble.gameObject.SetActive(false);

  DevInput = sprite.gameObject.GetComponent<DeviceInput>();

  SetInfo(info);

  this.isVisible = visible;
  if (this.isVisible)
  {
   SetNumber(info.count, info.info.neededCount);
   sprite.collider.enabled = true;
   // Amounts to "completed or no modifiers". The gear is made transparent then, so it keeps its
   // prefab colour only for an uncompleted item with modifiers.
   if (info.info.completed || (!info.info.completed && info.info.modifierCount ==  0))
   {
    this.gear.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
   }
  }
  else
  {
   // A hidden slot gets a transparent picture, a zero count (which deactivates picture and
   // bubble), no collider and a transparent gear.
   sprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
   SetNumber(0, info.info.neededCount);
   sprite.collider.enabled = false;
   this.gear.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
  }
 }

 public void HideItem()
 { 
  // The collider is switched off even when already hidden, so the slot ignores input from this
  // point.
  sprite.collider.enabled = false; 
  if (isVisible)
	{
	  // Fades the whole object's alpha over half of dissapearTime, then sends OnWasHidden by name.
	  iTween.ColorTo(gameObject, iTween.Hash("a", 0.0f, "time", InventoryToPanelObject.dissapearTime / 2.0f, "oncomplete", "OnWasHidden")); 
	}
  isVisible = false; 
 }

	/// <summary>
	/// Called by iTween through its string callback, so renaming it breaks the hidden event.
	/// </summary>
	private void OnWasHidden() 
	{
		if (OnItemWasHidden != null)
			OnItemWasHidden(this);
	}

	public void ShowItem()
 {
  StartCoroutine(ShowItemCo());
 }

 public IEnumerator ShowItemCo()
 {
  // Stops this object's tweens, children included, so an unfinished hide fade cannot finish after
  // the show. The coroutine then waits to the end of the frame.
  iTween.Stop(gameObject, true);
  yield return new WaitForEndOfFrame();
  // The count is refreshed even when the slot is already visible.
  SetNumber(info.count, info.info.neededCount);
  if (!isVisible)
  {
   sprite.color = Color.white; 
   iTween.ColorTo(bubble.gameObject, iTween.Hash("a", 1.0f, "time", InventoryToPanelObject.dissapearTime / 2.0f));
   // Stricter than Init: the gear fades in only when a modifier object name is also set.
   if (!info.info.completed && !string.IsNullOrEmpty(info.info.modifierObjectName) && info.info.modifierCount != 0)
   {
    iTween.ColorTo(gear.gameObject, iTween.Hash("a", 1.0f, "time", InventoryToPanelObject.dissapearTime / 2.0f));    
   }
   sprite.collider.enabled = true;    
  }
  // During the UsePliers tutorial phase, the arrow fades in and the panel's auto-hide is cancelled
  // so the slot stays on screen.
  if (StrategyVampiresTutorial.IsTutorialActive() &&
   StrategyVampiresTutorial.GetCurrentPhase() == TutorialMessage.Phases.UsePliers)
  {
   GameObject tutorialArrow = GameObject.Find("ArrowInv");
   if (tutorialArrow != null)
   {
    iTween.ColorTo(tutorialArrow, Color.white, 0.5f); 
   }
   InventoryPanel.Instance.CancelAutoHide();
  }
  isVisible = true;   
 }

 public void SetInfo(InventoryPanel.InternalInventoryInfo info)
 {
  this.info = info;
 }

 /// <summary>
 /// Swaps the info and the sprite only; the count and the gear are not refreshed.
 /// </summary>
 public void SetPicture(InventoryPanel.InternalInventoryInfo info)
 {
  SetInfo(info);
  sprite.SwitchCollectionAndSprite(sprite.Collection, sprite.GetSpriteIdByName(info.name + tailName));
 }

 /// <summary>
 /// Examples: (3,5) shows "3/5"; (2,1) shows "2"; (1,3) shows "1/3"; (1,1) hides the bubble; 0
 /// deactivates picture and bubble.
 /// </summary>
 public void SetNumber(int Number, int Needed)
 {
  // On an inactive slot the call does nothing, so counts show up only when ShowItemCo calls again
  // after activation.
  if (!gameObject.activeInHierarchy)
  {
   return;
  }
  if (Number > 0)
  {
   sprite.gameObject.SetActive(true);
   // Undoes any enlargement left by ScaleUp.
   sprite.gameObject.transform.localScale = Vector3.one;
   if (Number > 1 || Needed > 1)
   {
    bubble.gameObject.SetActive(true);
    number.text = Number.ToString();
    if (Needed > 1)
    {
     number.text += "/" + Needed.ToString();  
    }
    // maxChars is sized to the string before Commit rebuilds the mesh, so no character is cut off.
    number.maxChars = number.text.Length;
    number.Commit();    
   }
   else
   {
    bubble.gameObject.SetActive(false);
   }
  }
  else
  {
	  sprite.gameObject.SetActive(false);
	  bubble.gameObject.SetActive(false);
  }
 }

 private Vector3 spritePos, bubblePos, gearPos;

 /// <summary>
 /// Snapshots the child positions after a pixel-perfect pass. Calling MakePixelPerfect before any
 /// capture reverts every child to the zero vector.
 /// </summary>
 public void CapturePositions()
 {
  InternalMakePixelPerfect();

  spritePos = sprite.transform.localPosition;
  bubblePos = bubble.transform.localPosition;
  gearPos = gear.transform.localPosition;
 }

 public void RevertPositions()
 {
  sprite.transform.localPosition = spritePos;
  bubble.transform.localPosition = bubblePos;
  gear.transform.localPosition = gearPos;
 }

 public void MakePixelPerfect()
 {
  // Restores the captured layout before re-snapping, so each pass starts from the same positions.
  RevertPositions();
  InternalMakePixelPerfect();
 }

 private void InternalMakePixelPerfect()
 {
  sprite.MakePixelPerfect();
  bubble.MakePixelPerfect();
  // Re-centres the number on the bubble in x and y and keeps its depth.
  number.transform.localPosition = new Vector3(0.0f, 0.0f, number.transform.localPosition.z);
  number.MakePixelPerfect();
  gear.MakePixelPerfect();
 }

 /// <summary>
 /// Each call adds another subscription, so calling it twice runs every handler twice until
 /// DisconnectMouseEvent is called as often.
 /// </summary>
 public void ConnectMouseEvent()
 {
  DevInput.OnDown += OnDown;
  DevInput.OnUp += OnUp;
  DevInput.OnHold += OnHold;
  DevInput.OnDrag += OnDrag;
  DevInput.OnUpOutside += OnUpOutside;
 }

 public void DisconnectMouseEvent()
 {
  DevInput.OnDown -= OnDown;
  DevInput.OnUp -= OnUp;
  DevInput.OnHold -= OnHold;
  DevInput.OnDrag -= OnDrag;
  DevInput.OnUpOutside -= OnUpOutside;
 }

 /// <summary>
 /// Acts only when the cursor is enabled, switching to "Inventory" succeeds and the result is an
 /// InventoryCursor. The cursor is then bound to the sender's finger, given the activated info and
 /// this slot's sprite id, the desk is hidden and the change event is raised.
 /// </summary>
 private void SetCursor(GameObject sender)
 {    
  CursorManager cursorManager = GlobalsBridge.Instance.CursorManager;
  if (cursorManager.IsCursorEnabled)
  {
   if (cursorManager.SetCursor("Inventory"))
   {
    if (cursorManager.CurrentCursor != null)
    {
     InventoryCursor cursor = cursorManager.CurrentCursor as InventoryCursor;
     if (cursor != null)
     {
		 if (StrategyVampiresTutorial.IsTutorialActive()) 
		 {
			GameObject tutorialArrow = GameObject.Find("ArrowInv");
			 if (tutorialArrow != null) 
			 {
				iTween.ColorTo(tutorialArrow, new Color(1f, 1f, 1f, 0.0f), 0.5f);
			 }
		 }
		 cursor.fingerID = GlobalsBridge.Instance.InputManager.GetObjectFingerID(sender);
      cursor.inventoryInfo = InventoryPanel.Instance.ActivateAllObjectFromPanel(Info.name);
      InventoryPanel.Instance.HideDesk(false);
      tk2dSprite s = cursor.activeObject.GetComponent<tk2dSprite>();
      s.spriteId = sprite.spriteId;
      cursorManager.RaiseOnCursorChangedActiveObjectEnable(Info);
     }
    }
   }
  }
 }

 /// <summary>
 /// Clears the hold timer and ends a slider drag if one was running.
 /// </summary>
 private void OnUpOutside(GameObject sender)
 {
  dragStartTime = 0.0f;
  if (isDragging)
  {
   InventoryPanel.Instance.Slider.DragFinished();
   isDragging = false;
  }
 }

 private void OnUp(GameObject sender)
 {
  // A release that ends a drag only finishes the drag and is not treated as a tap.
  if (isDragging)
  {
   OnUpOutside(sender);
   return;
  }
  if (info.info.completed)
  {   
   InventoryPanel.InternalInventoryInfo prevObject = InventoryPanel.Instance.ActiveObject;
   InventoryPanel.Instance.DisActivateCurrentObject();
   // Tapping the item that is already active only deactivates it; tapping any other item activates
   // this one instead.
   if (prevObject == null || (prevObject != null && prevObject.name != info.name))
   {
    InventoryPanel.Instance.ActivateAllObjectFromPanel(info.name, false);
    InventoryPanel.Instance.HideDesk(false);
   }
  }
  else
  {
   if (itemWindow == null)
   {   
    GameObject itemWindowObject = null;    
    if (GlobalsBridge.Instance.WindowsManager.GetWindow(info.name) != null)
    {
     itemWindowObject = GlobalsBridge.Instance.WindowsManager.GetWindow(info.name).gameObject;
    }
    if (itemWindowObject == null)
    {
     // Falls back to the prefab at Prefabs/Inventory/ItemsWindows/ followed by the item name.
     itemWindowObject = (GameObject)Instantiate(Resources.Load("Prefabs/Inventory/ItemsWindows/" + info.name));
    }
    if (itemWindowObject != null)
    {
     // Removing "(Clone)" makes the object's name equal info.name.
     itemWindowObject.name = itemWindowObject.name.Replace("(Clone)", string.Empty);
     itemWindow = itemWindowObject.GetComponent<Window>();
     Transform itemTransform = itemWindowObject.transform.Find("Root/Objects/Item"); 
     if (itemTransform != null)
     {
      GameObject item = itemTransform.gameObject;
      ObjectPassType objectPassType = item.GetComponent<ObjectPassType>();
      if (objectPassType != null)
      {
       // Tells the window's item which modifier object it works with.
       item.GetComponent<ObjectPassType>().worksWithObject = info.info.modifierObjectName;
      }
     }     
    }
   }    
   if (itemWindow != null)
   {
    // Opens only when the window is hidden and no uncompleted-item window is open; auto-hide is
    // cancelled once the popup removal time has passed.
    if (!itemWindow.visible && !InventoryPanel.Instance.isUncompletedWindowVisible)
    {
     GlobalsBridge.Instance.WindowsManager.ShowWindowDelayed(itemWindow, gameObject);
     InventoryPanel.Instance.Invoke("CancelAutoHide", WindowAppearance.currentPopupRemovingTime);
    }
   }
  }
 }

 private void OnDown(GameObject sender)
 {
  ToolTip.Instance.RemoveToolTip();
  // Records the press position as the origin for OnDrag's 20-unit threshold.
  this.downPos = GlobalsBridge.Instance.InputManager.GetMousePosition(sender);
 }

 private Vector2 downPos;

 /// <summary>
 /// Zero means no hold is being timed; OnHold stamps it on its first call.
 /// </summary>
 private float dragStartTime = 0f;
 private bool isDragging = false;

 private void OnHold(GameObject sender)
 {
  if (isDragging)
  {
   return;
  }
  // Only visible, completed items can be picked up by holding.
  if (isVisible && info.info.completed)
  {
   if (dragStartTime == 0.0f)
   {
    dragStartTime = Time.realtimeSinceStartup;
    ScaleUp();
   }
   // With a stamp at 10.00 s real time, a call at 10.05 does nothing and a call at 10.12 picks the
   // item up; realtimeSinceStartup ignores timeScale.
   if (Time.realtimeSinceStartup - dragStartTime >= 0.1f)
   {
    dragStartTime = 0.0f;
    ScaleDown();
    SetCursor(sender);
   }
  }
 }

 private void OnDrag(GameObject sender)
 {
  // No scrolling while an item is held as the cursor.
  if (GlobalsBridge.Instance.CursorManager.CurrentCursor is InventoryCursor)
  {
   return;
  }
  if (!isDragging)
  {
   Vector2 mousePos = GlobalsBridge.Instance.InputManager.GetMousePosition(sender);
   // From (100,50), moving to (112,66) is exactly 20 and starts the drag; moving to (110,60),
   // about 14.1, is ignored.
   if ((mousePos - downPos).magnitude < 20.0f)
   {
    return;
   }
   ToolTip.Instance.RemoveToolTip();   
   ScaleDown();
  } 
  // Once dragging, every event cancels the hold timer and sends the pointer x to the slider.
  dragStartTime = 0.0f;
  float pos = GlobalsBridge.Instance.InputManager.GetMousePosition(sender).x;
  InventoryPanel.Instance.Slider.DragSubstrateContainer(pos);
  isDragging = true;
 }

 public string GetToolTipName()
 {
   return Info.info.GetToolTipName();
 }

 public void Select()
 {
  // Repeated calls do nothing until Deselect clears the flag.
  if (isSelected)
  {
   return;
  }
  isSelected = true;
  dragStartTime = 0.0f;
  isDragging = false;
  HideItem();
	
	if (StrategyVampiresTutorial.IsTutorialActive()) 
	{
		GameObject tutorialArrow = GameObject.Find("ArrowInv");
		if (tutorialArrow != null) 
		{
			iTween.ColorTo(tutorialArrow, new Color(1f, 1f, 1f, 0.0f), 0.5f);
		}
	}
  // A dummy left over from an earlier selection that neither came back nor was dragged away is
  // reused.
  if (dummy == null)
  {
   dummy = new GameObject(this.name);
   
   tk2dSprite dummySprite = dummy.AddComponent<tk2dSprite>();
   dummySprite.viewCamera = sprite.viewCamera;
   dummySprite.SwitchCollectionAndSprite(sprite.Collection, sprite.spriteId);
   dummy.transform.parent = GameInterfaceManager.Instance.GetObjectsOfState(GameInterfaceManager.InterfaceState.Inventory).objectsGroup.transform;
   Vector3 pos = InventoryPanel.Instance.Slider.GetPreMountPlace(info.info);
   // Placed at the slider's pre-mount place, at the panel's z minus 3.
   dummy.transform.position = new Vector3(pos.x,pos.y, InventoryPanel.Instance.transform.position.z - 3);
   dummy.layer = this.gameObject.layer;
   dummySprite.MakePixelPerfect();

   InventoryToPanelObjectLite coop = dummy.AddComponent<InventoryToPanelObjectLite>();
   coop.info = info;
   coop.ObjectStartMoving += OnSelectedObjectStartReturning;
   coop.ObjectWasInstalled += OnSelectedWasReturned;
   coop.ObjectWasDragged += OnSelectedWasDragged;
   // Kept off until OnSelectedWasMoved, so the dummy cannot be touched while it is still moving.
   dummy.collider.enabled = false;

   // Moves the dummy to 90% of its local y over one second, then sends OnSelectedWasMoved to this
   // slot.
   iTween.MoveTo(dummy, iTween.Hash("y", dummy.transform.localPosition.y * 0.9f, "islocal", true, 
                                   "time", 1.0f, "easetype", iTween.EaseType.easeInOutExpo, 
                                    "oncompletetarget", this.gameObject, "oncomplete", "OnSelectedWasMoved"));                              
  }
  
  // One particle object per slot, reused across selections and re-parented under the current
  // dummy.
  if (selection == null)
  {
   selection = (GameObject)Instantiate(SelectionParticles) as GameObject;
  }
  selection.transform.parent = dummy.transform;
  selection.transform.localPosition = new Vector3(0.0f, 0.0f, 5.0f);
  selection.GetComponent<ParticleSystem>().Play();
 }

 /// <summary>
 /// The dummy is handed off: its particles stop and detach, and the slot drops the reference so the
 /// next Select builds a new one.
 /// </summary>
 private void OnSelectedWasDragged(InventoryToPanelObjectLite sender)
 {
  sender.ObjectWasDragged -= OnSelectedWasDragged;
  if (selection != null)
  {
   selection.GetComponent<ParticleSystem>().Stop();
   selection.transform.parent = null;
  }
  dummy = null; 
 }

 /// <summary>
 /// iTween callback by name; it enables input on the dummy, shows its tooltip and raises the cursor
 /// event.
 /// </summary>
 private void OnSelectedWasMoved()
 {  
  dummy.Sprite().MakePixelPerfect();
  
  dummy.collider.enabled = true; 
  ToolTip.Instance.MakeToolTip(GetToolTipName(), dummy);
  ToolTip.Instance.PositionTooltip(dummy.transform.position, dummy.Sprite().GetUntrimmedBounds());
  GlobalsBridge.Instance.CursorManager.RaiseOnCursorChangedActiveObjectEnable(Info);
 }

 private void OnSelectedObjectStartReturning(InventoryToPanelObjectLite sender)
 {
  // Unsubscribes itself so the handler runs once per dummy.
  sender.ObjectStartMoving -= OnSelectedObjectStartReturning;
  ToolTip.Instance.RemoveToolTip();
  if (selection != null)
  {
   selection.GetComponent<ParticleSystem>().Stop();
   selection.transform.parent = null;
  }
 }

 /// <summary>
 /// The dummy has come back: the slot is shown again and the reference cleared.
 /// </summary>
 private void OnSelectedWasReturned(InventoryToPanelObjectLite sender)
 {
  sender.ObjectWasInstalled -= OnSelectedWasReturned;
  ShowItem(); 
  dragStartTime = 0.0f;
  dummy = null;  
 }

 private GameObject selection;
 private GameObject dummy;

 public void Deselect()
 {
  Deselect(false);
 }

 /// <summary>
 /// Without removeItem the dummy is asked to return, which later triggers the returning and
 /// returned callbacks. With removeItem its particles are detached and it fades out, and iTween
 /// destroys it.
 /// </summary>
 public void Deselect(bool removeItem)
 {
  if (!isSelected)
  {
   return;
  }
  isSelected = false;
  if (dummy != null)
  {
   ToolTip.Instance.RemoveToolTip();
   // Stops the dummy's drop tween, so OnSelectedWasMoved is not sent.
   iTween.Stop(dummy);
   if (!removeItem)
   {
    dummy.GetComponent<InventoryToPanelObjectLite>().ReturnToInventory();
   }
   else
   {
    if (selection != null)
    {
     selection.GetComponent<ParticleSystem>().Stop();
     selection.transform.parent = null;
    } 
    iTween.ColorTo(dummy, iTween.Hash("a", 0.0f, "time", 0.5f, "oncompletedestroy", true));
   }     
  }
 }

 /// <summary>
 /// With increaseFactor 1.2, the picture grows by 20% as hold feedback; ScaleDown and SetNumber
 /// restore it.
 /// </summary>
 private void ScaleUp()
 { 
  sprite.gameObject.transform.localScale = Vector3.one * increaseFactor;
 }

 private void ScaleDown()
 { 
  sprite.gameObject.transform.localScale = Vector3.one;
 }
}
