/*
 * Runs the vault location. On each scene start it reads saved triggers to decide whether to play
 * two one-time sequences or hide them and show where they ended. The first is the tomb opening,
 * with the spirit's appearance and dialog; the second is the column rebuild that opens the door.
 * Each sequence is a chain of Invoke calls with fixed delays, and the triggers set along the way
 * are what later Start calls read. Two preview windows count the pieces handed in from the
 * inventory: once the saved count reaches totalElemCount the matching mini-game level is entered,
 * otherwise the window shows how many are still missing.
 */
using UnityEngine;

public class VaultScript : MonoBehaviour
{
	/// <summary>
	/// Pieces each mini-game needs; both the entry check and the remaining-count message use it.
	/// </summary>
	private const int totalElemCount = 3;
	private TriggerManager TriggerMgr;
	
	private PlayersManager PlayerMgr;
	private Window MGPuzzleWnd = null;
	private tk2dTextMesh MGPuzzleMsgText = null;
	private Window MGStonesWnd = null;
	private tk2dTextMesh MGStonesMsgText = null;
	private string NeedItemsTextPuzzle = string.Empty;
	private string NeedItemsTextStones = string.Empty;
	
	private GameObject tombCover = null;
	private GameObject spiritus = null;
	private GameObject columnRebuld = null;
	private GameObject columnStand = null;
	private GameObject columnBroken = null;
	private GameObject door = null;
	
	
	public ParticleSystem spiritusStartGlow = null;
	public ParticleSystem spiritusEndGlow = null;
	
	public GameObject blocker;
	public GameObject polyhedral;
	
    void Start()
    {
		TriggerMgr = GlobalsBridge.Instance.TriggerManager;
		PlayerMgr = GlobalsBridge.Instance.PlayersManager;
		
		spiritus = GameObject.Find("Spiritus");
		columnRebuld = GameObject.Find("ColumnRebuldAnimation");
		columnStand = GameObject.Find("Column_Stand");
		columnBroken = GameObject.Find("Column_Broken");
		door = GameObject.Find("Door");
		
		MGPuzzleWnd = GameObject.Find("PuzzlePreviewWindow").GetComponent<Window>();
		
		NeedItemsTextPuzzle = LocalizationStringMounter.GetRightName("G_Vault_Puzzle_MiniGame_Counter");
		NeedItemsTextStones = LocalizationStringMounter.GetRightName("G_Vault_Stones_MiniGame_Counter");
		
		// The polyhedral takes clicks only once the tomb has been opened; when the opening plays
		// during this visit, OpenTombCover enables it directly.
		polyhedral.collider.enabled = TriggerMgr.GetTriggerState("Vault_TombOpened") == TriggerManager.TriggerState.TrueState;
		
		// Both checks run after the lookups above because their branches hide or animate the
		// objects just found.
		CheckToShowSpiritus();
		CheckToOpenTheDoor();
    }
	
	private void TryToPlayMGPuzzle()
	{
		int count = PlayerMgr.Players.CurrentPlayer.save.MGPuzzleActivePiecesCount;

		// Counts past the requirement also pass.
		if (count >= totalElemCount)
		{
			TriggerMgr.SetTrigger("Vault_MG_PuzzleReady", true);
			GlobalsBridge.Instance.LevelsManager.GoByWay("Vault_To_Vault_MG_Puzzle");
		}
		else
		{
			// Otherwise the preview stays open: each collected piece lights one Elem slot by
			// index, and the header shows the shortfall, e.g. a count of 1 formats the localized
			// string with 2.
			MGPuzzleMsgText = MGPuzzleWnd.transform.FindChild("Root/Objects/Background/WindowBorder/Header/MessageText").GetComponent<tk2dTextMesh>();

			for (int i = 0; i < PlayerMgr.Players.CurrentPlayer.save.MGPuzzleActivePiecesCount; ++i)
			{
				Transform t = MGPuzzleWnd.transform.FindChild("Root/Objects/Elem" + i.ToString());
				if (t != null)
				{
					t.GetComponent<tk2dSprite>().color = Color.white;
				}
			}

			MGPuzzleMsgText.text = string.Format(NeedItemsTextPuzzle, totalElemCount - count);
			MGPuzzleMsgText.Commit();
		}
	}
	
	private void GetPieceOfGlassFromInventory()
	{
		// An inventory object may stand for several pieces, so its count is added rather than one.
		PlayerMgr.Players.CurrentPlayer.save.MGPuzzleActivePiecesCount += InventoryPanel.Instance.ActiveObject.count;
		
		InventoryPanel.Instance.UseCurrentObject();
		
		
		
		for (int i = 0; i < PlayerMgr.Players.CurrentPlayer.save.MGPuzzleActivePiecesCount; ++i)
		{
			Transform t = MGPuzzleWnd.transform.FindChild("Root/Objects/Elem" + i.ToString());
			if (t != null)
			{
				// Only slots that are still fully transparent fade in, so pieces shown earlier are
				// not animated again.
				if (t.GetComponent<tk2dSprite>().color.a == 0f)
				{
					iTween.ColorTo(t.gameObject, iTween.Hash("a", 1f, "time", 1f));
				}
			}
		}
		
	

		// Handing in a piece completes the tutorial step that points at the puzzle window.
		if (StrategyVampiresTutorial.IsTutorialActive() == true && StrategyVampiresTutorial.GetCurrentPhase() == TutorialMessage.Phases.PuzzleWnd)
		{
			StrategyVampiresTutorial.CompleteCurrentPhase();
			StrategyVampiresTutorial.ShowNextPhase();
		}
		
		// The one-second delay matches the fade above, so the lit slots are seen before the level
		// changes or the message updates.
		Invoke("TryToPlayMGPuzzle", 1.0f);
	}
	
	private void TryToPlayMGStones()
	{
		int count = PlayerMgr.Players.CurrentPlayer.save.MGStonesActivePolyhedralsCount;
		
		if (count >= totalElemCount)
		{
			TriggerMgr.SetTrigger("Vault_MG_TwistStonesReady", true);
			GlobalsBridge.Instance.LevelsManager.GoByWay("Vault_To_Vault_MG_TwistStones");
		}
		else
		{
			// The stones window and its slots are set up only on the first call; later calls only
			// rewrite the message, because GetPolyhedralsFromInventory fades in new slots itself.
			if (MGStonesWnd == null)
			{
				MGStonesWnd = GameObject.Find("StonesPreviewWindow").GetComponent<Window>();
				MGStonesMsgText = MGStonesWnd.transform.FindChild("Root/Objects/Background/WindowBorder/Header/MessageText").GetComponent<tk2dTextMesh>();
				
				for (int i = 0; i < PlayerMgr.Players.CurrentPlayer.save.MGStonesActivePolyhedralsCount; ++i)
				{
					Transform t = MGStonesWnd.transform.FindChild("Root/Objects/Elem" + i.ToString());
					if (t != null)
					{
						t.GetComponent<tk2dSprite>().color = Color.white;
					}
				}
			}
			

			
			MGStonesMsgText.text = string.Format(NeedItemsTextStones, totalElemCount - count);

			MGStonesMsgText.Commit();
		}
	}
	
	private void GetPolyhedralsFromInventory()
	{
		PlayerMgr.Players.CurrentPlayer.save.MGStonesActivePolyhedralsCount += InventoryPanel.Instance.ActiveObject.count;
		
		InventoryPanel.Instance.UseCurrentObject();
		
		
		
		// Reads MGStonesWnd, which exists only after TryToPlayMGStones has run once.
		for (int i = 0; i < PlayerMgr.Players.CurrentPlayer.save.MGStonesActivePolyhedralsCount; ++i)
		{
			Transform t = MGStonesWnd.transform.FindChild("Root/Objects/Elem" + i.ToString());
			if (t != null)
			{
				if (t.GetComponent<tk2dSprite>().color.a == 0f)
				{
					iTween.ColorTo(t.gameObject, iTween.Hash("a", 1f, "time", 1f));
				}
			}
		}
		
		Invoke("TryToPlayMGStones", 1.0f);
	}
	
	private void CheckToShowSpiritus()
	{
		// Plays the opening only when the puzzle is solved and the spirit's dialog has not yet
		// ended; this class sets Vault_SpiritusShown only in OnSpiritusDialogFinish, so leaving
		// before then replays the whole sequence next time. In every other case the spirit object
		// is hidden.
		if (TriggerMgr.GetTriggerState("Vault_MG_PuzzlePassed") == TriggerManager.TriggerState.TrueState &&
			TriggerMgr.GetTriggerState("Vault_SpiritusShown") != TriggerManager.TriggerState.TrueState)
		{
			// Timeline from scene start: sound at 0.3 s, cover at 1.0 s, spirit at 3.5 s, bobbing
			// at 8.5 s and dialog at 9.0 s.
			Invoke("OpenTombCoverSound", 0.3f);
			Invoke("OpenTombCover", 1.0f);
			if (CameraZoomer.CanMakeZoomOut())
			{
				CameraZoomer.instance.ZoomOut();
			}
		}
		else
		{
			spiritus.SetActive(false);
		}
	}
	
	private void OpenTombCoverSound()
	{
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Vault", "ConstantineShow");
	}
	
	private void OpenTombCover()
	{
		
		
		tombCover = GameObject.Find("TombCover");
		tombCover.animation.Play();
	
		
		ParticleSystem[] particlesSystems = tombCover.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem ps in particlesSystems)
		{
			ps.Play();
		}
		
		spiritusStartGlow.Play();
		
		// Stored so that a later Start enables the polyhedral's collider without replaying the
		// opening.
		TriggerMgr.SetTrigger("Vault_TombOpened", true);
		
		polyhedral.collider.enabled = true;
		
		// OnSpiritusDialogFinish turns the blocker off again.
		blocker.SetActive(true);
		
		Invoke("ShowSpiritus", 2.5f);
	}
	
	private void ShowSpiritus()
	{
		spiritus.animation.Play();
		
		spiritus.transform.FindChild("SpiritusTrail").GetComponent<ParticleSystem>().Play();
		
		// Fades the spirit and its children up to full alpha over one second.
		iTween.ColorTo(spiritus, iTween.Hash("a", 1f, "time", 1f, "includechildren", true));
		
		
		Invoke("StartSpiritusAnimation", 5f);
	}
	
	private void StartSpiritusAnimation()
	{
		// Bobs the spirit 1.8 units up and back again, each leg taking 2 s, with no end of its
		// own.
		iTween.MoveTo(spiritus, iTween.Hash("y", spiritus.transform.position.y + 1.8f, "time", 2f, "easetype", iTween.EaseType.easeInOutSine, "looptype", iTween.LoopType.pingPong));
		
		Invoke("StartSpiritusDialog", 0.5f);
	}
	
	private void StartSpiritusDialog()
	{
		DialogHelper.DialogProcess("Vault_Constantin", OnSpiritusDialogFinish);
	}
	
	private void OnSpiritusDialogFinish()
	{
		blocker.SetActive(false);
		
		TriggerMgr.SetTrigger("Vault_SpiritusShown", true);
		TriggerMgr.SetTrigger("BloodRing_Found", true);
		
		BloodRing.instance.ShowPathWindow();
		BloodRing.instance.StonePreProcess(1);
		// SpiritusLeave runs when the ring's window hides and unsubscribes itself there, so it
		// runs once.
		BloodRing.instance.DelegateHideFunction += SpiritusLeave;
	}
	
	private void SpiritusLeave()
	{
		spiritus.transform.FindChild("SpiritusTrail").GetComponent<ParticleSystem>().Stop();
		
		spiritusEndGlow.Play();
		
		// After a 1 s delay the spirit fades out over 4 s and its object is destroyed when the
		// fade completes.
		iTween.ColorTo(spiritus, iTween.Hash("a", 0f, "time", 4f, "delay", 1f, "includechildren", true, "oncompletedestroy", true));
		iTween.ScaleTo(spiritus, iTween.Hash("scale", new Vector3(0.9f, 0.9f, 0.9f), "time", 4f, "delay", 1f, "includechildren", false));
		
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Vault", "ConstantineHide");
		
		BloodRing.instance.DelegateHideFunction -= SpiritusLeave;
	}
	
	private void CheckToOpenTheDoor()
	{
		// Same pattern as CheckToShowSpiritus for the stones mini-game: play the rebuild once, or
		// restore its end state.
		if (TriggerMgr.GetTriggerState("Vault_MG_TwistStonesPassed") == TriggerManager.TriggerState.TrueState &&
			TriggerMgr.GetTriggerState("Vault_DoorOpen") != TriggerManager.TriggerState.TrueState)
		{
			Invoke("RebuildColumnsSound", 0.2f);
			Invoke("RebuildColumns", 1.0f);
			// Unlike the spirit sequence, this zooms out whenever a zoomer instance exists,
			// without asking CanMakeZoomOut.
			if (CameraZoomer.instance != null)
			{
				CameraZoomer.instance.ZoomOut();
			}
		}
		else
		{
			// The animated rebuild object is shown only while the rebuild plays.
			columnRebuld.SetActive(false);
			if (TriggerMgr.GetTriggerState("Vault_DoorOpen") == TriggerManager.TriggerState.TrueState)
			{
				// Applies the end state of RebuildColumnsFinish at once: no door, no broken
				// column, and the standing column fully opaque.
				door.SetActive(false);
				columnBroken.SetActive(false);
				columnStand.GetComponent<tk2dSprite>().color = Color.white;
			}
		}
	}
	
	private void RebuildColumnsSound()
	{
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Vault", "rebuildRocks");
	}
	
	private void RebuildColumns()
	{
		iTween.ColorTo(columnBroken, iTween.Hash("a", 0f, "time", 0.5f));
		
		columnRebuld.animation.Play();
		
		iTween.ShakePosition(Camera.main.gameObject, new Vector3(0.8f, 0.8f, 0), 1.0f);
		
		// Finishes when the rebuild clip ends, whatever its length.
		Invoke("RebuildColumnsFinish", columnRebuld.animation.clip.length);
	}
	
	private void RebuildColumnsFinish()
	{
		// Set only at the end, so leaving during the animation replays it next time.
		TriggerMgr.SetTrigger("Vault_DoorOpen", true);
		
		iTween.ColorTo(columnStand, iTween.Hash("a", 1f, "time", 0.5f));
		// The rebuild object starts fading just after the standing column starts appearing, so the
		// two fades overlap.
		iTween.ColorTo(columnRebuld, iTween.Hash("a", 0f, "time", 0.5f, "delay", 0.125f));
	
		door.animation.Play();
		
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Vault", "doorDrop");
	}
}
