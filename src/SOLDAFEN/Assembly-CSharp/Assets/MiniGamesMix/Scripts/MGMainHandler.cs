/*
 * Serves as the base for mini-game controllers. Awake consumes a restart trigger, and one frame
 * later saved state is restored and the hint object is set up. Completion, hint or cheat solving,
 * and failure lead to delayed calls that end in OnGameFinished. Subclasses call OnGameCompleted or
 * OnGameFailed, may override SolveGameProcess, and store their own state through the SaveData and
 * LoadData hooks around level serialization. Completion and solving each run once, tracked by
 * isCompleted and isSolved, and these flags decide which triggers SaveMiniGame sets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MGMainHandler : MonoBehaviour, ICheats {
	public class MoveObjectNameComparer : IComparer<MoveObject> {
		public int Compare(MoveObject a, MoveObject b) {
			return string.Compare(a.name, b.name);
		}
	}

	public class MoveObjectComparer : IComparer<MoveObject> {
		/// <summary>
		/// Orders by world x position, leftmost first.
		/// </summary>
		int IComparer<MoveObject>.Compare(MoveObject a, MoveObject b) {
			Vector3 pos = a.transform.position;
			return pos.x.CompareTo(b.transform.position.x);
		}
	}
	
	public static MGMainHandler instance;
	
	[DoNotSerialize]
	[HideInInspector]
	public bool isLevelLoading;
	
	[HideInInspector]
	public bool isRestarted;
	
	[HideInInspector]
	public bool isCompleted = false;
	
	[HideInInspector]
	public bool isSolved = false;
	
	[HideInInspector]
	public bool isCheatSolved = false;

	[HideInInspector]
	public bool isFailed = false;

	public string onPassedTrigger = string.Empty;
	public string CompletedSoundGroup = "Sounds";
	public string CompletedSoundName = "minigameCompleted";
	public float mgFinishTime = 2.0f;
	public float mgCompleteSoundDelay = 1.0f;
	[DoNotSerialize]
	public Window FoundItemWindow = null;
	
	protected string restartedTrigger = string.Empty;
	protected string manualCompletedTrigger = string.Empty;
	protected MGHint Hint;
	protected TutorialHandHandler tutorial;
	protected bool isExitLocked = false;
	protected virtual void Awake(){
		AHint.globalHintDelegate += ProcessHint;
		LevelsManager.OnLevelStartEnding += OnLevelEnding;
		
		instance = this;
		
		// Both trigger names start with the current level name, so each level keeps its own pair.
		restartedTrigger = GlobalsBridge.Instance.LevelsManager.CurLevel.GetName() + "_Restarted";
		manualCompletedTrigger = GlobalsBridge.Instance.LevelsManager.CurLevel.GetName() + "_ManualCompleted";

		// SaveMiniGame sets this trigger after a failure. Here it is consumed: isRestarted becomes
		// true and the trigger is cleared, so it affects only the next start.
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState(restartedTrigger) == TriggerManager.TriggerState.TrueState) {
			isRestarted = true;
			GlobalsBridge.Instance.TriggerManager.SetTrigger(restartedTrigger, false);
		}

		StartCoroutine(LateInit());
		if (LevelSerializer.IsDeserializing)
			return;
	}

	protected float LoadPostponeTime = 0;
	private IEnumerator LateInit() {
		// Loading saved state and looking up the hint wait until the end of the frame rather than
		// running during Awake.
		yield return new WaitForEndOfFrame();
		LoadMiniGame();
		tutorial = TutorialHandHandler.instance;
		Hint = AHint.instance as MGHint;
		Hint.Reset();
		UnlockGameExit();
		// Hint charging starts now unless an active tutorial exists, in which case it starts from
		// OnTutorialFinished.
		if(tutorial == null || !tutorial.gameObject.activeSelf)
			Hint.StartHintCharge();
		else
			tutorial.OnTutorialFinished += OnTutorialFinished;
	}

	public virtual void OnGameCompleted() {
		OnGameCompleted(mgFinishTime);
	}
	
	public void OnGameCompleted(float finishTime) {
		// isCompleted makes this body run once, however many paths reach it.
		if (!isCompleted) {
			Debug.Log("MGMainHandler: OnGameCompleted");
			isCompleted = true;
			LockGameExit();
			// Both calls go by method name, so PlayCompleteSound and OnGameFinished must keep
			// these names. With the defaults, the sound plays after 1 s and the game finishes
			// after 2 s.
			Invoke("PlayCompleteSound", mgCompleteSoundDelay);
			Invoke("OnGameFinished", finishTime);
			// Only SolveGame sets isSolved, and the hint and cheat paths both use it. This branch
			// therefore covers a game the player finished and a cheat solve, while a hint solve is
			// reported as skipped.
			if (!isSolved || isCheatSolved) {
				GlobalsBridge.Instance.TriggerManager.SetTrigger(manualCompletedTrigger, true);
				GlobalsBridge.Instance.TriggerManager.SetTrigger("MGCompletedWithoutHint", true);
				XpromoDemo.Log("ce_minigamecomplete('solve')");
				Apsalar.SendEvent("Solved MG: " + GlobalsBridge.Instance.LevelsManager.CurLevel.GetName());
			} else {
				XpromoDemo.Log("ce_minigamecomplete('skip')");
				XpromoDemo.Log("ce_minigameskip('"+GlobalsBridge.Instance.LevelsManager.CurLevel.GetName()+"')");
				Apsalar.SendEvent("Skipped MG: " + GlobalsBridge.Instance.LevelsManager.CurLevel.GetName());
			}
			if (FoundItemWindow != null) {
				GlobalsBridge.Instance.WindowsManager.ShowWindow(FoundItemWindow, null);
			}
		}	
	}
	
	protected virtual void OnGameFailed() {
		OnGameFailed (mgFinishTime);
	}
	
	protected void OnGameFailed(float finishTime) {
		// There is no guard here, unlike completion, so each call schedules another
		// OnGameFinished.
		isFailed = true;
		Invoke("OnGameFinished", finishTime);
	}
	
	protected virtual void OnTutorialFinished () {
		Hint.StartHintCharge();
	}
	
	private void PlayCompleteSound () {
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup(CompletedSoundGroup, CompletedSoundName);
	}
	
	protected virtual void OnGameFinished() {
		Debug.Log("MGMainHandler: OnGameFinished");
		MiniGame miniGame = GetComponent<MiniGame>();
		// The MiniGame is taken from this object or else its parent. If neither has one, finishing
		// does nothing.
		if (miniGame == null && transform.parent != null)
			miniGame = transform.parent.GetComponent<MiniGame>();
		if (miniGame != null)
			miniGame.CheckGame();
	}
	
	public void CheatSolvedGame(string cheat) {
		isCheatSolved = true;
		SolveGame();
	}
	
	public void HintSolveGame() {
		// SolveGame runs first, so the default completion it triggers already sees isSolved and
		// takes the skip branch.
		SolveGame();
		(AHint.instance as MGHint).UseHint();
		SetProcessHint();
	}
	
	/// <summary>
	/// Registered on AHint.globalHintDelegate in Awake. It opens the skip dialog and returns false.
	/// </summary>
	protected bool ProcessHint() {
		ShowSkipDialogWindow();
		return false;
	}
	
	public void SetProcessHint() {
	}
	
	protected void SolveGame() {
		if (!isSolved) {
			// isSolved is set before SolveGameProcess so that OnGameCompleted sees it.
			isSolved = true;
			LockGameExit();
			SolveGameProcess();
		}
	}
	
	
	protected virtual void SolveGameProcess() {
		OnGameCompleted();
	}
	
	private void ShowSkipDialogWindow() {
		string wndName = "PauseMenuSkipMiniGame";
		string path = "Prefabs/Interface/PauseMenuSkipMiniGame";
		GameObject caller = null;
		
		// An existing window with this name is reused. Otherwise the prefab is loaded from
		// Resources and its "(Clone)" suffix is stripped, so the next Find by name returns it.
		GameObject prefab = GameObject.Find(wndName);
		if (prefab == null)
			prefab = (GameObject)Instantiate(Resources.Load(path, typeof(GameObject)));
		
		
		if(prefab != null) {
			prefab.name = prefab.name.Replace("(Clone)", string.Empty);
			Window window = prefab.GetComponent<Window>();
			if(window)
				GlobalsBridge.Instance.WindowsManager.ShowWindow(window, caller);
		}
	}
	
	protected void LockGameExit() {
		// Disables the hint object's collider. Until LateInit has found the hint, Hint is null and
		// this does nothing.
		if (Hint != null)
			LockButton(Hint.gameObject);
	}
	
	protected void LockButton(GameObject button) {
		button.collider.enabled = false;
	}
	
	protected void UnlockGameExit() {
		if (Hint != null)
			UnlockButton(Hint.gameObject);
	}
	
	protected void UnlockButton(GameObject button) {
		button.collider.enabled = true;
	}
	
	protected InventoryPanel.InternalInventoryInfo GetInventoryInfo(string iname) {
		Dictionary<string, InventoryPanel.InternalInventoryInfo> InventoryObjects = GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.InventoryObjects;
		if (InventoryObjects.ContainsKey(iname))
			return InventoryObjects[iname];
		// Returns null when the player has no entry under that name.
		return null;
	}
	
	protected void ModifyInventoryInfo(InventoryPanel.InternalInventoryInfo info) {
		Dictionary<string, InventoryPanel.InternalInventoryInfo> InventoryObjects = GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.InventoryObjects;
		// Only the count is copied onto the stored entry, and a count of 0 removes it. Names not
		// present are ignored.
		if (InventoryObjects.ContainsKey(info.name)) {
			InventoryPanel.InternalInventoryInfo origInfo = InventoryObjects[info.name];
			origInfo.count = info.count;
			if (origInfo.count == 0) {
				InventoryObjects.Remove(origInfo.name);
			}
		}
	}
	
	protected void AddInventoryInfo(InventoryPanel.InventoryInfo info, int count) {
		Dictionary<string, InventoryPanel.InternalInventoryInfo> InventoryObjects = GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.InventoryObjects;
		// Dictionary.Add throws if an entry with this name already exists.
		InventoryObjects.Add(info.name, new InventoryPanel.InternalInventoryInfo(info, count));
	}
	
	public void ShowInventoryPanel() {
		if (GameInterfaceManager.Instance == null) {
			GameInterfaceManager.LoadInterface();
		}
		GameInterfaceManager.CurrentState = GameInterfaceManager.InterfaceState.Inventory;
	}

	private void OnLevelEnding()
	{
		// Undoes the Awake subscriptions and re-enables the hint collider.
		AHint.globalHintDelegate -= ProcessHint;
		LevelsManager.OnLevelStartEnding -= OnLevelEnding;
		UnlockGameExit();
	}
	
	public void SaveMiniGame(){
		PlayersManager.Player player = GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer;
		string levelName = Application.loadedLevelName;
		try {
			// A game still in progress is stored under the loaded scene's name in the player's
			// save. SaveData runs first, then the compressed level serialization.
			if (!isCompleted && !isSolved && !isFailed) {
				Debug.Log("Save Game");
				SaveData();
				LevelSerializer.useCompression = true;
				player.save.MGSerializedData[levelName] = LevelSerializer.SerializeLevel(true);	
			}
			else {
				// A finished game instead sets its outcome triggers and drops any stored state, so
				// the next visit starts fresh. A failure sets the restart trigger that Awake
				// reads.
				if (isCompleted || isSolved)
					GlobalsBridge.Instance.TriggerManager.SetTrigger(onPassedTrigger, true);
				if (isSolved && FoundItemWindow != null) {
					InventoryToPanelObject iPanelObject = FoundItemWindow.GetComponentInChildren<InventoryToPanelObject>();
					if (iPanelObject != null && !iPanelObject.isProcess)
						iPanelObject.Process();
				}
				if (isFailed)
					GlobalsBridge.Instance.TriggerManager.SetTrigger(restartedTrigger, true);
				if (player.save.MGSerializedData.ContainsKey(levelName)){
					Debug.Log("Remove Game");
					player.save.MGSerializedData.Remove(levelName);
				}
			}
		} catch (UnityException e){
			Debug.Log("Error on mini game save: " + e.Message);
		}
	}
	
	protected void LoadMiniGame(){
		PlayersManager.Player player = GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer;
		string levelName = Application.loadedLevelName;
		try {
			if (player.save.MGSerializedData.ContainsKey(levelName)){
				Debug.Log("Load Game");
				isLevelLoading = true;
				// LoadData runs after the level is restored, so subclass data is applied on top of
				// it.
				LevelSerializer.LoadNow(player.save.MGSerializedData[levelName], true, false);
				LoadData();
			}
			else{
				Debug.Log("No Game to Load");
			}
		} catch (UnityException e){
			Debug.Log("Error on mini game load: " + e.Message);
		}
	}
	
	public bool haveSave(){
		PlayersManager.Player player = GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer;
		string levelName = Application.loadedLevelName;
		return player.save.MGSerializedData.ContainsKey(levelName);
	}
	
	protected virtual void SaveData(){}
	
	protected virtual void LoadData(){}
	
	public void StartHintCharge(){
		Hint.StartHintCharge();
	}

	public string[] GetNames()
	{
		return new string[]{"MiniGame"};
	}
}
