/*
 * Keeps the player-selection slots in step with the PlayersManager list and owns the choice of
 * current player. Start builds the notes list from the child objects in order, writes the saved
 * player names into the first slots and selects the stored current player. Slot taps, the delete
 * icon and the new-player window call back through the static instance. Every selection goes
 * through SetCurrentPlayer, which updates the welcome texts, the managers and the slots' icons.
 * Players are matched to slots by the text shown on each slot, so slot text and player name must
 * stay equal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainMenuChoosePlayerController : MonoBehaviour {
		
	public GameObject 	MainMenuButtons;
	
	
	private PlayersManager 	PM;
	
	public GameObject		WelcomMessageFreemium;
	public GameObject		WelcomMessageNotFreemium;
	
	
	/// <summary>
	/// Name of the slot last tapped or selected. RemoveCurrentNote deletes the player in this slot.
	/// </summary>
	[HideInInspector]
	public string CurrentTouchPlayer	= string.Empty;
	
	
	/// <summary>
	/// Pairs a slot's GameObject name with its component, so a slot can be looked up by the name
	/// that input handlers pass in.
	/// </summary>
	public class ChoosePlayerInfo{
		public string name;
		public MainMenuChoosePlayer val;
		public ChoosePlayerInfo(string n, MainMenuChoosePlayer v){
			name = n;
			val = v;
		}
	}
	
	
	private List<ChoosePlayerInfo> notes = new List<ChoosePlayerInfo>();
	
	/// <summary>
	/// Set in Start, so other scripts that reach it before then see null.
	/// </summary>
	public static MainMenuChoosePlayerController instance = null;
	
	
	private void Start () {
		PM = GlobalsBridge.Instance.PlayersManager;
		instance = this;
		InitialCreation();
		StartSetCurrentPlayer();
	}
	
	
	/// <summary>
	/// Adds the player only while the player count does not exceed the number of slots, and makes
	/// it current in PlayersManager. It then writes the name into the first free slot and selects
	/// that slot. If AddPlayer returns null, nothing on screen changes.
	/// </summary>
	public void CreateNewNote(string name){	
		if(PM.Players.GetPlayersCount() <= notes.Count){
			PlayersManager.Player pp = PM.Players.AddPlayer(name);
			if(pp!=null){

				PM.Players.CurrentPlayer = pp;
				
				GameObject appNote = null;
				
				foreach(ChoosePlayerInfo cpi in notes){
					if(cpi.val.isFree){
						appNote = cpi.val.gameObject;
						tk2dTextMesh tm = appNote.GetComponentInChildren<tk2dTextMesh>();
						tm.text = name;
						tm.Commit();
						
						SetCurrentPlayer(cpi.name);
						break;
					}
				}
			}
		}
	}
	
	
	
	/// <summary>
	/// Slots come from the first-level children in hierarchy order. With four children and two
	/// saved players, slots 0 and 1 get the players' names and stop being free, while slots 2 and 3
	/// stay free.
	/// </summary>
	private void InitialCreation(){
		notes.Clear();
		
		
		int notesCount = GetNotesCount();
		// Defaults the touched slot to the first child, so removal and creation have a target
		// before any tap.
		CurrentTouchPlayer = transform.GetChild(0).name;
		for(int i =0; i<notesCount; i++){
			MainMenuChoosePlayer val = transform.GetChild(i).GetComponentInChildren<MainMenuChoosePlayer>();
			notes.Add(new ChoosePlayerInfo(val.name,val));
		}
		// Caps the fill at the smaller of player count and slot count, so extra players get no
		// slot.
		notesCount = PM.Players.Players.Count < notesCount? PM.Players.Players.Count:notesCount;
		
		
		for(int i = 0; i < notesCount; i++){
			notes[i].val.GetComponentInChildren<tk2dTextMesh>().text = PM.Players.Players[i].name;
			notes[i].val.GetComponentInChildren<tk2dTextMesh>().Commit();
			notes[i].val.isFree = false;
			notes[i].val.SetDeleteFromFree(false);
		}
		
	}
	
	
	/// <summary>
	/// Runs after InitialCreation because it finds the slot by its displayed text. If the stored
	/// current id no longer resolves to a player, the first player in the list is used instead.
	/// </summary>
	private void StartSetCurrentPlayer(){
		if(PM.Players.GetPlayersCount() > 0){

		
			uint id = PM.Players.currentPlayer;
			PlayersManager.Player pp  = PM.Players.GetPlayer(id);
			if(pp == null)
				id = PM.Players.Players[0].id;
		
		
			// The player's name is held in the component's inherited name property and compared
			// with each slot's text.
			name 	= PM.Players.GetPlayer(id).name;
		
			foreach(ChoosePlayerInfo cpi in notes){
				if(cpi.val.GetComponentInChildren<tk2dTextMesh>().text == name){
					SetCurrentPlayer(cpi.name);
					break;
				}
			}
		}
	}
	
	
	/// <summary>
	/// Walks every slot: the one whose name matches becomes current and all others lose their check
	/// mark. If no slot matches, all check marks are cleared and PlayersManager is left unchanged.
	/// </summary>
	public void SetCurrentPlayer(string pname){
		string currentPlayerName = string.Empty;
		foreach(ChoosePlayerInfo cpi in notes){
			if( cpi.name == pname ){
				CurrentTouchPlayer = pname;
				currentPlayerName = cpi.val.GetComponentInChildren<tk2dTextMesh>().text;
				
				// Both welcome variants are activated and given the same profile text, so either
				// can be the one shown.
				WelcomMessageFreemium.SetActive(true);
				WelcomMessageNotFreemium.SetActive(true);
				
				SetText(WelcomMessageFreemium,	currentPlayerName);
				SetText(WelcomMessageNotFreemium,currentPlayerName);
				
				WelcomMessageNotFreemium.GetComponent<MainMenuChangePlayerButton>().ResizeFromName();
				WelcomMessageFreemium.GetComponent<MainMenuChangePlayerButton>().ResizeFromName();
				WelcomMessageNotFreemium.transform.parent.GetComponent<FreemiumArtController>().OnGameWasPurchased();
				
				// Looks up the player by the slot's text and saves. It loads from storage only
				// when the player has no save data yet, before the trigger, hint and achievement
				// managers re-read the current player.
				PM.Players.CurrentPlayer = PM.Players.GetPlayer(currentPlayerName);
				PM.Save();
				if(PM.Players.CurrentPlayer.save == null){
					PM.Players.CurrentPlayer.Load();
				}
				GlobalsBridge.Instance.TriggerManager.UpdateTriggersToCurrentPlayer();
				GlobalsBridge.Instance.HintManager.UpdateHintToCurrentPlayer();
				GlobalsBridge.Instance.AchievementsManager.UpdateAchievementsToCurrentPlayer();
				
				
				cpi.val.EnableCurrentPlayer();
				// Marking the slot occupied here also covers a slot that has just received a new
				// player's name in CreateNewNote.
				cpi.val.isFree = false;
				
			}
			else{
				cpi.val.DisableCurrentPlayer();
			}
		}
		// After the selection, every slot's delete icon is refreshed from its free flag.
		UpdateNotes();
	}
	
	
	/// <summary>
	/// The text is the localized profile label, a space and the name. maxChars is set to the full
	/// length so the mesh keeps the whole name.
	/// </summary>
	private void SetText(GameObject go, string localName){
		string name = LocalizationStringMounter.GetRightName("MM_Profile") + " " + localName;
		tk2dTextMesh tm = go.GetComponentInChildren<tk2dTextMesh>();
		tm.text = name;
		tm.maxChars = name.Length;
		tm.Commit();
	}
	
	
	/// <summary>
	/// Resizing waits until the end of the frame. The message chosen is the Freemium variant when
	/// the game is purchased and the other variant otherwise.
	/// </summary>
	public void CompleteOfMainMenuNodeToRight() {
		StartCoroutine(WaitOneFrameCompleteOfMainMenuNodeToRight());
	}
	
	private IEnumerator WaitOneFrameCompleteOfMainMenuNodeToRight(){
		yield return new WaitForEndOfFrame();
		
		
		GameObject WelcomMessage = GlobalsBridge.Instance.FreemiumManager.IsPurchased() ? WelcomMessageFreemium : WelcomMessageNotFreemium;
		WelcomMessage.GetComponentInChildren<MainMenuChangePlayerButton>().ResizeFromName();
		
	}
	
	
	public void SetCurrentPlayer(GameObject go){
		SetCurrentPlayer(go.name);
	}
	
	public void UpdateNotes(){
		foreach(ChoosePlayerInfo cpi in notes){
			cpi.val.SetDeleteFromFree(cpi.val.isFree);
		}
	}
	
	
	
	public int GetNotesCount(){
		return transform.childCount;
	}
	
	
	
	/// <summary>
	/// Deletes the player of the last selected slot, which the delete icon selects before the
	/// confirm window appears.
	/// </summary>
	public void RemoveCurrentNote(){
		RemoveNote(CurrentTouchPlayer);
	}
	
	
	
	/// <summary>
	/// Removes the player named by the slot's text, saves, empties the slot and compacts the list.
	/// The first occupied slot then becomes current. With no players left, the window of the first
	/// child's slot component is opened.
	/// </summary>
	public void RemoveNote(string name){
		foreach(ChoosePlayerInfo playerinfo in notes){
			if(playerinfo.name.Equals(name)){
				
				PM.Players.RemovePlayer(playerinfo.val.GetComponentInChildren<tk2dTextMesh>().text);
				PM.Save();
				
				playerinfo.val.SetEmpty();
				ReBuildPlayers();
				if(PM.Players.Players.Count > 0){
					foreach(ChoosePlayerInfo cpi in notes){
						if(!cpi.val.isFree){
							SetCurrentPlayer(cpi.name);
							break;
						}
					}
				}
				else{
					GlobalsBridge.Instance.WindowsManager.ShowWindow(transform.GetChild(0).GetComponent<MainMenuChoosePlayer>().window);
				}
			}
		}
		
	}
	
	
	/// <summary>
	/// One left-to-right pass moves each occupied slot into a free slot just before it. After
	/// clearing slot 1 of [A, free, B, C], step p=1 gives [A, B, free, C] and p=2 gives [A, B, C,
	/// free], so the single gap from one removal ends at the end.
	/// </summary>
	private void ReBuildPlayers(){
		for(int p=0; p<notes.Count-1; p++){
			if(notes[p].val.isFree && !notes[p+1].val.isFree){
				SwapChoosePlayer(notes[p],notes[p+1]);
			}
		}
	}
	/// <summary>
	/// Moves only the name text and the free flags. Check marks and delete icons are refreshed
	/// afterwards through SetCurrentPlayer and UpdateNotes.
	/// </summary>
	private void SwapChoosePlayer(ChoosePlayerInfo cpi1, ChoosePlayerInfo cpi2){
		cpi1.val.isFree = false;
		cpi2.val.isFree = true;
		cpi1.val.GetComponentInChildren<tk2dTextMesh>().text = cpi2.val.GetComponentInChildren<tk2dTextMesh>().text;
		cpi2.val.GetComponentInChildren<tk2dTextMesh>().text = LocalizationStringMounter.GetRightName("MM_CreateNewPlayer");
		cpi1.val.GetComponentInChildren<tk2dTextMesh>().Commit();
		cpi2.val.GetComponentInChildren<tk2dTextMesh>().Commit();
	}
	
}
