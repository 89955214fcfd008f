/*
 * Logs a menu-button event carrying NameOfFunction through XpromoDemo each time the AButton on
 * this object is clicked.
 */
using UnityEngine;

public class MainMenuNameButtonController : MonoBehaviour {
	
	public string 	NameOfFunction 	= string.Empty;
	
	
	public void Start() {
		GetComponent<AButton>().OnButtonClicked += OnUp;
	}
	
	private void OnUp(GameObject go){
		XpromoDemo.Log("ce_menubutton('"+NameOfFunction+"')");	
	}
	
}
