/*
 * Cross-fades from firstItem to secondItem, and to secondItem2 if set, then disables firstItem's
 * collider, either on pointer release or when Swap is called. Swap sets setTrigger when it is
 * named. If that trigger is already true at Start, the swapped state is applied instantly.
 */
using UnityEngine;

[AddComponentMenu("Vampires/SwapSprites")]
public class SwapSprites : MonoBehaviour
{
	public GameObject firstItem;
	public GameObject secondItem;
	public GameObject secondItem2;

	public float time = 1.0f;
	public bool byMouseUp = true;
	
	public string setTrigger = string.Empty;
	
	private DeviceInput deviceInput;
	
	void Start () 
	{	
		if (!string.IsNullOrEmpty(setTrigger) && GlobalsBridge.Instance.TriggerManager.GetTriggerState(setTrigger) == TriggerManager.TriggerState.TrueState)
		{
			iTween.ColorTo(firstItem, new Color(1, 1, 1, 0), 0);
			iTween.ColorTo(secondItem, Color.white, 0);
			
			if (secondItem2 != null)
			iTween.ColorTo(secondItem2, Color.white, 0);
			
			if (firstItem.collider != null)
				firstItem.collider.enabled = false;
		}
		
		// OnUp is subscribed every time; byMouseUp decides at release time whether the release
		// swaps.
		deviceInput = gameObject.IsHereDeviceInput();
		deviceInput.OnUp += OnUp;
	}
	
	public void Swap () 
	{
		iTween.ColorTo(firstItem, new Color(1, 1, 1, 0), time);
		iTween.ColorTo(secondItem, Color.white, time);
		
		if (secondItem2 != null)
			iTween.ColorTo(secondItem2, Color.white, time);
		
		if (firstItem.collider != null)
			firstItem.collider.enabled = false;
			
		if (!string.IsNullOrEmpty(setTrigger))
		{
			GlobalsBridge.Instance.TriggerManager.SetTriggerTrue(setTrigger);
		}
	}
	
	private void OnUp (GameObject sender)
	{
		if (byMouseUp)
		{
			Swap();
		}
	}
}
