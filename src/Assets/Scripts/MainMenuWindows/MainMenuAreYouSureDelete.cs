/*
 * Confirm button of the delete-player window; it tells OK from CANCEL by its parent object's name.
 */
using UnityEngine;

[RequireComponent(typeof (DeviceInput))]
public class MainMenuAreYouSureDelete : MainMenuStarter {
	
	public Window window;
	
	protected DeviceInput DevInput;

	
	public override void Start () {
		base.Start();
		
	}
	
	
	
	private bool isOK(){
		return transform.parent.name.Contains("OK");
	}
	private bool isCancel(){
		return transform.parent.name.Contains("CANCEL");
	}
	
	
	public override void OnUp(GameObject sender) {
		if (isCancel()){
			GlobalsBridge.Instance.WindowsManager.RemoveWindow(window, 0.5f);
		}
		
		// OK deletes the player of the current slot, which the delete icon selected, and then
		// closes the window the same way CANCEL does.
		if (isOK()){
			MainMenuChoosePlayerController.instance.RemoveCurrentNote();
			GlobalsBridge.Instance.WindowsManager.RemoveWindow(window, 0.5f);
		}
	}
	
	
}
