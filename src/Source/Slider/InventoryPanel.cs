/*
 * Keeps the current player's inventory counts and shows them as items on the InventorySlider, on a
 * desk that slides up and down. Counts live in InventoryObjects and definitions in InventoryDB.
 * InitData fills both from the player's save, so count changes made here land in the save data.
 * Taking an item moves part of its count into activeObject. Deactivating, hiding, using or
 * recovering it later moves that count back, hides it or removes the entry, and also restores
 * portal colliders and drops touch handlers. Desk movement runs through iTween coroutines and an
 * Invoke-based auto-hide timer, with DeskShowState guarding against starting a move that is
 * already under way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cheat names from GetNames are routed by the cheat system to CheatSolvedGame.
/// </summary>
public class InventoryPanel : MonoBehaviour, ICheats
{
    /// <summary>
    /// Visual list of items. Every count change here is mirrored onto it through GetSubstrateItem,
    /// AddNewSubstrateItem and RemoveSubstrateItem.
    /// </summary>
    public InventorySlider Slider;
    /// <summary>
    /// Both positions start equal at zero. OnEnableInterface treats "equal" as "not yet measured"
    /// and computes them once.
    /// </summary>
    protected Vector3 ShowPosition = Vector3.zero;
    protected Vector3 HidePosition = Vector3.zero;
    /// <summary>
    /// Screen-space points of the panel's upper and lower areas, measured once when both are still
    /// zero. CurrentPanelPositionInPix picks between them.
    /// </summary>
    public Vector3 TopPanelPositionInPix = Vector3.zero;
    public Vector3 BottomPanelPositionInPix = Vector3.zero;
    /// <summary>
    /// Set in Awake, so the most recently awakened panel wins. It is null before any panel has
    /// awoken.
    /// </summary>
    public static InventoryPanel instance = null;
    /// <summary>
    /// The object currently held by the player. Its count has already been subtracted from the
    /// matching InventoryObjects entry until it is returned or used.
    /// </summary>
    protected InventoryPanel.InternalInventoryInfo activeObject;
    /// <summary>
    /// An object taken off the active slot by HideCurrentObject. Its count stays out of the entry
    /// until ShowCurrentHiddenObject adds it back.
    /// </summary>
    protected InventoryPanel.InternalInventoryInfo hiddenObject;
    /// <summary>
    /// Refers to the same object as activeObject at activation time. RecoverObject adds it back to
    /// the panel.
    /// </summary>
    protected InventoryPanel.InternalInventoryInfo activeObjectBackup;
    /// <summary>
    /// Item definitions keyed by name. AddToPanel(InventoryInfo) reads this to build new entries.
    /// </summary>
    protected Dictionary<string, InventoryPanel.InventoryInfo> _InventoryDB;
    /// <summary>
    /// Counts per item name. Entries are added and removed as items come and go. The desk's visuals
    /// are rebuilt from these values.
    /// </summary>
    protected Dictionary<string, InventoryPanel.InternalInventoryInfo> _InventoryObjects;
    public GameObject substrateVisual;
    protected GameObject cross;
    public GameObject InventoryTapButton;
    /// <summary>
    /// Starts as NONE, the first enum value, until the first show or hide sets it.
    /// </summary>
    protected InventoryPanel.InventoryDeskShowState deskShowState;
    public GameObject UpArrow;
    public GameObject DownArrow;
    public Camera InventoryCuttingCamera;
    public Camera InventoryPreCuttingCamera;
    public Camera InventoryPostCuttingCamera;
    [NonSerialized]
    public string newItemToShow = string.Empty;
    /// <summary>
    /// Portal colliders switched off while an object is held. They are re-enabled when the object
    /// is dropped, hidden or used.
    /// </summary>
    private List<UnityEngine.Collider> disabledPortals;
    /// <summary>
    /// Non-null while a ScrollSliderRoutine is pending. This folds many UpdateSliderDelayed calls
    /// in one frame into a single slider refresh.
    /// </summary>
    private Coroutine scroll;
    /// <summary>
    /// Default auto-hide delay in seconds, used after touches and level loads.
    /// </summary>
    protected float waitTimeForDown = 3f;
    /// <summary>
    /// iTween components driving the current slide. A new show or hide destroys them so two slides
    /// never fight over the panel.
    /// </summary>
    private List<iTween> MoveTweens = new List<iTween>();

    /// <summary>
    /// Raised when a show slide completes, before DeskShowState becomes SHOW.
    /// </summary>
    public event System.Action OnInventoryDeskWasShown;

    public event System.Action OnInventoryDeskHidden;

    /// <summary>
    /// Raised when a hide slide starts, after DeskShowState becomes MOVE_TO_HIDE.
    /// </summary>
    public event System.Action OnInventoryDeskHiding;

    public event System.Action OnInventoryDeskShowing;

    /// <summary>
    /// Loads the dictionaries lazily if the panel exists but InitData has not run yet. This lets
    /// callers use the inventory before the interface is enabled.
    /// </summary>
    public static InventoryPanel Instance
    {
        get
        {
            if (InventoryPanel.instance != null && InventoryPanel.instance.InventoryObjects == null)
                InventoryPanel.instance.InitData();
            return InventoryPanel.instance;
        }
    }

    public InventoryPanel.InternalInventoryInfo ActiveObject
    {
        get
        {
            return this.activeObject;
        }
    }

    public InventoryPanel.InternalInventoryInfo HiddenObject
    {
        get
        {
            return this.hiddenObject;
        }
    }

    public Dictionary<string, InventoryPanel.InventoryInfo> InventoryDB
    {
        get
        {
            return this._InventoryDB;
        }
        set
        {
            this._InventoryDB = value;
        }
    }

    public Dictionary<string, InventoryPanel.InternalInventoryInfo> InventoryObjects
    {
        get
        {
            return this._InventoryObjects;
        }
        set
        {
            this._InventoryObjects = value;
        }
    }

    /// <summary>
    /// True when any open popup window contains a WindowClosingSignaller. While this is true, the
    /// timed auto-hide leaves the desk up.
    /// </summary>
    public bool isUncompletedWindowVisible
    {
        get
        {
            for (int index = 0; index < GlobalsBridge.Instance.WindowsManager.currentPopupWindow.Count; ++index)
            {
                if (GlobalsBridge.Instance.WindowsManager.currentPopupWindow[index].GetComponentInChildren<WindowClosingSignaller>() != null)
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Name of the first popup that contains a WindowClosingSignaller, or an empty string.
    /// FindUncompletedItems compares it with item names.
    /// </summary>
    public string visibleUncompletedWindow
    {
        get
        {
            for (int index = 0; index < GlobalsBridge.Instance.WindowsManager.currentPopupWindow.Count; ++index)
            {
                if (GlobalsBridge.Instance.WindowsManager.currentPopupWindow[index].GetComponentInChildren<WindowClosingSignaller>() != null)
                    return GlobalsBridge.Instance.WindowsManager.currentPopupWindow[index].name;
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Returns the bottom point only in HIDE. Every other state, including NONE and both moving
    /// states, yields the top point.
    /// </summary>
    public Vector3 CurrentPanelPositionInPix
    {
        get
        {
            return InventoryPanel.Instance.DeskShowState == InventoryPanel.InventoryDeskShowState.HIDE ? this.BottomPanelPositionInPix : this.TopPanelPositionInPix;
        }
    }

    public InventoryPanel.InventoryDeskShowState DeskShowState
    {
        get
        {
            return this.deskShowState;
        }
        set
        {
            this.deskShowState = value;
        }
    }

    public float WaitTimeForDown
    {
        get
        {
            return this.waitTimeForDown;
        }
    }

    private void Awake()
    {
        // Registers the tap button so a click on it toggles the desk through OnTapFromTouch.
        InventoryPanel.instance = this;
        this.InventoryTapButton.GetComponent<SpriteButton>().OnButtonClicked += new AButton.OnButtonClickedDelegate(this.OnTapFromTouch);
    }

    /// <summary>
    /// Takes references, not copies, to the save's dictionaries, so every count edit here changes
    /// the save directly.
    /// </summary>
    private void InitData()
    {
        this.InventoryObjects = GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.InventoryObjects;
        this.InventoryDB = GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.Inventory;
    }

    /// <summary>
    /// Must load data before BuildPanel, because BuildPanel walks InventoryObjects to create or
    /// refresh slider items.
    /// </summary>
    private void OnEnableInterface()
    {
        this.InitData();
        InventoryToPanelObject.LoadParticles();
        InventoryFromPanelObject.LoadInventoryTemplateObject();
        this.BuildPanel();
        HOInventoryBlocker.IsEnabled = false;
        this.Slider.IsBlocked = false;
        tk2dSprite component = this.GetComponent<tk2dSprite>();
        // The panel is briefly placed at the hidden spot and made pixel perfect. The resulting
        // local position is stored as HidePosition before moving back to ShowPosition.
        if (this.ShowPosition == this.HidePosition)
        {
            this.ShowPosition = this.transform.localPosition;
            // Drops the panel by its full untrimmed height. For example, an extents.y of 1.5 puts
            // HidePosition 3 units below ShowPosition.
            this.HidePosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y - 2f * component.GetUntrimmedBounds().extents.y, this.transform.localPosition.z);
            this.transform.localPosition = this.HidePosition;
            component.MakePixelPerfect();
            this.HidePosition = this.transform.localPosition;
            this.transform.localPosition = this.ShowPosition;
        }
        // Read before anything changes the state, so a desk that was shown before the interface
        // was disabled is shown again.
        bool flag = this.DeskShowState == InventoryPanel.InventoryDeskShowState.SHOW;
        if (this.TopPanelPositionInPix == Vector3.zero && this.BottomPanelPositionInPix == Vector3.zero)
        {
            // Projects points half an extent above and below the sprite centre through the
            // pre-cutting camera. That is a quarter of the full size each way.
            this.TopPanelPositionInPix = this.InventoryPreCuttingCamera.WorldToScreenPoint(component.transform.position + component.GetUntrimmedBounds().extents * 0.5f);
            this.BottomPanelPositionInPix = this.InventoryPreCuttingCamera.WorldToScreenPoint(component.transform.position - component.GetUntrimmedBounds().extents * 0.5f);
        }
        if (flag)
        {
            // Forcing HIDE first lets ShowDesk pass its guard, which returns early when the state
            // is already SHOW.
            this.DeskShowState = InventoryPanel.InventoryDeskShowState.HIDE;
            this.ShowDesk(false);
            if (!string.IsNullOrEmpty(this.newItemToShow))
            {
                this.Slider.ShowNewObject(this.newItemToShow);
                this.newItemToShow = string.Empty;
            }
            // A freshly restored desk stays up for six seconds before the auto-hide runs.
            this.ProcessHideDeskWithAnySecondsDelay(6f);
        }
        else
            this.HideDesk(true, null);
        // Each handler is removed before it is added, so repeated enables never subscribe it
        // twice.
        GlobalsBridge.Instance.InputManager.OnTouchEnded -= new InputManager.OnTouchEndedDelegate(this.ScreenTouchEnded);
        GlobalsBridge.Instance.InputManager.OnTouchEnded += new InputManager.OnTouchEndedDelegate(this.ScreenTouchEnded);
        LevelsManager.OnLevelStartEnding -= new LevelsManager.OnLevelStartEndingDelegate(this.OnLevelStartEnding);
        LevelsManager.OnLevelStartEnding += new LevelsManager.OnLevelStartEndingDelegate(this.OnLevelStartEnding);
        LevelsManager.OnLevelLoaded -= new LevelsManager.OnLevelLoadedDelegate(this.OnLevelLoaded);
        LevelsManager.OnLevelLoaded += new LevelsManager.OnLevelLoadedDelegate(this.OnLevelLoaded);
    }

    /// <summary>
    /// Removing a handler that was never added has no effect on a C# event, so this is fine in any
    /// desk state.
    /// </summary>
    private void OnDisableInterface()
    {
        LevelsManager.OnLevelLoaded -= new LevelsManager.OnLevelLoadedDelegate(this.OnLevelLoaded);
        LevelsManager.OnLevelStartEnding -= new LevelsManager.OnLevelStartEndingDelegate(this.OnLevelStartEnding);
        GlobalsBridge.Instance.InputManager.OnTouchStarted -= new InputManager.OnTouchStartedDelegate(this.HandleOnTouchStarted);
        GlobalsBridge.Instance.InputManager.OnTouchEnded -= new InputManager.OnTouchEndedDelegate(this.HandleOnTouchEnded);
        GlobalsBridge.Instance.InputManager.OnTouchEnded -= new InputManager.OnTouchEndedDelegate(this.ScreenTouchEnded);
    }

    private void OnGameInterfaceDestroy()
    {
        if (!Prism.PrismActive)
            return;
        Prism.HideImmediate();
    }

    /// <summary>
    /// Only clears the slider's items. A later BuildPanel recreates them from InventoryObjects.
    /// </summary>
    public void RebuildSlider()
    {
        this.Slider.RemoveSubstrateItems();
    }

    /// <summary>
    /// For an existing name, only the count is added and the passed object is discarded. For a new
    /// name, the passed object itself is stored and a slider item is made for it.
    /// </summary>
    public void AddToPanel(InventoryPanel.InternalInventoryInfo info)
    {
        if (this.InventoryObjects.ContainsKey(info.name))
            this.InventoryObjects[info.name].count += info.count;
        else
        {
            this.Slider.AddNewSubstrateItem(info, false);
            this.InventoryObjects.Add(info.name, info);
        }
        this.UpdateSliderDelayed();
    }

    /// <summary>
    /// Changes counts without touching visuals and ignores unknown names. BeginSave and EndSave use
    /// this pair to adjust totals temporarily.
    /// </summary>
    protected void InternalAddToPanel(InventoryPanel.InternalInventoryInfo info)
    {
        if (!this.InventoryObjects.ContainsKey(info.name))
            return;
        this.InventoryObjects[info.name].count += info.count;
    }

    protected void InternalRemoveFromPanel(InventoryPanel.InternalInventoryInfo info)
    {
        if (!this.InventoryObjects.ContainsKey(info.name))
            return;
        this.InventoryObjects[info.name].count -= info.count;
    }

    /// <summary>
    /// For a new name the definition comes from InventoryDB, whose indexer throws if the name is
    /// missing there. The counts come from the passed info.
    /// </summary>
    public void AddToPanel(InventoryPanel.InventoryInfo info)
    {
        if (this.InventoryObjects.ContainsKey(info.name))
        {
            this.InventoryObjects[info.name].count += info.count;
        }
        else
        {
            InventoryPanel.InternalInventoryInfo invInfo = new InventoryPanel.InternalInventoryInfo(this.InventoryDB[info.name], info.count);
            // Slider items are only created while the slider is active. Otherwise BuildPanel
            // creates the missing ones later.
            if (this.Slider.gameObject.activeInHierarchy)
                this.Slider.AddNewSubstrateItem(invInfo, false);
            this.InventoryObjects.Add(info.name, invInfo);
        }
        if (!this.Slider.gameObject.activeInHierarchy)
            return;
        this.UpdateSliderDelayed();
    }

    /// <summary>
    /// Sets the count to the given value, not adding to it. Exactly zero removes the item with its
    /// hide animation. Any other value updates the displayed number.
    /// </summary>
    public void ModifyInventoryObject(InventoryPanel.InventoryInfo info)
    {
        if (!this.InventoryObjects.ContainsKey(info.name))
            return;
        InventoryPanel.InternalInventoryInfo invInfo = this.InventoryObjects[info.name];
        invInfo.count = info.count;
        if (invInfo.count == 0)
        {
            this.RemoveFromPanel(invInfo.name);
        }
        else
        {
            InventoryFromPanelObject substrateItem = this.Slider.GetSubstrateItem(invInfo.name);
            if (!(substrateItem != null))
                return;
            substrateItem.SetNumber(info.count, info.neededCount);
        }
    }

    /// <summary>
    /// Takes one unit and hides or decrements its slider item.
    /// </summary>
    public InventoryPanel.InternalInventoryInfo ActivateObjectFromPanel(string name)
    {
        return this.ActivateObjectFromPanel(name, 1);
    }

    /// <summary>
    /// A count of -1 takes the whole entry.
    /// </summary>
    public InventoryPanel.InternalInventoryInfo ActivateAllObjectFromPanel(string name)
    {
        return this.ActivateObjectFromPanel(name, -1);
    }

    public InventoryPanel.InternalInventoryInfo ActivateAllObjectFromPanel(string name, bool hide)
    {
        return this.ActivateObjectFromPanel(name, -1, hide);
    }

    public InventoryPanel.InternalInventoryInfo ActivateObjectFromPanel(string iname, int count)
    {
        return this.ActivateObjectFromPanel(iname, count, true);
    }

    /// <summary>
    /// A negative count takes everything. With hide false the item stays visible and selected, and
    /// a touch release in the wrong place drops it via HandleOnTouchEnded.
    /// </summary>
    public InventoryPanel.InternalInventoryInfo ActivateObjectFromPanel(string iname, int count, bool hide)
    {
        if (!this.InventoryObjects.ContainsKey(iname))
            return null;
        InventoryPanel.InternalInventoryInfo inventoryObject = this.InventoryObjects[iname];
        // Returns any object already held to its entry first, so only one object is ever held.
        this.InternalDisactivate();
        // Example: an entry with 5 and count -1 gives obj 5 and leaves 0. A count of 2 gives obj 2
        // and leaves 3.
        int obj = count < 0 ? inventoryObject.count : count;
        // The held object shares the same InventoryInfo definition as the entry, so changes to
        // neededCount apply to both.
        this.activeObject = new InventoryPanel.InternalInventoryInfo(inventoryObject.info, obj);
        this.activeObjectBackup = this.activeObject;
        inventoryObject.count = inventoryObject.count - obj;
        InventoryFromPanelObject substrateItem = this.Slider.GetSubstrateItem(inventoryObject.name);
        if (substrateItem != null)
        {
            if (hide)
            {
                if (inventoryObject.count > 0)
                    substrateItem.SetNumber(inventoryObject.count, inventoryObject.info.neededCount);
                else
                    substrateItem.HideItem();
            }
            else
            {
                substrateItem.Select();
                // Each selection subscribes once. InternalDisactivate, HideCurrentObject and
                // UseCurrentObject remove the handler again.
                GlobalsBridge.Instance.InputManager.OnTouchEnded += new InputManager.OnTouchEndedDelegate(this.HandleOnTouchEnded);
            }
        }
        // Reads as: tutorial inactive, or its phase past GoDown. In earlier tutorial phases,
        // portals stay clickable while holding an object.
        if (!StrategyVampiresTutorial.IsTutorialActive() || StrategyVampiresTutorial.IsTutorialActive() && StrategyVampiresTutorial.GetCurrentPhase() > TutorialMessage.Phases.GoDown)
        {
            if (this.disabledPortals != null)
                this.disabledPortals.Clear();
            // Keeps the returned list so the same colliders can be re-enabled when the object is
            // released.
            this.disabledPortals = ColliderWorker.DisableAllPortalColliders();
        }
        return this.activeObject;
    }

    /// <summary>
    /// A fake object is not taken from any entry and has no definition. Returning, saving and using
    /// all skip it because of isFake.
    /// </summary>
    public InventoryPanel.InternalInventoryInfo ActivateFakeObject(string name, int count)
    {
        this.activeObject = new InventoryPanel.InternalInventoryInfo(name, count, true);
        return this.activeObject;
    }

    /// <summary>
    /// Returns the held count to the panel, clears the slot and resets an inventory cursor to the
    /// arrow. The event receives the previous object, which may be null.
    /// </summary>
    public void DisActivateCurrentObject()
    {
        this.InternalDisactivate();
        InventoryPanel.InternalInventoryInfo invInfo = this.activeObject;
        this.activeObject = null;
        if (GlobalsBridge.Instance.CursorManager.CurrentCursor is InventoryCursor)
            GlobalsBridge.Instance.CursorManager.SetCursor("Arrow");
        GlobalsBridge.Instance.CursorManager.RaiseOnCursorChangedActiveObjectDisable(invInfo);
    }

    /// <summary>
    /// Leaves activeObject set. Callers either clear it or overwrite it right after. If the entry
    /// was removed meanwhile, AddToPanel re-adds this object as a new entry.
    /// </summary>
    private void InternalDisactivate()
    {
        if (this.activeObject == null || this.activeObject.isFake)
            return;
        this.AddToPanel(this.activeObject);
        InventoryFromPanelObject substrateItem = this.Slider.GetSubstrateItem(this.activeObject.name);
        if (substrateItem != null)
            substrateItem.Deselect();
        if ((!StrategyVampiresTutorial.IsTutorialActive() || StrategyVampiresTutorial.IsTutorialActive() && StrategyVampiresTutorial.GetCurrentPhase() > TutorialMessage.Phases.GoDown) && this.disabledPortals != null)
            ColliderWorker.EnableColliders(this.disabledPortals);
        GlobalsBridge.Instance.InputManager.OnTouchEnded -= new InputManager.OnTouchEndedDelegate(this.HandleOnTouchEnded);
    }

    /// <summary>
    /// Adds the hidden count back, makes its slider item visible again and clears the hidden slot.
    /// For fake objects it only clears the slot.
    /// </summary>
    public void ShowCurrentHiddenObject()
    {
        if (this.hiddenObject != null && !this.hiddenObject.isFake)
        {
            this.AddToPanel(this.hiddenObject);
            this.Slider.GetSubstrateItem(this.hiddenObject.name).ShowItem();
        }
        this.hiddenObject = null;
    }

    /// <summary>
    /// Moves the held object into hiddenObject without returning its count. The entry stays reduced
    /// until ShowCurrentHiddenObject, and BeginSave adds it for saving.
    /// </summary>
    public void HideCurrentObject()
    {
        if (this.activeObject == null)
            return;
        this.hiddenObject = this.activeObject;
        this.activeObject = null;
        this.Slider.GetSubstrateItem(this.hiddenObject.name).Deselect(true);
        this.Slider.GetSubstrateItem(this.hiddenObject.name).HideItem();
        if ((!StrategyVampiresTutorial.IsTutorialActive() || StrategyVampiresTutorial.IsTutorialActive() && StrategyVampiresTutorial.GetCurrentPhase() > TutorialMessage.Phases.GoDown) && this.disabledPortals != null)
            ColliderWorker.EnableColliders(this.disabledPortals);
        GlobalsBridge.Instance.InputManager.OnTouchEnded -= new InputManager.OnTouchEndedDelegate(this.HandleOnTouchEnded);
        if (!(GlobalsBridge.Instance.CursorManager.CurrentCursor is InventoryCursor))
            return;
        (GlobalsBridge.Instance.CursorManager.CurrentCursor as InventoryCursor).ReturnActiveObjectBack(true);
    }

    /// <summary>
    /// Uses the whole held amount.
    /// </summary>
    public void UseCurrentObject()
    {
        if (this.activeObject == null)
            return;
        this.UseCurrentObject(this.activeObject.count);
    }

    /// <summary>
    /// Only non-fake objects with a completed definition are consumed. For any other object
    /// activeObject stays set, but portals, the touch handler and the cursor are still reset.
    /// </summary>
    public void UseCurrentObject(int count)
    {
        if (this.activeObject != null)
        {
            if (!this.activeObject.isFake && this.activeObject.info.completed)
            {
                // neededCount is lowered on the shared definition, so every entry and slider label
                // built from it sees the new value.
                this.activeObject.info.neededCount -= count;
                // Using all held units leaves the entry as it was after activation. Example: an
                // entry of 5, activating 2 and using 2 keeps the entry at 3, while activating all
                // 5 and using 5 leaves 0 and removes it.
                if (count >= this.activeObject.count)
                {
                    InventoryPanel.InternalInventoryInfo restInfo = this.GetInventoryInfo(this.activeObject.name);
                    if (restInfo == null || restInfo.count <= 0)
                    {
                        this.RemoveFromPanel(this.activeObject.name);
                    }
                    else
                    {
                        InventoryFromPanelObject restItem = this.Slider.GetSubstrateItem(this.activeObject.name);
                        if (restItem != null)
                        {
                            restItem.Deselect(true);
                            restItem.SetNumber(restInfo.count, restInfo.info.neededCount);
                            restItem.ShowItem();
                        }
                    }
                }
                else
                {
                    // Partial use writes the held remainder into the entry. Example: activating
                    // all 5 and using 2 leaves held 3, the entry becomes 3, and the slot is then
                    // cleared.
                    this.activeObject.count -= count;
                    this.GetInventoryInfo(this.activeObject.name).count = this.activeObject.count;
                    InventoryFromPanelObject substrateItem = this.Slider.GetSubstrateItem(this.activeObject.name);
                    if (substrateItem != null)
                    {
                        substrateItem.Deselect(true);
                        substrateItem.ShowItem();
                    }
                }
                this.activeObject = null;
            }
            if ((!StrategyVampiresTutorial.IsTutorialActive() || StrategyVampiresTutorial.IsTutorialActive() && StrategyVampiresTutorial.GetCurrentPhase() > TutorialMessage.Phases.GoDown) && this.disabledPortals != null)
                ColliderWorker.EnableColliders(this.disabledPortals);
            GlobalsBridge.Instance.InputManager.OnTouchEnded -= new InputManager.OnTouchEndedDelegate(this.HandleOnTouchEnded);
            if (!(GlobalsBridge.Instance.CursorManager.CurrentCursor is InventoryCursor))
                return;
            (GlobalsBridge.Instance.CursorManager.CurrentCursor as InventoryCursor).ReturnActiveObjectBack(true);
        }
    }

    /// <summary>
    /// Returns the live entry, not a copy, or null when the name is unknown.
    /// </summary>
    public InventoryPanel.InternalInventoryInfo GetInventoryInfo(string iname)
    {
        if (this.InventoryObjects.ContainsKey(iname))
            return this.InventoryObjects[iname];
        return null;
    }

    /// <summary>
    /// The entry is removed only after the slider item finishes hiding. If there is no slider item
    /// it goes at once, and an already hidden item is removed straight away.
    /// </summary>
    public void RemoveFromPanel(string iname)
    {
        if (!this.InventoryObjects.ContainsKey(iname))
            return;
        InventoryFromPanelObject substrateItem = this.Slider.GetSubstrateItem(iname);
        if (substrateItem == null)
        {
            this.InventoryObjects.Remove(iname);
            this.UpdateSliderDelayed();
            return;
        }
        substrateItem.Deselect(true);
        if (substrateItem.isVisible)
        {
            substrateItem.OnItemWasHidden += new InventoryFromPanelObject.OnItemWasHiddenDelegate(this.OnItemWasHidden);
            substrateItem.HideItem();
        }
        else
            this.OnItemWasHidden(substrateItem);
    }

    /// <summary>
    /// Unsubscribes first so the handler runs once per removal. It removes both the slider item and
    /// the entry by the sender's own info name.
    /// </summary>
    private void OnItemWasHidden(InventoryFromPanelObject sender)
    {
        sender.OnItemWasHidden -= new InventoryFromPanelObject.OnItemWasHiddenDelegate(this.OnItemWasHidden);
        string name = sender.Info.name;
        this.Slider.RemoveSubstrateItem(name);
        this.InventoryObjects.Remove(name);
        this.UpdateSliderDelayed();
    }

    /// <summary>
    /// Asks the slider to show the existing item for this name, using the item GameObject's name.
    /// It does nothing if no item exists.
    /// </summary>
    public void PreBuildPanel(InventoryPanel.InventoryInfo info)
    {
        InventoryFromPanelObject substrateItem = this.Slider.GetSubstrateItem(info.name);
        if (!(substrateItem != null))
            return;
        this.Slider.ShowObject(substrateItem.name, false);
    }

    public void BuildPanel()
    {
        this.BuildPanel(false);
    }

    /// <summary>
    /// Syncs every entry. Hidden items are shown again, visible unselected items get fresh numbers,
    /// selected items keep their display, and missing items are created.
    /// </summary>
    public void BuildPanel(bool updateSliderImmediately)
    {
        foreach (InventoryPanel.InternalInventoryInfo inventoryInfo in this.InventoryObjects.Values)
        {
            InventoryFromPanelObject substrateItem = this.Slider.GetSubstrateItem(inventoryInfo.name);
            if (substrateItem != null)
            {
                if (!substrateItem.isVisible)
                {
                    substrateItem.ShowItem();
                }
                else
                {
                    if (!substrateItem.isSelected)
                        substrateItem.SetNumber(inventoryInfo.count, inventoryInfo.info.neededCount);
                    substrateItem.MakePixelPerfect();
                }
            }
            else
                this.Slider.AddNewSubstrateItem(inventoryInfo, true);
        }
        // True defers the slider refresh to the end of the frame. False refreshes it right now.
        if (updateSliderImmediately)
            this.UpdateSliderDelayed();
        else
            this.UpdateSlider();
    }

    public void ShowInventoryItem(InventoryPanel.InventoryInfo inventoryInfo)
    {
        InventoryFromPanelObject substrateItem = this.Slider.GetSubstrateItem(inventoryInfo.name);
        if (!(substrateItem != null))
            return;
        substrateItem.ShowItem();
    }

    /// <summary>
    /// Skipped while inactive because a coroutine cannot start there. It is also skipped if a
    /// refresh is already pending.
    /// </summary>
    public void UpdateSliderDelayed()
    {
        if (!this.gameObject.activeInHierarchy || this.scroll != null)
            return;
        this.scroll = this.StartCoroutine("ScrollSliderRoutine");
    }

    private IEnumerator ScrollSliderRoutine()
    {
        // Waiting until the end of the frame lets every addition made in that frame finish before
        // one refresh lays the items out.
        yield return new WaitForEndOfFrame();
        // Cleared before refreshing, so a change made during the refresh can schedule another one.
        this.scroll = null;
        this.UpdateSlider();
    }

    public void UpdateSlider()
    {
        this.Slider.UpdateVisibleObjects();
    }

    /// <summary>
    /// Folds the held and hidden counts back into their entries, so the shared save dictionary
    /// records full totals. EndSave must follow to take them out again.
    /// </summary>
    public void BeginSave()
    {
        if (this.hiddenObject != null)
            this.InternalAddToPanel(this.hiddenObject);
        if (this.activeObject == null || this.activeObject.isFake)
            return;
        this.InternalAddToPanel(this.activeObject);
    }

    /// <summary>
    /// Reverses BeginSave with the same objects. Calling it without BeginSave would lower the
    /// entries below their real counts.
    /// </summary>
    public void EndSave()
    {
        if (this.hiddenObject != null)
            this.InternalRemoveFromPanel(this.hiddenObject);
        if (this.activeObject == null || this.activeObject.isFake)
            return;
        this.InternalRemoveFromPanel(this.activeObject);
    }

    /// <summary>
    /// For each uncompleted entry whose modifier item is on the slider, returns one of two things.
    /// With no marked popup open it returns the entry's own item. When the open popup is named like
    /// the entry it returns the modifier item. Otherwise it returns null.
    /// </summary>
    public GameObject FindUncompletedItems()
    {
        using (Dictionary<string, InventoryPanel.InternalInventoryInfo>.ValueCollection.Enumerator enumerator = this.InventoryObjects.Values.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                InventoryPanel.InternalInventoryInfo invInfo = enumerator.Current;
                if (!invInfo.info.completed)
                {
                    InventoryFromPanelObject substrateItem = this.Slider.GetSubstrateItem(invInfo.info.modifierObjectName);
                    if (substrateItem != null)
                    {
                        string visibleUncompletedWindow = this.visibleUncompletedWindow;
                        if (string.IsNullOrEmpty(visibleUncompletedWindow))
                            return this.Slider.GetSubstrateItem(invInfo.name).gameObject;
                        if (visibleUncompletedWindow == invInfo.name)
                            return substrateItem.gameObject;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Adds a copy of each definition in the save's inventory. True adds every one and false adds
    /// only completed ones. Names already present get their counts increased.
    /// </summary>
    private void FillPanel(bool uncompleted)
    {
        using (Dictionary<string, InventoryPanel.InventoryInfo>.ValueCollection.Enumerator enumerator = GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.Inventory.Values.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                InventoryPanel.InventoryInfo info = enumerator.Current;
                if (info.completed || uncompleted)
                    this.AddToPanel(new InventoryPanel.InventoryInfo(info));
            }
        }
        if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("JessRoom_MapPiece3Picked") == TriggerManager.TriggerState.TrueState)
            GlobalsBridge.Instance.TriggerManager.SetTriggerTrue("Parking_HO_MapPiecePicked");
        TriggerVerificator.SetTriggerTrue("JessRoom_MapPiece3Picked");
        GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.SittingRoomSecretCode = "1234";
        // Refreshes every slider item after the bulk additions.
        this.BuildPanel();
    }

    /// <summary>
    /// Adds the count of the last activated object back and rebuilds. The backup is then dropped
    /// whether or not it was used, so a second call does nothing.
    /// </summary>
    public void RecoverObject()
    {
        if (this.activeObjectBackup != null && !this.activeObjectBackup.isFake)
        {
            this.AddToPanel(this.activeObjectBackup);
            this.BuildPanel();
        }
        this.activeObjectBackup = null;
    }

    /// <summary>
    /// Ignored while already hiding or hidden, or while objects are still flying into the panel.
    /// Any running slide is destroyed first, so a show in progress can be reversed.
    /// </summary>
    public void HideDesk(bool immediate, GameInterfaceManager.InterfaceStateObjects state)
    {
        if (this.DeskShowState == InventoryPanel.InventoryDeskShowState.MOVE_TO_HIDE || this.DeskShowState == InventoryPanel.InventoryDeskShowState.HIDE || InventoryToPanelObject.AreObjectsInProces())
            return;
        if (this.MoveTweens.Count > 0)
        {
            for (int index = 0; index < this.MoveTweens.Count; ++index)
                UnityEngine.Object.Destroy(this.MoveTweens[index]);
            this.MoveTweens.Clear();
        }
        if (this.MoveTweens.Count != 0)
            return;
        if (immediate)
        {
            // Snaps the panel to HidePosition and sets the state at once through OnDeskWasHidden,
            // with the arrows set to match.
            this.transform.localPosition = this.HidePosition;
            this.OnDeskWasHidden();
            this.UpArrow.WhiteSprite();
            this.DownArrow.TransparentSprite();
        }
        else if (this.gameObject.activeInHierarchy)
            this.StartCoroutine(this.HideDeskITween());
        // Runs for both immediate and animated hides, once the guard at the top has passed.
        InventoryHintParticleEffecter.HintCompletedAll();
    }

    public void HideDesk(bool immediately = false)
    {
        this.HideDesk(immediately, null);
    }

    public void ShowDesk(bool immediately, GameInterfaceManager.InterfaceStateObjects state)
    {
        // While inactive the desk only records SHOW. The guard below then returns, so nothing
        // moves until the interface is enabled again.
        if (!this.gameObject.activeInHierarchy)
            this.DeskShowState = InventoryPanel.InventoryDeskShowState.SHOW;
        if (this.DeskShowState == InventoryPanel.InventoryDeskShowState.MOVE_TO_SHOW || this.DeskShowState == InventoryPanel.InventoryDeskShowState.SHOW)
            return;
        if (this.MoveTweens.Count > 0)
        {
            for (int index = 0; index < this.MoveTweens.Count; ++index)
                UnityEngine.Object.Destroy(this.MoveTweens[index]);
            this.MoveTweens.Clear();
        }
        if (this.MoveTweens.Count == 0)
        {
            if (immediately)
            {
                this.transform.localPosition = this.ShowPosition;
                this.OnDeskWasShown();
                this.UpArrow.TransparentSprite();
                this.DownArrow.WhiteSprite();
            }
            else
            {
                // The animated path returns here. The outside-touch handler is subscribed later by
                // OnDeskWasShown.
                this.StartCoroutine(this.ShowDeskITween());
                return;
            }
        }
        GlobalsBridge.Instance.InputManager.OnTouchStarted += new InputManager.OnTouchStartedDelegate(this.HandleOnTouchStarted);
    }

    /// <summary>
    /// Active only while the desk is shown. Paused time and the UsePliers tutorial phase ignore
    /// touches.
    /// </summary>
    private void HandleOnTouchStarted(int fingerID, Vector2 position, GameObject startedObject)
    {
        if ((double) Time.timeScale == 0.0)
            return;
        if (StrategyVampiresTutorial.IsTutorialActive() && StrategyVampiresTutorial.GetCurrentPhase() == TutorialMessage.Phases.UsePliers)
            return;
        // Reads as: touched nothing, something outside any window, or a window with another root.
        // Any of these hides the desk and unsubscribes until the next show.
        if (startedObject == null || startedObject != null && (!WindowsManager.IsObjectInWindow(startedObject) || WindowsManager.IsObjectInWindow(startedObject) && startedObject.transform.root != this.transform.root))
        {
            this.HideDesk(false);
            GlobalsBridge.Instance.InputManager.OnTouchStarted -= new InputManager.OnTouchStartedDelegate(this.HandleOnTouchStarted);
        }
        else
        {
            if (!(startedObject.transform.root == this.transform.root))
                return;
            // A touch on the panel's own hierarchy cancels the pending auto-hide so the desk stays
            // up while it is used.
            this.CancelInvoke("HideDeskWithAnySecondsDelay");
        }
    }

    /// <summary>
    /// Subscribed while an object is held selected. Releasing on empty space, or on a target that
    /// does not accept it, shows the cross and drops the object.
    /// </summary>
    private void HandleOnTouchEnded(int fingerID, Vector2 position, GameObject lastObject)
    {
        if ((double) Time.timeScale == 0.0)
            return;
        if (StrategyVampiresTutorial.IsTutorialActive() && StrategyVampiresTutorial.GetCurrentPhase() == TutorialMessage.Phases.UsePliers)
            return;
        // Touches that end during a camera zoom or pan are ignored so gestures do not drop the
        // held object.
        if (CameraZoomer.instance != null && (CameraZoomer.instance.IsZooming || CameraZoomer.instance.IsMoving))
            return;
        if (lastObject == null)
        {
            this.ShowCross(position);
        }
        else
        {
            // No cross for touches ending in TopMost or Interface windows, with nothing held, on
            // buttons, or on pass types other than InteractiveObject or WaitForClick. The same
            // applies to blockers of type Window.
            if (WindowsManager.IsObjectInWindow(lastObject) && (!WindowsManager.IsObjectInWindow(lastObject) || lastObject.transform.root.GetComponent<Window>().style == Window.WindowStyle.TopMost || lastObject.transform.root.GetComponent<Window>().style == Window.WindowStyle.Interface) || (this.ActiveObject == null || lastObject.GetComponent<ToolKit2dButton>() != null || (lastObject.GetComponent<ObjectPassType>() != null && lastObject.GetComponent<ObjectPassType>().Type != ObjectPassType.PassType.InteractiveObject && lastObject.GetComponent<ObjectPassType>().Type != ObjectPassType.PassType.WaitForClick || lastObject.GetComponent<ObjectPassTypeBlocker>() != null && lastObject.GetComponent<ObjectPassTypeBlocker>().ObjType == ObjectPassType.PassType.Window)))
                return;
            this.ShowCross(position);
        }
    }

    /// <summary>
    /// The prefab is loaded on first use and cached in cross. Each call then spawns a new copy that
    /// destroys itself.
    /// </summary>
    private void ShowCross(Vector2 pos)
    {
        if (this.cross == null)
            this.cross = (GameObject) UnityEngine.Resources.Load("Prefabs/Cursors/Cross", typeof (GameObject));
        GameObject gameObject = (GameObject) UnityEngine.Object.Instantiate(this.cross);
        gameObject.transform.parent = GlobalsBridge.Instance.WindowsManager.guiCamera.transform;
        // Converts the touch point through the GUI camera, one unit in front of it. Only x and y
        // are kept and z is fixed at 2.
        Vector3 vector3 = GlobalsBridge.Instance.WindowsManager.guiCamera.ScreenToWorldPoint(new Vector3(pos.x, pos.y, 1f));
        gameObject.transform.localPosition = new Vector3(vector3.x, vector3.y, 2f);
        Extensions.Sprite(gameObject).viewCamera = GlobalsBridge.Instance.WindowsManager.guiCamera;
        Extensions.Sprite(gameObject).MakePixelPerfect();
        // Fades in over 0.25 seconds, then fades out over 0.25 seconds after a 0.5 second delay,
        // and iTween destroys the object at the end.
        iTween.ColorTo(gameObject, iTween.Hash(new object[4]
        {
            "a",
            1f,
            "time",
            0.25f
        }));
        iTween.ColorTo(gameObject, iTween.Hash(new object[8]
        {
            "a",
            0.0f,
            "time",
            0.25f,
            "delay",
            0.5f,
            "oncompletedestroy",
            true
        }));
        GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Sounds", "WrongAppliance");
        // Returns the held object to its entry after the error feedback.
        this.DisActivateCurrentObject();
    }

    /// <summary>
    /// Yields one frame before changing state. iTween calls OnDeskWasShown by name when the slide
    /// ends, so renaming that method breaks completion.
    /// </summary>
    private IEnumerator ShowDeskITween()
    {
        yield return new WaitForEndOfFrame();
        // From here until completion, another ShowDesk is ignored, and a HideDesk destroys these
        // tweens and reverses the slide.
        this.DeskShowState = InventoryPanel.InventoryDeskShowState.MOVE_TO_SHOW;
        float time = 1f;
        iTween.MoveTo(this.gameObject, iTween.Hash(new object[10]
        {
            "y",
            this.ShowPosition.y,
            "islocal",
            true,
            "time",
            time,
            "easetype",
            iTween.EaseType.easeInOutExpo,
            "oncomplete",
            "OnDeskWasShown"
        }));
        // The component stored is the one GetComponent finds on the panel, which HideDesk and
        // ShowDesk destroy to cancel the slide.
        this.MoveTweens.Add(this.gameObject.GetComponent<iTween>());
        // The down arrow fades in during the second half of the one-second slide, after a delay of
        // half that time.
        iTween.ColorTo(this.DownArrow, iTween.Hash(new object[8]
        {
            "a",
            1,
            "time",
            (time * 0.5f),
            "easetype",
            iTween.EaseType.linear,
            "delay",
            (time * 0.5f)
        }));
        this.MoveTweens.Add(this.DownArrow.GetComponent<iTween>());
        // The up arrow fades out during the first half, so the two arrows never show together.
        iTween.ColorTo(this.UpArrow, iTween.Hash(new object[6]
        {
            "a",
            0,
            "time",
            (time * 0.5f),
            "easetype",
            iTween.EaseType.linear
        }));
        this.MoveTweens.Add(this.UpArrow.GetComponent<iTween>());
        // The slider and tap button stay locked during the slide. OnDeskWasShown or
        // OnDeskWasHidden unlocks them.
        this.Slider.IsBlocked = true;
        this.InventoryTapButton.GetComponent<SpriteButton>().Enabled = false;
        if (this.OnInventoryDeskShowing != null)
            this.OnInventoryDeskShowing();
    }

    /// <summary>
    /// Mirrors ShowDeskITween. Its completion callback is OnDeskWasHidden, called by name.
    /// </summary>
    private IEnumerator HideDeskITween()
    {
        yield return new WaitForEndOfFrame();
        this.DeskShowState = InventoryPanel.InventoryDeskShowState.MOVE_TO_HIDE;
        float time = 1f;
        iTween.MoveTo(this.gameObject, iTween.Hash(new object[10]
        {
            "y",
            this.HidePosition.y,
            "islocal",
            true,
            "time",
            time,
            "easetype",
            iTween.EaseType.easeInOutExpo,
            "oncomplete",
            "OnDeskWasHidden"
        }));
        this.MoveTweens.Add(this.gameObject.GetComponent<iTween>());
        iTween.ColorTo(this.DownArrow, iTween.Hash(new object[6]
        {
            "a",
            0,
            "time",
            (time * 0.5f),
            "easetype",
            iTween.EaseType.linear
        }));
        this.MoveTweens.Add(this.DownArrow.GetComponent<iTween>());
        iTween.ColorTo(this.UpArrow, iTween.Hash(new object[8]
        {
            "a",
            1,
            "time",
            (time * 0.5f),
            "easetype",
            iTween.EaseType.linear,
            "delay",
            (time * 0.5f)
        }));
        this.MoveTweens.Add(this.UpArrow.GetComponent<iTween>());
        this.Slider.IsBlocked = true;
        this.InventoryTapButton.GetComponent<SpriteButton>().Enabled = false;
        if (this.OnInventoryDeskHiding != null)
            this.OnInventoryDeskHiding();
    }

    public void ShowDesk(bool immediately = false)
    {
        this.ShowDesk(immediately, null);
    }

    /// <summary>
    /// The tap button toggles the desk. Showing first returns any held object. Taps during either
    /// slide are ignored.
    /// </summary>
    public void OnTapFromTouch(GameObject go)
    {
        if (this.DeskShowState == InventoryPanel.InventoryDeskShowState.HIDE)
        {
            this.DisActivateCurrentObject();
            this.ShowDesk(false, null);
        }
        else
        {
            if (this.DeskShowState != InventoryPanel.InventoryDeskShowState.SHOW)
                return;
            // The UsePliers tutorial phase keeps the desk up.
            if (StrategyVampiresTutorial.IsTutorialActive() && StrategyVampiresTutorial.GetCurrentPhase() == TutorialMessage.Phases.UsePliers)
                return;
            this.HideDesk(false, null);
        }
    }

    /// <summary>
    /// The event fires before the state becomes SHOW, so listeners still see MOVE_TO_SHOW.
    /// </summary>
    private void OnDeskWasShown()
    {
        if (this.OnInventoryDeskWasShown != null)
            this.OnInventoryDeskWasShown();
        this.DeskShowState = InventoryPanel.InventoryDeskShowState.SHOW;
        this.MoveTweens.Clear();
        this.Slider.MakePixelPerfect();
        this.Slider.IsBlocked = false;
        this.InventoryTapButton.GetComponent<SpriteButton>().Enabled = true;
        // From now on, a touch outside the panel hides the desk.
        GlobalsBridge.Instance.InputManager.OnTouchStarted += new InputManager.OnTouchStartedDelegate(this.HandleOnTouchStarted);
    }

    /// <summary>
    /// The event fires before the state becomes HIDE.
    /// </summary>
    private void OnDeskWasHidden()
    {
        if (this.OnInventoryDeskHidden != null)
            this.OnInventoryDeskHidden();
        this.DeskShowState = InventoryPanel.InventoryDeskShowState.HIDE;
        this.MoveTweens.Clear();
        this.Slider.IsBlocked = false;
        this.InventoryTapButton.GetComponent<SpriteButton>().Enabled = true;
    }

    /// <summary>
    /// Switches off both the collider and the button flag, so taps neither register nor act.
    /// </summary>
    public void DisableDeskButton()
    {
        this.InventoryTapButton.collider.enabled = false;
        this.InventoryTapButton.GetComponent<SpriteButton>().Enabled = false;
    }

    public void EnableDeskButton()
    {
        this.InventoryTapButton.collider.enabled = true;
        this.InventoryTapButton.GetComponent<SpriteButton>().Enabled = true;
    }

    public Camera GetInventoryItemsCamera()
    {
        return this.InventoryPreCuttingCamera;
    }

    /// <summary>
    /// Each case matches a name returned by GetNames.
    /// </summary>
    public void CheatSolvedGame(string cheat)
    {
        switch (cheat)
        {
            case "InventoryInverted":
                this.FillPanel(true);
                // Turns to the end of the list. Example: 12 items with 5 visible rotates by 7 so
                // the last five show.
                this.Slider.RotateToRight(this.Slider.InventoryObjectsFrom.Count - this.Slider.numberOfViewObjects, 0.0f);
                break;
            case "Inventory":
                this.FillPanel(true);
                InventoryPanel.Instance.Slider.gameObject.MakePixelPerfect();
                break;
            case "InventoryCompleted":
                this.FillPanel(false);
                break;
            case "UndoObject":
                this.RecoverObject();
                break;
        }
    }

    /// <summary>
    /// Any touch that ends on a window object under the panel's own root restarts the auto-hide
    /// countdown.
    /// </summary>
    private void ScreenTouchEnded(int fingerID, Vector2 position, GameObject lastObject)
    {
        if (!(lastObject != null) || !WindowsManager.IsObjectInWindow(lastObject) || !(lastObject.transform.root == this.transform.root))
            return;
        this.ProcessHideDeskWithAnySecondsDelay(this.WaitTimeForDown);
    }

    public void ProcessHideDeskWithAnySecondsDelay()
    {
        this.ProcessHideDeskWithAnySecondsDelay(this.WaitTimeForDown);
    }

    /// <summary>
    /// Cancelling first keeps at most one pending hide, so each call restarts the countdown. Invoke
    /// finds the method by its name string.
    /// </summary>
    public void ProcessHideDeskWithAnySecondsDelay(float time)
    {
        this.CancelInvoke("HideDeskWithAnySecondsDelay");
        this.Invoke("HideDeskWithAnySecondsDelay", time);
    }

    /// <summary>
    /// Does not reschedule. A hide skipped here, for the tutorial or an open marked popup, waits
    /// for the next touch or level event to start a new countdown.
    /// </summary>
    private void HideDeskWithAnySecondsDelay()
    {
        this.CancelInvoke("HideDeskWithAnySecondsDelay");
        if (StrategyVampiresTutorial.IsTutorialActive() && StrategyVampiresTutorial.GetCurrentPhase() == TutorialMessage.Phases.UsePliers)
            return;
        if (this.DeskShowState != InventoryPanel.InventoryDeskShowState.HIDE && this.DeskShowState != InventoryPanel.InventoryDeskShowState.MOVE_TO_HIDE && !this.isUncompletedWindowVisible)
            InventoryPanel.Instance.HideDesk(false);
    }

    public void CancelAutoHide()
    {
        this.CancelInvoke("HideDeskWithAnySecondsDelay");
    }

    /// <summary>
    /// A zero delay still runs through Invoke, so the desk starts hiding on a later frame rather
    /// than inline.
    /// </summary>
    private void OnLevelStartEnding()
    {
        this.ProcessHideDeskWithAnySecondsDelay(0.0f);
    }

    private void OnLevelLoaded(LevelsManager.Level lev)
    {
        this.ProcessHideDeskWithAnySecondsDelay(this.WaitTimeForDown);
    }

    /// <summary>
    /// Must stay in step with the case labels in CheatSolvedGame. A name missing there does
    /// nothing.
    /// </summary>
    public string[] GetNames()
    {
        return new string[4]
        {
            "Inventory",
            "InventoryCompleted",
            "InventoryInverted",
            "UndoObject"
        };
    }

    /// <summary>
    /// Serializable item definition. neededCount drives the number shown beside the count, and
    /// modifierObjectName names another item used by FindUncompletedItems.
    /// </summary>
    [Serializable]
    public class InventoryInfo : IToolTip
    {
        public string name = string.Empty;
        public int count = 1;
        public int neededCount = 1;
        public bool completed = true;
        public string modifierObjectName = string.Empty;
        public int modifierCount = 1;
        public string localizationTag = string.Empty;
        /// <summary>
        /// Not saved. It is rebuilt from localizationTag by the constructors that receive a tag, or
        /// lazily in GetToolTipName.
        /// </summary>
        [NonSerialized]
        [HideInInspector]
        [DoNotSerialize]
        public string localizationName = string.Empty;

        public InventoryInfo()
        {
        }

        public InventoryInfo(string _name, int _count)
        {
            this.name = _name;
            this.count = _count;
        }

        public InventoryInfo(string _name, string _localizationTag, int _count)
        {
            this.name = _name;
            this.localizationTag = _localizationTag;
            this.count = _count;
            // An empty tag skips the lookup and leaves localizationName empty.
            if (!(this.localizationTag != string.Empty))
                return;
            this.localizationName = LocalizationStringMounter.GetRightName(this.localizationTag);
        }

        public InventoryInfo(string _name, int _count, bool _completed)
        {
            this.name = _name;
            this.count = _count;
            this.completed = _completed;
        }

        public InventoryInfo(string _name, string _localizationTag, int _count, bool _completed)
        {
            this.name = _name;
            this.localizationTag = _localizationTag;
            if (this.localizationTag != string.Empty)
                this.localizationName = LocalizationStringMounter.GetRightName(this.localizationTag);
            this.count = _count;
            this.completed = _completed;
        }

        public InventoryInfo(string _name, string _localizationTag, int _count, int _neededCount, bool _completed, string _modifierObjectName, int _modifierCount)
        {
            this.name = _name;
            this.localizationTag = _localizationTag;
            if (this.localizationTag != string.Empty)
                this.localizationName = LocalizationStringMounter.GetRightName(this.localizationTag);
            this.count = _count;
            this.neededCount = _neededCount;
            this.completed = _completed;
            this.modifierObjectName = _modifierObjectName;
            this.modifierCount = _modifierCount;
        }

        /// <summary>
        /// Copies every field except modifierCount, which stays at the default of 1. The localized
        /// name is looked up again rather than copied.
        /// </summary>
        public InventoryInfo(InventoryPanel.InventoryInfo src)
        {
            this.name = src.name;
            this.localizationTag = src.localizationTag;
            if (this.localizationTag != string.Empty)
                this.localizationName = LocalizationStringMounter.GetRightName(this.localizationTag);
            this.count = src.count;
            this.neededCount = src.neededCount;
            this.completed = src.completed;
            this.modifierObjectName = src.modifierObjectName;
        }

        /// <summary>
        /// Caches the result. An empty tag stores the literal "Error", so later calls return it
        /// without another lookup.
        /// </summary>
        public string GetToolTipName()
        {
            if (string.IsNullOrEmpty(this.localizationName))
            {
                if (!string.IsNullOrEmpty(this.localizationTag))
                    this.localizationName = LocalizationStringMounter.GetRightName(this.localizationTag);
                else
                    this.localizationName = "Error";
            }
            return this.localizationName;
        }
    }

    /// <summary>
    /// One inventory entry or held amount. Both info and isFake are marked DoNotSerialize, leaving
    /// name and count as the stored fields.
    /// </summary>
    public class InternalInventoryInfo
    {
        public string name = string.Empty;
        public int count = 1;
        [DoNotSerialize]
        public InventoryPanel.InventoryInfo info;
        [DoNotSerialize]
        public bool isFake;

        public InternalInventoryInfo()
        {
        }

        /// <summary>
        /// A shallow copy, so the new instance shares the same InventoryInfo definition.
        /// </summary>
        public InternalInventoryInfo(InventoryPanel.InternalInventoryInfo src)
        {
            this.info = src.info;
            this.name = src.name;
            this.count = src.count;
            this.isFake = src.isFake;
        }

        /// <summary>
        /// Used for fake objects. info stays null, so code that reads info must check isFake first.
        /// </summary>
        public InternalInventoryInfo(string _name, int _count, bool _fake)
        {
            this.info = null;
            this.name = _name;
            this.count = _count;
            this.isFake = _fake;
        }

        /// <summary>
        /// Takes the name from the definition but the count from the argument. isFake keeps its
        /// default of false.
        /// </summary>
        public InternalInventoryInfo(InventoryPanel.InventoryInfo src, int _count)
        {
            this.info = src;
            this.name = src.name;
            this.count = _count;
        }
    }

    /// <summary>
    /// NONE is the default until the first show or hide. The MOVE states last from the start of a
    /// slide to its completion callback.
    /// </summary>
    public enum InventoryDeskShowState
    {
        NONE,
        MOVE_TO_SHOW,
        SHOW,
        MOVE_TO_HIDE,
        HIDE,
    }
}
