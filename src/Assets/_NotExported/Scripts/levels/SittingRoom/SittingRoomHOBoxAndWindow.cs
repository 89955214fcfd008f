/*
 * Base for clickable boxes and windows. It subscribes to the object's release event and routes it
 * through the virtual OnUp to Process, which does nothing here and is overridden by subclasses.
 */
using UnityEngine;

public class SittingRoomHOBoxAndWindow : MonoBehaviour
{
	public bool isOpen = false;
	public bool isClose = true;
	protected bool touchProhibit = false;
	
	DeviceInput deviceInput;
	
	public virtual void Start()
	{
		deviceInput = gameObject.IsHereDeviceInput();
		deviceInput.OnUp += OnUp;
	}
	
	public virtual void OnUp(GameObject go)
	{
		Process();
	}
	
	public virtual void Process()
	{
		
	}
}
