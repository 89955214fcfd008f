/*
 * Turns collected spider nests and a crochet into ammo through a staged animation. The nest count
 * lives in the player's save. Once it reaches neededPiecesCount and the crochet is installed,
 * CheckConditions zeroes the count and broadcasts StartAnimation, which fades the grey nests and
 * items and reveals the phase sprites one by one. After the last phase, StopAnimation fades them
 * out and shows the ammo, which goes to the inventory and sets the AnimationEnded trigger. Start
 * resumes an animation that was started but not ended.
 */
using UnityEngine;

public class AmmoStarter : PreviewWithMultipleItems
{
	public tk2dSprite[] phases;
	protected int curPhase;
	public tk2dSprite crochet;
	public tk2dSprite ammo;
	public tk2dSprite[] greyNests;
	bool manualStartAnimation = false;

	void Start()
	{
		crochet.collider.enabled = false;
		ammo.collider.enabled = false;
		// Started-but-not-ended means the sequence was interrupted; the window is shown and
		// OnWindowWasShown rebroadcasts StartAnimation once.
		if(GlobalsBridge.Instance.TriggerManager.GetTriggerState("Bog_AmmoAnimationStarted") == TriggerManager.TriggerState.TrueState 
		   && GlobalsBridge.Instance.TriggerManager.GetTriggerState("Bog_AmmoAnimationEnded") == TriggerManager.TriggerState.FalseState)
		{
			GlobalsBridge.Instance.WindowsManager.ShowWindow(transform.root.GetComponent<Window>(), null);
			manualStartAnimation = true;
		}
	}
	protected override void AllItemsWereInstalled()
	{
		CheckConditions();
	}

	public override int GetItemsCount()
	{
		return GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.BogSpiderNestsCount;
	}

	public override void SetItemsCount(int count)
	{
		GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.BogSpiderNestsCount = count;
	}

	void Click()
	{
		if(GetItemsCount() >= neededPiecesCount && !GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.BogCrochetInstalled)
			QuickReplicaController.ShowQuickReplica("Bog_Sticks_Crochet_Replica");
	}

	void AquireCrochet()
	{
		if(GetItemsCount() < neededPiecesCount)
		{
			QuickReplicaController.ShowQuickReplica("Bog_Sticks_Nests_Replica");
			return;
		}

		InventoryPanel.Instance.UseCurrentObject();
		GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.BogCrochetInstalled = true;
		CheckConditions();
	}

	void CheckConditions()
	{
		if(GetItemsCount() >= neededPiecesCount)
			GlobalsBridge.Instance.TriggerManager.SetTriggerTrue("SpiderNests_Installed");
		
		// Zeroing the count first stops a later check from starting the sequence again.
		if(GetItemsCount() >= neededPiecesCount && GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.BogCrochetInstalled)
		{
			SetItemsCount(0);
			animation["CrochetAnimation"].speed = 2.0f;
			// BroadcastMessage reaches this object and its children, so any child's StartAnimation
			// runs too.
			BroadcastMessage("StartAnimation", SendMessageOptions.DontRequireReceiver);
		}
	}

	void StartAnimation()
	{
		foreach(tk2dSprite nest in greyNests)
		{
			iTween.ColorTo(nest.gameObject, new Color(1.0f, 1.0f, 1.0f, 0.0f), 0.5f);
		}
		HideItemsSlowly(1.0f);
		PlayPhase();
		GlobalsBridge.Instance.TriggerManager.SetTriggerTrue("Bog_AmmoAnimationStarted");
	}

	void OnWindowWasShown()
	{
		if(manualStartAnimation)
		{
			BroadcastMessage("StartAnimation", SendMessageOptions.DontRequireReceiver);
			manualStartAnimation = false;
		}
	}

	void PlayPhase()
	{
		// The first phase fades in over 1 s and later ones over 2 s; curPhase advances after the
		// tween starts, so PhaseShown compares the next index to the length, with a 1 s pause
		// between phases.
		iTween.ColorTo(phases[curPhase].gameObject, iTween.Hash("a", 1.0f, "time", curPhase == 0 ? 1.0f : 2.0f, "oncomplete", "PhaseShown", "oncompletetarget", gameObject));
		curPhase++;
	}

	void PhaseShown()
	{
		if(curPhase < phases.Length)
			Invoke("PlayPhase", 1.0f);
		else 
		{
			BroadcastMessage("StopAnimation");
		}
	}

	void StopAnimation()
	{
		foreach(tk2dSprite phase in phases)
		{
			iTween.ColorTo(phase.gameObject, new Color(1.0f, 1.0f, 1.0f, 0.0f), 1.0f);
		}

		iTween.ColorTo(ammo.gameObject, iTween.Hash("a", 1.0f, "time", 1.0f, "oncomplete", "AmmoShown", "oncompletetarget", gameObject));
	}

	void AmmoShown()
	{
		transform.root.GetComponent<Window>().ActivateWindow();
		ammo.GetComponent<InventoryToPanelObject>().Process();
		GlobalsBridge.Instance.TriggerManager.SetTriggerTrue("Bog_AmmoAnimationEnded");
	}
}
