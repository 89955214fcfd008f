using UnityEngine;

/// <summary>
/// The thumb of a Slider (on a tk2d sprite): the slider moves it and measures it by its sprite. A thumb with a collider
/// lies over the slider's own, so pressing and dragging it are handed to its slider.
/// </summary>
public class TrackBar : MonoBehaviour
{
	protected Slider slider;
	
	void Start()
	{
		Slider[] sliders = FindObjectsOfType<Slider>();
		for (int i = 0; i < sliders.Length; i++)
		{
			if (sliders[i].bar == this)
			{
				slider = sliders[i];
				break;
			}
		}
		
		if (slider == null || collider == null)
			return;
		
		DeviceInput input = GetComponent<DeviceInput>();
		if (input == null)
		{
			input = gameObject.AddComponent<DeviceInput>();
		}
		input.OnDown += OnDown;
		input.OnDrag += OnDrag;
	}
	
	void OnDown(GameObject sender)
	{
		slider.SetPosition(slider.GetBarPosition(GlobalsBridge.Instance.InputManager.GetMousePosition(sender)), false);
	}
	
	void OnDrag(GameObject sender)
	{
		OnDown(sender);
	}
}
