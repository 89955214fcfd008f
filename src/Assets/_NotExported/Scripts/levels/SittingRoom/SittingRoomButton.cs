/*
 * A toggle button of the sitting room code lock. Each release flips its state, swaps its sprite
 * between an unpressed and a pressed frame, and asks the controller whether the pressed set
 * matches the code. On a match it removes the lock window, sets the CodeLockOpen trigger, marks
 * the code note completed if it can be activated from the panel, and opens the cabinet one second
 * later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SittingRoomButton : MonoBehaviour
{
	/// <summary>
	/// Named aliases for the two values of state, used by this class and by the controller.
	/// </summary>
	public static bool	BUTTON_PRESSED		= true;
	public static bool	BUTTON_UNPRESSED	= false;
	
	/// <summary>
	/// Maps each button's GameObject name to its unpressed (Key) and pressed (Value) frame names.
	/// For example, button "3" shows frame "6" when up and "7" when pressed. A name outside "0" to
	/// "9" throws KeyNotFoundException in SetPressed and SetUnPressed.
	/// </summary>
	public static readonly Dictionary<string, KeyValuePair<string, string>> sootv = new Dictionary<string, KeyValuePair<string, string>>()
	{
		{"0", new KeyValuePair<string, string>("0", "1")},
		{"1", new KeyValuePair<string, string>("2", "3")},
		{"2", new KeyValuePair<string, string>("4", "5")},
		{"3", new KeyValuePair<string, string>("6", "7")},
		{"4", new KeyValuePair<string, string>("8", "9")},
		{"5", new KeyValuePair<string, string>("10", "11")},
		{"6", new KeyValuePair<string, string>("12", "13")},
		{"7", new KeyValuePair<string, string>("14", "15")},
		{"8", new KeyValuePair<string, string>("16", "17")},
		{"9", new KeyValuePair<string, string>("18", "19")},
	};
	
	tk2dSprite sprite;
	DeviceInput deviceInput;
	string templateName = string.Empty;
	public bool state = false;

	bool isShowWindow = false;
	
	void Start()
	{
		deviceInput = gameObject.IsHereDeviceInput();
		deviceInput.OnUp += OnUp;
		
		sprite = GetComponent<tk2dSprite>();
		// The sprite's texture name up to the first '/' becomes the prefix that frame names are
		// joined to, as in prefix + "/7".
		templateName = sprite.GetSpriteTextureName().Split('/')[0];
		// isShowWindow is still false here, so this reset plays no sound.
		SetUnPressed();
	}
	
	void OnUp(GameObject go)
	{
		if (state == BUTTON_PRESSED)
			SetUnPressed();
		else if (state == BUTTON_UNPRESSED)
			SetPressed();
		
		// Verification can reset every button, including this one, right after its toggle.
		if (SittingRoomButtonsController.instance.VerifyButtons())
		{
			SittingRoomButtonsController.instance.RemoveWindow();
			GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("SittingRoom", "CodeLockOpen");
			
			InventoryPanel.InternalInventoryInfo invInfo = InventoryPanel.Instance.ActivateObjectFromPanel("NoteWithSittingRoomCode");
			if (invInfo != null)
			{
				invInfo.info.completed = true;
				InventoryPanel.Instance.UseCurrentObject();
			}
			
			SittingRoomLevel.instance.Invoke("CodeLockOpen", 1);
		}
	}
	
	void OnShowWindow()
	{
		isShowWindow = true;
	}
	
	void OnHideWindow()
	{
		isShowWindow = false;
	}
	
	public void SetPressed()
	{
		sprite.spriteId = sprite.GetSpriteIdByName(templateName + "/" + sootv[gameObject.name].Value);
		
		state = BUTTON_PRESSED;
		
		// The press sound plays only while the lock window is shown, so resets made while it is
		// hidden stay silent.
		if (isShowWindow)
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("SittingRoom", "PressCodeButton");
	}
	
	public void SetUnPressed()
	{
		sprite.spriteId = sprite.GetSpriteIdByName(templateName + "/" + sootv[gameObject.name].Key);
		
		state = BUTTON_UNPRESSED;
		
		if (isShowWindow)
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("SittingRoom", "UnPressCodeButton");
	}
}
