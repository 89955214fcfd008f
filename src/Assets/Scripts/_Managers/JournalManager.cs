/*
 * Keeps the journal's notes and drives how they are shown two pages at a time. On Init it
 * registers level names in a shared table and marks the current level's trigger. It then repeats
 * that check on every later level load. Page display reads page data from the JournalAndMapManager
 * singleton and asks the JourFiller to create sprites and text meshes. Those are either faded with
 * iTween or made opaque at once. Turn numbers are page indices halved, and a trigger name can be
 * turned into the turn that holds its note.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Журнал. Представляет собой обертку с методами для доступа к JournalFiller. Также кроме этого хранит все записи, которые в последующем будут  
/// записаны в файл сейва.
/// </summary>
public class JournalManager : GlobalManager
{
	#region Поля	

    /// <summary>
    /// Serialized list of notes. GetNotesNames and GetTriggersNames return arrays in the same order
    /// as this list.
    /// </summary>
    [SerializeField]
    private List<JournalNote> notes = new List<JournalNote>();    
    
    /// <summary>
    /// Not serialized, so it must be assigned through JourFiller at runtime before any Show or Hide
    /// call, since those use it directly.
    /// </summary>
    [NonSerialized]
    private JournalFiller jourFiller;
    [SerializeField]
    public string SpriteCollectionName = "JournalPictures";
	
	#endregion

    #region Properties
    public List<JournalNote> Notes
    {
        get { return notes; }
        set { notes = value; }
    }

    public JournalFiller JourFiller
    {
        get { return jourFiller; }
        set { jourFiller = value; }
    }
	
	#endregion

	#region GlobalManager overrides
    /// <summary>
    /// Инициализатор. Заполняет список локаций, отмечает текущую локацию как открытую и подписывается на загрузку уровней.
    /// </summary>    
    public override bool Init()
    {
        // Repeated calls return at once, so the level-load handler is subscribed only once.
        if (initialized) return true;
        
        // Locations must be filled before ProcessTriggers walks the dictionary. The current level
        // is handled here because the event covers only loads after the subscription.
        InitLocations();

        ProcessTriggers(GlobalsBridge.Instance.LevelsManager.CurLevel.GetName());

        LevelsManager.OnLevelLoaded += OnLevelLoaded;

        initialized = true;
        return true;
    }

    private void OnDestroy()
    {
        // Removes the handler from the static event so it is not called on a destroyed manager.
        LevelsManager.OnLevelLoaded -= OnLevelLoaded;
    }
    
    #endregion

    #region Методы для проверки локации на открытие

    /// <summary>
    /// Static, so every instance shares it. Keys are level names; values hold the trigger name with
    /// a "Map" prefix.
    /// </summary>
    public static Dictionary<string, string> locations = new Dictionary<string, string>();

    private void ProcessTriggers(string curLevelName)
    {
        foreach (KeyValuePair<string, string> loc in locations)
        {
            // Removing "Map" turns "MapActive" into "Active", the trigger name checked for the
            // level.
            string locName = loc.Value.Replace("Map", string.Empty);
            if (curLevelName == loc.Key)
            {
                // Only the first visit to a level sets its trigger and sends the unlock event;
                // later visits find the trigger already set. The loop stops at the matching key,
                // and a level not in the dictionary does nothing.
                if (!TriggerVerificator.GetLevelTrigger(loc.Key, locName))
                {
                    TriggerVerificator.SetTriggerLevelTrue(loc.Key, locName);
                    // Вызываем для локации
                    Apsalar.SendEvent("Unlocked location: "+curLevelName);
                }
                break;
            }
        }
    }

    void OnLevelLoaded(LevelsManager.Level lev)
    {
        ProcessTriggers(lev.GetName());
    }

    private void InitLocations()
    {
        // The Count check matters because the dictionary is static: a second manager initializing
        // would otherwise call Add with keys already present, and Add throws on a duplicate key.
        if (locations.Count == 0)
        {
            locations.Add("Prison", "MapActive");
            locations.Add("Tunnel", "MapActive");
            locations.Add("Vault", "MapActive");
            locations.Add("VaultExit", "MapActive");
            locations.Add("Cemetery", "MapActive");
            locations.Add("OutDoors", "MapActive");
            locations.Add("Corridor", "MapActive");
            locations.Add("SittingRoom", "MapActive");
            locations.Add("DarkForest1", "MapActive");
            locations.Add("DarkForest2", "MapActive");
            locations.Add("DarkForest3", "MapActive");
            locations.Add("DarkForest4", "MapActive");
            locations.Add("Bog", "MapActive");
            locations.Add("Bridge", "MapActive");
            locations.Add("CenterStreet", "MapActive");
            locations.Add("SideStreet", "MapActive");
            locations.Add("Pub", "MapActive");
            locations.Add("Pub_Film", "MapActive");
            locations.Add("AntiquaryShop", "MapActive");
            locations.Add("Parking", "MapActive");
            locations.Add("JessRoom", "MapActive");
            locations.Add("JessHouse", "MapActive");
            locations.Add("TheLake", "MapActive");
            locations.Add("TheLakeBarn", "MapActive");
            locations.Add("TheLakeBoat", "MapActive");
            locations.Add("ZackRoom", "MapActive");
            locations.Add("LawrenceHouse", "MapActive");
            locations.Add("LawrenceRoom", "MapActive");
            locations.Add("Laboratory", "MapActive");
        }        
    }
    #endregion

    #region Внутренние методы конкретного журнала

    /// <summary>
    /// Плавно показываем объект
    /// </summary>
    public void Show(GameObject go, float time)
    {
        runAlpha(go, 1f, time);
    }
    /// <summary>
    /// Плавно прячем объект
    /// </summary>
    public void Hide(GameObject go, float time)
    {
        runAlpha(go, 0f, time);
    }

    /// <summary>
    /// Прячим список заметок.
    /// </summary>
    /// <param name="time"></param>
    public void HideTurnWait(int turn, float time, float waitTime)
    {
        // A turn is two facing pages: turn n covers pages 2n and 2n+1. Each page that exists is
        // handled by its own coroutine after waitTime seconds.
        int index;
        index = turn * 2;
        List<JournalAndMapManager.JournalPage> Pages = JournalAndMapManager.instance.TruePages;
        if (Pages.Count > index)
            StartCoroutine(WaitHidePage(Pages[index], index, time, waitTime));
        index = turn * 2 + 1;
        if (Pages.Count > index)
            StartCoroutine(WaitHidePage(Pages[index], index, time, waitTime));
    }
    /// <summary>
    /// Показываем список заметок
    /// </summary>
    /// <param name="time"></param>
    public void ShowTurnWait(int turn, float time, float waitTime)
    {
        int index;
        index = turn * 2;
        List<JournalAndMapManager.JournalPage> Pages = JournalAndMapManager.instance.TruePages;
        if (Pages.Count > index)
            StartCoroutine(WaitShowPage(Pages[index], index, time, waitTime));
        index = turn * 2 + 1;
        if (Pages.Count > index)
            StartCoroutine(WaitShowPage(Pages[index], index, time, waitTime));

        // Runs at once rather than after the wait. It receives the turn's odd page index even when
        // that page does not exist.
        JourFiller.InstanceNumbers(index);
    }
    /// <summary>
    /// Прячем все объекты на страницах доски
    /// </summary>
    /// <param name="time"></param>
    public void HideTurn(int turn, float time)
    {
        int index;
        index = turn * 2;
        List<JournalAndMapManager.JournalPage> Pages = JournalAndMapManager.instance.TruePages;
        if (Pages.Count > index)
            HidePage(Pages[index], index, time);
        index = turn * 2 + 1;
        if (Pages.Count > index)
            HidePage(Pages[index], index, time);
    }

    /// <summary>
    /// Показываем все объекты на страницах доски
    /// </summary>
    /// <param name="time"></param>
    public void ShowTurn(int turn, float time = 0f)
    {
        // Clears what the filler currently shows before the new pair is drawn.
        jourFiller.ClearPages(time);
        int index;
        index = turn * 2;
        List<JournalAndMapManager.JournalPage> Pages = JournalAndMapManager.instance.TruePages;
        if (Pages.Count > index)
            ShowPage(Pages[index], index, time);
        // Only the first turn starts at page 0, so only there is the previous-page button
        // disabled.
        if (index == 0)
        {
            JourFiller.DisablePageButton(JourFiller.PrevPageButton);
        }
        else
        {
            JourFiller.EnablePageButton(JourFiller.PrevPageButton);
        }

        index = turn * 2 + 1;
        if (Pages.Count > index)
            ShowPage(Pages[index], index, time);
        // Next is disabled when the right-hand page index reaches the last page or beyond. With 5
        // pages, turn 2 gives index 5 ≥ 4 and disables it; turn 1 gives 3 < 4 and enables it.
        if (index >= (Pages.Count - 1))
        {
            JourFiller.DisablePageButton(JourFiller.NextPageButton);
        }
        else
        {
            JourFiller.EnablePageButton(JourFiller.NextPageButton);
        }

        JourFiller.InstanceNumbers(index);
    }

    public void ShowTurn(string trigger, float time)
    {
        ShowTurn(GetTurnFromTrigger(trigger), time);
    }

    public void HideTurn(string trigger, float time)
    {
        HideTurn(GetTurnFromTrigger(trigger), time);
    }

    
    /// <summary>
    /// Adds up the page counts of the notes before the one with the given trigger, then halves the
    /// total to get the turn. Notes of 3 and 2 pages before the match give 5/2 = 2, the turn
    /// holding pages 4 and 5. An unknown trigger counts every page.
    /// </summary>
    public int GetTurnFromTrigger(string Trigger)
    {
        int numberOfPages = 0;
        if (JournalAndMapManager.instance.TrueJournalNotes.Count > 0)
            foreach(JournalAndMapManager.JournalNote jn in JournalAndMapManager.instance.TrueJournalNotes)
            {
                if (jn.trigger == Trigger)
                {
                    break;
                }                
                numberOfPages += jn.pages.Count;
            }        
        return (numberOfPages/2);
    }
    /// <summary>
    /// Прячем полный журнал
    /// </summary>
    /// <param name="time"></param>
    public void HideJournal(float time)
    {
        // Fades only the filler's two page-number objects.
        runAlpha(jourFiller.FirstNumber, 0f, time);
        runAlpha(jourFiller.SecondNumber, 0f, time);
    }

    /// <summary>
    /// Показываем полный журнал.
    /// </summary>
    /// <param name="time"></param>
    public void ShowJournal(float time)
    {
        runAlpha(jourFiller.FirstNumber, 1f, time);
        runAlpha(jourFiller.SecondNumber, 1f, time);
    }

    /// <summary>
    /// Отображение одной страницы
    /// </summary>
    public void ShowPage(JournalAndMapManager.JournalPage page, int index, float time)
    {
        // A null picture or text list is skipped, and each item is created for the given page
        // index.
        if (page.Pictures != null)
            foreach (JournalAndMapManager.JournalPage.PictureContent pictureContent in page.Pictures)
            {
                tk2dSprite sprite = jourFiller.CreatePictureFromMetrics(pictureContent.position, JournalAndMapManager.instance.JournalSpriteCollection, pictureContent.SpriteId, index);
                // With a positive time the element fades in over that time; with zero it is made
                // opaque at once.
                if (time > 0f)
                    runAlpha(sprite.gameObject, 1f, time);
                else
                    sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1f);
            }
        if (page.Texts != null)
            foreach (JournalAndMapManager.JournalPage.TextContent textContent in page.Texts)
            {
                tk2dTextMesh t = jourFiller.CreateTextFromMetrics(textContent.position, textContent.text, textContent.font, index);
                if (time > 0f)
                    runAlpha(t.gameObject, 1f, time);
                else
                {
                    // A tk2d text mesh shows a changed colour only after Commit.
                    t.color = new Color(t.color.r, t.color.g, t.color.b, 1f);
                    t.Commit();
                }
            }

    }

    /// <summary>
    /// Сокрытие одной страницы
    /// </summary>
    public void HidePage(JournalAndMapManager.JournalPage page, int index, float time)
    {
    }

    IEnumerator WaitShowPage(JournalAndMapManager.JournalPage page, int index, float time, float seconds)
    {
        // WaitForSeconds counts scaled game time before the page is drawn.
        yield return new WaitForSeconds(seconds);
        ShowPage(page, index, time);
    }
    IEnumerator WaitHidePage(JournalAndMapManager.JournalPage page, int index, float time, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        HidePage(page, index, time);
    }
    #endregion
    
	public string[] GetNotesNames ()
	{
		// Index i of the result matches Notes[i].
		string[] names = new string[Notes.Count];
		for (int i = 0; i < Notes.Count; i++)
			names[i] = Notes[i].Name;

		return names;
	}
	public string[] GetTriggersNames ()
	{
		string[] names = new string[Notes.Count];
		for (int i = 0; i < Notes.Count; i++)
			names[i] = Notes[i].Trigger;

		return names;
	}
	public void AddItem (JournalNote iJC)
	{
		Notes.Add(iJC);
	}
	public void RemoveItem (JournalNote iJC)
	{
		Notes.Remove(iJC);
	}
	public void RemoveItem (int index)
	{
		Notes.RemoveAt(index);
	}
	
	#region Ins
    /// <summary>
    /// Tweens only alpha, towards mean over time seconds, on the object and all its children.
    /// </summary>
    private void runAlpha(GameObject go, float mean, float time)
    {
        iTween.ColorTo(go, iTween.Hash("a", mean, "time", time, "includechildren", true));
    }
    #endregion
    [Serializable]
    public class JournalNote
    {
        public enum JOURNAL_NOTE_MARKER
        {
            STANDARD,
            NEW_PAGE, // Позволяет в Journal Maker ставить новую доску
            NEW_TURN, // Позволяет в Journal Maker ставить новую страницу (по две доски на страницу)
            /// <summary>
            /// NONE has the same value as STANDARD, so the two compare equal.
            /// </summary>
            NONE = STANDARD,
        }

        public enum JOURNAL_OBJECT_TYPE
        {
            TEXT,
            PICTURE
        }

        /// <summary>
        /// Wraps one journal object and keeps it in the field for its kind, so a mixed list can be
        /// serialized with concrete types.
        /// </summary>
        [Serializable]
        public class JournalNoteSaver : IJournalObject
        {
            public PictureJournalObject Picture;
            public TextJournalObject Text;

           public JournalNoteSaver()
            {

            }

           /// <summary>
           /// Reads the object's type, stores it as Picture or Text, sets the other slot to null
           /// and copies the Type. The reference itself is stored, not a copy.
           /// </summary>
           public static JournalNoteSaver CreateFromType(IJournalObject iJC)
            {
                JournalNoteSaver returnElement = new JournalNoteSaver();
                if (iJC.GetJournalType() == JOURNAL_OBJECT_TYPE.PICTURE)
                {
                    returnElement.Picture = (PictureJournalObject)iJC;
                    returnElement.Text = null;

                    returnElement.Type = JOURNAL_OBJECT_TYPE.PICTURE;
                }
                else if (iJC.GetJournalType() == JOURNAL_OBJECT_TYPE.TEXT)
                {
                    returnElement.Text = (TextJournalObject)iJC;
                    returnElement.Picture = null;

                    returnElement.Type = JOURNAL_OBJECT_TYPE.TEXT;
                }

                return returnElement;
            }
        }

        public bool UseTrigger = false;
        public JOURNAL_NOTE_MARKER BeginMarker = JOURNAL_NOTE_MARKER.STANDARD;
        public JOURNAL_NOTE_MARKER EndMarker = JOURNAL_NOTE_MARKER.STANDARD;
        [SerializeField]
        List<JournalNoteSaver> content = new List<JournalNoteSaver>();
        public string Name = string.Empty;
        /// <summary>
        /// Trigger name that page lookups and the inventory counter compare against.
        /// </summary>
        public string Trigger = string.Empty;
		public JournalNote(string name)
		{
			Name = name;
		}

		public List<JournalNoteSaver> Content
		{
			get { return content; }
			set { content = value; }
		}

        public void AddItem(IJournalObject iJC)
        {
            Content.Add(JournalNoteSaver.CreateFromType(iJC));
        }

        public void RemoveItem(IJournalObject iJC)
		{
			// Compares by reference against both slots and removes the wrapper that holds the
			// object.
			for (int i = 0; i < Content.Count;i++)
			{
				if (Content[i].Picture == iJC)
					Content.RemoveAt(i);
				else if (Content[i].Text == iJC)
					Content.RemoveAt(i);
			}
		}
		public void RemoveItem(int index)
		{
            // Indices at or past the end are ignored.
            if (content.Count > index)
                Content.RemoveAt(index);
		}

        
    }
}
