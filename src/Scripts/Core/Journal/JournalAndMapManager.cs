/*
 * Switches one screen between a journal mode and a map mode. The static CurrentType setter
 * forwards each change to the live instance's SetState. SetState swaps colliders, clouds and
 * buttons, then either shows the journal at a computed spread or hides it and builds clouds for
 * every cross. FinishSetState follows after FadingTime, or at once when that is not positive.
 * Awake registers the instance, raises fixedDeltaTime (OnDestroy restores it) and hooks swipe
 * input and level events. Start shows the window and, one frame later, applies the stored mode.
 * Trigger-filtered notes in TrueJournalNotes feed both TruePages and the spread calculation.
 */
using System;
using System.Collections; 
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class JournalAndMapManager : MonoBehaviour, ICheats
{
	// Это состояния:  для карты и журнала
	public GameObject Journal; 
	public GameObject Map;
	public GameObject Clouds;

	// Это статические кнопки на экране
	public GameObject JournalButton;
	public GameObject JournalButtonIsOpen;
	public GameObject MapButton;
	public GameObject MapButtonIsOpen;

	// Это шаблон спрайтколлекции
	public GameObject TempalteJournalSprite;

	// Это спрайт коллекция, которую мы берем в начале
	protected tk2dSpriteCollectionData journalSpriteCollection;

	public Window JournalAndMapWindow;

	public JournalFiller filler;
 
	public enum TypeOfCurrentJournalOrMap { JOURNAL, MAP, NONE } 
	/// <summary>
	/// Static, so the last chosen mode outlives this component; Wait applies whatever value it
	/// holds when a new instance starts.
	/// </summary>
	private static TypeOfCurrentJournalOrMap currentType = TypeOfCurrentJournalOrMap.JOURNAL;

	private float fadingTime; 

	/// <summary>
	/// Lazily caches the collection from the template's tk2dSprite; while the template is null it
	/// returns null and retries on the next get.
	/// </summary>
	public tk2dSpriteCollectionData JournalSpriteCollection {
		get { 
			if (journalSpriteCollection == null && TempalteJournalSprite != null)
				journalSpriteCollection = TempalteJournalSprite.GetComponent<tk2dSprite>().Collection;

			return journalSpriteCollection;
		}
	}

	#region Structure

	/// <summary>
	/// trigger is compared with TriggerManager keys; only notes whose trigger is in TrueState reach
	/// TrueJournalNotes.
	/// </summary>
	public class JournalNote
	{
		public string trigger;
		public List<JournalPage> pages = new List<JournalPage>();
	}

	public class JournalPage
	{
		public List<PictureContent> Pictures = new List<PictureContent>();

		public List<TextContent> Texts = new List<TextContent>();

		public class PageContent
		{
			public Vector3 position;
		}

		public sealed class TextContent : PageContent
		{
			public tk2dFontData font;
			public string text = string.Empty;
		}

		public sealed class PictureContent : PageContent
		{
			public tk2dSpriteCollectionData SpriteCollection;

			public int SpriteId = -1;
		}

		/// <summary>
		/// Factory helpers that fill the object initializer in one call; SpriteId defaults to -1
		/// when a PictureContent is built any other way.
		/// </summary>
		public static PictureContent CreatePictureContent(Vector3 pos, tk2dSpriteCollectionData col, int SpriteId)
		{
			return new PictureContent()  {
				SpriteCollection = col,
				SpriteId = SpriteId,
				position = pos
			};
		}

		public static TextContent CreateTextContent(Vector3 pos, string text, tk2dFontData font)
		{
			return new TextContent()  {
				position = pos,
				text = text,
				font = font
			};
		} 
	}
	#endregion

	public static TypeOfCurrentJournalOrMap CurrentType {
		get { return currentType; }
		// Reacts only to a real change. With no live instance the value is just stored for Wait to
		// apply; SetState writes the field directly, so it does not recurse through here.
		set {
			if (currentType != value) {
				currentType = value;

				if (instance != null) {
					instance.SetState(value);
				}
			}
		}
	}

	public float FadingTime {
		get { return fadingTime; }
	}
 
	protected List<JournalNote> journalNotes = new List<JournalNote>();
	 
	// Это массив заметок для проверки
	public List<JournalNote> TrueJournalNotes = new List<JournalNote>();

	// Это проверка на правдивые триггеры
	public List<JournalNote> FormingPagesWithTrueTriggers ()
	{
		// Clears and refills the shared list, then returns that same instance. Entries follow
		// trigger enumeration order, then JournalNotes order. A note is added once per TrueState
		// trigger equal to its own trigger.
		TrueJournalNotes.Clear ();
		var tn = GlobalsBridge.Instance.TriggerManager.GetAllTriggers ();

		foreach (var _state in tn) {
			foreach (var _jn in JournalNotes) {
				if ((_state.Value == TriggerManager.TriggerState.TrueState) && (_jn.trigger == _state.Key)) {
					// условия всех триггеров выполнены
					TrueJournalNotes.Add (_jn);
				}
			}
		}
		TrueJournalNotes.TrimExcess ();
		return TrueJournalNotes;
	}
	 
	public List<JournalNote> JournalNotes {
		get { return journalNotes; }
		set { journalNotes = value; }
	}

	/// <summary>
	/// Builds a new list on each get, concatenating pages in TrueJournalNotes order; SetState
	/// relies on this order to locate the newest notes' pages.
	/// </summary>
	public List<JournalPage> TruePages {
		get {
			List<JournalPage> trpage = new List<JournalPage> ();
			foreach (JournalNote _jn in TrueJournalNotes) {
				trpage.AddRange (_jn.pages);
			}
			return trpage;
		}
	}

	/// <summary>
	/// Stored in the current player's save, so the open spread is kept per player.
	/// </summary>
	public int CurrentTurn {
		get { return GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.JournalCurrentTurn; }
		set { GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.JournalCurrentTurn = value; }
	}

	#region Mono
	private void Awake()
	{
		// Disable inappropriate pocket-thing
		GameInterfaceManager.CurrentState = GameInterfaceManager.InterfaceState.None;

		instance = this;

		filler.Initialize();

		// toggling fixed time to maximum ignoring dynamic framerate & timescale stuff
		prevFixedTime = Time.fixedDeltaTime;
		// Keeps the previous value so OnDestroy can restore it; physics steps meanwhile use
		// Time.maximumDeltaTime.
		Time.fixedDeltaTime = Time.maximumDeltaTime;

		deviceInput = gameObject.IsHereDeviceInput();
        
		ConnectMouseEvent();

		// Each handler unsubscribes itself, so each runs once per level.
		LevelsManager.OnLevelLoadedAndFadeWasHiden += OnLevelLoadedAndFadeWasHiden;
		LevelsManager.OnLevelStartEnding += OnLevelStartEnding;
	}

	private void OnLevelLoadedAndFadeWasHiden() {
		LevelsManager.OnLevelLoadedAndFadeWasHiden -= OnLevelLoadedAndFadeWasHiden;
		// Registers with the back-button controller for the level's lifetime; OnLevelStartEnding
		// removes it again.
		BackButtonController.Instance.AddNode(this);
	}        
    
	private void OnLevelStartEnding() {
		LevelsManager.OnLevelStartEnding -= OnLevelStartEnding;
		BackButtonController.Instance.RemoveNode(this);
	}

	private void ConnectMouseEvent() {
		deviceInput.OnUp += OnUp;
		deviceInput.OnDown += OnDown;
		deviceInput.OnDrag += OnDrag;
		deviceInput.OnUpOutside += OnExit;
	}

	private void DisconnectMouseEvent() {
		deviceInput.OnUp -= OnUp;
		deviceInput.OnDown -= OnDown;
		deviceInput.OnDrag -= OnDrag;
		deviceInput.OnExit -= OnExit;
	} 

	private void Start()
	{
		GlobalsBridge.Instance.WindowsManager.ShowWindowDelayed(JournalAndMapWindow);
		StartCoroutine( Wait() );
	}

	private IEnumerator Wait()
	{
		// Runs after the first frame ends, then applies the stored mode and builds a substrate for
		// every cross.
		yield return new WaitForEndOfFrame(); 

		SetState( currentType );  

		// Creation of substrates for all crosses
		foreach (KeyValuePair<string, Cross> _cross in CrossManager.instance.crosses) {
			_cross.Value.MakeSubstrate();
		}
	}

	private void OnDestroy()
    {
		instance = null;
		Time.fixedDeltaTime = prevFixedTime;
	} 
	#endregion

	#region Processing
	/// <summary>
	/// In journal mode, GetOpenNotes is taken as a count of notes at the end of TrueJournalNotes;
	/// it must not exceed that list's size. Their pages are summed, and the turn is the spread
	/// where the first of them begins, at two pages per turn. Example: TruePages holds 10 pages and
	/// the last two notes hold 3 and 2, so count = 5 and turn = (10 − 5) / 2 = 2 by integer
	/// division. When the count is 0, the saved CurrentTurn is reopened.
	/// </summary>
	private void SetState(TypeOfCurrentJournalOrMap type)
	{
		currentType = type;

		switch (CurrentType)
		{
		case TypeOfCurrentJournalOrMap.JOURNAL:
			Clouds.SetActive( false );

			ColliderWorker.ActivateRecursivilityColliders(Journal);
			ColliderWorker.UnActivateRecursivilityColliders(Map);

			var jour = GlobalsBridge.Instance.JournalManager; 

			GlobalsBridge.Instance.JournalManager.ShowJournal(FadingTime);
			jour.JourFiller.ReFillingText(false);

			int openPagesCount = JournalNumericInInventoryPanel.instance.GetOpenNotes();
			if (openPagesCount > 0) {
				int count = 0;
				for (int i = openPagesCount; i > 0; i--) { 
					count += TrueJournalNotes[TrueJournalNotes.Count - i].pages.Count;
				}
				int turn = (TruePages.Count - count) / 2;

				CurrentTurn = turn;
				jour.ShowTurn(turn);
			} else {
				jour.ShowTurn(CurrentTurn);
			}

			// The counter is reset only after the turn has been chosen from it.
			JournalNumericInInventoryPanel.instance.SetNumber( 0 );
			EnableMapButton();
			break;

		case TypeOfCurrentJournalOrMap.MAP:
			// The map is enabled at once so it is visible during the fade; it is switched off only
			// in FinishSetState after a return to the journal.
			Map.SetActive( true );
			Clouds.SetActive( true );

			GlobalsBridge.Instance.JournalManager.HideJournal(FadingTime);  

			ColliderWorker.ActivateRecursivilityColliders(Map);
			ColliderWorker.UnActivateRecursivilityColliders(Journal);

			// Creation all clouds for crosses
			foreach (KeyValuePair<string, Cross> _cross in CrossManager.instance.crosses) {
				_cross.Value.PrepareClouds();
				_cross.Value.MakeClouds();
			}
			EnableJournalButton();
			break;
		}

		if (FadingTime > 0) {
			// Invoke looks the method up by its string name, so renaming FinishSetState stops this
			// call from reaching it.
			Invoke("FinishSetState", FadingTime);
		} else {
			FinishSetState();
		}
	}

	/// <summary>
	/// Reads CurrentType when it fires, so if the mode changed during the fade, the newer mode's
	/// finishing step runs.
	/// </summary>
	private void FinishSetState()
	{
		switch (CurrentType)
		{
		case TypeOfCurrentJournalOrMap.JOURNAL:
			Map.SetActive( false );
			break;

		case TypeOfCurrentJournalOrMap.MAP:
			// Filled journal text is released only once the journal has faded out.
			GlobalsBridge.Instance.JournalManager.JourFiller.ReleaseFillingText();
			break;
		}
	}

	#endregion	 

	// Функционал для контекстной стрелки:
	#region Context
	public void SetJournalState()
	{
		SetState( TypeOfCurrentJournalOrMap.JOURNAL );
	}

	public void SetMapState()
	{
		SetState( TypeOfCurrentJournalOrMap.MAP );
	}
	#endregion

	// Метод закрытия журнала с креста
	public void CloseJournalFromCross()
	{
		JournalAndMapWindow.DeactivateWindow();
	}

	// Метод эффекта полупрозачности для объектов.
	private void runAlpha(GameObject go, float mean, float time) {
		tk2dBaseSprite[] goBaseSprite = go.transform.GetComponentsInChildren<tk2dBaseSprite>();
		foreach (tk2dBaseSprite _time in goBaseSprite) {
			iTween.ColorTo(_time.gameObject, iTween.Hash("a", mean, "time", time, "includechildren", false));
		}
       
		tk2dTextMesh[] goTextMesh = go.transform.GetComponentsInChildren<tk2dTextMesh>();
		foreach (tk2dTextMesh _time in goTextMesh) {
			iTween.ColorTo(_time.gameObject, iTween.Hash("a", mean, "time", time, "includechildren", false));
		}
        
		MovieClipBehaviour[] goMovieCLip = go.transform.GetComponentsInChildren<MovieClipBehaviour>();
		foreach (MovieClipBehaviour _time in goMovieCLip) {
			iTween.ColorTo(_time.gameObject, iTween.Hash("a", mean, "time", time, "includechildren", false));
		}
	}

	#region Cheats
	public void CheatSolvedGame(string cheat)
	{
		// The cheat string is ignored; every location's level trigger is set true.
		foreach (var location in JournalManager.locations) {
			TriggerVerificator.SetTriggerLevelTrue(location.Key, location.Value);
		}
	}
	#endregion

	#region Swipe
	private void OnDown(GameObject go) {
		// A swipe starts only on a single touch in journal mode; the first touch is read through
		// Input.mousePosition.
		if (Input.touchCount == 1 && CurrentType == TypeOfCurrentJournalOrMap.JOURNAL){
			SwipreIsRun = true;
			TouchPoint = Input.mousePosition;
		}
	}

	private void OnDrag(GameObject go) {
        
		if (Input.touchCount == 1 && SwipreIsRun == true){
			// Positive when the finger moved left. Past 50 pixels a swipe fires once, then
			// SwipreIsRun blocks repeats until the next touch down. Example: start x 400, now 330
			// gives 70, so SecondPage receives OnUp; start 330, now 400 gives −70, so FirstPage
			// does.
			SwipeDistance = TouchPoint.x - Input.mousePosition.x; 

			if (Mathf.Abs(SwipeDistance) > 50){
				if (SwipeDistance < 0) {
					GlobalsBridge.Instance.JournalManager.JourFiller.FirstPage.BroadcastMessage("OnUp", new GameObject(), SendMessageOptions.DontRequireReceiver);
				} else {
					GlobalsBridge.Instance.JournalManager.JourFiller.SecondPage.BroadcastMessage("OnUp", new GameObject(), SendMessageOptions.DontRequireReceiver);  
				}
				SwipreIsRun = false;
			}
		} else SwipreIsRun = false;
	}

	/// <summary>
	/// Lifting the touch, inside or outside, ends any pending swipe.
	/// </summary>
	private void OnExit(GameObject go) {
		SwipreIsRun = false;
	}

	private void OnUp(GameObject go) {
		SwipreIsRun = false;
	}

	/// <summary>
	/// Map mode shows the map button as open and the journal button as clickable.
	/// </summary>
	private void EnableJournalButton(){
        MapButton.SetActive(false);
        MapButtonIsOpen.SetActive(true);
        JournalButton.SetActive(true);
        JournalButtonIsOpen.SetActive(false);
        if (StrategyVampiresTutorial.IsTutorialActive() && StrategyVampiresTutorial.GetCurrentPhase() < StrategyVampiresTutorial.Phases.JOURNAL_FILLING)
        {
            JournalButton.SetActive(true);
            JournalButtonIsOpen.SetActive(false);
        }
		return;
	}

	/// <summary>
	/// Journal mode shows the journal button as open; during the tutorial before SELECTING_PERK,
	/// both map buttons stay hidden.
	/// </summary>
	private void EnableMapButton(){
        MapButton.SetActive(true);
        MapButtonIsOpen.SetActive(false);
        if (StrategyVampiresTutorial.IsTutorialActive() && StrategyVampiresTutorial.GetCurrentPhase() < StrategyVampiresTutorial.Phases.SELECTING_PERK)
        {
            MapButton.SetActive(false);
            MapButtonIsOpen.SetActive(false);
        }

        JournalButton.SetActive(false);
        JournalButtonIsOpen.SetActive(true);
		return;
	}

	#endregion

	#region ICheats Members
	public string[] GetNames()
	{
		// The single cheat name this object answers to.
		return new string[1]{"Map"};
	}
	#endregion
	#region Internals
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; the CurrentType setter calls SetState only while it
	/// is non-null.
	/// </summary>
	public static JournalAndMapManager instance = null;
	private float prevFixedTime;
	#endregion
	#region Swipe internals
	DeviceInput deviceInput;
	private Vector2 TouchPoint = Vector2.zero;
	private bool SwipreIsRun;
	private float SwipeDistance;
	#endregion
}
