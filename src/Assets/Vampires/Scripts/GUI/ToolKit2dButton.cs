/*
 * A concrete AButton whose handlers all do nothing, so subclasses override only the ones they
 * need; it requires a DeviceInput but subscribes nothing to it.
 */
using UnityEngine;

[RequireComponent(typeof(DeviceInput))]  
public class ToolKit2dButton : AButton 
{
	public Camera viewCamera;
	
	public override void Start()
	{
	}

	public override void OnEnter (GameObject sender)
	{
	}
	
	public override void OnExit (GameObject sender)
	{
	}
	
	public override void OnDown (GameObject sender) 
	{
	}
	
	public override void OnUp(GameObject sender)
	{
	}
	
	public override void OnUpOutside(GameObject sender)
	{
	}	
}
