/*
 * Runs on freshly loaded content. Unless its parent is a preloaded Window, it hands itself to the
 * first Window waiting for a level through AttachObjects.
 */
using UnityEngine;

public class WindowAttacher : MonoBehaviour
{
	private void Awake()
	{
		if (base.transform.parent != null && base.transform.parent.GetComponent<Window>() != null && base.transform.parent.GetComponent<Window>().preloaded)
		{
			return;
		}
		Window firstWaitingWindow = GlobalsBridge.Instance.WindowsManager.GetFirstWaitingWindow();
		if (firstWaitingWindow)
		{
			firstWaitingWindow.AttachObjects(base.gameObject);
		}
	}
}
