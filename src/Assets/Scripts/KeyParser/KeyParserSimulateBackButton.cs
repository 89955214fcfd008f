/*
 * Handles only the back button; its empty Update turns off all text editing. In dialog mode it
 * joins the parser stack one frame late.
 */
using UnityEngine;
using System.Collections;

public class KeyParserSimulateBackButton : KeyParser
{
	public bool UseInDialog;
	public GameObject DoneButton;
	
	protected override void OnShowWindow()
	{
        if (UseInDialog)
        {
            StartCoroutine(WaitOneFrame());
        }
        else
        {
			AddParser();
        }
	}
	
	private void AddParser()
	{
		parsersController.AddParser(this);
	}
	
	/// <summary>
	/// Registration waits for the end of the frame when shown inside a dialog.
	/// </summary>
	private IEnumerator WaitOneFrame()
	{
		yield return new WaitForEndOfFrame();
		AddParser();
	}
	
	/// <summary>
	/// Outside dialogs the back button is used if its collider is enabled. In dialogs the back
	/// button is used if it is active and clickable, otherwise the Done button is.
	/// </summary>
	public override void SimulateBackButton()
	{
		if(!UseInDialog)
		{
			if(SimulateBackButtonObject.collider.enabled)
				SimulateBackButtonObject.SendMessage("OnMouseUpAsButtonFromIM", SendMessageOptions.DontRequireReceiver);			
		}
        else if (SimulateBackButtonObject.activeSelf && SimulateBackButtonObject.collider.enabled)
        {
            SimulateBackButtonObject.SendMessage("OnMouseUpAsButtonFromIM", SendMessageOptions.DontRequireReceiver);
        }
		else if (DoneButton!=null && DoneButton.activeSelf && DoneButton.collider.enabled)
        {
            DoneButton.SendMessage("OnMouseUpAsButtonFromIM", SendMessageOptions.DontRequireReceiver);
        }
	}
	
	public override void Update()
	{
	}
}
