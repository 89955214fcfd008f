/*
 * Turns a blocking collider on for one second of real time after Show, then turns it and this
 * component off. A startTime of 0 tells the first Update to record the clock. realtimeSinceStartup
 * keeps counting even when the time scale is zero.
 */
using UnityEngine;

public class PauseMenuBlocker : MonoBehaviour
{

    private float startTime;

    void Awake()
    {
        collider.enabled = false;
        this.enabled = false;
    }

    public void Show()
    {
        collider.enabled = true;
        this.enabled = true;

        startTime = 0;
    }

    void Update()
    {
        if (startTime == 0)
            startTime = Time.realtimeSinceStartup;

        if (Time.realtimeSinceStartup - startTime >= 1.0f)
            Disable();

    }

    private void Disable()
    {
        collider.enabled = false;
        this.enabled = false;
    }

}
