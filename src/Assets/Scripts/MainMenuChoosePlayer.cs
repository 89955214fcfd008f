/*
 * One slot in the player-selection list. A slot is either free, offering to create a player, or
 * holds a player's name. Pointer events from the assigned DeviceInput drive it, and most actions
 * go to the MainMenuChoosePlayerController singleton. That controller then calls back into the
 * slot's public methods to mark it current, empty or occupied. The controller finds the slot by
 * the slot's GameObject name.
 */
using UnityEngine;

public class MainMenuChoosePlayer : MonoBehaviour {

	public GameObject substrateHalf;
	public GameObject substrateWhole;
	
	public GameObject checkCurrent;
	public GameObject deleteCurrent;
	
	public  Window window;
	
	
	/// <summary>
	/// True while the slot has no player. The controller clears it when it fills the slot, and it
	/// is set again by SetEmpty or when compaction moves a player out.
	/// </summary>
	public 	bool 			isFree 			= true;
	
	
	public 	DeviceInput	devInput;

	/// <summary>
	/// devInput must be assigned in the inspector, because the handlers are attached here before
	/// any other setup. The slot starts free, with no check mark, hover highlight or delete icon.
	/// </summary>
	private void Awake(){
		
		devInput.OnUp 			+= OnUp;
		devInput.OnDown 		+= OnDown;
		devInput.OnEnter 		+= OnEnter;
		devInput.OnExit 		+= OnExit;
		devInput.OnDouble 		+= OnDouble;
		
		checkCurrent.SetActive(false);
		substrateHalf.SetActive(false);
		deleteCurrent.SetActive(false);
		isFree = true;
	}
	
	/// <summary>
	/// A tap on a free slot opens the assigned window and records this slot as the touched one, so
	/// the controller knows where a new player goes. A tap on an occupied slot makes its player
	/// current.
	/// </summary>
	private void OnUp(GameObject sender){
		if(isFree){
			GlobalsBridge.Instance.WindowsManager.ShowWindow(window);
			MainMenuChoosePlayerController.instance.CurrentTouchPlayer 	= gameObject.name;
		}
		if(!isFree){
			MainMenuChoosePlayerController.instance.SetCurrentPlayer(gameObject.name);
		}
	}
	
	/// <summary>
	/// A double tap selects an occupied slot and plays the three tweens that slide the menu
	/// background, node and buttons to the right. Free slots ignore it.
	/// </summary>
	void OnDouble(GameObject sender){
		if(!isFree){
			MainMenuChoosePlayerController.instance.SetCurrentPlayer(gameObject.name);
			iTweenEvent.GetEvent(GameObject.Find("MainMenuSpriteBackground"	),		"MainMenuBackgroundToRight"	).Play();
			iTweenEvent.GetEvent(GameObject.Find("MainMenuNode"),"MainMenuNodeToRight").Play();
			iTweenEvent.GetEvent(GameObject.Find("MainMenuButtons"),"MainMenuButtonToRight").Play();		
		}
	}
	private void OnDown(GameObject sender){}
	private void OnEnter(GameObject sender){
		substrateHalf.SetActive(true);
		
	}
	private void OnExit(GameObject sender){
		substrateHalf.SetActive(false);
		
	}

	
	/// <summary>
	/// Show and Hide fade the whole slot by setting alpha to 1 or 0 on every child sprite and text
	/// mesh.
	/// </summary>
	public void Show(){
		PocessColor(gameObject,1);
	}
	
	
	public void Hide(){
		PocessColor(gameObject,0);
	}
	
	
	public void EnableCurrentPlayer(){
		checkCurrent.SetActive(true);
	}
	public void DisableCurrentPlayer(){
		checkCurrent.SetActive(false);
	}
	
	/// <summary>
	/// Takes the free flag, so the delete icon is visible only when the slot is not free.
	/// </summary>
	public void SetDeleteFromFree(bool state){
		deleteCurrent.SetActive(!state);
	}
	
	public void SetEmpty(){
		isFree = true;
		checkCurrent.SetActive(false);
		deleteCurrent.SetActive(false);
		GetComponentInChildren<tk2dTextMesh>().text = LocalizationStringMounter.GetRightName("MM_CreateNewPlayer");
		GetComponentInChildren<tk2dTextMesh>().Commit();
	}
	
	
	/// <summary>
	/// The colour is always white with the given alpha, so any tint on the children is replaced.
	/// Text meshes need Commit to rebuild with the new colour.
	/// </summary>
	private void PocessColor(GameObject go , float mean){
		tk2dSprite[] spr = go.transform.GetComponentsInChildren<tk2dSprite>();
		foreach(tk2dSprite sp in spr){
			sp.color = new Color(1,1,1,mean);
		}
		tk2dTextMesh[] text = go.transform.GetComponentsInChildren<tk2dTextMesh>();
		foreach(tk2dTextMesh sp in text){
			sp.color = new Color(1,1,1,mean);
			sp.Commit();
		}
	}
}
