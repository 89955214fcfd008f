/*
 * Delete icon on a player slot. A tap opens the confirm window and makes the parent slot current,
 * so a later RemoveCurrentNote targets it. It then writes the localized delete prompt with the
 * player's name into ShadowText.
 */
using UnityEngine;

public class MainMenuChoosePlayerDeleter : MonoBehaviour {
	
	public GameObject	ShadowText;
	DeviceInput deviceInput;
	
	public Window window;
	
	public  void Awake(){
		deviceInput = gameObject.IsHereDeviceInput();
		ConnectMouseEvent();
	}
	
	private void ConnectMouseEvent(){
		deviceInput.OnUp += OnUp;
	}
	
	private void DisconnectMouseEvent(){
		deviceInput.OnUp -= OnUp;
	}

	private void OnUp(GameObject obj){
	
		GlobalsBridge.Instance.WindowsManager.ShowWindow(window);
		MainMenuChoosePlayerController.instance.SetCurrentPlayer(gameObject.transform.parent.name);
		string name = LocalizationStringMounter.GetRightName("MM_DeleteProfile") + " " +gameObject.transform.parent.GetComponentInChildren<tk2dTextMesh>().text;
		ShadowText.GetComponentInChildren<tk2dTextMesh>().text = name;
		// maxChars allows one character more than the prompt's length.
		ShadowText.GetComponentInChildren<tk2dTextMesh>().maxChars = name.Length + 1;
		ShadowText.GetComponentInChildren<tk2dTextMesh>().Commit();
		
	}
	

}
