/*
 * Plays the pipe window's water sound when the window is shown and stops it on delayed removal.
 * Before the pipes puzzle is passed, the boiling sound plays. After that, the stopped-stream sound
 * plays until the key is picked, and then nothing new starts.
 */
using UnityEngine;

public class PipesWindow : MonoBehaviour
{
	private SoundObject water;

	private void OnWindowWasShown()
	{
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("SideStreet_MG_WaterPipesPassed") != TriggerManager.TriggerState.TrueState)
		{
			water = GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("SideStreet", "WaterBoiling", true, WindowAppearance.currentPopupRemovingTime);
		}
		else if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("SideStreet_KeyPicked") != TriggerManager.TriggerState.TrueState)
		{
			water = GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("SideStreet", "StoppedWaterStream");
		}
	}

	private void OnDelayedRemove(Window.DRCData data)
	{
		if (water != null)
		{
			water.Stop();
		}
	}
}
