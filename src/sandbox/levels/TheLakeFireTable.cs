/*
 * Breaks the two glass panes of the lake fire table with an axe animation, uncovering the Gaff
 * behind them. Start restores the saved state: the broken panes are removed and the Gaff is
 * active, or the glass is intact and the Gaff collider is off. When the animated window opens
 * after the break has begun, StartGlassBreak replays the axe and schedules the right pane at 1.5
 * s, the left at 5 s and the finish at 7 s. Hiding the window cancels those pending steps. Each
 * pane cross-fades from whole to broken over one second with fragments and a sound.
 */
using UnityEngine;

public class TheLakeFireTable : MonoBehaviour
{	
	public tk2dSprite	LeftGlass;
	public tk2dSprite	LeftGlassBroken;
	
	public tk2dSprite	RightGlass;
	public tk2dSprite	RightGlassBroken;
		
	public ParticleSystem	FragmentsLeft;
	public ParticleSystem	FragmentsRight;
	
	public GameObject		Gaff;
	
	public Animation		AxeAnimation;

	
	 void Start () 
	{
		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("TheLake", "GlassIsBroken") == TriggerManager.TriggerState.TrueState)
		{
			Destroy(LeftGlass);
			Destroy(RightGlass);
			ColliderWorker.ActivateCollider(Gaff);
		}
		else
		{
			if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("TheLake", "GlassIsBreakBegin") ==
			    TriggerManager.TriggerState.TrueState)
			{
			}
			else
			{
				// Before the break has begun, the broken sprites start fully transparent so that
				// only the whole glass shows.
				LeftGlassBroken.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
				RightGlassBroken.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			}
 			ColliderWorker.UnActivateCollider(Gaff);
		}
	}

	
	private void OnAnimatedWindowShowStarted()
	{
		FragmentsLeft.Stop();
		FragmentsRight.Stop();
		
		// StartGlassBreak sets GlassIsBroken right away, so reopening the window after a break has
		// started lands here. It then shows the finished state instead of replaying the break.
		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("TheLake", "GlassIsBroken") ==
		    TriggerManager.TriggerState.TrueState)
		{
			Destroy(LeftGlass);
			Destroy(RightGlass);
			Destroy(AxeAnimation.gameObject);
			
			ColliderWorker.ActivateCollider(Gaff);
			
			LeftGlassBroken.gameObject.SetActive(true);
			LeftGlassBroken.gameObject.WhiteSprite();
			
			RightGlassBroken.gameObject.SetActive(true);
			RightGlassBroken.gameObject.WhiteSprite();
		}
		else if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("TheLake", "GlassIsBreakBegin") ==
		         TriggerManager.TriggerState.TrueState)
		{
			FragmentsLeft.gameObject.SetActive(true);
			FragmentsRight.gameObject.SetActive(true);
			// The broken sprites are deactivated and whitened here; StartRightGlass and
			// StartLeftGlass reactivate them and fade them in on schedule.
			LeftGlassBroken.gameObject.SetActive(false);
			LeftGlassBroken.gameObject.WhiteSprite();
			RightGlassBroken.gameObject.SetActive(false);
			RightGlassBroken.gameObject.WhiteSprite();
			
			RightGlass.gameObject.SetActive(true);
			LeftGlass.gameObject.SetActive(true);
			StartGlassBreak();
		}
	}

	
	private void OnAnimatedWindowHideStarted()
	{
		FragmentsLeft.gameObject.SetActive(false);
		FragmentsRight.gameObject.SetActive(false);
		
		if (AxeAnimation != null)
		{
			AxeAnimation.Stop();
		}
		
		// CancelInvoke by name drops the pending pane and finish steps while the window is hidden.
		// The trigger is already set, so the next show takes the finished branch.
		CancelInvoke("StartRightGlass");
		CancelInvoke("StartLeftGlass");
		CancelInvoke("EndOfAnimation");
	}

	
	public void StartGlassBreak()
	{
		// Rewind restarts the axe clip from its beginning even if it had played before.
		AxeAnimation.Rewind();
		AxeAnimation.Play();
		
		Invoke("StartRightGlass", 1.5f);
		Invoke("StartLeftGlass", 5f);
		
		TriggerVerificator.SetTriggerLevelTrue("TheLake", "GlassIsBroken");
		
		if (InventoryPanel.Instance != null)
		{
			InventoryPanel.Instance.UseCurrentObject();
		}
		
		// The finish comes after the left pane's fade ends: 5 s start plus 1 s fade is 6 s. It
		// then enables the Gaff.
		Invoke("EndOfAnimation", 7f);
	}

	
	private void StartRightGlass()
	{
		RightGlassBroken.gameObject.SetActive(true);
		// The broken sprite starts at alpha 0, so it fades in as the whole pane fades out over the
		// same second.
		RightGlassBroken.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		
		iTween.ColorTo(RightGlass.gameObject, iTween.Hash("a", 0, "time", 1f));
		iTween.ColorTo(RightGlassBroken.gameObject, iTween.Hash("a", 1, "time", 1f, "oncompletetarget", gameObject, "oncomplete", "RightGlassComplete"));
		
		FragmentsRight.Play();
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("TheLake", "AxeAtGlass");
	}
	
	
	private void RightGlassComplete()
	{
		// Stopping leftover tweens and restoring full white before deactivating means the whole
		// pane shows intact if it is enabled again.
		iTween.Stop(RightGlass.gameObject);
		RightGlass.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		RightGlass.gameObject.SetActive(false);
	}
	
	
	private void StartLeftGlass()
	{
		LeftGlassBroken.gameObject.SetActive(true);
		LeftGlassBroken.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		
		iTween.ColorTo(LeftGlass.gameObject, iTween.Hash("a", 0, "time", 1f));
		iTween.ColorTo(LeftGlassBroken.gameObject, iTween.Hash("a", 1, "time", 1f, "oncompletetarget", gameObject, "oncomplete", "LeftGlassComplete"));
		
		FragmentsLeft.Play();
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("TheLake", "AxeAtGlass");
	}
	
	
	private void LeftGlassComplete()
	{
		iTween.Stop(LeftGlass.gameObject);
		LeftGlass.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		LeftGlass.gameObject.SetActive(false);
	}

	
	/// <summary>
	/// The trigger is set again here alongside enabling the Gaff, which marks the end of the 7 s
	/// sequence.
	/// </summary>
	private void EndOfAnimation()
	{
		TriggerVerificator.SetTriggerLevelTrue("TheLake", "GlassIsBroken");
		ColliderWorker.ActivateCollider(Gaff);
	}
}
