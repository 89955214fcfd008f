/*
 * Digs the grave: the shovel fades in and plays its animation twice, then fades out together with
 * the grave ground and opens the grave window. Level triggers record that digging began and that
 * the grave is open, so a reload skips the dig.
 */
using UnityEngine;

public class Shovel : MonoBehaviour {
	public GameObject graveGround;
	public ParticleSystem particles;
	public ParticleSystem particles2;
	public Window graveWindow;
	int n;
	
	public void Start()
	{
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("Cemetery", "Open");
		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("Cemetery", "GraveOpen") == TriggerManager.TriggerState.TrueState)
		{
			graveGround.SetActive(false);
		}
		else if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("Cemetery","Digging") == TriggerManager.TriggerState.TrueState)
		{
			graveGround.SetActive(false);
			GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("Cemetery", "GraveOpen");
			CheckTutorial();
		}
	}
	
	public void StartAnimation()
	{
		iTween.ColorTo(gameObject, iTween.Hash("a",1f, "time", 1f, "oncomplete", "OnWasAppeared"));
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("Cemetery","Digging");
	}
	
	public void OnWasAppeared()
	{
		animation.Play();
	} 
	
	public void AnimationEnded()
	{
		n ++;
		// The animation end fires once per cycle. With n starting at 0, the first end gives 1 and
		// does nothing; the second gives 2 and finishes the dig.
		if (n >= 2)	
		{
			iTween.ColorTo(gameObject, iTween.Hash("a",0f, "time", 1f));
			iTween.ColorTo(graveGround, iTween.Hash("a",0f, "time", 1f));
			animation.Stop();
			GlobalsBridge.Instance.AudioManager.PlayAccentMusic();
			GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("Cemetery","GraveOpen");
			GlobalsBridge.Instance.WindowsManager.ShowWindow(graveWindow,graveGround);
			CheckTutorial();
		}
	}
	
	private void CheckTutorial()
	{
		if (StrategyVampiresTutorial.IsTutorialActive() && StrategyVampiresTutorial.GetCurrentPhase() == TutorialMessage.Phases.SkipButton)
		{
			StrategyVampiresTutorial.ShowNextPhase();
		}
	}
	
	public void StartParticles()
	{
		particles.Play();
		particles2.Play();
	}
	
	public void PlaySound()
	{
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Cemetery", "ShovelDigging");
	}
}
