/*
 * Runs a vial-drinking animation in a window and feeds each uncompleted vial into the blood ring
 * progression. When the window starts to show, the clip is reset, the inventory desk is hidden and
 * hint mouse events are disconnected. Once the window is shown, it is deactivated and the clip
 * plays with a sound. When Update sees the "End" label, it fades the clip, advances BloodRing once
 * per vial held, activates and uses those vials, and sends a ring toward the window.
 */
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using GameData;

public class Ampula : MonoBehaviour
{
    public MovieClipBehaviour MCB;
    public Window ampulaWindow;
    private TriggerManager TM;
    /// <summary>
    /// OnAnimatedWindowShowStarted resets this flag, so the end handling runs once per showing even
    /// though the clip rests on "End".
    /// </summary>
    private bool isEnd;
	
	void Start()
	{
        TM = GlobalsBridge.Instance.TriggerManager;
	}
	
	void OnAnimatedWindowShowStarted()
	{
        isEnd = false;
        MCB.movieClip.gotoAndStop("Start");
        Extensions.WhiteFlashSprite(MCB.gameObject);
        InventoryPanel.Instance.HideDesk();
        AHint.instance.DisconnectMouseEvent();
	}
    
    void OnWindowWasShown()
    {
        ampulaWindow.DeactivateWindow();
        JournalButton.instance.DisActivate();
        MCB.movieClip.gotoAndPlay("Start");
        GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Sounds", "RingDrinkBlood");
    }
    
    void Update()
    {
        if (MCB.movieClip.currentLabel == "End")
        {
            if (!isEnd)
            {
                MCB.movieClip.stop();
                isEnd = true;
                iTween.ColorTo(MCB.gameObject, iTween.Hash("a", 0, "time", 1, "includechildren", false));
                
                InventoryPanel.InternalInventoryInfo objectCountInfo = InventoryPanel.Instance.GetInventoryInfo("Ampula_uncompleted");
                // completed is true only while the loop and the consume calls below run, and is
                // cleared again afterwards.
                objectCountInfo.info.completed = true;
                // Each vial counted advances the ring by one step. Example: a count of 2 runs
                // StonePreProcess(1) and OnBloodRingFinish twice.
                for (int i = 0; i < objectCountInfo.count; ++i)
                {
                    BloodRing.instance.StonePreProcess(1);
                    OnBloodRingFinish();
                }
                InventoryPanel.Instance.ActivateAllObjectFromPanel("Ampula_uncompleted");
                InventoryPanel.Instance.UseCurrentObject();
                objectCountInfo.info.completed = false;
                
                RunRingToWindow();
            }
        }
    }
    
    void RunRingToWindow()
    {
        Vector3 pos = gameObject.transform.position;
        // The ring path starts 70 units above this object.
        pos += new Vector3(0, 70, 0);
        BloodRing.instance.CreateRingPathToAmpulaWindow(pos);
        GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Sounds", "RingToWindow");
    }

    /// <summary>
    /// Checks the ring triggers from 5 down to 1 and acts only on the first one that is still
    /// false. If triggers 5 through 1 are all true, the BloodRing_0 handler runs when that trigger
    /// is true.
    /// </summary>
    void OnBloodRingFinish()
    {
        if (TM.GetTriggerState("BloodRing_5") == TriggerManager.TriggerState.FalseState)
        {
            BloodRing_5();
        }
		else if (TM.GetTriggerState("BloodRing_4") == TriggerManager.TriggerState.FalseState)
        {
            BloodRing_4();
        }
		else if (TM.GetTriggerState("BloodRing_3") == TriggerManager.TriggerState.FalseState)
        {
            BloodRing_3();
        }
		else if (TM.GetTriggerState("BloodRing_2") == TriggerManager.TriggerState.FalseState)
        {
            BloodRing_2();
        }
		else if (TM.GetTriggerState("BloodRing_1") == TriggerManager.TriggerState.FalseState)
        {
            // Stage 1 sets its drink trigger. If "BloodHeart" exists, the heart fades over 2
            // seconds and BloodRing_1 notifies the bridge when the fade ends. The bridge sound
            // also stops and the vial's modifier object name is cleared.
            TM.SetTriggerTrue("BloodRing_1_DrinkAmpula");
            GameObject drop = GameObject.Find("BloodHeart");
            if (drop != null)
            {
                iTween.ColorTo(drop, iTween.Hash("a", 0, "time", 2, "includechildren", true));
                Invoke("BloodRing_1", 2f);
                if (BridgeLevel.instance != null && BridgeLevel.instance.soundObject != null)
                {
                    BridgeLevel.instance.soundObject.Stop();
                }
				GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.Inventory["Ampula_uncompleted"].modifierObjectName = string.Empty;
            }
            return;
        }
		else if (TM.GetTriggerState("BloodRing_0") == TriggerManager.TriggerState.TrueState)
        {
            BloodRing_0();
        }
    }
    
    void BloodRing_0()
    {
    }
    
    void BloodRing_1()
    {
        GameObject bridge = GameObject.Find("Bridge").gameObject;
        if (bridge != null)
        {
            BridgeLevel BL = bridge.GetComponentInChildren<BridgeLevel>();
            if (BL != null)
            {
                BL.OnBloodRingFinish();
            }
        }
    }
    
    void BloodRing_2()
    {
    }
    
    void BloodRing_3()
    {
    }
    
    void BloodRing_4()
    {
    }
    
    void BloodRing_5()
    {
    }
}
