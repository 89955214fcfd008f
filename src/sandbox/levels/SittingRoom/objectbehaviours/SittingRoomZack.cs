/*
 * Runs Zack's one-time dialog in the sitting room and removes him when it ends. Start destroys him
 * if the dialog trigger is already set. Otherwise it listens to movie-clip labels and starts the
 * dialog after 0.2 s. StartZackDialog sets the trigger at once and schedules ZackToFly four
 * seconds later. How Zack leaves depends on whether the dialog finished before or after that
 * point. In the fly path, Update destroys the object once the non-looping "Disapear" clip passes
 * frame 138.
 */
using UnityEngine;

public class SittingRoomZack : MonoBehaviour
{
	public MovieClipBehaviour IMCB;
	
	/// <summary>
	/// isSit and isFly record Zack's stage: ZackToFly switches him from sitting to flying, and
	/// OnZackDialogFinished clears isFly.
	/// </summary>
	private bool isSit;
	private bool isFly;
	private bool sitMouseDown;
	private bool isDialogZackFinished;

	public tk2dSprite SpriteHelmet;
	
	/// <summary>
	/// listen stays false until the disappear clip starts, so Update's frame check cannot destroy
	/// Zack earlier.
	/// </summary>
	private bool listen;
	
	 void Start()
	{
		isSit = true;

		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("SittingRoom", "ZackDialogComplete") ==
		    TriggerManager.TriggerState.TrueState)
		{
			Destroy(gameObject);
		}
		else if (isSit && !isFly && !sitMouseDown)
		{
			IMCB.listenToLabels = true;
			IMCB.OnCurrentLabelChanged += HandleIMCBOnCurrentLabelChanged;
			
			Invoke("StartZackDialog", 0.2f);
			sitMouseDown = true;
		}
	}

	
	private void StartZackDialog()
	{
		GlobalsBridge.Instance.AudioManager.PlayAccentMusic();
		DialogHelper.DialogProcess("SittingRoom_Zack_Tod", OnZackDialogFinished);
		// The trigger is set as soon as the dialog opens, so reloading mid-dialog makes Start
		// destroy Zack instead of replaying it.
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("SittingRoom", "ZackDialogComplete");
		Invoke("ZackToFly", 4);
	}
		
	
	private void ZackToFly()
	{
		// If the dialog already ended within the four seconds, OnZackDialogFinished has handled
		// the exit and this step is skipped.
		if (!isDialogZackFinished)
		{
			IMCB.movieClip.gotoAndPlay("Sit");
			Invoke("PlaySittingRoomZackUp", 1);
			isFly = true;
			isSit = false;
		}
	}

	
	private void PlaySittingRoomZackUp()
	{
		if (CameraZoomer.CanMakeZoomOut()) 
		{
			CameraZoomer.instance.ZoomOut();
		}
		
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("SittingRoom", "ZackUp");
	}

	
	private void PlaySittingRoomZackHide()
	{
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("SittingRoom", "ZackHide");
	}

	
	private void OnZackDialogFinished()
	{
		isDialogZackFinished = true;
		if (isFly)
		{
			if (CameraZoomer.CanMakeZoomOut())
			{
				CameraZoomer.instance.ZoomOut();
			}
			
			IMCB.movieClip.gotoAndPlay("Disapear");

			isFly = false;
			IMCB.movieClip.looping = false;
			listen = true;
			
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("SittingRoom", "ZackHide");
		}
		else
		{
			IMCB.movieClip.gotoAndPlay("Sit");
			Invoke("PlaySittingRoomZackUp", 1);
			Invoke("PlaySittingRoomZackHide", 3);
			IMCB.movieClip.looping = false;
		}
		
		// Both exit paths leave the helmet almost transparent, at alpha 0.01.
		SpriteHelmet.color = new Color (1.0f, 1.0f, 1.0f, 0.01f);
	}

	
	private void HandleIMCBOnCurrentLabelChanged(string prevLabel, string newLabel)
	{
		// Once Zack is no longer sitting, reaching the "Fly" label freezes the clip there, and he
		// hovers until the dialog ends.
		if (!isSit && newLabel == "Fly")
		{
			IMCB.movieClip.stop();
		}
	}


	 void Update () 
	{
		if (listen && IMCB.currentFrame >= 138)
		{
			Destroy(gameObject);
		}
	}
}
