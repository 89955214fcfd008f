/*
 * Plays the cave-opening clip and keeps the torch stick unclickable until the clip reaches its
 * stop label. StartAnimation deactivates the window, listens for labels, plays the clip and
 * records CaveOpening. Every label except stop plays the rock sound; stop halts the clip,
 * reactivates the window, records CaveOpened and reconnects the torch stick. On a later Start with
 * CaveOpening set, the clip jumps straight to stop.
 */
using UnityEngine;

public class CaveAnimation : MonoBehaviour {
	public MovieClipBehaviour caveAnimation;
	public GameObject torchStick;
	private bool stopped = false;

	void Start() {
		caveAnimation.movieClip.stopAll();
		torchStick.GetComponent<InventoryToPanelObject>().DisconnectMouseEvent();
		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("LawrenceHouse", "CaveOpening") == TriggerManager.TriggerState.TrueState)
		{
			caveAnimation.movieClip.gotoAndStop("stop");
			stopped = true;
			// Covers a scene left mid-animation: CaveOpening was set but CaveOpened was not, so it
			// is set here.
			if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("LawrenceHouse", "CaveOpened") != TriggerManager.TriggerState.TrueState)
			{
				GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("LawrenceHouse", "CaveOpened");
			}
		}
		if (stopped)
		{
			torchStick.GetComponent<InventoryToPanelObject>().ConnectMouseEvent();
		}
	}

	void OnCurrentLabelChanged(string prevLabel, string newLabel)
	{
		if(newLabel != "stop")
		{
			PlaySound();
		}
		else
		{
			stopped = true;
			caveAnimation.movieClip.stop();
			transform.root.GetComponent<Window>().ActivateWindow();
			GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("LawrenceHouse", "CaveOpened");
			torchStick.GetComponent<InventoryToPanelObject>().ConnectMouseEvent();
		}
	}

	void StartAnimation()
	{// starts to animate when action was complete
		transform.root.GetComponent<Window>().DeactivateWindow();
		caveAnimation.OnCurrentLabelChanged += OnCurrentLabelChanged;
		caveAnimation.listenToLabels = true;
		caveAnimation.movieClip.play();
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("LawrenceHouse", "CaveOpening");
	}

	void PlaySound()
	{
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("LawrenceHouse", "BreakingRocks");
	}
}
