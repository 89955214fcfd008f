/*
 * Alternates two sprites a set number of times. StartSwapping deactivates the root window, fades
 * state1 in, sets startTrigger and plays the starting sound. Each tween completion then calls
 * KeyAppeared, which swaps the visible state, plays the odd or even sound and advances curPhase.
 * After repeatCount alternations it reactivates the window and sets endTrigger. If startTrigger is
 * already true at Start, endTrigger is set and state2 is shown at once, and OnSwapFinished runs
 * with inStart set so the window is not reactivated.
 */
using UnityEngine;

[AddComponentMenu("Vampires/SwapSpritesRepeatedly")]
public class SwapSpritesRepeatedly : MonoBehaviour
{
	public GameObject state1;
	public GameObject state2;
	
	public int repeatCount = 2;
	public float time = 0.5f;
	
	public string startTrigger = "CenterStreet_DoorOpening";
	public string endTrigger = "CenterStreet_DoorOpened";
	
	public string swappingSoundGroup = "CenterStreet";
	public string startingSoundName = "KeyInserted";
	public string swappingSoundNameOdd = "KeyTurnOdd";
	public string swappingSoundNameEven = "KeyTurnEven";
	
	/// <summary>
	/// Counts KeyAppeared calls from 1; odd phases fade to state2 and even phases fade back to
	/// state1.
	/// </summary>
	private int curPhase = 1;
	
	/// <summary>
	/// True only during Start's call to OnSwapFinished, so overrides can tell an instant restore
	/// from a finished animation.
	/// </summary>
	protected bool inStart = false;
	
	virtual protected void Start () 
	{
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState(startTrigger) == TriggerManager.TriggerState.TrueState)
		{
			GlobalsBridge.Instance.TriggerManager.SetTriggerTrue(endTrigger);
			iTween.ColorTo(state2,iTween.Hash("a",1, "time", 0f));
			
			inStart = true;
			
			OnSwapFinished();
			
			inStart = false;
		}
	}
	
	void StartSwapping () 
	{
		// Input to the window stays off while the animation runs; OnSwapFinished turns it back on.
		if (transform.root.GetComponent<Window>() != null)
			transform.root.GetComponent<Window>().DeactivateWindow();
		
		iTween.ColorTo(state1,iTween.Hash("a",1, "time", time, "oncomplete", "KeyAppeared", "oncompletetarget", gameObject));
		
		GlobalsBridge.Instance.TriggerManager.SetTriggerTrue(startTrigger);
		
		// A sound plays only when both its group and its name are non-empty.
		if ((!string.IsNullOrEmpty(swappingSoundGroup)) && (!string.IsNullOrEmpty(startingSoundName)))
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup(swappingSoundGroup, startingSoundName);
	}
	
	virtual protected void OnSwapFinished()
	{
		if (!inStart)
		{
			if (transform.root.GetComponent<Window>() != null)
				transform.root.GetComponent<Window>().ActivateWindow();
		}
	}
	
	void KeyAppeared () 
	{
		// With repeatCount 2, phase 1 fades to state2 and phase 2 fades back to state1. The third
		// call, at phase 3, ends the sequence with state1 visible.
		if (curPhase >= repeatCount + 1)
		{
			OnSwapFinished();
			GlobalsBridge.Instance.TriggerManager.SetTriggerTrue(endTrigger);
			return;
		}
		
		if (curPhase%2 != 0)
		{
			iTween.ColorTo(state1,iTween.Hash("a", 0, "time", time));
			// Only the tween on state2 carries the completion callback, so the chain advances once
			// per alternation.
			iTween.ColorTo(state2,iTween.Hash("a", 1, "time", time, "oncomplete", "KeyAppeared", "oncompletetarget", gameObject));
			
			if ((!string.IsNullOrEmpty(swappingSoundGroup)) && (!string.IsNullOrEmpty(swappingSoundNameOdd)))
				GlobalsBridge.Instance.AudioManager.PlaySoundInGroup(swappingSoundGroup, swappingSoundNameOdd);
		}
		else
		{
			iTween.ColorTo(state1,iTween.Hash("a",1, "time", time));
			// Here too only the state2 tween calls back, keeping one KeyAppeared call per phase.
			iTween.ColorTo(state2,iTween.Hash("a",0, "time", time, "oncomplete", "KeyAppeared", "oncompletetarget", gameObject));
			
			if ((!string.IsNullOrEmpty(swappingSoundGroup)) && (!string.IsNullOrEmpty(swappingSoundNameEven)))
				GlobalsBridge.Instance.AudioManager.PlaySoundInGroup(swappingSoundGroup, swappingSoundNameEven);
		}
		
		curPhase++;
	}
}
