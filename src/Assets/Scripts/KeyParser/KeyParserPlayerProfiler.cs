/*
 * Handles only Enter, which broadcasts OnUp to FromButton with its MainMenuSlider's
 * objectSenderDisable as argument; it stays off the parser stack until its window registers it.
 */
using UnityEngine;

public class KeyParserPlayerProfiler : KeyParser 
{
	public GameObject FromButton;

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
		FromButton.BroadcastMessage(name, FromButton.GetComponent<MainMenuSlider>().objectSenderDisable ,SendMessageOptions.DontRequireReceiver);	
	}
	
	public override void Update()
	{
		KeyEnterProcess();
	}
}
