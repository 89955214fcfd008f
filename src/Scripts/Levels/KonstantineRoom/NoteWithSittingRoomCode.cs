/*
 * Draws the player's saved secret code onto four digit sprites in a note window. When the note is
 * shown while the sitting room buttons controller is visible, the note item is marked completed
 * and used, a trigger is set, and the window is closed.
 */
using UnityEngine;
using System.Collections;

public class NoteWithSittingRoomCode : MonoBehaviour 
{
	public static NoteWithSittingRoomCode instance;
	private const int DigitsCount = 4;
	public Window window;
	
	void Start () 
	{
		instance = this;
		Init();
	}
	
	public void Init()
	{
		string code = GameData.GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.SittingRoomSecretCode;
		// With no saved code, the digit sprites keep whatever they already show.
		if (string.IsNullOrEmpty(code))
		{
			return;
		}

		for (int i = 0; i < DigitsCount; ++i)
		{
			tk2dSprite digit = transform.FindChild("Digit" + i.ToString()).GetComponent<tk2dSprite>();
			// Each character selects the sprite named after it. Example: character '7' at index 2
			// sets child "Digit2" to "NoteDigits/7". Substring requires the code to have at least
			// four characters.
			string spriteName = "NoteDigits/" + code.Substring(i, 1);
			digit.spriteId = digit.GetSpriteIdByName(spriteName);
		}
	}
	
	void OnShowWindow()
	{
		if (SittingRoomButtonsController.instance != null
			&& SittingRoomButtonsController.instance.isShow
			&& window != null)
		{
			InventoryPanel.InternalInventoryInfo info = InventoryPanel.Instance.ActivateObjectFromPanel("NoteWithSittingRoomCode");
			info.info.completed = true;
			InventoryPanel.Instance.UseCurrentObject();
            GameData.GlobalsBridge.Instance.TriggerManager.SetTriggerTrue("SittingRoomSecretCode");
			SittingRoomButtonsController.instance.ShowNote();
			StartCoroutine(RemoveWindow());
		}
	}
	
	IEnumerator RemoveWindow()
	{
		// The window is removed at the end of the current frame rather than during OnShowWindow
		// itself.
		yield return new WaitForEndOfFrame();
		GameData.GlobalsBridge.Instance.WindowsManager.RemoveWindow(window);
	}
}
