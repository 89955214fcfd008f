/*
 * Lays out the names of a hidden-object scene's objects on sheets under RootOfSheet and keeps them
 * in step as objects are found. OnEnableInterface clears the previous scene and builds one
 * DeskItem per name from the game's hidden objects. It then hooks the desk into the game's object
 * count and the global hint. Finding an object takes two calls: preRemoveFromDesk crosses out the
 * name or lowers its count at once, and RemoveFromDesk later drops the object from
 * RemovableObjects. Sheets sit side by side, and showing one slides RootOfSheet with iTween while
 * SheetIsMove is true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The desk of a hidden-object scene: the names of the objects to find, laid out under RootOfSheet on sheets
/// of HorizontalNumbers x VerticalNumbers names, one sheet shown at a time. A found object's name is crossed out;
/// the desk tells the game how many objects are left.
/// </summary>
public class DeskObject : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and again in OnEnableInterface; OnDestroy clears it only if it still points at
    /// this desk.
    /// </summary>
    public static DeskObject Instance = null;
    
    public Camera HOPreCuttingCamera;
    public GameObject RootOfSheet;
    // size of one sheet in the desk's units (the interface camera shows 200 units high)
    public Vector2 SheetSize = new Vector2(180f, 30f);
    /// <summary>
    /// Seconds taken by the iTween slide between sheets.
    /// </summary>
    public float SheetMoveTime = 0.5f;
    
    /// <summary>
    /// True while RootOfSheet is tweening to a sheet; MoveToSheet sets it, and OnSheetMoved or
    /// StopItweens clears it.
    /// </summary>
    [HideInInspector]
    public bool SheetIsMove = false;
    [HideInInspector]
    public int CurrentSheet = 0;
    [HideInInspector]
    public List<HiddenObject> RemovableObjects = new List<HiddenObject>();
    [System.NonSerialized]
    public DeskSheets Sheets = null;
    
    /// <summary>
    /// Objects passed to preRemoveFromDesk whose RemoveFromDesk has not come yet; they stay in
    /// RemovableObjects but hints leave them out, and a second report of one is ignored.
    /// </summary>
    protected List<HiddenObject> foundObjects = new List<HiddenObject>();
    /// <summary>
    /// Local position of RootOfSheet with sheet 0 in view; SheetRootPosition measures every sheet's
    /// offset from it.
    /// </summary>
    protected Vector3 rootStartPosition = Vector3.zero;
    protected bool rootInited = false;
    
    /// <summary>
    /// One name on the desk and the objects it stands for (several when the object is duplicated).
    /// </summary>
    public class DeskItem
    {
        public string Name = string.Empty;
        public List<HiddenObject> Objects = new List<HiddenObject>();
        public HOTextObject Text;
        public int Sheet;
        /// <summary>
        /// Copies not yet found; counted at build from the uncollected objects and lowered by
        /// preRemoveFromDesk.
        /// </summary>
        public int Left;
        public bool Crossed;
        
        /// <summary>
        /// Adds the count only while more than one copy is left: Name "Key" with Left 3 gives "Key
        /// (3)", with Left 1 just "Key".
        /// </summary>
        public string GetText()
        {
            return Left > 1 ? Name + " (" + Left + ")" : Name;
        }
    }
    
    /// <summary>
    /// The sheets of the desk and the names on them.
    /// </summary>
    public class DeskSheets
    {
        protected List<GameObject> sheets = new List<GameObject>();
        protected List<DeskItem> items = new List<DeskItem>();
        
        public List<GameObject> Sheets()
        {
            return sheets;
        }
        
        public List<DeskItem> Items()
        {
            return items;
        }
        
        public GameObject SheetGO(int n)
        {
            // Out-of-range indices are clamped to the first or last sheet instead of failing.
            if (sheets.Count == 0)
                return null;
            return sheets[Mathf.Clamp(n, 0, sheets.Count - 1)];
        }
        
        /// <summary>
        /// Number of names not crossed out yet.
        /// </summary>
        public int HowMuchObjects()
        {
            int count = 0;
            foreach (DeskItem item in items)
            {
                if (!item.Crossed)
                    count++;
            }
            return count;
        }
        
        /// <summary>
        /// A sheet with no names, including an index past the end, counts as collected.
        /// </summary>
        public bool IsSheetCollected(int n)
        {
            foreach (DeskItem item in items)
            {
                if (item.Sheet == n && !item.Crossed)
                    return false;
            }
            return true;
        }
        
        /// <summary>
        /// Falls back to sheet 0 when every sheet is collected or there are none.
        /// </summary>
        public int FirstUnCollected()
        {
            for (int i = 0; i < sheets.Count; i++)
            {
                if (!IsSheetCollected(i))
                    return i;
            }
            return 0;
        }
        
        /// <summary>
        /// Falls back to the last sheet when all are collected, or to 0 when there are no sheets.
        /// </summary>
        public int LastUnCollected()
        {
            for (int i = sheets.Count - 1; i >= 0; i--)
            {
                if (!IsSheetCollected(i))
                    return i;
            }
            return Mathf.Max(0, sheets.Count - 1);
        }
        
        /// <summary>
        /// Linear search that returns the first item listing the object, or null if none does.
        /// </summary>
        public DeskItem ItemOf(HiddenObject ho)
        {
            foreach (DeskItem item in items)
            {
                if (item.Objects.Contains(ho))
                    return item;
            }
            return null;
        }
    }
    
    void Awake()
    {
        Instance = this;
    }
    
    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }
    
    void OnEnableInterface()
    {
        Instance = this;
        // Clears first, so the previous scene's sheets, lists and tweens are gone before anything
        // is built.
        Clear();
        
        HiddenObjectGame game = HiddenObjectGame.instance;
        if (game == null)
            return;
        
        // Must come before BuildSheets, which parents the new sheets under RootOfSheet and needs
        // it to exist.
        InitCameraAndRoot();
        BuildSheets(game);
        
        // From here the game asks the desk for the number of objects left, and the global hint
        // calls HintAnObject.
        game.CountOfObjectDelegateFunction = CountOfObjectsLeft;
        AHint.globalHintDelegate = HintAnObject;
        StartCoroutine(ChargeHint(0f));
        
        if (DeskObjectSheetIndicator.instance != null)
        {
            DeskObjectSheetIndicator.instance.RebuildIndicator(Sheets.Sheets().Count);
        }
        
        // Opens on the first sheet with names left and places it without a tween.
        CurrentSheet = Sheets.FirstUnCollected();
        RootOfSheet.transform.localPosition = SheetRootPosition(CurrentSheet);
        SetIndicator();
    }
    
    void OnDisableInterface()
    {
        StopItweens();
    }
    
    void InitCameraAndRoot()
    {
        if (HOPreCuttingCamera == null)
        {
            if (GameInterfaceManager.Instance != null)
                HOPreCuttingCamera = GameInterfaceManager.Instance.mainInterfaceCamera;
            if (HOPreCuttingCamera == null)
                HOPreCuttingCamera = WindowsManager.GetCameraThatContainsObject(gameObject);
            if (HOPreCuttingCamera == null)
                HOPreCuttingCamera = Camera.main;
        }
        
        if (RootOfSheet == null)
        {
            RootOfSheet = new GameObject("RootOfSheet");
            RootOfSheet.transform.parent = transform;
            RootOfSheet.transform.localPosition = Vector3.zero;
        }
        
        // rootStartPosition is taken on the first enable only, so later scenes keep measuring from
        // the same origin; Clear moves the root back there.
        if (!rootInited)
        {
            rootStartPosition = RootOfSheet.transform.localPosition;
            rootInited = true;
        }
    }
    
    // one name per hidden-object entry of the game, in the game's order, perSheet names a sheet
    void BuildSheets(HiddenObjectGame game)
    {
        Sheets = new DeskSheets();
        
        int columns = Mathf.Max(1, game.HorizontalNumbers);
        int rows = Mathf.Max(1, game.VerticalNumbers);
        // Names per sheet; each bound is raised to at least 1 so that a zero setting cannot cause
        // a division by zero below.
        int perSheet = Mathf.Max(1, game.GetNumberOfShowObject());
        
        int index = 0;
        foreach (KeyValuePair<string, List<HiddenObject>> pair in game.returnHiddenObjects())
        {
            DeskItem item = new DeskItem();
            item.Objects.AddRange(pair.Value);
            item.Name = GetItemName(pair.Key, pair.Value);
            // Integer division places names in game order: with 6 per sheet, index 13 goes to
            // sheet 2, slot 13 % 6 = 1.
            item.Sheet = index / perSheet;
            
            foreach (HiddenObject ho in pair.Value)
            {
                // Objects already marked collected are neither counted nor added to
                // RemovableObjects.
                if (ho != null && !ho.HOInfo.isCollect)
                {
                    item.Left++;
                    RemovableObjects.Add(ho);
                }
            }
            
            // Adds sheets until item.Sheet exists; because the sheet index rises by at most one
            // per item, this adds at most one sheet each time.
            while (Sheets.Sheets().Count <= item.Sheet)
            {
                GameObject sheet = new GameObject("Sheet" + Sheets.Sheets().Count);
                sheet.transform.parent = RootOfSheet.transform;
                // Sheet n sits n * SheetSize.x to the right of the root's origin: 360 for sheet 2
                // with the default width.
                sheet.transform.localPosition = new Vector3(Sheets.Sheets().Count * SheetSize.x, 0f, 0f);
                Sheets.Sheets().Add(sheet);
            }
            
            GameObject sheetGO = Sheets.SheetGO(item.Sheet);
            item.Text = HOTextObject.CreateTextObject(item.GetText(), sheetGO);
            item.Text.transform.parent = sheetGO.transform;
            item.Text.transform.localPosition = SlotPosition(index % perSheet, columns, rows);
            
            // A name whose copies were all collected before the build starts out crossed.
            if (item.Left == 0)
            {
                item.Crossed = true;
                item.Text.ConnectCross();
            }
            
            Sheets.Items().Add(item);
            index++;
        }
    }
    
    string GetItemName(string key, List<HiddenObject> objects)
    {
        foreach (HiddenObject ho in objects)
        {
            // Uses the localized name of the first copy that has a LocalName, and otherwise a
            // short form of the game's key.
            if (ho != null && !string.IsNullOrEmpty(ho.LocalName))
                return ho.GetRightName();
        }
        return HiddenObjectGame.GetShortName(key);
    }
    
    Vector3 SlotPosition(int slot, int columns, int rows)
    {
        // Fills a sheet row by row, left to right, centred on the sheet. For a 180x30 sheet with 3
        // columns and 2 rows, slot 4 lands in column 1, row 1, with 60x15 cells, so x = -90 +
        // 1.5*60 = 0 and y = 15 - 1.5*15 = -7.5.
        int column = slot % columns;
        int row = (slot / columns) % rows;
        float cellWidth = SheetSize.x / columns;
        float cellHeight = SheetSize.y / rows;
        return new Vector3(-SheetSize.x / 2f + (column + 0.5f) * cellWidth, SheetSize.y / 2f - (row + 0.5f) * cellHeight, -1f);
    }
    
    Vector3 SheetRootPosition(int sheet)
    {
        // Shifting the root left by whole sheets brings sheet n to where sheet 0 started; sheet 2
        // with an x origin of 0 gives -360.
        return new Vector3(rootStartPosition.x - sheet * SheetSize.x, rootStartPosition.y, rootStartPosition.z);
    }
    
    int CountOfObjectsLeft()
    {
        return RemovableObjects.Count;
    }
    
    // takes down the names of the previous scene
    void Clear()
    {
        // Stops any slide first, so no tween keeps moving the root after it is reset below.
        StopItweens();
        if (Sheets != null)
        {
            // Each name's text is parented to its sheet, so destroying the sheets removes the
            // texts with them.
            foreach (GameObject sheet in Sheets.Sheets())
            {
                if (sheet != null)
                    Destroy(sheet);
            }
        }
        Sheets = null;
        RemovableObjects.Clear();
        foundObjects.Clear();
        CurrentSheet = 0;
        if (RootOfSheet != null && rootInited)
            RootOfSheet.transform.localPosition = rootStartPosition;
    }
    
    /// <summary>
    /// An object was found: its name is crossed out (or its count goes down) at once.
    /// </summary>
    public void preRemoveFromDesk(HiddenObject ho)
    {
        // Ignores a repeated report of the same object and any object that belongs to no name.
        if (Sheets == null || foundObjects.Contains(ho))
            return;
        DeskItem item = Sheets.ItemOf(ho);
        if (item == null)
            return;
        
        // Recorded here so hints skip the object while RemovableObjects still counts it until
        // RemoveFromDesk.
        foundObjects.Add(ho);
        if (HiddenObjectGame.instance != null)
            HiddenObjectGame.instance.HideHOInfo(ho);
        
        // At 0 the name is crossed out; above 0 only its count text changes, so "Key (3)" becomes
        // "Key (2)".
        item.Left--;
        if (item.Left <= 0)
        {
            item.Crossed = true;
            item.Text.ConnectCross();
        }
        else
        {
            item.Text.setText(item.GetText());
        }
    }
    
    /// <summary>
    /// The found object has flown to the desk: it leaves the objects to find.
    /// </summary>
    public void RemoveFromDesk(HiddenObject ho)
    {
        // Either removal does nothing for an object not in that list.
        RemovableObjects.Remove(ho);
        foundObjects.Remove(ho);
    }
    
    /// <summary>
    /// Brings the names in line with what is crossed out and leaves a sheet whose names are all crossed out.
    /// </summary>
    public void RebuildSheetFromHOTextCrossLine()
    {
        if (Sheets == null)
            return;
        foreach (DeskItem item in Sheets.Items())
        {
            if (item.Crossed)
                item.Text.ConnectCross();
            else
                item.Text.setText(item.GetText());
        }
        // Moves only if names remain and every name on the shown sheet is crossed out.
        if (Sheets.HowMuchObjects() > 0 && Sheets.IsSheetCollected(CurrentSheet))
            ShowFirstUncrossed();
    }
    
    /// <summary>
    /// The objects not found yet.
    /// </summary>
    public List<HiddenObject> ReturnParticipatorHiddenObjects()
    {
        List<HiddenObject> result = new List<HiddenObject>();
        foreach (HiddenObject ho in RemovableObjects)
        {
            if (ho != null && !foundObjects.Contains(ho))
                result.Add(ho);
        }
        return result;
    }
    
    // the group's hint, once it is set up (the frame after), charges with the mini-game hint's times
    IEnumerator ChargeHint(float delay)
    {
        yield return new WaitForSeconds(delay);
        ((MGHint)AHint.instance).StartHintCharge();
    }

    // the hint used: it lights an object not found yet, and charges again once it is down
    bool HintAnObject()
    {
        // Lights the first object still to find, in RemovableObjects order; with none left it
        // returns false and starts no new charge.
        List<HiddenObject> left = ReturnParticipatorHiddenObjects();
        if (left.Count == 0)
            return false;
        left[0].RunHintParticalEffect();
        // The next charge starts once the mini-game hint's down time has passed.
        StartCoroutine(ChargeHint(((MGHint)AHint.instance).GetDownTime()));
        return true;
    }
    
    public void ShowNextSheet()
    {
        MoveToSheet(NextUnCollected(1));
    }
    
    public void ShowPrevSheet()
    {
        MoveToSheet(NextUnCollected(-1));
    }
    
    public void ShowCurrentSheet()
    {
        MoveToSheet(CurrentSheet);
    }
    
    public void ShowFirstUncrossed()
    {
        if (Sheets != null)
            MoveToSheet(Sheets.FirstUnCollected());
    }
    
    public void StopItweens()
    {
        if (RootOfSheet != null)
            iTween.Stop(RootOfSheet);
        SheetIsMove = false;
    }
    
    // the nearest sheet in that direction with names left, else the current one
    int NextUnCollected(int step)
    {
        if (Sheets == null)
            return CurrentSheet;
        // Walks from the sheet next to CurrentSheet in the step's direction and stops at either
        // end; from sheet 1 of 4 with step 1 it checks 2, then 3.
        for (int i = CurrentSheet + step; i >= 0 && i < Sheets.Sheets().Count; i += step)
        {
            if (!Sheets.IsSheetCollected(i))
                return i;
        }
        return CurrentSheet;
    }
    
    void MoveToSheet(int n)
    {
        if (Sheets == null || Sheets.Sheets().Count == 0 || RootOfSheet == null)
            return;
        
        // Clamped, so callers may pass any index.
        CurrentSheet = Mathf.Clamp(n, 0, Sheets.Sheets().Count - 1);
        SetIndicator();
        
        // Stops a slide under way, so a new slide does not run on top of it.
        iTween.Stop(RootOfSheet);
        Vector3 target = SheetRootPosition(CurrentSheet);
        // No tween is started when the root is already in place, because OnSheetMoved would then
        // never run to clear SheetIsMove.
        if (RootOfSheet.transform.localPosition == target)
        {
            SheetIsMove = false;
            return;
        }
        
        SheetIsMove = true;
        // When the slide ends, oncomplete calls OnSheetMoved on the desk's own object.
        iTween.MoveTo(RootOfSheet, iTween.Hash("position", target, "islocal", true, "time", SheetMoveTime,
            "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnSheetMoved", "oncompletetarget", gameObject));
    }
    
    void OnSheetMoved()
    {
        SheetIsMove = false;
    }
    
    void SetIndicator()
    {
        if (DeskObjectSheetIndicator.instance != null)
            DeskObjectSheetIndicator.instance.SetIndicator(CurrentSheet);
    }
}
