/*
 * Plays a map marker animation inside a window during a scripted dialog. When the window is shown
 * on level "JessRoom" and the map-dialog trigger is true, OnShowWindow starts the dialog and
 * schedules RunMapMarker for 1.5 seconds later; RunMapMarker fades the clip in and plays it.
 * Update waits for the last frame, then calls UseCurrentObject before and after activating the
 * "Map" item and marking it completed, and sets a trigger. DialogFinished closes the window and
 * notifies listeners when the dialog ends.
 */
using UnityEngine;
using pumpkin.events;
using pumpkin.display;
using pumpkin.swf;
using GameData;

public class MapMarker : MonoBehaviour
{
    public MovieClipBehaviour mcb;
    public Window window;
    
    /// <summary>
    /// Only OnShowWindow sets this, and the final frame clears it, so Update's inventory steps run
    /// once per showing.
    /// </summary>
    private bool isPlay;
    
    void Start()
    {
        mcb.movieClip.gotoAndStop("start");
        mcb.movieClip.alpha = 0;
        mcb.gameObject.SetActive(false);
    }
    
    void RunMapMarker()
    {
        mcb.gameObject.SetActive(true);
        mcb.movieClip.alpha = 0;
        iTween.ColorTo(mcb.gameObject, iTween.Hash("a", 1, "time", .25f));
        mcb.movieClip.play();
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("JessRoom", "Circle_on_map");
    }
    
    void OnShowWindow()
    {
        if (GlobalsBridge.Instance.LevelsManager.CurLevel.GetName() == "JessRoom" && GlobalsBridge.Instance.TriggerManager.GetTriggerState("JessRoom_KonstantineDialogMapShowCoplete") == TriggerManager.TriggerState.TrueState)
        {
            isPlay = true;
            Invoke("RunMapMarker", 1.5f);
            DialogHelper.DialogProcess("JessRoom_Tod_Const_3", DialogFinished);
        }
    }
    
    void DialogFinished()
    {
        GlobalsBridge.Instance.WindowsManager.RemoveWindow(window);
        TriggerVerificator.SetTriggerTrue("JessRoom_SpiritismDialogIsFinished");
		GlobalsBridge.Instance.TriggerManager.NotifyListeners("JessRoom_MapIsShowed");
    }
    
    void Update()
    {
        if (isPlay)
        {
            if (mcb.movieClip.getCurrentFrame() >= mcb.movieClip.getTotalFrames())
            {
                isPlay = false;
                mcb.movieClip.stop();
                InventoryPanel.Instance.UseCurrentObject();
                InventoryPanel.InternalInventoryInfo a = InventoryPanel.Instance.ActivateObjectFromPanel("Map");
                a.info.completed = true;
                InventoryPanel.Instance.UseCurrentObject();
                TriggerVerificator.SetTriggerTrue("JessRoom_MapIsShowed");
            }
        }
    }
}
