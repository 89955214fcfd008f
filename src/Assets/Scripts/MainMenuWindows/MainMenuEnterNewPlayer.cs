/*
 * Button script of the new-player window. OK validates the name typed into KeyParserEnterNewName
 * and creates the player through MainMenuChoosePlayerController, while CANCEL closes the window
 * only when some player already exists. A name is rejected when it is empty, blank or already
 * taken, and the error window then shows one of two messages. Every tap also hides the on-screen
 * keyboard.
 */
using UnityEngine;

public class MainMenuEnterNewPlayer : MainMenuStarter {
	
	public GameObject KeyParserConcreate;
	public Window window;
	public Window falseWindow;
	
	public tk2dTextMesh falseWindowTextSimple;
	public tk2dTextMesh falseWindowTextRepeate;
	
	
	
	/// <summary>
	/// Material captured at Start so the Cancel button can be restored after being greyed out.
	/// </summary>
	private Material		WhiteMaterial;
	public	Material		GrayMaterial1x;
	public	Material		GrayMaterial2x;
	public	Material		GrayMaterial_2x;
	
	
	public override void Start () {
		base.Start();
		WhiteMaterial = gameObject.renderer.material;
	}
	
	
	private bool isOK(){
		return transform.parent.name.Contains("OK");
	}
	
	private bool isCancel(){
		return transform.parent.name.Contains("CANCEL");
	}
	
	
	/// <summary>
	/// With no players, the Cancel button gets the 2x or 1x grey material depending on retina type,
	/// and its collider and button are disabled, so the window cannot be dismissed. Otherwise the
	/// original look and input come back.
	/// </summary>
	public void OnAnimatedWindowShowStarted(){
		
		if(isCancel()){
			if(GlobalsBridge.Instance.PlayersManager.Players.GetPlayersCount() == 0){
				if(Platformer.CurRetinaType == "2x"){
					gameObject.renderer.material = GrayMaterial2x;
				}else{
					gameObject.renderer.material = GrayMaterial1x;
				}
				gameObject.GetComponent<BoxCollider>().enabled = false;
				gameObject.GetComponent<SpriteButton>().Enabled = false;
			}
			else{
				gameObject.renderer.material = WhiteMaterial;
				gameObject.GetComponent<BoxCollider>().enabled = true;
				gameObject.GetComponent<SpriteButton>().Enabled = true;
			}
			
		}
		
	}

	
	public override void OnUp(GameObject sender) {
		string keyWord = string.Empty;
		
		
		if (isOK()){
			KeyParserEnterNewName kpC = KeyParserConcreate.GetComponent<KeyParserEnterNewName>();
			if(KeyParserConcreate != null)
				keyWord = kpC.ReturnString();
			
			// Spaces around the name are trimmed before validation, so ' Ann ' is checked and
			// stored as 'Ann'.
			keyWord = keyWord.Trim();
			
			
			// On a rejected name, the untrimmed text is read before the word is removed from the
			// parser.
			if(IsFalseName(keyWord)){
				string falseName = kpC.ReturnString();
				kpC.RemoveWord();
				kpC.CreateNewPlayer(falseName);
				
				// A duplicate name shows the repeat message with its [Name] placeholder replaced
				// by the trimmed name. An empty or blank name shows the simple message.
				if(GlobalsBridge.Instance.PlayersManager.Players.GetPlayer(keyWord) != null){
					
					falseWindowTextSimple	.gameObject.Transparent();
					falseWindowTextRepeate	.gameObject.White();
					falseWindowTextRepeate	.GetComponent<LocalizationStringMounterToCollider>().Init();
					falseWindowTextRepeate	.text = falseWindowTextRepeate.text.Replace("[Name]",keyWord);
					falseWindowTextRepeate	.Commit();	
				}
				else{
					falseWindowTextSimple	.gameObject.White();
					falseWindowTextRepeate	.gameObject.Transparent();
				}
				
				GlobalsBridge.Instance.WindowsManager.ShowWindow(falseWindow);
			}
			else if(keyWord.Length > 0){
				if(GlobalsBridge.Instance.PlayersManager.Players.GetPlayer(keyWord) != null){
					kpC.RemoveWord();
				}
				else{
					// For a valid name, the controller adds the player to a free slot, the window
					// closes and achievements connect.
					MainMenuChoosePlayerController.instance.CreateNewNote(keyWord);
					GlobalsBridge.Instance.WindowsManager.RemoveWindow(window, 0.5f);
					GlobalsBridge.Instance.AchievementsManager.Connect();
				}
			}
			
		}
		if(isCancel() && GlobalsBridge.Instance.PlayersManager.Players.GetPlayersCount() > 0){		// добавил что-бы он не маячил когда игроков не было.
			GlobalsBridge.Instance.WindowsManager.RemoveWindow(window, 0.5f);
		}
		
		
		
		// Deactivates and forgets any open keyboard after every tap, whichever button was pressed.
		if(KeyParserEnterNewName.instance != null && KeyParserEnterNewName.instance.myKeyBoard != null){
			KeyParserEnterNewName.instance.myKeyBoard.active = false;
			KeyParserEnterNewName.instance.myKeyBoard = null;
		}
	}
	
	
	/// <summary>
	/// Sends OnUp to the parser's OK button as if it had been tapped.
	/// </summary>
	private void HideKeyParserConcreateWindow(){
		KeyParserConcreate.GetComponent<KeyParserEnterNewName>().MainMenuChangePlayerOKButton.BroadcastMessage("OnUp",this.gameObject,SendMessageOptions.DontRequireReceiver);
	}
	
	public bool IsFalseName(){
		string keyWord = KeyParserConcreate.GetComponent<KeyParserEnterNewName>().ReturnString();
		return IsFalseName(keyWord);
	}
	
	/// <summary>
	/// Returns true for an empty or whitespace-only name, such as '   ', and for a name that
	/// matches an existing player. The lookup uses the name exactly as passed, without trimming.
	/// </summary>
	public bool IsFalseName(string name){
		if(name.Length == 0)
			return true;
		
		if(name.Trim().Length == 0)
			return true;
		
		if(GlobalsBridge.Instance.PlayersManager.Players.GetPlayer(name) != null){
			return true;
		}
		
		return false;
	}
}
