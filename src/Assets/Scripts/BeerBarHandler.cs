/*
 * Runs a beer-pouring minigame. After the play button, three taps stream in turn through a
 * self-rescheduling Invoke chain: SheduleStream schedules AnimateTaps and StartStrem, and
 * StartStrem schedules StopStrem, which calls SheduleStream again. Update watches the shared
 * BeerGlass. When the glass is full, Update marks a stat glass and either slides in a fresh glass
 * through swapGlasses or, after four glasses, stops the chain and reports completion. While a
 * stream runs, beerReserve drains and the gauge arrow follows it; an empty reserve reports
 * failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BeerBarHandler : MGMainHandler, IDeserialized {

    /// <summary>
    /// Must match the length of statGlasses.
    /// </summary>
    private const Int32 glassCount = 4;

    /// <summary>
    /// Counts filled glasses and also indexes the next stat glass to light. Deserialized relights
    /// the first fillGlassCount glasses.
    /// </summary>
    public Int32 fillGlassCount;
    /// <summary>
    /// Ranges from 1 (full) down to 0; only Update drains it.
    /// </summary>
    public float beerReserve;

    [DoNotSerialize]
    public Material statSelMaterial;

    BeerGlass beerGlass;
    GameObject arrow;
    GameObject PlayButton;
    BeerStream[] beerStreams = new BeerStream[3];
    GameObject[] taps = new GameObject[3];
    ParticleSystem[] beerPools = new ParticleSystem[3];
    GameObject[] statGlasses = new GameObject[4];

    int currStream;
    int nextStream;
    bool isActive;
    bool isStreaming;
    float streamDelay;
    /// <summary>
    /// swapGlasses cuts this by 2/3 on each of its three runs: 3 to 2.33 to 1.67 to 1. Each stream
    /// then lasts between half of it and all of it.
    /// </summary>
    float steamFlowTime = 3.0f;
    float steamFlowDeltaTime = 2.0f / 3.0f;

    /// <summary>
    /// Scales the reserve drain; ADVANCE mode sets it to about 2/3, so the reserve lasts longer.
    /// </summary>
    public float  difficultMultipler = 1f ;
    // Use this for initialization
    void Start() {
        beerStreams[0] = GameObject.Find("BeerStream1").GetComponent<BeerStream>();
        beerStreams[1] = GameObject.Find("BeerStream2").GetComponent<BeerStream>();
        beerStreams[2] = GameObject.Find("BeerStream3").GetComponent<BeerStream>();

        beerPools[0] = GameObject.Find("BeerPool1").GetComponent<ParticleSystem>();
        beerPools[1] = GameObject.Find("BeerPool2").GetComponent<ParticleSystem>();
        beerPools[2] = GameObject.Find("BeerPool3").GetComponent<ParticleSystem>();

        statGlasses[0] = GameObject.Find("StatGlass1");
        statGlasses[1] = GameObject.Find("StatGlass2");
        statGlasses[2] = GameObject.Find("StatGlass3");
        statGlasses[3] = GameObject.Find("StatGlass4");

        taps[0] = GameObject.Find("Tap1");
        taps[1] = GameObject.Find("Tap2");
        taps[2] = GameObject.Find("Tap3");

        arrow = GameObject.Find("Arrow");
        PlayButton = GameObject.Find("PlayButton");
        beerGlass = GameObject.Find("BeerGlass").GetComponent<BeerGlass>();
        
        currStream = -1;
        streamDelay = 0f;
        beerReserve = 1f;
        
        fillGlassCount = 0;
        isActive = false;
        isStreaming = false;
        
        if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.gameModeType == HintSettings.TYPE_OF_GAME.ADVANCE)
        {
            difficultMultipler = 0.66666f;
        }
    }

    public void Deserialized() {
        UpdateArrow();
        for (Int32 i = 0; i < fillGlassCount; i++) {
            statGlasses[i].GetComponent<tk2dSprite>().color = Color.white;
        }
    }

    protected void Update() {
        // swapGlasses clears beerGlass.isActive before its first yield, and the completion branch
        // clears it too, so each full glass is counted once.
        if (beerGlass.isActive && beerGlass.beerHeihgt >= 1.0f) {

            BlinkStatGlass(statGlasses[fillGlassCount]);
            iTween.ColorTo(statGlasses[fillGlassCount], iTween.Hash("a", 1.0f, "easetype", iTween.EaseType.linear, "time", 0.5f));
            fillGlassCount++;
            if (fillGlassCount == glassCount) {
                StopStrem();
                // StopStrem calls SheduleStream, which queues new invokes, so these cancels must
                // come after it.
                CancelInvoke("StartStrem");
                CancelInvoke("StopStrem");
                CancelInvoke("AnimateTaps");
                OnGameCompleted();
                beerGlass.isActive = false;

                StartCoroutine(ShowGameFinishEffect());
            }
            else {
                StartCoroutine(swapGlasses());
            }
        }

        if (isStreaming && beerReserve > 0) {
            // The reserve drains 0.03 per streaming second times the multiplier. A full reserve
            // lasts about 33 s of streaming, or about 50 s with a multiplier of 2/3.
            beerReserve -= 0.03f * difficultMultipler * Time.deltaTime;
            if (beerReserve <= 0) {
                beerReserve = 0;
                // Clearing isActive first makes the SheduleStream inside StopStrem stop the chain.
                isActive = false;
                StopStrem();
                OnGameFailed();
            }
            UpdateArrow();
        }

        for (Int32 i = 0; i < 3; i++) {
            // A beer pool plays under any active stream whose isFillTarget is false.
            if (beerStreams[i].isActive && !beerStreams[i].isFillTarget) {
                if (!beerPools[i].isPlaying) {
                    beerPools[i].Play();
                    GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Pub", "Pub_Pouring_Glass");
                }
            }
            else {
                if (beerPools[i].isPlaying)
                    beerPools[i].Stop();
            }
        }
    }

    void UpdateArrow() {
        // The arrow sweeps 270°, from -136° at a full reserve to 134° when empty.
        arrow.transform.rotation = Quaternion.Euler(0f, 0f, 270f * (1f - beerReserve) - 136f);
    }

    public void OnPlayButtonClick() {
        // The isActive guard stops repeated clicks from starting a second chain.
        if (!isActive) {
			TutorialHandHandler.instance.TutorialFinished();
            isActive = true;
            SheduleStream();
            Invoke("HidePlayButton", 0.1f);
        }
    }

    void HidePlayButton() {
        iTween.ScaleTo(PlayButton, iTween.Hash("x", 0.5f, "y", 0.5f, "time", 0.5f));
        iTween.ColorTo(PlayButton, iTween.Hash("a", 0.0f, "time", 0.5f, "oncomplete", "DisableButton", "oncompletetarget", gameObject));
    }

    void DisableButton() {
        PlayButton.SetActive(false);
    }

    /// <summary>
    /// Spawns 8 clones that fade to half alpha and grow by up to 1.49× (0.07 per clone). They then
    /// shrink back and fade out, and are destroyed after 3 s.
    /// </summary>
    void BlinkStatGlass(GameObject glassTemplate) {
        Int32 count = 8;
        float delta = 0.07f;

        for (Int32 i = 0; i < count; i++) {
            GameObject go = (GameObject)Instantiate(glassTemplate, glassTemplate.transform.position, Quaternion.identity);
            go.GetComponent<tk2dSprite>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            go.renderer.material = statSelMaterial;
            
            iTween.ColorTo(go, iTween.Hash("a", 0.5f, "easetype", iTween.EaseType.easeInCubic, "time", 0.5f));
            iTween.ColorTo(go, iTween.Hash("a", 0.0f, "easetype", iTween.EaseType.easeInCubic, "time", 1.0f, "delay", 1.0f));
            iTween.ScaleTo(go, iTween.Hash("scale", new Vector3(1.0f + delta * i, 1.0f + delta * i, 1.0f), "easetype", iTween.EaseType.easeInOutSine, "time", 1.0f));
            iTween.ScaleTo(go, iTween.Hash("scale", new Vector3(1.0f, 1.0f, 1.0f), "easetype", iTween.EaseType.easeInOutSine, "time", 1.0f, "delay", 1.0f));

            Destroy(go, 3.0f);
        }
    }

    IEnumerator swapGlasses() {
        float moveTime = 2.0f;

        // Streams are suspended while the glass slides out for 2 s and back in for 2 s. The 4 s
        // delay makes the next scheduled stream wait for the slide.
        streamDelay = moveTime * 2.0f;
        steamFlowTime -= steamFlowDeltaTime;
        CancelInvoke("StartStrem");
        CancelInvoke("StopStrem");
        CancelInvoke("AnimateTaps");
        // This StopStrem reschedules at once with the shortened steamFlowTime plus the 4 s delay.
        // With t = 2.33, the taps move at about 5.2 s and the stream starts at about 5.7 s, after
        // the glass reactivates at about 4.3 s.
        StopStrem();
        beerGlass.isActive = false;        
        GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Pub", "Pub_Beer_Sliding_Glasses_Long");
        iTween.MoveTo(beerGlass.gameObject, iTween.Hash("x", 30.0f, "easetype", iTween.EaseType.easeInOutCubic, "time", moveTime));
        GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Pub", "Pub_Beer_Sliding_Glasses_Long");
        yield return new WaitForSeconds(moveTime + 0.1f);
        beerGlass.ClearBeer();
        Vector3 pos = beerGlass.transform.position;
        pos.x = -30.0f;
        beerGlass.transform.position = pos;
        beerGlass.Hide();
        yield return new WaitForSeconds(0.1f);
        beerGlass.Show();
        GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Pub", "Pub_Beer_Sliding_Glasses_Long");
        iTween.MoveTo(beerGlass.gameObject, iTween.Hash("x", 0.0f, "easetype", iTween.EaseType.easeInOutCubic, "time", moveTime));
        yield return new WaitForSeconds(moveTime * 0.5f);
        GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Pub", "Pub_Beer_Sliding_Glasses_Long");
        yield return new WaitForSeconds(moveTime * 0.5f + 0.1f);
        
        beerGlass.isActive = true;
    }

    void SheduleStream() {
        if (isActive) {
            // Keeps drawing until it picks a different tap; on the first call currStream is -1, so
            // any tap is accepted.
            do {
                nextStream = UnityEngine.Random.Range(0, 3);
            } while (currStream == nextStream);

            currStream = nextStream;
            Invoke("AnimateTaps", steamFlowTime / 2.0f + streamDelay);
            Invoke("StartStrem", steamFlowTime / 2.0f + 0.5f + streamDelay);
            // The swap delay applies to one schedule only.
            streamDelay = 0;
        }
    }

    void StartStrem() {
        isStreaming = true;
        beerStreams[currStream].StartStream();
        Invoke("StopStrem", UnityEngine.Random.Range(steamFlowTime / 2.0f, steamFlowTime));
    }

    void StopStrem() {
        isStreaming = false;
        beerStreams[currStream].StopStream();
        SheduleStream();
    }

    void AnimateTaps() {
        // The wiggle lasts 0.5 s, which is why StartStrem is scheduled 0.5 s after AnimateTaps.
        iTween.RotateTo(taps[currStream], iTween.Hash("z", 10.0f, "easetype", iTween.EaseType.easeInOutSine, "time", 0.125f));
        iTween.RotateTo(taps[currStream], iTween.Hash("z", -10.0f, "easetype", iTween.EaseType.easeInOutSine, "time", 0.25f, "delay", 0.125f));
        iTween.RotateTo(taps[currStream], iTween.Hash("z", 0.0f, "easetype", iTween.EaseType.easeInOutSine, "time", 0.125f, "delay", 0.375f));
    }

    IEnumerator ShowGameFinishEffect() {
        // Blinks stat glasses 2, 1 and 0 in that order, 0.25 s apart; glass 3 was already blinked
        // by Update.
        for (int i = glassCount - 2; i >= 0; i--) {
            yield return new WaitForSeconds(0.25f);
            BlinkStatGlass(statGlasses[i]);
        }
    }
}
