/*
 * Shows fire particles and two ring sprites on the levels listed in Levels. They appear once every
 * ring stone is done, but only until the final battle is passed. A coroutine waits for the end of
 * the first frame, reparents the object under SpriteRing, and then runs Init. Init keeps only the
 * newest instance and destroys this one on unlisted levels. OnLevelLoaded repeats the level check
 * on each load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BloodRingFire : MonoBehaviour {
    public ParticleSystem Fire;
    public GameObject Ring1Sprite;
    public GameObject Ring2Sprite;

    public string[] Levels;

    public static BloodRingFire instance= null;
    protected TriggerManager TM;
    
    protected GameObject Father ;

    void Awake() {
        // Subscribed here and removed in OnDestroy, so destroyed instances stop receiving level
        // loads.
        LevelsManager.OnLevelLoaded += OnLevelLoaded;
        StartCoroutine(InitFather());
    }

    IEnumerator InitFather() {
        // Resumes after the frame has rendered, so the lookup and Init run after that frame's
        // Awake and Start calls.
        yield return new WaitForEndOfFrame();
        Father = GameObject.Find("SpriteRing");
        if (Father != null) {
            gameObject.transform.parent = Father.transform;
            gameObject.transform.localPosition = new Vector3(-7f, 7f, 2f);

        }
        TM = GlobalsBridge.Instance.TriggerManager;
        Init();
    }
    
    void Init () {
        // The newest instance wins, and the previous one's object is destroyed.
        if (instance != null) {
            Destroy(instance.gameObject);
        }
        instance = this;
        
        string curLevel = GlobalsBridge.Instance.LevelsManager.CurLevel.GetName();
        bool flag=false;
        foreach (string level in Levels) {
            if(curLevel==level){
                flag=true;
            }
        }
        // An empty Levels array destroys the object on every level.
        if (!flag){
            Destroy(gameObject);
            instance=null;
        }else if(TM.GetTriggerState("ZackRoom_MG_FinalBattlePassed")!=TriggerManager.TriggerState.TrueState && TM.GetTriggerState("BloodRingStonesWasDone") == TriggerManager.TriggerState.TrueState){
            FirePlay();
        }else{
            FireStopImmediate();
        }
        
	}
    void OnLevelLoaded(LevelsManager.Level loadedLevel) {
        string curLevel = GlobalsBridge.Instance.LevelsManager.CurLevel.GetName();
        bool flag = false;
        foreach (string level in Levels) {
            if (curLevel == level) {
                flag = true;
            }
        }
        if (!flag) {
            Destroy(gameObject);
            instance = null;
        }           
    }

    public void FirePlay (){
		Fire.Play ();

        Ring1Sprite.SetActive(true);
        Ring2Sprite.SetActive(true);
		UnityEngine.iTween.ColorTo (Ring1Sprite, iTween.Hash ("a", 1,"time", 0.5f));
		UnityEngine.iTween.ColorTo (Ring2Sprite, iTween.Hash ("a", 1,"time", 0.5f));
	}
	/// <summary>
	/// Fades both sprites out over 0.5 seconds. Each tween passes its sprite to OnStopped, which
	/// then deactivates it.
	/// </summary>
	public void FireStop () {
		Fire.Stop ();

		UnityEngine.iTween.ColorTo (Ring1Sprite, iTween.Hash ("a", 0,"time", 0.5f,
                                                                    "oncompletetarget", gameObject,
                                                                    "oncomplete", "OnStopped",
                                                                    "oncompleteparams", Ring1Sprite));
        UnityEngine.iTween.ColorTo(Ring2Sprite, iTween.Hash("a", 0, "time", 0.5f,
                                                                    "oncompletetarget", gameObject,
                                                                    "oncomplete", "OnStopped",
                                                                    "oncompleteparams", Ring2Sprite));
	}
	/// <summary>
	/// Clears live particles too, and hides the sprites without a fade.
	/// </summary>
	public void FireStopImmediate () {
		Fire.Stop();
		Fire.Clear();

        Ring1Sprite.SetActive(false);
        Ring2Sprite.SetActive(false);
	}
    void OnStopped(GameObject ring) {
        ring.SetActive(false);
    }

    void OnDestroy() {
        LevelsManager.OnLevelLoaded -= OnLevelLoaded;
    }
}
