/*
 * Button script for the change-player window, built on MainMenuStarter. It tells OK, CANCEL and
 * CHANGE buttons apart by the name of their parent object.
 */
using UnityEngine;

public class MainMenuChangePlayer : MainMenuStarter {
	
	public override void Start () {
		base.Start();
		
		
	}
	
	
	private bool isOK(){
		return transform.parent.name.Contains("OK");
	}
	
	private bool isCancel(){
		return transform.parent.name.Contains("CANCEL");
	}
	
	private bool isChange(){
		return transform.parent.name.Contains("CHANGE");
	}
	
	
	public override void OnUp(GameObject sender) {
		if(isChange()){
			
		}
		if(!isOK() && isCancel()){
			
		}
	}
	
	
}
