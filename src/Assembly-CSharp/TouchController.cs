/*
 * Passes DeviceInput press and release on this object on as OnTouch and OnTouchUp, with this
 * object as sender, and adds a DeviceInput component if none is present.
 */
using UnityEngine;

public class TouchController : MonoBehaviour
{
	public delegate void TouchEvent(GameObject sender);
	public event TouchEvent OnTouch;
	public event TouchEvent OnTouchUp;
	
    void Start()
    {
		DeviceInput inputComponent = GetComponent<DeviceInput>();
		if (inputComponent == null)
			inputComponent = gameObject.AddComponent<DeviceInput>();
		
		// Add touh events
		inputComponent.OnDown  	+= new DeviceInput.MouseEvent(OnDown);
		inputComponent.OnUp 	+= new DeviceInput.MouseEvent(OnUp);
    }
	
	private void OnDown(GameObject sender)
	{
		// Nothing is raised when there are no subscribers.
		if(OnTouch != null)
			OnTouch(gameObject);
	}
	
	private void OnUp(GameObject sender)
	{
		if(OnTouchUp != null)
			OnTouchUp(gameObject);
	}
}
