/*
 * Measures the frame rate and shows it in the tk2dTextMesh on the same object, but only while the
 * current player's name equals Settings.cheatName. Update gathers samples and refreshes the
 * formatted string every updateInterval seconds. A repeating invoke, started in Start at the same
 * interval, copies that string plus the screen size into the text, or clears the text once when
 * the condition fails.
 */
using System;
using UnityEngine;

public class FPS : MonoBehaviour
{
    public float updateInterval = 0.5f;

    private float accum;

    private int frames;

    private float timeleft;

    private float fps;

    private string format = string.Empty;

    private tk2dTextMesh text;

    private void Start()
    {
        this.text = base.GetComponent<tk2dTextMesh>();
        this.timeleft = this.updateInterval;
        this.text.text = string.Empty;
        this.text.Commit();
        base.InvokeRepeating("OnDrawFPS", this.updateInterval, this.updateInterval);
    }

    private void Update()
    {
        this.timeleft -= Time.deltaTime;
        // Each frame adds its instantaneous rate, scaled by timeScale, so the value shown is the
        // mean of these per-frame rates over the interval; while timeScale is 0 every sample adds
        // 0.
        this.accum += Time.timeScale / Time.deltaTime;
        this.frames++;
        if ((double)this.timeleft <= 0.0)
        {
            // For example, 30 frames summing to 1800 give 60.00 FPS; the counters then restart for
            // the next interval.
            this.fps = this.accum / (float)this.frames;
            this.format = String.Format("{0:F2} FPS", this.fps);
            this.timeleft = this.updateInterval;
            this.accum = 0f;
            this.frames = 0;
        }
    }

    private void OnDrawFPS()
    {
        if (base.gameObject.activeInHierarchy && GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null && GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.name == Settings.cheatName)
        {
            this.text.maxChars = 40;
            this.text.text = this.format + "\n" + Screen.width.ToString() + "x" + Screen.height.ToString() + "\n\nDEVELOPMENT BUILD";
            this.text.Commit();
        }
        else if (!String.IsNullOrEmpty(this.text.text))
        {
            this.text.text = string.Empty;
            this.text.Commit();
        }
    }
}
