/*
 * Limits the parser to Enter: its Update only runs KeyEnterProcess, which broadcasts OnUp to the
 * advance or normal mode button that matches the current game type. It stays off the parser stack
 * from Start until its window registers it.
 */
using UnityEngine;

public class KeyParserGameMode : KeyParser 
{
	public MainMenuGameMode MyMainMenuGameMode;
	public GameObject AdvanceModeButton;
	public GameObject NormalModeButton;
	

	public override void Start()
	{
		base.Start();
		
		KeyParser.parsersController.RemoveParser(this);
		
	}
	
	protected override void KeyEnterProcess()
	{
		if(Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
			EnterProcess("OnUp");
	}

	protected override void EnterProcess(string name)
	{
		if (MyMainMenuGameMode.CurrentType==HintSettings.TYPE_OF_GAME.ADVANCE)
		{
			// Each broadcast passes a newly created GameObject as its argument.
			AdvanceModeButton.BroadcastMessage(name, new GameObject(),SendMessageOptions.DontRequireReceiver);
		}
		if (MyMainMenuGameMode.CurrentType==HintSettings.TYPE_OF_GAME.NORMAL)
		{
			NormalModeButton.BroadcastMessage(name, new GameObject(),SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public override void Update()
	{
		KeyEnterProcess();
	}

}
