/*
 * After the base sprite swap ends, closes the current pop-up window, and plays the door sound only
 * when inStart is false.
 */
using UnityEngine;

public class SecurityDoorOpeningAnimation : SwapSpritesRepeatedly 
{
	protected override void  OnSwapFinished ()
	{
        base.OnSwapFinished();

        GlobalsBridge.Instance.WindowsManager.RemoveCurrentPopUpWindow(WindowAppearance.currentPopupRemovingTime);

		if(!inStart)
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Parking", "DoorOpened");
	}
}
