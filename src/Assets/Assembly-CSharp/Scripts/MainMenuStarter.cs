/*
 * Base for menu scripts: Start finds a DeviceInput on a child or on this object and subscribes the
 * virtual OnUp, which does nothing here and is meant to be overridden. ConnectMouseEvent and
 * DisconnectMouseEvent do nothing when no DeviceInput was found.
 */
using UnityEngine;

public class MainMenuStarter : MonoBehaviour
{
	[HideInInspector]
	public DeviceInput devInput;

	public virtual void Start()
	{
		devInput = transform.GetComponentInChildren<DeviceInput>();
		if (devInput == null)
		{
			devInput = GetComponent<DeviceInput>();
		}

		ConnectMouseEvent();
	}

	public void ConnectMouseEvent()
	{
		if (devInput != null)
		{
			devInput.OnUp += OnUp;
		}
	}

	public void DisconnectMouseEvent()
	{
		if (devInput != null)
		{
			devInput.OnUp -= OnUp;
		}
	}

	public virtual void OnUp(GameObject sender)
	{

	}
}
