/*
 * A horizontal track with a draggable bar that turns presses and drags into an integer position
 * between rangeFrom and rangeTo. Start measures the track and bar sprites, derives world units per
 * step, subscribes to DeviceInput and places the bar. SetPosition clamps the value, notifies
 * before and after, and moves the bar either to an absolute spot or by the delta.
 */
using UnityEngine;


[RequireComponent(typeof(DeviceInput))]
public class Slider : MonoBehaviour 
{
	/// <summary>
	/// First argumet - is a New Position
	/// </summary>
	public delegate void OnPositionChangedDelegate(int pos);
	public delegate void OnPositionWillBeChangedDelegate(int newPos);
	
	public event OnPositionChangedDelegate OnPositionChanged;
	public event OnPositionWillBeChangedDelegate OnPositionWillBeChanged;
	
	public int rangeFrom = 0;
	public int rangeTo = 100;
	public int position = 0;
	
	public TrackBar bar;
	public Camera viewCamera;
	
	private float unitPerOneRange;
	private float sizeInUnits = 0;
	private float barSizeInUnits = 0;
	
	void Start()
	{
		sizeInUnits = GetComponent<tk2dBaseSprite>().GetUntrimmedBounds().size.x;
		barSizeInUnits = bar != null ? bar.GetComponent<tk2dBaseSprite>().GetUntrimmedBounds().size.x : 0;
		
		// Example: a track of 10 units, a bar of 2 and a range of 0–100 give 0.08 units per step.
		unitPerOneRange = (sizeInUnits - barSizeInUnits) / (rangeTo - rangeFrom);
		
		GetComponent<DeviceInput>().OnDown += OnDown;
		GetComponent<DeviceInput>().OnDrag += OnDrag;
		
		// abs is true, so the bar is placed even though position already equals the requested
		// value.
		SetPosition(position, true);
		
		BroadcastMessage("SliderStarted", SendMessageOptions.DontRequireReceiver);
	}
	
	public void SetPosition(int pos, bool abs)
	{
		// Only a relative call with the current value returns early; absolute calls re-place the
		// bar and raise both events.
		if (pos == position && !abs) 
		{
			return;
		}
		
		if (pos < rangeFrom) 
		{
			pos = rangeFrom;
		}
		
		if (pos > rangeTo) 
		{
			pos = rangeTo;
		}
		
		if (OnPositionWillBeChanged != null)
		{
			// Listeners see the clamped target while position still holds the old value.
			OnPositionWillBeChanged.Invoke(pos);
		}
		
		if (abs) 
		{
			// In the example, position 0 puts the bar's left edge on the track's left edge, and
			// 100 puts its right edge on the track's right edge.
			float x =  barSizeInUnits/2 + (transform.position.x - sizeInUnits/2) + ((pos - rangeFrom) * unitPerOneRange);
			if (bar != null) 
			{
				bar.transform.position = new Vector3 ( x, bar.transform.position.y, bar.transform.position.z );
			}
		}
		else 
		{
			float unitsInPosition = (pos - position) * unitPerOneRange;
			if (bar != null) 
			{
				bar.transform.Translate(unitsInPosition, 0, 0, transform);
			}
		}
		position = pos;
		
		if (OnPositionChanged != null) 
		{
			OnPositionChanged.Invoke(position);
		}
	}
	
	public int GetBarPosition(Vector2 mousePosition)
	{
		Vector3 wPos = Vector3.zero;
		if (viewCamera != null) 
		{
			wPos = viewCamera.ScreenToWorldPoint(new Vector3(mousePosition.x, mousePosition.y, transform.position.z));
		}
		else if (Camera.main != null) 
		{
			wPos = Camera.main.ScreenToWorldPoint(new Vector3(mousePosition.x, mousePosition.y, transform.position.z));
		}
		
		// This is the inverse of the absolute placement, rounded and not clamped here: the pointer
		// over the track centre gives (5 - 1) / 0.08 = 50. With no camera, the world point is the
		// origin.
		return rangeFrom + Mathf.RoundToInt ( (wPos.x - transform.position.x + sizeInUnits/2 - barSizeInUnits/2) / unitPerOneRange);
	}
	
	public void OnDown(GameObject sender)
	{
		Vector2 mpos = GlobalsBridge.Instance.InputManager.GetMousePosition(sender);
		int pos = GetBarPosition(mpos);
		SetPosition(pos, false);
	}
	
	public void OnDrag(GameObject sender)
	{
		OnDown(sender);		
	}
}
