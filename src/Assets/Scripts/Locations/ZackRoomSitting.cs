/*
 * Sets up Zack's room from triggers on every load. A first visit plays the first dialog; after it,
 * and before the final battle is passed, the mini-game starts. After the battle, the first
 * entrance plays the collapse sequence, and later entrances show the locked end state with beams
 * falling. As a trigger listener it can start the fire and the mini-game when the blood ring
 * stones finish. Lawrence holding Zack jitters sideways throughout, and the handcuff sequence
 * moves an input blocker in front of the inventory camera.
 */
using UnityEngine;

public class ZackRoomSitting : MonoBehaviour, TriggerManager.ITriggerListener
{
    public GameObject JessikaLie = null;
    public GameObject ZackBody = null;
    public GameObject ZackHead1 = null;
    public GameObject ZackHead2 = null;

    public Animation WireAnimation = null;
    public GameObject CloseHandCuff = null;
    public GameObject OpenHandCuff = null;
    public Window JessWindow = null;

    public GameObject SicklyZack = null;
    public GameObject LawFallJumping = null;
    public GameObject LawFallSitted = null;
    public GameObject LawHoldZack = null;
    public GameObject Beams = null;

    public Animation UpperBeam = null;

    public GameObject Blocker = null;

    public GameObject LawerenceWindow = null;
	
    public GameObject Door1 = null;
	
    public GameObject Door2 = null;
	

	public ParticleSystem Dust = null;

    private TriggerManager TM = null;
    /// <summary>
    /// Captured in Start. Every jitter is offset from this fixed point, so the random moves never
    /// drift.
    /// </summary>
    private Vector3 oldLawHoldZackPosition = Vector3.zero;


    void Awake()
    {
        this.TM = GlobalsBridge.Instance.TriggerManager;
        Blocker.SetActive(false);
		
		// Dust may be destroyed here. OnFadingComplete2 checks it against null before playing.
		if (Platformer.IsOptimizationNeeded())
		{
			DestroyImmediate(Dust.gameObject);
		}
    }

    void Start()
    {
        TM.AddListener("BloodRingStonesWasDone", this);
        // Both heads start transparent, and the level trigger then decides which one becomes
        // visible.
        this.ZackHead1.TransparentSprite();
        this.ZackHead2.TransparentSprite();
        if (TM.GetLevelTriggerState("ZackRoom", "FirstDialogIsCompleted") != TriggerManager.TriggerState.TrueState)
        {
            this.ZackHead1.WhiteSprite();
        }
        else
        {
            this.ZackHead2.WhiteSprite();
        }
		
		// No first dialog yet: StartDialog runs after 0.5 s. Dialog done but battle not passed:
		// RunMG runs after 1 s.
		if (TM.GetTriggerState("ZackRoom_FirstDialogIsCompleted") != TriggerManager.TriggerState.TrueState)
		{
			Invoke("StartDialog", 0.5f);
		}
		else if (TM.GetTriggerState("ZackRoom_MG_FinalBattlePassed") != TriggerManager.TriggerState.TrueState)
		{
			Invoke("RunMG", 1f);
		}
		
        if (TM.GetTriggerState("ZackRoom_MG_FinalBattlePassed") == TriggerManager.TriggerState.TrueState)
        {
            // This check comes before the flag is set below, so only the second and later
            // entrances after the battle set ZackLock here.
            if (TM.GetTriggerState("ZackRoom_FirstEntranceAfterBattle") == TriggerManager.TriggerState.TrueState)
            {
                TriggerVerificator.SetTriggerTrue("ZackRoom_ZackLock");
            }
            if (TM.GetTriggerState("ZackRoom_FirstEntranceAfterBattle") != TriggerManager.TriggerState.TrueState)
            {
                TM.SetTriggerTrue("ZackRoom_FirstEntranceAfterBattle");
            }
            // Without ZackLock (the first entrance after the battle), the collapse sequence plays.
            // Otherwise the end state is shown directly with beams already falling.
            if (TM.GetTriggerState("ZackRoom_ZackLock") != TriggerManager.TriggerState.TrueState)
            {
                this.LawHoldZack.TransparentSprite();
                LawHoldZack.SetActive(false);
                this.SicklyZack.WhiteSprite();
                this.ZackBody.TransparentSprite();
                this.ZackHead1.TransparentSprite();
                this.ZackHead2.TransparentSprite();
                // Chain: OnFadingComplete, then OnFadingComplete1_5 1 s later, then
                // OnFadingComplete2 5 s after that, then RunFallLaw, RunBeams and the second
                // dialog.
                base.Invoke("OnFadingComplete", 1f);
                TM.SetTriggerTrue("ZackRoom_ZackSicked");
            }
            else
            {
                this.ZackBody.TransparentSprite();
                this.ZackHead1.TransparentSprite();
                this.ZackHead2.TransparentSprite();
                this.LawHoldZack.WhiteSprite();
                this.SicklyZack.TransparentSprite();
                ZackBeamCreator[] Cr = Beams.GetComponentsInChildren<ZackBeamCreator>();
                foreach (ZackBeamCreator cr in Cr)
                {
                    cr.StartExtractMulti();
                }
                this.Door1.TransparentSprite();
                Destroy(UpperBeam.gameObject);
            }
            GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("ZackRoom", "Fire");
        }
        else
        {
            this.SicklyZack.TransparentSprite();
            LawHoldZack.SetActive(false);
        }

        this.CloseHandCuff.WhiteSprite();
        this.OpenHandCuff.TransparentSprite();
        oldLawHoldZackPosition = this.LawHoldZack.transform.position;
        // The jitter starts whatever branch ran above. It keeps looping through LawPullOutFinish.
        LawPullOutStart();
    }
	
	public void OnTriggerChanged(string triggerName)
	{
		// Runs on any trigger change reported to this listener, as long as either the name matches
		// or BloodRingStonesWasDone is already true.
		if (triggerName.Equals("bloodringstonessasdone") || TM.GetTriggerState("BloodRingStonesWasDone") == TriggerManager.TriggerState.TrueState)
		{
			BloodRingFire.instance.FirePlay();
			
			Invoke("RunMG", 1f);
		}
	}

    void LawPullOutStart()
    {
        // Moves to a random x within ±0.5 of the start over 0.25 s. LawPullOutFinish then waits a
        // random 0 to 0.5 s before the next move.
        iTween.MoveTo(this.LawHoldZack, iTween.Hash(
            "x", oldLawHoldZackPosition.x + Randomizer.GetRandValue(-0.5f, 0.5f),
            "time", 0.25f,
            "easetype", iTween.EaseType.linear,
            "oncomplete", "LawPullOutFinish",
            "oncompletetarget", this.gameObject));
    }

    void LawPullOutFinish()
    {
        base.Invoke("LawPullOutStart", Randomizer.GetRandValue(0f, 0.5f));
    }

    void OnFadingComplete()
    {
        this.UpperBeam.Rewind();
        this.UpperBeam.Play();
        base.Invoke("OnFadingComplete1_5", 1f);
        GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("ZackRoom", "Explosion");
    }

    void OnFadingComplete1_5()
    {
        base.Invoke("OnFadingComplete2", 5f);
    }

    void OnFadingComplete2()
    {
        iTween.ColorTo(this.Door1, iTween.Hash(
            "a", 0f,
            "time", 1f));
        this.LawFallSitted.GetComponent<iTweenEvent>().Play();
        RunFallLaw();
		
		if (Dust != null)
		{
			Dust.Play();
		}
    }

    void RunFallLaw()
    {
        iTween.ColorTo(this.LawFallSitted, iTween.Hash(
            "a", 0f,
            "time", 1f));
        iTween.ColorTo(this.ZackBody, iTween.Hash(
            "a", 0f,
            "time", 1f));
		LawFallJumping.GetComponent<iTweenEvent>().Play();
        // RunBeams continues the chain straight away, so both fades and the beams overlap.
        RunBeams();
    }

    void RunBeams()
    {
        ZackBeamCreator[] Cr = Beams.GetComponentsInChildren<ZackBeamCreator>();
        foreach (ZackBeamCreator cr in Cr)
        {
            cr.StartExtractMulti();
        }
        LawHoldZack.SetActive(true);
        iTween.ColorTo(this.LawHoldZack, iTween.Hash(
            "a", 1f,
            "time", 1f));
        iTween.ColorTo(this.SicklyZack, iTween.Hash(
            "a", 0f,
            "time", 1f));
        iTween.ColorTo(LawFallJumping, iTween.Hash(
            "a", 0f,
            "time", 1f));
        DialogHelper.DialogProcess("ZackRoom_SecondDialog", SecondDialogComplete);
    }

    void SecondDialogComplete()
    {
        TriggerVerificator.SetTriggerTrue("ZackRoom_ZackLock");
    }

    void StartDialog()
    {
        // Rechecked because StartDialog runs after a delay.
        if (TM.GetLevelTriggerState("ZackRoom", "FirstDialogIsCompleted") != TriggerManager.TriggerState.TrueState)
        {
            iTween.ColorTo(this.ZackHead1, iTween.Hash(
                  "a", 0f,
                  "time", 1f,
                  "includechildren", false,
                  "delay", 1.5f));
            iTween.ColorTo(this.ZackHead2, iTween.Hash(
                  "a", 1f,
                  "time", 2f,
                  "includechildren", false,
                  "delay", 1.5f));
            DialogHelper.DialogProcess("ZackRoom_FristDialog", FirstDialogFinished);
            // The trigger is set when the dialog starts, not when it ends.
            TriggerVerificator.SetTriggerTrue("ZackRoom_FirstDialogIsCompleted");
            GlobalsBridge.Instance.AudioManager.PlayAccentMusic();
        }
    }

    void FirstDialogFinished()
    {
        if (TM.GetTriggerState("BloodRingStonesWasDone") == TriggerManager.TriggerState.TrueState)
        {
            BloodRingFire.instance.FirePlay();
        }
        // RunMG is scheduled whether or not the fire played.
        base.Invoke("RunMG", 1f);
    }

    void RunMG()
    {
        // Without finished stones the battle does not start and a replica line plays instead.
        if (TM.GetTriggerState("BloodRingStonesWasDone") == TriggerManager.TriggerState.TrueState)
        {
            // The ampoule path window is hidden only on the first battle attempt, because
            // ZackRoom_BattleBegin is set right after.
            if (TM.GetTriggerState("ZackRoom_BattleBegin") != TriggerManager.TriggerState.TrueState)
            {  
                BloodRing.instance.PathAmpulaHideWindow();
            }
            TriggerVerificator.SetTriggerTrue("ZackRoom_BattleBegin");
            GlobalsBridge.Instance.LevelsManager.GoByWay("ZackRoom_To_ZackRoom_MG_FinalBattle", 1f);
        }
        else
        {
            DialogHelper.ReplicaProcess("ZackRoom_Tod_Replica_1");
        }
    }

    void RunWireAnimation()
    {
        this.WireAnimation.Play();
        this.JessWindow.DeactivateWindow();
        base.Invoke("StopWireAnimation", 3f);
        GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("ZackRoom", "BraceletsOpening");
        TriggerVerificator.SetTriggerTrue("ZackRoom_HandCuffHasBeenOpened");
        TriggerVerificator.SetTriggerTrue("JessOnTheHand");
        InventoryPanel.Instance.UseCurrentObject();
        InventoryPanel.Instance.HideDesk(false);
        Blocker.SetActive(true);
        InventoryPanel.instance.DisableDeskButton();
        // Points the blocker's anchors at the inventory pre-cutting camera so its controls lay out
        // against that view.
        ControlsAnchor[] ca = Blocker.GetComponentsInChildren<ControlsAnchor>();
        for (int i = 0; i < ca.Length; i++)
        {
            ca[i].viewCamera = InventoryPanel.Instance.InventoryPreCuttingCamera;
        }
        // Parents the blocker to the camera, zeroes it, pushes it one unit forward, then unparents
        // it so it keeps that world position in front of the camera.
        Blocker.transform.parent = InventoryPanel.instance.InventoryPreCuttingCamera.transform;
        Blocker.transform.localPosition = Vector3.zero;
        Blocker.transform.Translate(Vector3.forward);
        Blocker.transform.parent = null;
    }

    void StopWireAnimation()
    {
        iTween.ColorTo(this.CloseHandCuff, new Color(1, 1, 1, 0), 1f);
        iTween.ColorTo(this.OpenHandCuff, new Color(1, 1, 1, 1), 1f);
        // The blocker comes off and the desk button returns now. The Jess window closes 2 s later.
        base.Invoke("CloseJessWindow", 2f);
        Blocker.SetActive(false);
        InventoryPanel.instance.EnableDeskButton();
    }

    void CloseJessWindow()
    {
        this.JessWindow.Hide();
        this.JessWindow.ActivateWindow();
        JessicaOnTheHand.instance.ShowJess();
    }
	
	void OnDestroy()
	{
		// The listener is removed only in built players, not in the editor.
		if (!Application.isEditor)
		{
			GlobalsBridge.Instance.TriggerManager.RemoveListener(this);
		}
	}
}
