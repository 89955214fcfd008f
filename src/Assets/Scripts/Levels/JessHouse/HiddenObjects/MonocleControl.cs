/*
 * Shows a monocle found by digging with a scoop, and restores that state when the scene loads. On
 * start the monocle is hidden, but if the scoop has already dug and the monocle hasn't been
 * picked, it is shown at once and the digging clip jumps to its end. Once StartAnimation runs, the
 * clip plays and Update watches its frames to reveal the monocle just before the end. While label
 * listening is on, each label change plays the dig sound until the "stop" label unsubscribes.
 */
using UnityEngine;

public class MonocleControl : MonoBehaviour {
    public MovieClipBehaviour scoopDigging;
    public GameObject monocle;
    bool monitoring = false;
	void Start() 
    {
        monocle.SetActive(false);
        if((GlobalsBridge.Instance.TriggerManager.GetTriggerState("ScoopDigged") == TriggerManager.TriggerState.TrueState) 
            && (GlobalsBridge.Instance.TriggerManager.GetTriggerState("JessHouse_MonoclePicked") == TriggerManager.TriggerState.NoneState))
        {
            monocle.SetActive(true);
            scoopDigging.gameObject.SetActive(true);
            // Jumps straight to the clip's end so the dug state appears without replaying the
            // animation.
            scoopDigging.movieClip.setFrame(scoopDigging.movieClip.totalFrames - 1);
        }
	}

    void StartAnimation()
    {
        scoopDigging.gameObject.SetActive(true);
        scoopDigging.OnCurrentLabelChanged += OnCurrentLabelChanged;
        scoopDigging.listenToLabels = true;
        scoopDigging.movieClip.play();
        // Setting the trigger when digging begins lets Start restore the dug state on a later
        // load.
        GlobalsBridge.Instance.TriggerManager.SetTriggerTrue("ScoopDigged");
        InventoryPanel.Instance.UseCurrentObject();
        monitoring = true;
    }

    void OnCurrentLabelChanged(string prevLabel, string newLabel)
    {
        if (newLabel != "stop")
        {
            PlaySound();
        }
        else
        {
            // Unsubscribing and disabling label listening here means no dig sounds play after
            // "stop".
            scoopDigging.OnCurrentLabelChanged -= OnCurrentLabelChanged;
            scoopDigging.listenToLabels = false;
        }
    }

    void PlaySound()
    {
        GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("JessHouse", "ScoopDigging");
    }

    void Update() 
    {
        if (scoopDigging == null || !monitoring)
        {
            return;
        }
        if (scoopDigging.gameObject.activeInHierarchy)
        {
            // Once the clip has reached its total frame count, monitoring ends and Update returns
            // early from then on.
            if (scoopDigging.movieClip.getCurrentFrame() >= scoopDigging.movieClip.getTotalFrames())
            {
                monitoring = false;
                return;
            }
            // Example: with 40 total frames, the monocle appears from frame 36 onward; the active
            // check limits ShowMonocle to the first such frame.
            if (!monocle.activeInHierarchy && scoopDigging.movieClip.getCurrentFrame() >= scoopDigging.movieClip.getTotalFrames() - 4)
            {
                ShowMonocle();
            }
        }
	}

    void ShowMonocle()
    {
        monocle.SetActive(true);
    }
}
