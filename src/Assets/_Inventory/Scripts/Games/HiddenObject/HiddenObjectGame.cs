/*
 * Sets up a hidden-object round: it picks the current target from TargetsObjectsList, then builds
 * the stack of object groups the player must find and stores it in the player's save so that a
 * return visit restores the same set. returnHiddenObjects drives the build. It reads the level's
 * "Run" trigger to tell a first visit from a return, pools scene objects by tag, and splits them
 * through CreateOrder into target groups and ordinary groups. When the stack is short, it tops it
 * up from background objects. FindTargetObject must run first, in Start, because it sets
 * LevelTargetName and MainObjectName. The tags "HOObject" and "HOBackgroundObject" are the shared
 * state that decides which objects take part.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class HiddenObjectGame : MonoBehaviour, ICheats
{
    /// <summary>
    /// Grid size whose product GetNumberOfShowObject returns; 3 by 2 gives 6 by default.
    /// </summary>
    protected int horizontalNumbers = 3, verticalNumbers = 2;

    #region Properties

    public int HorizontalNumbers
    {
        get { return horizontalNumbers; }
        set { horizontalNumbers = value; }
    }
    public int VerticalNumbers
    {
        get { return verticalNumbers; }
        set { verticalNumbers = value; }
    }

    #endregion

    /// <summary>
    /// Upper bound on the number of groups pushed onto the find stack, counting target groups and
    /// filler groups alike.
    /// </summary>
    public int NumberOfObjects = 15;
    /// <summary>
    /// Zero means not yet computed; GetNumberOfShowObject fills it on first use.
    /// </summary>
    protected int NumberOfShowObjects = 0;
    public string MainObjectName = string.Empty;
    public string GoByWay = string.Empty;
    /// <summary>
    /// The current target's trigger with "Picked" removed; it is the save key and the level name
    /// for the "Run" trigger.
    /// </summary>
    string LevelTargetName = string.Empty;
    
    #region Target Objects

    /// <summary>
    /// A collectible target: its trigger reaching TrueState means it was already picked, and name
    /// is the short name of the scene objects that stand for it.
    /// </summary>
    [Serializable]
    public class TargetObjectData
    {
        public InventoryToPanelObject inventObject;
        public string name = string.Empty;
        public string trigger = string.Empty;
    }

    public List<TargetObjectData> TargetsObjectsList = new List<TargetObjectData>();

    #endregion

    #region Hidden Objects

    public delegate int CountOfObjectDelegate();
    /// <summary>
    /// Must be assigned before GetCurrentObjectsCountFromDesk is called, or that call throws a
    /// NullReferenceException.
    /// </summary>
    public CountOfObjectDelegate CountOfObjectDelegateFunction;

    /// <summary>
    /// Built once by returnHiddenObjects and then returned as is; each entry pairs a key name with
    /// the objects that count as one find.
    /// </summary>
    Stack<KeyValuePair<string, List<HiddenObject>>> myHOObjects;

    #endregion

    #region Start
    private float prevFixedTime = 0;
    /// <summary>
    /// Runs physics at the largest allowed step for the life of this component; OnDestroy puts the
    /// saved step back.
    /// </summary>
    void Awake()
    {
        instance = this;
        prevFixedTime = Time.fixedDeltaTime;
        Time.fixedDeltaTime = Time.maximumDeltaTime;
        LevelsManager.OnLevelLoadedAndFadeWasHiden += OnLevelLoadedAndFadeWasHiden;
        LevelsManager.OnLevelStartEnding += OnLevelStartEnding;
    }

    /// <summary>
    /// Selects the target and registers an achievement entry for it unless the achievement was
    /// already shown. It then switches the interface to hidden-object mode, loading the interface
    /// first if no instance exists.
    /// </summary>
    void Start()
    {

        TargetObjectData myObject = FindTargetObject();

        SaveGame sav = GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save;

        Dictionary<string, bool> mySaveAchievement = sav.AchievementsHO;

        if ((myObject != null) && (myObject.inventObject != null))
        {
            // The ContainsKey check keeps Dictionary.Add from throwing when the key is already
            // present on a later visit.
            if ((GlobalsBridge.Instance.TriggerManager.GetTriggerState("AchievementHO_is_Showed") != TriggerManager.TriggerState.TrueState) && !mySaveAchievement.ContainsKey(myObject.inventObject.isPickedTrigger))
            {
                mySaveAchievement.Add(myObject.inventObject.isPickedTrigger, false);
            }
            myObject.inventObject.transform.root.gameObject.AddComponent<HOInventoryObject>();
        }
        else
        {
            Debug.Log("Target object is null");
        }

        if (GameInterfaceManager.Instance == null)
        {
            GameInterfaceManager.LoadInterface();
        }
        GameInterfaceManager.CurrentState = GameInterfaceManager.InterfaceState.HiddenObject;
    }
    #endregion

    #region Init Hidden Objects
    /// <summary>
    /// Walks the targets in list order. Already-picked targets have their scene child hidden, and
    /// the first unpicked one becomes the current target, setting MainObjectName and
    /// LevelTargetName as a side effect. Returns null when every target is picked. Example: with
    /// triggers true, false, false, the first child is hidden and the second entry is returned.
    /// </summary>
    public TargetObjectData FindTargetObject()
    {

        for (int i = 0; i < TargetsObjectsList.Count; i++)
        {
            if (GlobalsBridge.Instance.TriggerManager.GetTriggerState(TargetsObjectsList[i].trigger) == TriggerManager.TriggerState.TrueState)
            {
                Transform foundedDeactivatedObjToSpawn = Radical.FindChildIncludingDeactivated(transform, TargetsObjectsList[i].name);
                if (foundedDeactivatedObjToSpawn != null) foundedDeactivatedObjToSpawn.gameObject.SetActive(false);
            }
            else
            {
                MainObjectName = TargetsObjectsList[i].name;
                LevelTargetName = TargetsObjectsList[i].trigger.Replace("Picked", string.Empty);

                return TargetsObjectsList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Builds the find stack on the first call only; later calls return the cached stack even if
    /// scene tags have changed since.
    /// </summary>
    public Stack<KeyValuePair<string, List<HiddenObject>>> returnHiddenObjects()
    {
        if (myHOObjects != null) return myHOObjects;

        GameObject[] lightObjects = GetGameObjects("HOObject");

        for (int i = 0; i < lightObjects.Length; i++)
        {
            // Each HOObject is initialised before any saved record is applied to it.
            lightObjects[i].GetComponent<HiddenObject>().Init();
        }

        PlayersManager PM = GlobalsBridge.Instance.PlayersManager;

        TriggerManager.TriggerState mainTriggerState = TriggerManager.TriggerState.UnAssigned;

        // The state is read before the trigger is set true below, so UnAssigned still identifies a
        // first visit.
        mainTriggerState = GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState(LevelTargetName, "Run");

        List<HiddenObject> tempList = null;
        GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue(LevelTargetName, "Run");

        bool wasLoaded = false;

        // Objects already collected for earlier, picked targets are retagged as background so they
        // cannot be chosen again in this round.
        foreach (TargetObjectData targetData in TargetsObjectsList)
        {
            if (GlobalsBridge.Instance.TriggerManager.GetTriggerState(targetData.trigger) == TriggerManager.TriggerState.TrueState)
            {
                LoadFromPreviousHOInfo(targetData.trigger.Replace("Picked", string.Empty), PM);
            }
        }

        if (mainTriggerState == TriggerManager.TriggerState.UnAssigned)
        {
            // load HO for level first time
            GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue(LevelTargetName, "Run");
            tempList = CreateSimpleList("HOObject");
        }
        else if (mainTriggerState == TriggerManager.TriggerState.TrueState)
        {
            // load HO from memory
            tempList = LoadFromHOInfo(LevelTargetName, PM);
            wasLoaded = true;
        }

        myHOObjects = new Stack<KeyValuePair<string, List<HiddenObject>>>();

        List<KeyValuePair<string, List<HiddenObject>>> mainDictionary = new List<KeyValuePair<string, List<HiddenObject>>>();
        List<KeyValuePair<string, List<HiddenObject>>> simpleDictionary = new List<KeyValuePair<string, List<HiddenObject>>>();

        // CreateOrder consumes tempList: duplicate groups are removed from it as they are
        // gathered.
        CreatePrimaryOrder(ref simpleDictionary, ref mainDictionary, ref tempList);

        // wasLoaded makes the fill keep the list order instead of shuffling.
        FillPrimaryOrder(ref simpleDictionary, ref mainDictionary, ref myHOObjects, wasLoaded);

        // Any HOObject whose short name matches no key in the stack is demoted to background, so
        // only chosen objects keep the HOObject tag.
        List<HiddenObject> cotainerForBackgroundObj = CreateSimpleList("HOObject");

        foreach (HiddenObject HO in cotainerForBackgroundObj)
        {
            bool founded = false;
            foreach (KeyValuePair<string, List<HiddenObject>> pair in myHOObjects)
            {
                if (GetShortName(HO.name).Equals(GetShortName(pair.Key)))
                {
                    founded = true;
                    break;
                }
            }

            if (!founded)
            {
                HO.tag = "HOBackgroundObject";
            }
        }

        // A short stack is topped up from background objects; for example, 12 groups with
        // NumberOfObjects 15 adds 3 more.
        if (myHOObjects.Count < NumberOfObjects)
        {
            mainDictionary.Clear();
            simpleDictionary.Clear();
            tempList = CreateSimpleList("HOBackgroundObject");

            CreateSecondaryOrder(ref simpleDictionary, ref mainDictionary, ref tempList);

            FillSecondariOrder(ref simpleDictionary, ref myHOObjects);
        }

        // Saving only on the first visit keeps Dictionary.Add in SaveToHOInfo from meeting an
        // existing key.
        if (mainTriggerState == TriggerManager.TriggerState.UnAssigned)
        {
            SaveToHOInfo(myHOObjects, LevelTargetName, PM);
        }

        //Enable all colliders when initialization finished
        for (int i = 0; i < lightObjects.Length; i++)
        {
            lightObjects[i].GetComponent<HiddenObject>().EnableMeshCollider();
        }

        return myHOObjects;
    }

    /// <summary>
    /// Groups objects into find entries. Objects with non-target names go to simpleDictionary,
    /// objects named MainObjectName go to mainDictionary, and objects named after other targets are
    /// dropped. A Duplicate object pulls every object with its short name into one entry keyed by
    /// that short name and removes them all from tempList. A single object is keyed by its full
    /// name. Example: Cup_1 and Cup_2, both Duplicate, give one entry "Cup" holding two objects.
    /// </summary>
    private void CreateOrder(ref List<KeyValuePair<string, List<HiddenObject>>> simpleDictionary, ref List<KeyValuePair<string, List<HiddenObject>>> mainDictionary, ref List<HiddenObject> tempList)
    {
        List<HiddenObject> temp = new List<HiddenObject>();

        int i;
        for (i = 0; i < tempList.Count; i++)
        {
            HiddenObject HOInfo = tempList[i];

            string Name = GetShortName(HOInfo.name);
            
            if (!IsStringAPartOfTargetList(Name))
            {
                if (HOInfo.HOInfo.Duplicate)
                {
                    KeyValuePair<string, List<HiddenObject>> val = new KeyValuePair<string, List<HiddenObject>>(Name, EscapeFromDuplication(tempList, Name));
                    simpleDictionary.Add(val);
                    // The current object was removed from tempList, so the index steps back to
                    // read the element that slid into its place.
                    i--;
                }
                else
                {
                    temp = new List<HiddenObject>();
					temp.Add(HOInfo);
                    KeyValuePair<string, List<HiddenObject>> val = new KeyValuePair<string, List<HiddenObject>>(HOInfo.name, temp);
                    simpleDictionary.Add(val);
                }
            }
            else
            {
                if (Name == MainObjectName)
                {
                    if (HOInfo.HOInfo.Duplicate)
                    {
                        KeyValuePair<string, List<HiddenObject>> val = new KeyValuePair<string, List<HiddenObject>>(Name, EscapeFromDuplication(tempList, Name));
                        mainDictionary.Add(val);
                        i--;
                    }
                    else
                    {
                        temp = new List<HiddenObject>();
                        temp.Add(HOInfo);
                        KeyValuePair<string, List<HiddenObject>> val = new KeyValuePair<string, List<HiddenObject>>(HOInfo.name, temp);
                        mainDictionary.Add(val);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The primary and secondary wrappers run the same grouping; only the input list differs.
    /// </summary>
    private void CreatePrimaryOrder(ref List<KeyValuePair<string, List<HiddenObject>>> simpleDictionary, ref List<KeyValuePair<string, List<HiddenObject>>> mainDictionary, ref List<HiddenObject> tempList)
    {
        CreateOrder(ref simpleDictionary, ref mainDictionary, ref tempList);
    }

    private void CreateSecondaryOrder(ref List<KeyValuePair<string, List<HiddenObject>>> simpleDictionary, ref List<KeyValuePair<string, List<HiddenObject>>> mainDictionary, ref List<HiddenObject> tempList)
    {
        CreateOrder(ref simpleDictionary, ref mainDictionary, ref tempList);
    }

    /// <summary>
    /// Pushes target entries first, so they sit at the bottom of the stack, then ordinary entries
    /// until NumberOfObjects is reached. count rises for every target entry, even past the cap.
    /// Example: 1 target entry, 20 ordinary entries and a cap of 15 push 1 plus 14.
    /// </summary>
    private void FillPrimaryOrder(ref List<KeyValuePair<string, List<HiddenObject>>> simpleDictionary, ref List<KeyValuePair<string, List<HiddenObject>>> mainDictionary, ref Stack<KeyValuePair<string, List<HiddenObject>>> myHOObjects, bool wasLoaded)
    {
        int count = 0;

        foreach (KeyValuePair<string, List<HiddenObject>> info in mainDictionary)
        {
            if (count++ < NumberOfObjects)
            {
                myHOObjects.Push(info);
            }
        }

        if (!wasLoaded)
        {
            // A fresh visit takes ordinary entries in the order returned by
            // Randomizer.CreateRandomOrder. A loaded list holds only the saved objects and is
            // taken in list order.
            int[] randomOrder = Randomizer.CreateRandomOrder(0, simpleDictionary.Count);

            int i = 0;
            // count++ only runs while i is in range, because && short-circuits.
            while (i < simpleDictionary.Count && count++ < NumberOfObjects)
            {
                myHOObjects.Push(simpleDictionary[randomOrder[i]]);
                ++i;
            }
        }
        else
        {
            int i = 0;
            while (i < simpleDictionary.Count && count++ < NumberOfObjects)
            {
                myHOObjects.Push(simpleDictionary[i]);
                ++i;
            }
        }
    }

    /// <summary>
    /// Starts counting from the current stack size and pushes background entries in random order
    /// until the cap. Each pushed object is retagged HOObject and reset to not collected, so it
    /// takes part as a fresh find.
    /// </summary>
    private void FillSecondariOrder(ref List<KeyValuePair<string, List<HiddenObject>>> simpleDictionary, ref Stack<KeyValuePair<string, List<HiddenObject>>> myHOObjects)
    {
        int count = myHOObjects.Count;
        int[] randomOrder = Randomizer.CreateRandomOrder(0, simpleDictionary.Count);

        int i = 0;
        while (i < simpleDictionary.Count && count++ < NumberOfObjects)
        {
            foreach (HiddenObject info in simpleDictionary[randomOrder[i]].Value)
            {
                info.HOInfo.isCollect = false;
                info.tag = "HOObject";
            }

            myHOObjects.Push(simpleDictionary[randomOrder[i]]);
            ++i;
        }
    }

    /// <summary>
    /// Exact comparison against every target's name, whether picked or not.
    /// </summary>
    private bool IsStringAPartOfTargetList(string name)
    {
        foreach (TargetObjectData target in TargetsObjectsList)
        {
            if (target.name == name) return true;
        }
        return false;
    }
    #endregion

    #region CheckHO
    /// <summary>
    /// Flattens every object of every entry into new info records and stores them under levelName;
    /// Dictionary.Add throws if the level already has an entry.
    /// </summary>
    private void SaveToHOInfo(Stack<KeyValuePair<string, List<HiddenObject>>> stack, string levelName, PlayersManager PM)
    {
        List<HiddenObject.HiddenObjectInfo> List = new List<HiddenObject.HiddenObjectInfo>();

        foreach (KeyValuePair<string, List<HiddenObject>> pair in stack)
        {
            foreach (HiddenObject hiddenObj in pair.Value)
            {
                HiddenObject.HiddenObjectInfo data = new HiddenObject.HiddenObjectInfo();

                data.Name = hiddenObj.HOInfo.Name;
                data.LocalName = hiddenObj.HOInfo.LocalName;
                data.Duplicate = hiddenObj.HOInfo.Duplicate;
                data.isCollect = hiddenObj.HOInfo.isCollect;

                List.Add(data);
            }
        }

        PM.Players.CurrentPlayer.save.HiddenObjectsOnLevel.Add(levelName, List);
    }

    /// <summary>
    /// Rebuilds the object list from the save. Every scene object tagged HOObject or
    /// HOBackgroundObject that has a HiddenObject is matched by name to the saved records. A
    /// matched object takes its saved record as HOInfo and is hidden if it was collected. Returns
    /// an empty list when the level has no saved entry.
    /// </summary>
    private List<HiddenObject> LoadFromHOInfo(string levelName, PlayersManager PM)
    {
        List<HiddenObject> result = new List<HiddenObject>();

        if (PM.Players.CurrentPlayer.save.HiddenObjectsOnLevel.ContainsKey(levelName))
        {
            List<HiddenObject.HiddenObjectInfo> List = PM.Players.CurrentPlayer.save.HiddenObjectsOnLevel[levelName];
            int count = 0;

            List<GameObject> objectHO = new List<GameObject>();

            GameObject[] lightObjects = GetGameObjects("HOObject");
            GameObject[] darkObjects = GetGameObjects("HOBackgroundObject");

            foreach (GameObject lightObj in lightObjects)
            {
                if (lightObj.GetComponent<HiddenObject>() != null)
                    objectHO.Add(lightObj);
            }

            foreach (GameObject darkObj in darkObjects)
            {
                if (darkObj.GetComponent<HiddenObject>() != null)
                    objectHO.Add(darkObj);
            }

            foreach (GameObject obj in objectHO)
            {
                HiddenObject HO = obj.GetComponent<HiddenObject>();
                foreach (HiddenObject.HiddenObjectInfo info in List)
                {
                    if (info.Name.Equals(HO.name))
                    {
                        if (info.isCollect)
                        {
                            HO.gameObject.SetActive(false);
                            count++;
                        }
                        // The component now holds the saved record itself, so flag changes made
                        // through either one are seen by both.
                        HO.HOInfo = info;
                        result.Add(HO);
                    }
                }
            }

            // When every matched object was already collected, the round is checked after one
            // second. With no matches both counts are zero, so the check runs too.
            if (count == result.Count)
            {
                Invoke("CheckGame", 1f);
            }

        }

        return result;
    }
    
    /// <summary>
    /// Called by name through Invoke; forwards to the MiniGame on the root object.
    /// </summary>
    public void CheckGame()
    {
        MiniGame game = transform.root.GetComponent<MiniGame>();

        game.CheckGame();
    }

    /// <summary>
    /// Applies an earlier level's saved records to the current HOObjects. Matched objects take the
    /// saved record, and collected ones are moved to the background tag.
    /// </summary>
    private void LoadFromPreviousHOInfo(string levelName, PlayersManager PM)
    {
        if (PM.Players.CurrentPlayer.save.HiddenObjectsOnLevel.ContainsKey(levelName))
        {
            List<HiddenObject.HiddenObjectInfo> List = PM.Players.CurrentPlayer.save.HiddenObjectsOnLevel[levelName];
            GameObject[] lightObjects = GetGameObjects("HOObject");

            foreach (GameObject obj in lightObjects)
            {
                HiddenObject HO = obj.GetComponent<HiddenObject>();

                foreach (HiddenObject.HiddenObjectInfo info in List)
                {
                    if (info.Name.Equals(HO.name))
                    {
                        if (info.isCollect)
                        {
                            HO.gameObject.tag = "HOBackgroundObject";
                        }
                        HO.HOInfo = info;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Marks the object collected both on its component and in the current level's save records,
    /// stopping at the first record with the same name. Does nothing when the level has no saved
    /// entry.
    /// </summary>
    public void HideHOInfo(HiddenObject ho)
    {
        PlayersManager PM = GlobalsBridge.Instance.PlayersManager;

        if (PM.Players.CurrentPlayer.save.HiddenObjectsOnLevel.ContainsKey(LevelTargetName))
        {
            List<HiddenObject.HiddenObjectInfo> List = PM.Players.CurrentPlayer.save.HiddenObjectsOnLevel[LevelTargetName];

            foreach (HiddenObject.HiddenObjectInfo info in List)
            {
                if (info.Name.Equals(ho.name))
                {
                    ho.HOInfo.isCollect = true;
                    info.isCollect = true;
                    break;
                }
            }
        }
    }
    #endregion

    #region Helpers
    /// <summary>
    /// Returns one HiddenObject component per object carrying the tag, in the order
    /// FindGameObjectsWithTag gives them.
    /// </summary>
    private List<HiddenObject> CreateSimpleList(string tag)
    {
        List<HiddenObject> tempList = new List<HiddenObject>();
        GameObject[] lightObjects = GetGameObjects(tag);

        foreach(GameObject obj in lightObjects)
        {
            tempList.Add(obj.GetComponent<HiddenObject>());
        }        
        return tempList;
    }

    public int GetCurrentObjectsCountFromDesk()
    {
        return CountOfObjectDelegateFunction();
    }

    public string GetTargetObjectName()
    {
        return MainObjectName;
    }

    /// <summary>
    /// Calls FindTargetObject again, which repeats its side effects, then sets the target's
    /// achievement flag to true. The indexer adds the key when it is absent. Always returns true.
    /// </summary>
    public bool SetProcessHint()
    {
        GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.AchievementsHO[FindTargetObject().inventObject.isPickedTrigger] = true;
        return true;
    }

    /// <summary>
    /// Collects every object whose short name equals nameHO, then removes them from the caller's
    /// list. Removal is a second pass because a list cannot change while foreach walks it.
    /// </summary>
    protected List<HiddenObject> EscapeFromDuplication(List<HiddenObject> HO, string nameHO)
    {
        List<HiddenObject> result = new List<HiddenObject>();

        foreach (HiddenObject obj in HO)
        {
            if (GetShortName(obj.name) == nameHO)
            {
                result.Add(obj);
            }
        }

        foreach (HiddenObject obj in result)
        {
            HO.Remove(obj);
        }

        return result;
    }

    public static HiddenObjectGame instance = null;

    /// <summary>
    /// Computes the grid product on first use; a zero product is recomputed on every call.
    /// </summary>
    public int GetNumberOfShowObject()
    {
        if (NumberOfShowObjects == 0)
        {
            NumberOfShowObjects = HorizontalNumbers * VerticalNumbers;
        }
        return NumberOfShowObjects;
    }

    GameObject[] GetGameObjects(string tag)
    {
        return GameObject.FindGameObjectsWithTag(tag);
    }

    /// <summary>
    /// Takes the longest run of non-space characters that is followed by an underscore and digits.
    /// For example, "Cup_12" gives "Cup" and "Cup_3_1" gives "Cup_3". "Cup" has no match, so the
    /// name is returned whole.
    /// </summary>
    static Regex RegexName = new Regex(@"\S+(?=_\d+)");
    public static string GetShortName(string Name)
    {
        string str = RegexName.Match(Name).Value;
        return (str.Length > 0) ? str : Name;
    }
    #endregion

    
    #region ICheats Implementation
    /// <summary>
    /// Solves the round by processing every participating object from the desk; the cheat argument
    /// is not read.
    /// </summary>
    public void CheatSolvedGame(string cheat)
    {
        List<HiddenObject> HObjList = DeskObject.Instance.ReturnParticipatorHiddenObjects();
        foreach (HiddenObject hObj in HObjList)
        {
            hObj.ProcessHiddenObject();
        }
    }

    /// <summary>
    /// The single cheat name this class answers to.
    /// </summary>
    public string[] GetNames()
    {
        return new string[] {"HO"};
    }
    #endregion
    /// <summary>
    /// Level Event handlers
    /// </summary>
    private void OnLevelLoadedAndFadeWasHiden()
    {
        // Registers this game with the back button; the handler then unsubscribes itself, so it
        // runs once per subscription made in Awake.
        BackButtonController.Instance.AddNode(this);
        LevelsManager.OnLevelLoadedAndFadeWasHiden -= OnLevelLoadedAndFadeWasHiden;
    }
    private void OnLevelStartEnding()
    {
        // Removes the back-button node and unsubscribes, so it also runs once.
        BackButtonController.Instance.RemoveNode(this);
        LevelsManager.OnLevelStartEnding -= OnLevelStartEnding;
    }

    /// <summary>
    /// Restores the physics step saved in Awake and clears the shared static hint delegate.
    /// </summary>
    void OnDestroy()
    {
        AHint.globalHintDelegate = null;
        Time.fixedDeltaTime = prevFixedTime;
    }
}
