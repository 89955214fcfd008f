/*
 * Converts a release on this object into a world-space point and passes it to the linked parser's
 * FocusBoxProcess, which moves the caret.
 */
using UnityEngine;

public class KeyParserFocusControl : MonoBehaviour
{
	public KeyParser keyParser;
	public Camera myCamera;
	
	private DeviceInput deviceInput;
		
	public void Awake()
	{
        deviceInput = Extensions.IsHereDeviceInput(gameObject);
		ConnectMouseEvent();
	}
	
	private void ConnectMouseEvent()
	{
		deviceInput.OnUp += OnUp;
	}

	private void DisconnectMouseEvent()
	{
		deviceInput.OnUp -= OnUp;
	}
	
	private void OnUp(GameObject go)
	{
		Vector2 mousePos = Vector2.zero;
		
		if(Application.isEditor)
            mousePos = Input.mousePosition;
		else
		{
			// Outside the editor the point comes from a single touch; with any other touch count
			// it stays at the screen origin.
			if(Input.touchCount==1)
				mousePos = Input.GetTouch(0).position;
		}
		keyParser.FocusBoxProcess(myCamera.ScreenToWorldPoint(mousePos));
	}
}
