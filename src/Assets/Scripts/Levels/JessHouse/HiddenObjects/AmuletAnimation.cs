/*
 * Runs the amulet opening and saves its progress in JessHouse level triggers. The amulet's
 * collider starts off. If the opening already ran, Start goes straight to the end state, which
 * broadcasts StopAnimation to child objects and marks AmuletOpened. The SideStreet HoleOpening
 * trigger decides whether the current inventory item is used up or only hidden and shown again.
 */
using UnityEngine;

public class AmuletAnimation : MonoBehaviour {
    public GameObject amulet;
    void Start()
    {
        amulet.collider.enabled = false;
        if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("JessHouse", "AmuletOpening") ==
            TriggerManager.TriggerState.TrueState)
        {
            StopAmuletAnimation();
        }
    }

    void StartAnimation()
    {
        GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("JessHouse", "AmuletOpening");
        if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("SideStreet", "HoleOpening") ==
            TriggerManager.TriggerState.TrueState)
        {
            // With the SideStreet hole already opened, the item is used up; otherwise it is hidden
            // here and shown again by StopAmuletAnimation.
            InventoryPanel.Instance.UseCurrentObject();
        }
        else
        {
            InventoryPanel.Instance.HideCurrentObject();
        }
    }

    void StopAmuletAnimation()
    {
        // DontRequireReceiver lets children without a StopAnimation method ignore the broadcast.
        BroadcastMessage("StopAnimation", SendMessageOptions.DontRequireReceiver);
        GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("JessHouse", "AmuletOpened");
        if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("SideStreet", "HoleOpening") !=
            TriggerManager.TriggerState.TrueState)
        {
            InventoryPanel.Instance.ShowCurrentHiddenObject();
        }
        
    }

    void PlaySoundPick()
    {
        GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("JessHouse", "StickApplied");
    }

    void PlaySoundFalling()
    {
        GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("JessHouse", "AmuletFalling");
    }
}
