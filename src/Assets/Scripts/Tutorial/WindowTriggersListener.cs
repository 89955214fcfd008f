/*
 * Switches windowPassType to destinationType once enough of the listed triggers have been counted
 * as true. Start waits one frame, then counts the triggers that are already true. If that count
 * already reaches the list length, the switch happens at once; otherwise it listens to every
 * trigger and counts each matching notification.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Vampires/WindowTriggersListener")]
public class WindowTriggersListener : MonoBehaviour, TriggerManager.ITriggerListener
{
	public string[] triggers;
	public ObjectPassType windowPassType;
	public ObjectPassType.PassType destinationType;
	
	/// <summary>
	/// Running count, shared between the initial check in Start and later notifications.
	/// </summary>
	int n;

	IEnumerator Start()
	{
		yield return new WaitForEndOfFrame();
		for (int i = 0; i < triggers.Length; i++)
		{
			if (GlobalsBridge.Instance.TriggerManager.GetTriggerState(triggers[i]) == TriggerManager.TriggerState.TrueState)
				n++;
		}
		if (n >= triggers.Length)
			DisactivateWindow();
		else
		{
			for (int i = 0; i < triggers.Length; i++)
				GlobalsBridge.Instance.TriggerManager.AddListener(triggers[i], this);
		}
	}
	
	void DisactivateWindow()
	{
		windowPassType.SetType(destinationType);
	}
	
	public void OnTriggerChanged(string triggerName)
	{
		for (int i = 0; i < triggers.Length; i++)
		{
			// Each listed trigger is lowercased and compared with triggerName exactly as it
			// arrives.
			if (triggers[i].ToLower() == triggerName)
				n++;
		}
		if (n >= triggers.Length)
			DisactivateWindow();
	}
    
    private void OnDestroy()
    {
        if (!Application.isEditor)
            GlobalsBridge.Instance.TriggerManager.RemoveListener(this);
    }
}
