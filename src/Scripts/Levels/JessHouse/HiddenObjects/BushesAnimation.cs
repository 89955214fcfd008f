/*
 * Opens a bush by cross-fading through an array of sprites. StartAnimation records the opening and
 * starts PlayPhase after the delay. Each PlayPhase fades the current sprite out and the next in,
 * and PhaseShown chains the next step until the last sprite is reached. The hidden object is then
 * shown. On load, if the opening was already recorded, Start shows the last sprite directly and
 * runs the same teardown.
 */
using UnityEngine;

public class BushesAnimation : MonoBehaviour
{
    public tk2dSprite[] phases;
    protected int curPhase = 0;
    public GameObject hoControl;
    public ParticleSystem leaves;
    public float time = 5;
    public float delay = 1.5f;

    void Start()
    {
        if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("JessHouse", "BushesOpening") ==
            TriggerManager.TriggerState.TrueState)
        {
            phases[0].color = new Color(1, 1, 1, 0);
            phases[phases.Length - 1].color = Color.white;
            BushesAnimationDeinit();
        }
    }

    void StartAnimation()
    {
        GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("JessHouse", "BushesOpening");
        Invoke("PlayPhase", delay);
    }

    void PlayPhase()
    {
        // Each fade lasts the total time split over the transitions: with time 5 and 6 sprites,
        // each takes 1 second; only the fade-out calls back PhaseShown.
        iTween.ColorTo(phases[curPhase].gameObject, iTween.Hash(
            "a", 0f, "time", time / (phases.Length - 1), "oncomplete", "PhaseShown", "oncompletetarget", gameObject));
        iTween.ColorTo(phases[curPhase + 1].gameObject, iTween.Hash(
            "a", 1f, "time", time / (phases.Length - 1)));
        curPhase++;
    }

    void PhaseShown()
    {
        if (curPhase < phases.Length - 1)
        {
            PlayPhase();
        }
        else
        {
            StopBushesAnimation();
        }
    }

    void BushesAnimationDeinit()
    {
        // DontRequireReceiver avoids errors when no child handles StopAnimation. The level trigger
        // records that the bushes are fully opened, and the collider is turned off.
        BroadcastMessage("StopAnimation", SendMessageOptions.DontRequireReceiver);
        GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("JessHouse", "BushesOpened");
        collider.enabled = false;
    }

    void StopBushesAnimation()
    {
        BushesAnimationDeinit();
        InventoryPanel.Instance.ShowCurrentHiddenObject();
    }

    void ThrowLeaves()
    {
        leaves.Play();
        PlaySound();
    }

    void PlaySound()
    {
        GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("JessHouse", "MacheteAction");
    }
}
