/*
 * Holds the sitting room lock code and checks the child buttons against it. Other scripts reach it
 * through the static instance set in Awake. The code comes from the current player's save, one
 * digit per character, and VerifyButtons runs after every button toggle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SittingRoomButtonsController : MonoBehaviour
{
	public Window window;
	public static SittingRoomButtonsController instance = null;

	List<SittingRoomButton> SRBs = new List<SittingRoomButton>();
	int[] intCode = new int[4];
	public bool isShow = false;

	public GameObject Note;
	
	void Awake()
	{
		instance = this;
		SRBs.AddRange(GetComponentsInChildren<SittingRoomButton>());
		SetCode(GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.SittingRoomSecretCode);
		
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("SittingRoomSecretCode") != TriggerManager.TriggerState.TrueState)
		{
			// A zero-time fade hides the note until the SittingRoomSecretCode trigger is set;
			// ShowNote fades it back in.
			iTween.ColorTo(Note, iTween.Hash("a", 0, "time", 0f));
		}
	}
	
	public bool VerifyButtons()
	{
		List<SittingRoomButton> pressed = new List<SittingRoomButton>();
		
		foreach (SittingRoomButton srb in SRBs)
			if (srb.state == SittingRoomButton.BUTTON_PRESSED)
				pressed.Add(srb);
		
		// With fewer than four pressed it keeps waiting. Exactly four are matched by name against
		// the code digits, ignoring order, and a mismatch resets every button. Example: with code
		// 3,1,4,7 and buttons 7,1,3,4 pressed, all four match and it returns true. More than four
		// returns false without a reset.
		if (pressed.Count < 4)
			return false;
		
		if (pressed.Count == 4)
		{
			int equalCounter = 0;
			foreach (SittingRoomButton srb in pressed)
				foreach (int i in intCode)
					if (i == srb.name.TryGetInt())
					{
						equalCounter++;
						break;
					}
			
			if (equalCounter == 4)
				return true;
			else
			{
				instance.SetUnPressed();
				return false;
			}
		}
		
		return false;
	}
	
	public void SetCode(string strCode)
	{
		// Each character is parsed into the slot at the same index, so "3147" gives 3,1,4,7.
		for (int i = 0; i < strCode.Length; i++)
			intCode[i] = int.Parse(strCode.Substring(i,1));
	}
	
	public void SetUnPressed()
	{
		foreach (SittingRoomButton srb in SRBs)
			if (srb != null)
				srb.SetUnPressed();
	}
	
	void OnShowWindow()
	{
		// Every opening of the lock window starts from all buttons unpressed.
		SetUnPressed();
		isShow = true;
	}
	
	void OnHideWindow()
	{
		isShow = false;
	}
	
	public void RemoveWindow()
	{
		// Removes the window using the appearance time of its child WindowAppearance.
		GlobalsBridge.Instance.WindowsManager.RemoveWindow(window, window.GetComponentInChildren<WindowAppearance>().appearanceTime, true);
	}
	
	public void ShowNote()
	{
		iTween.ColorTo(Note, iTween.Hash("a", 1, "time", 1f));
	}
}
