/*
 * Maps Enter to an OnUp broadcast on FromButton, sending this object as the argument.
 */
using UnityEngine;

public class KeypParserButtonOkFromWindow : KeyParser
{
	public GameObject FromButton;

	public override void Start()
	{
		base.Start();
		
		// Only unregistered parsers are disabled, so one already registered by its window before
		// Start stays active.
		if(!KeyParser.parsersController.Parsers.Contains(this))
			KeyParser.parsersController.RemoveParser(this);
	}

	protected override void KeyEnterProcess()
	{
		if(Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
			EnterProcess("OnUp");
	}
	
	protected override void EnterProcess(string name)
	{
		FromButton.BroadcastMessage(name, gameObject,SendMessageOptions.DontRequireReceiver);	
	}
	
	public override void Update()
	{
		KeyEnterProcess();
	}
}
