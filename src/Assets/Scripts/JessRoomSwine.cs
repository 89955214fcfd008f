/*
 * Runs the swine close-up window through its uncombed, combed, eating and gone-out stages, storing
 * each stage as a TriggerManager trigger so Start, OnShowWindow and OnAnimatedWindowShowStarted
 * can restore it. RunCombedSwine plays the comb animation, and three seconds later
 * StartSwineHungryReplica crossfades to the combed sprite. SwineCarrot starts the eating movie
 * clip; Update watches for its "end" label and then calls SwineFeeded, which shows the gone-out
 * sprite and the coin. tempSoundObject holds the most recently started sound that has a kept
 * handle, and each step stops it before starting its own. The root Window is deactivated during
 * the comb and eating sequences and reactivated when they finish.
 */
using UnityEngine;
using static DialogsManager;

public class JessRoomSwine : MonoBehaviour
{
    /// <summary>
    /// Comb animation played by RunCombedSwine.
    /// </summary>
    public Animation SwineAnimation;
    public GameObject Comb;
    public GameObject SwineCombed;
    public GameObject SwineUnCombed;
    public GameObject SwineEating;
    public GameObject SwineGoOut;
    public GameObject SwineCoin;

    private TriggerManager TM;

    /// <summary>
    /// Fetched lazily in SwineCarrot; until then Update does nothing.
    /// </summary>
    MovieClipBehaviour SwineEating_MCB;
    /// <summary>
    /// Makes Update call SwineFeeded once; OnHideWindow also sets it so a hidden window does not
    /// finish the feeding.
    /// </summary>
    private bool SwineEating_MCBStop;

    /// <summary>
    /// Handle of the last swine sound started with a kept handle; it is stopped before the next one
    /// starts and when the window hides.
    /// </summary>
    private SoundObject tempSoundObject;

    // Use this for initialization
    void Start()
    {
        TM = GlobalsBridge.Instance.TriggerManager;
        // The coin cannot be clicked until feeding has finished; the last branch below and
        // SwineFeeded enable it.
        SwineCoin.GetComponent<BoxCollider>().enabled = false;
        // Three stages: not combed (all later sprites hidden), combed but not fully fed (combed
        // sprite, plus eating if feeding has begun), and fed (gone-out sprite and coin shown).
        if (TM.GetTriggerState("JessRoom_SwineIsCombed") != TriggerManager.TriggerState.TrueState)
        {
            SwineCombed.TransparentFlashSprite();
            SwineGoOut.TransparentSprite();
            // The coin sprite is changed only while the coin object is active.
            if (SwineCoin.activeSelf)
            {
                SwineCoin.TransparentSprite();
            }
            SwineEating.TransparentFlashSprite();
        }
        else
        {
            if (TM.GetTriggerState("JessRoom_SwineFinishFeeded") != TriggerManager.TriggerState.TrueState)
            {
                SwineCombed.WhiteFlashSprite();

                if (TM.GetTriggerState("JessRoom_SwineRunFeeded") == TriggerManager.TriggerState.TrueState)
                {
                    SwineEating.WhiteFlashSprite();
                }
            }
            else
            {
                SwineEating.TransparentFlashSprite();
                SwineCombed.TransparentFlashSprite();
                SwineGoOut.WhiteSprite();
                SwineCoin.GetComponent<BoxCollider>().enabled = true;
                
                if (SwineCoin.activeSelf)
                {
                    SwineCoin.WhiteSprite();
                }

                
            }             
            
            SwineUnCombed.TransparentFlashSprite();
        }
        // Whatever the stage, the eating clip is parked at its "start" label and stopped, so it
        // never plays on entry.
        SwineEating.FlashSprite().movieClip.gotoAndStop("start");
        SwineEating.FlashSprite().movieClip.stopAll();        
    }

    void OnShowWindow()
    {
        // The first view plays the first replica and the Swine sound; a combed view replays the
        // hungry replica and restarts HungrySwine unless feeding is done.
        if (TM.GetTriggerState("JessRoom_SwineIsCombed") != TriggerManager.TriggerState.TrueState)
        {
            DialogHelper.ReplicaProcess("JessRoom_Tod_Replica_1");

            TM.SetTriggerTrue("JessRoom_FirstSeaSwineWasSaw");

            tempSoundObject = GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("JessRoom", "Swine");
        }
        else
        {
            if (TM.GetTriggerState("JessRoom_SwineFinishFeeded") != TriggerManager.TriggerState.TrueState)
            {
                DialogHelper.ReplicaProcess("JessRoom_Tod_Replica_2");

                if (tempSoundObject != null)
                    tempSoundObject.Stop();

                tempSoundObject = GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("JessRoom", "HungrySwine");
            }
            else
            {
                SwineCombed.TransparentFlashSprite();
            }

            // Once combed, the comb is made fully transparent and the uncombed sprite is hidden
            // and deactivated.
            Comb.GetComponent<tk2dSprite>().color = Color.clear;
            SwineUnCombed.TransparentFlashSprite();
            SwineUnCombed.gameObject.SetActive(false);
        }

        // Feeding done: the eating sprite is removed and the coin becomes clickable.
        if (TM.GetTriggerState("JessRoom_SwineFinishFeeded") == TriggerManager.TriggerState.TrueState)
        {
            SwineEating.TransparentFlashSprite();
            SwineEating.SetActive(false);

            SwineCoin.GetComponent<BoxCollider>().enabled = true;

            SwineUnCombed.TransparentFlashSprite();
        }
    }

    void OnAnimatedWindowShowStarted()
    {
        // The hungry replica was scheduled but cancelled by OnHideWindow, so on reopening the
        // combed sprite is shown directly instead of crossfading.
        if (TM.GetTriggerState("JessRoom_StartSwineHungryReplicaStart") == TriggerManager.TriggerState.TrueState &&
            TM.GetTriggerState("JessRoom_StartSwineHungryReplicaFinish") != TriggerManager.TriggerState.TrueState)
        {
            SwineCombed.WhiteFlashSprite();
            SwineUnCombed.TransparentFlashSprite();

        }

        if (TM.GetTriggerState("JessRoom_SwineFinishFeeded") == TriggerManager.TriggerState.TrueState)
        {
            SwineGoOut.WhiteSprite();
            SwineCoin.WhiteSprite();
        }
        else if (TM.GetTriggerState("JessRoom_SwineIsCombed") == TriggerManager.TriggerState.TrueState)
        {
            SwineCombed.WhiteFlashSprite();
        }
    }

    void OnHideWindow()
    {
        
        // If feeding started but did not finish, marks the eating clip as stopped and rewinds it
        // to "start", so Update does not call SwineFeeded.
        if (TM.GetTriggerState("JessRoom_SwineRunFeeded") == TriggerManager.TriggerState.TrueState &&
            TM.GetTriggerState("JessRoom_SwineFinishFeeded") != TriggerManager.TriggerState.TrueState)
        {
            SwineEating_MCBStop = true;
            
            SwineEating.FlashSprite().movieClip.gotoAndStop("start");
        }

        if (TM.GetTriggerState("JessRoom_StartSwineHungryReplicaStart") == TriggerManager.TriggerState.TrueState &&
            TM.GetTriggerState("JessRoom_StartSwineHungryReplicaFinish") != TriggerManager.TriggerState.TrueState)
        {
            
            // Drops the pending 3 s replica from RunCombedSwine; OnAnimatedWindowShowStarted
            // covers the sprite on the next show.
            this.CancelInvoke("StartSwineHungryReplica");
        }
        

        // Stage sprites are hidden on every hide; the show handlers bring back the right ones.
        SwineCombed.TransparentFlashSprite();
        SwineGoOut.TransparentSprite();
        SwineCoin.TransparentSprite();

        if (tempSoundObject != null)
            tempSoundObject.Stop();
    }

    void RunCombedSwine()
    {
        // Plays the comb animation, uses the item and records the combed stage; the window stays
        // deactivated until StartSwineHungryReplica runs 3 s later.
        SwineAnimation.Play();
        
        InventoryPanel.Instance.UseCurrentObject();
        
        TM.SetTriggerTrue("JessRoom_SwineIsCombed");

        Invoke("StartSwineHungryReplica", 3.0f);
        TM.SetTriggerTrue("JessRoom_StartSwineHungryReplicaStart");

        if (tempSoundObject != null)
            tempSoundObject.Stop();

        tempSoundObject = GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("JessRoom", "Fur");
        this.transform.root.GetComponent<Window>().DeactivateWindow();
    }

    void StartSwineHungryReplica()
    {
        DialogHelper.ReplicaProcess("JessRoom_Tod_Replica_2");

        // Crossfades uncombed to combed over 1 s on the root sprites only, then records that the
        // replica has finished.
        iTween.ColorTo(SwineUnCombed, iTween.Hash("a", 0, "time", 1f, "includechildren", false));
        iTween.ColorTo(SwineCombed, iTween.Hash("a", 1, "time", 1f, "includechildren", false));
        TM.SetTriggerTrue("JessRoom_StartSwineHungryReplicaFinish");

        if (tempSoundObject != null)
            tempSoundObject.Stop();

        tempSoundObject = GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("JessRoom", "HungrySwine");

        this.transform.root.gameObject.GetComponent<Window>().ActivateWindow();
    }

    void SwineOnMouseUp()
    {
        // Clicking the swine repeats the hungry replica only between combing and the start of
        // feeding.
        if (TM.GetTriggerState("JessRoom_SwineIsCombed") == TriggerManager.TriggerState.TrueState && 
            TM.GetTriggerState("JessRoom_SwineRunFeeded") != TriggerManager.TriggerState.TrueState)
        {
            DialogHelper.ReplicaProcess("JessRoom_Tod_Replica_2");
        }
    }

    void SwineCarrot()
    {
        // The window is deactivated while the eating clip plays; SwineFeeded reactivates it.
        this.transform.root.GetComponent<Window>().DeactivateWindow();

        iTween.ColorTo(SwineCombed, iTween.Hash("a", 0, "time", 1f, "includechildren", false));
        iTween.ColorTo(SwineEating, iTween.Hash("a", 1, "time", 1f, "includechildren", false));
        // Restarts the eating clip from its "start" label; Update waits for its "end" label.
        SwineEating.FlashSprite().movieClip.gotoAndPlay("start");
        SwineEating.FlashSprite().movieClip.play();

        TM.SetTriggerTrue("JessRoom_SwineRunFeeded");
        InventoryPanel.Instance.UseCurrentObject();
        if (SwineEating_MCB == null)
        {
            SwineEating_MCB = SwineEating.GetComponent<MovieClipBehaviour>();
        }

        if (tempSoundObject != null)
            tempSoundObject.Stop();

        tempSoundObject = GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("JessRoom", "FeedingSwine");

        // Finished is recorded at once, so a later Start restores the fed stage even if the clip
        // never reached "end".
        TM.SetTriggerTrue("JessRoom_SwineFinishFeeded");

    }
    
    /// <summary>
    /// Called once from Update when the clip ends; it crossfades eating to gone-out, enables and
    /// fades in the coin, and gives input back to the window.
    /// </summary>
    void SwineFeeded()
    {
        SwineCombed.TransparentFlashSprite();
        
        iTween.ColorTo(SwineGoOut, iTween.Hash("a", 1, "time", 1f, "includechildren", false));
        iTween.ColorTo(SwineEating, iTween.Hash("a", 0, "time", 1f, "includechildren", false));
        
        SwineCoin.GetComponent<BoxCollider>().enabled = true;

        iTween.ColorTo(SwineCoin, iTween.Hash("a", 1, "time", 1f, "includechildren", false));

        if (tempSoundObject != null)
            tempSoundObject.Stop();

        this.transform.root.gameObject.GetComponent<Window>().ActivateWindow();
    }

    void Update()
    {
        // Polls the clip label every frame; the stop flag makes this fire once.
        if (SwineEating_MCB != null && SwineEating_MCB.movieClip.currentLabel == "end" && SwineEating_MCBStop == false)
        {
            SwineEating_MCBStop = true;
            SwineEating_MCB.movieClip.stopAll();
           
            SwineFeeded();
        }
    }
}
