/*
 * Drives a ring item whose progress is kept as six ordered stone triggers in the shared
 * TriggerManager. The highest stone that is set picks both the inventory sprite frame and the
 * label the Flash movie clip rests on, and MakeRing rebuilds both from the triggers. The
 * Create*Path methods fly a Flash copy of the ring between the inventory icon and a window along
 * iTween paths, and each flight's oncomplete callback carries the flow on. StoneProcess sets the
 * next pending stone and plays its animation, and OnCurrentLabelChanged calls it again when the
 * clip reaches the following label, so pending stones play one after another. DelegateHideFunction
 * is reassigned to choose what closing the window does.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using pumpkin.display;
using pumpkin.events;
using pumpkin.movieclips;

public class BloodRing : MonoBehaviour, ICheats {
    /// <summary>
    /// Set only by the first Start call; later instances leave it pointing at the first.
    /// </summary>
    public static BloodRing instance = null;
    public string BloodRingWindowPath = "Prefabs/Interface/BloodRingWindow";
    /// <summary>
    /// Movie clip shown in the window; ShowRingWindow and GetAFlashRing replace it, and
    /// CompleteOfEnableInventoryRing destroys its object.
    /// </summary>
    public MovieClipBehaviour FlashRing;
    public Window BloodRingWnd;

    protected TriggerManager TM;
    /// <summary>
    /// True while a stone animation started by StoneProcess is playing; OnCurrentLabelChanged only
    /// chains to the next stone while it is set, and clears it first.
    /// </summary>
    bool isRunBloodRing = false;
    /// <summary>
    /// Stone trigger name paired with the clip label that starts that stone's animation. Order
    /// matters: stone i counts as finished when the clip reaches the label of entry i+1, or "End"
    /// for the last entry.
    /// </summary>
    protected static List<KeyValuePair<string, string>> animationStates=new List<KeyValuePair<string,string> >() {
       new KeyValuePair<string, string>("BloodRing_0","Start_0"), 
       new KeyValuePair<string, string>("BloodRing_1","Start_1"), 
       new KeyValuePair<string, string>("BloodRing_2","Start_2"), 
       new KeyValuePair<string, string>("BloodRing_3","Start_3"), 
       new KeyValuePair<string, string>("BloodRing_4","Start_4"), 
       new KeyValuePair<string, string>("BloodRing_5","Start_5") 
    };

    public delegate void FinishFunction();
    public delegate void HideFunction();

    public event HideFunction DelegateHideFunction;
    public event FinishFunction DelegateFinishFunction;

	void Start () {
        TM = GlobalsBridge.Instance.TriggerManager;
        // Added with += here, but the path methods later assign with =, which drops this handler
        // until CreateRingPathToInventory puts it back.
        DelegateHideFunction += StandardHideWindow;
		
		if (instance==null){
			instance = this;
		}
		MakeRing(true);
		
		if (FlashRing != null) {
			FlashRing.movieClip.alpha = 0;
		}
	
	}
	/// <summary>
	/// Example: with BloodRing_0..2 true and the rest not, lastRingFrame is "BloodRing_2" and the
	/// clip stops on "Start_3"; with all six true it stops on "End"; with none true neither visual
	/// changes. With enableRing false, pending stones are not promoted and the inventory sprite is
	/// left alone, so only the Flash clip is set.
	/// </summary>
	public void MakeRing (bool enableRing) {
        if (TM.GetTriggerState("BloodRing_Found") == TriggerManager.TriggerState.TrueState) {
            if (enableRing) {
				EnableRingOnInventoryPanel();
			}
			string lastRingFrame = string.Empty;
			string lastRingLabel="End";
			if (enableRing){
            	// Promotes every stone left in FalseState to true; triggers in any other state
            	// stay as they are.
            	for (int i = 0; i < animationStates.Count; ++i) {
                	KeyValuePair<string, string> kvp = animationStates[i];
                	if (TM.GetTriggerState(kvp.Key) == TriggerManager.TriggerState.FalseState) {
                    	TM.SetTriggerTrue(kvp.Key);
                	}
				}
			}
			// Keeps scanning past gaps, so the last true stone wins, not the first.
			for (int i = 0; i < animationStates.Count; ++i) {
                KeyValuePair<string, string> kvp = animationStates[i];
                if (TM.GetTriggerState(kvp.Key) == TriggerManager.TriggerState.TrueState) {
					lastRingFrame=kvp.Key;
                	if (i < animationStates.Count - 1) {
                    	lastRingLabel = animationStates[i + 1].Value;
					}else{
                    	lastRingLabel = "End";
					}
                }
			}
			if (lastRingFrame!=string.Empty){
				if (enableRing){
					tk2dSprite ring=gameObject.GetComponent<tk2dSprite>();
					ring.SwitchCollectionAndSprite(ring.Collection,
                       ring.GetSpriteIdByName(lastRingFrame));
				}
				if (FlashRing != null) {
					FlashRing.movieClip.gotoAndStop(lastRingLabel);
					FlashRing.movieClip.stopAll();
				}
			}
        } else {
			DisableRingOnInventoryPanel();
		}
        // Latches BloodRingStonesWasDone once the last stone is true; BloodRingFire reads this
        // trigger, and EndOfPathToInventory repeats the same check.
        if (TM.GetTriggerState("BloodRingStonesWasDone") != TriggerManager.TriggerState.TrueState) {
            if (TM.GetTriggerState(animationStates[BloodRing.animationStates.Count - 1].Key) == TriggerManager.TriggerState.TrueState) {
                TM.SetTriggerTrue("BloodRingStonesWasDone");
            }
        }
	}
	/// <summary>
	/// Runs whichever hide handler is currently assigned to DelegateHideFunction.
	/// </summary>
	public void OnRingMouseUp(){
		DelegateHideFunction();
	}
	public void StandardHideWindow(){	
		GlobalsBridge.Instance.WindowsManager.RemoveWindow(BloodRingWnd,2f,true);
		EnableRingOnInventoryPanel();
	}
	/// <summary>
	/// Starts the flight back from the window's position, stops the clip taking clicks, and removes
	/// the window over twice the popup removal time.
	/// </summary>
	public void PathHideWindow(){
		CreateRingPathToInventory(BloodRingWnd.gameObject.transform.position);
		RemoveRingWindow();
		GlobalsBridge.Instance.WindowsManager.RemoveWindow(BloodRingWnd,WindowAppearance.currentPopupRemovingTime*2,true);
	}	
	/// <summary>
	/// The flight starts from wherever the Flash ring currently is. A window named
	/// Ampula_uncompleted is closed if present, then the finish event fires if anything subscribed.
	/// </summary>
	public void PathAmpulaHideWindow(){
		if (FlashRing != null) {
			CreateRingPathToInventory(FlashRing.transform.position);
			RemoveRingWindow();
		}
		GameObject ampulaUncompleted = GameObject.Find("Ampula_uncompleted");
		if (ampulaUncompleted!=null) {
			Window windowAmpula=ampulaUncompleted.transform.GetComponent<Window>();
			if (windowAmpula != null) {
				GlobalsBridge.Instance.WindowsManager.RemoveWindow (windowAmpula, 2f, true);
			}
		}
		if (DelegateFinishFunction!=null){
			DelegateFinishFunction();
		}
	}
	public void ShowWindow(){
		FlashRing.GetComponent<BoxCollider>().enabled = true;
		FlashRing.movieClip.alpha = 1;
		FlashRing.transform.position = BloodRingWnd.transform.position;
		// The local position is built from the world position just set, 20 units higher, with z
		// forced to 0.
		FlashRing.transform.localPosition = new UnityEngine.Vector3(FlashRing.transform.position.x,FlashRing.transform.position.y+20,0);
		FlashRing.transform.localScale = new  UnityEngine.Vector3(1,1,1);
		DisableRingOnInventoryPanel();
	}	
	/// <summary>
	/// Order: the window is shown and FlashRing taken from it, the clip is parked invisible on
	/// Start_0, the hide handler is replaced by PathHideWindow, and the clip fades in after 0.5
	/// seconds.
	/// </summary>
	public void ShowPathWindow(){
		gameObject.SetActive (true);
		Extensions.TransparentSprite(gameObject);
		ShowRingWindow();
		FlashRing=GetAFlashRing();
		FlashRing.movieClip.gotoAndStop("Start_0");
		FlashRing.movieClip.stopAll();
		FlashRing.movieClip.alpha = 0;
		DelegateHideFunction= PathHideWindow;
		// Called by name, so the string must match ShowPathFlashRing.
		Invoke("ShowPathFlashRing",0.5f);
	}
	void ShowPathFlashRing(){
		UnityEngine.iTween.ColorTo (FlashRing.gameObject,
				iTween.Hash ("a",
							1,
                             "time", 0.25,
                             "includechildren", false));
	}
	/// <summary>
	/// Adds a new iTweenPath component on every call. The flight depth sits halfway to the far clip
	/// plane: a camera at z -10 with far plane 1000 gives z 490. After a one-second delay the ring
	/// moves from the inventory icon to ToWindow while scaling from 0.175 to 1, and
	/// ToWindowPathComplete runs on arrival.
	/// </summary>
	public void CreateRingPathToWindow(UnityEngine.Vector3 ToWindow){
		iTweenPath path=gameObject.AddComponent<iTweenPath>();
		Camera cam=WindowsManager.GetCameraThatContainsObject(gameObject);
		float ZposFlashRing=cam.transform.position.z+cam.farClipPlane*0.5f;
		// The clip fades in and the inventory icon fades out with the same one-second delay as the
		// flight.
		EnableFlashRing();
		FlashRing.transform.position=new UnityEngine.Vector3(gameObject.transform.position.x,
			gameObject.transform.position.y,
			ZposFlashRing);
		FlashRing.transform.localScale=new UnityEngine.Vector3(0.175f,0.175f,1);
		UnityEngine.Vector3 startPath=new UnityEngine.Vector3(transform.position.x,
		                                                transform.position.y,
		                                                ZposFlashRing);
		UnityEngine.Vector3 endPath=new UnityEngine.Vector3(ToWindow.x,
		                                              ToWindow.y,
		                                              ZposFlashRing);
        PathCreator.CreatePath(ref path,"RingToWindow", startPath, endPath, 3);
		UnityEngine.iTween.MoveTo(FlashRing.gameObject,
				iTween.Hash (
				 "path",iTweenPath.GetPath (path.pathName),
				 "time", 1,
				 "easetype", iTween.EaseType.linear,
				 "oncomplete","ToWindowPathComplete",
                 "delay",1f,
				 "oncompletetarget",gameObject));
		UnityEngine.iTween.ScaleTo(FlashRing.gameObject,
                                           iTween.Hash("scale",
			new UnityEngine.Vector3(1f,1f,1f),
						"time",
							1,
						"easetype",
							iTween.EaseType.linear,
						"delay",
							1f));
	}
	/// <summary>
	/// On arrival the next pending stone starts playing.
	/// </summary>
	public void ToWindowPathComplete(){
		InventoryPanel.Instance.HideDesk (false);
		StoneProcess();
	}
	/// <summary>
	/// FlashRing is obtained before MakeRing(false) so MakeRing can set its label to the current
	/// progress. The collider is off during the flight, and the hide handler becomes
	/// PathAmpulaHideWindow.
	/// </summary>
	public void CreateRingPathToAmpulaWindow(UnityEngine.Vector3 ToWindow){
		FlashRing=GetAFlashRing();
		MakeRing(false);
		FlashRing.GetComponent<BoxCollider>().enabled = false;
		CreateRingPathToWindow(ToWindow);
        DelegateHideFunction = PathAmpulaHideWindow;
		InventoryPanel.Instance.HideDesk (false);
		FlashRing.SendMessage("OnShowWindow",SendMessageOptions.DontRequireReceiver);
	}
	void RemoveRingWindow(){
		FlashRing.GetComponent<BoxCollider>().enabled = false;
	}
	/// <summary>
	/// Reverse flight at the clip's current depth, scaling back to 0.175. It restores
	/// StandardHideWindow as the hide handler and calls EndOfPathToInventory on arrival.
	/// </summary>
	public void CreateRingPathToInventory(UnityEngine.Vector3 FromWindow){
		iTweenPath path=gameObject.AddComponent<iTweenPath>();
		float ZposFlashRing=FlashRing.transform.position.z;
		UnityEngine.Vector3 startPath=new UnityEngine.Vector3(FromWindow.x,
		                                                FromWindow.y,
		                                                ZposFlashRing);
		UnityEngine.Vector3 endPath=new UnityEngine.Vector3(transform.position.x,
		                                              transform.position.y,
		                                              ZposFlashRing);
        PathCreator.CreatePath(ref path, "RingToInventory", startPath, endPath, 3);
        UnityEngine.iTween.MoveTo(FlashRing.gameObject,
				iTween.Hash (
				 "path",iTweenPath.GetPath (path.pathName),
				 "time", 1f,
				 "easetype", iTween.EaseType.linear,
				 "oncomplete","EndOfPathToInventory",
				 "oncompletetarget",gameObject));
		UnityEngine.iTween.ScaleTo(FlashRing.gameObject,
                                           iTween.Hash("scale",
			new UnityEngine.Vector3(0.175f,0.175f,1f),
						"time",
							1f,
						"easetype",
							iTween.EaseType.linear));
        DelegateHideFunction = StandardHideWindow;
		InventoryPanel.Instance.HideDesk (false);
	}
	public void EndOfPathToInventory(){
		JournalButton.instance.Activate();
        if (TM.GetTriggerState("BloodRingStonesWasDone") != TriggerManager.TriggerState.TrueState) {
            if (TM.GetTriggerState(animationStates[animationStates.Count - 1].Key) == TriggerManager.TriggerState.TrueState) {
                TM.SetTriggerTrue("BloodRingStonesWasDone");
            }
        }
        EnableInventoryRing();
		// Returns the current clip if there is one, otherwise a new hidden copy.
		FlashRing=GetAFlashRing();
		FlashRing.SendMessage("HideWindow",SendMessageOptions.DontRequireReceiver);
	}
	/// <summary>
	/// AHint mouse events are disconnected before reconnecting so the handler is not added twice.
	/// Then the clip fades out while the icon fades in, and the icon tween's callback destroys the
	/// clip.
	/// </summary>
	public void EnableInventoryRing(){
        AHint.instance.DisconnectMouseEvent();
        AHint.instance.ConnectMouseEvent();
		UnityEngine.iTween.ColorTo(FlashRing.gameObject,
				iTween.Hash ("a", 0,"time", 1,"includechildren",false));
		UnityEngine.iTween.ColorTo(gameObject,
				iTween.Hash ("a", 1,
								"time", 1,
								"includechildren",false,
								"oncomplete","CompleteOfEnableInventoryRing"));
		gameObject.GetComponentInChildren<ParticleSystem>().Play();
	}
	void CompleteOfEnableInventoryRing(){
		if (FlashRing!=null){
			Destroy(FlashRing.gameObject);
		}
	}
	public void EnableFlashRing(){
		FlashRing.movieClip.alpha = 0;
		UnityEngine.iTween.ColorTo(FlashRing.gameObject,
				iTween.Hash ("a", 1,"time", 1,"delay",1f,"includechildren",false));
		UnityEngine.iTween.ColorTo(gameObject,
		                           iTween.Hash ("a", 0,"time", 1,"includechildren",false,"delay",1f));
		gameObject.GetComponentInChildren<ParticleSystem>().Play();
	}
	/// <summary>
	/// Starting at the first stone whose trigger reads FalseState, sets that stone and the next
	/// count-1 stones false. Example: count 2 with stones 0 and 1 true sets stones 2 and 3 false.
	/// If no stone reads FalseState, nothing changes.
	/// </summary>
	public void StonePreProcess(int count){
        for (int i = 0; i < animationStates.Count; ++i) {
            KeyValuePair<string, string> kvp = animationStates[i];
            if (TM.GetTriggerState(kvp.Key) == TriggerManager.TriggerState.FalseState) {
                for (int j = i; j < i + count; ++j) {
                    TM.SetTriggerFalse(animationStates[j].Key);
                }
                break;
            }
        }
    }
    /// <summary>
    /// Finds the first stone in FalseState, sets it true, records the label that marks the end of
    /// its animation, plays it, and switches the inventory sprite to that stone. Example: stones
    /// 0-2 true and 3 false sets BloodRing_3, plays "Start_3" and waits for "Start_4". Every true
    /// stone passed on the way re-enables the clip's collider, so once all stones are true the ring
    /// is clickable again. No sound plays for stone 0.
    /// </summary>
    public void StoneProcess() {
        for (int i = 0; i < animationStates.Count; ++i) {
            KeyValuePair<string, string> kvp = animationStates[i];
            if (TM.GetTriggerState(kvp.Key) == TriggerManager.TriggerState.FalseState) {
                TM.SetTriggerTrue(kvp.Key);
                if (i < animationStates.Count - 1) {
                    nextLabel = animationStates[i + 1].Value;
                } else {
                    nextLabel = "End";
                }
				FlashRing.GetComponent<BoxCollider>().enabled = false;
		        FlashRing.movieClip.gotoAndPlay(kvp.Value);
				if (i>0){
                	GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Sounds", "RingFlashStone");
				}
				tk2dSprite ring=gameObject.GetComponent<tk2dSprite>();
				ring.SwitchCollectionAndSprite(ring.Collection,
                       ring.GetSpriteIdByName(kvp.Key));
                isRunBloodRing = true;
                break;
            }else{
				//! Enable Ring if we found all the stones 
				GetAFlashRing().GetComponent<BoxCollider>().enabled = true;
			}            
        }        
	}
	/// <summary>
	/// Both cheats mark the ring found and set bloodring_0. "RingFull" also sets five more ring
	/// triggers and the ampula triggers, and MakeRing(true) then redraws from the resulting state.
	/// </summary>
	public void CheatSolvedGame(string cheat){
		EnableRingOnInventoryPanel();
		instance.StoneProcess();
		TM.SetTriggerTrue("BloodRing_Found");
		TM.SetTriggerTrue("bloodring_0");
        if (cheat == "RingFull") {
			TM.SetTriggerTrue("bloodring_1");
			TM.SetTriggerTrue("bloodring_2");
			TM.SetTriggerTrue("bloodring_3");
			TM.SetTriggerTrue("bloodring_4");
			TM.SetTriggerTrue("bloodring_5");
            TM.SetTriggerTrue("Bridge_AmpulaPicked");
            TM.SetTriggerTrue("CenterStreet_AmpulaPicked");
            TM.SetTriggerTrue("SideStreet_AmpulaPicked");
            TM.SetTriggerTrue("Ampula_JessRoom_Completed");
            TM.SetTriggerTrue("Ampula_2_Completed");
        }
		MakeRing(true);

		
	}

	/// <summary>
	/// Fades only the inventory sprite in over 0.25 seconds; children keep their alpha.
	/// </summary>
	public void EnableRingOnInventoryPanel(){
		tk2dSprite ring=gameObject.GetComponent<tk2dSprite>();
		UnityEngine.iTween.ColorTo(ring.gameObject,
				iTween.Hash ("a", 1,
								"time", 0.25,
								"includechildren",false));
	}
	public void DisableRingOnInventoryPanel(){
		tk2dSprite ring=gameObject.GetComponent<tk2dSprite>();
		UnityEngine.iTween.ColorTo(ring.gameObject,
				iTween.Hash ("a", 0,
								"time", 0.25,
								"includechildren",false));
	}
	/// <summary>
	/// Cheat names this component handles; CheatSolvedGame tells them apart by the same strings.
	/// </summary>
	public string[] GetNames() {
		string[] st={"RingFull","Ring"};
		return st;			
	}

	/// <summary>
	/// Reuses an object named BloodRingWindow, or else loads one from BloodRingWindowPath.
	/// "(Clone)" is stripped so later lookups by that name find it. The label handler is removed
	/// before it is added, so it is never attached twice.
	/// </summary>
	void ShowRingWindow() {
        GameObject prefab = GameObject.Find("BloodRingWindow");
        if (prefab == null) {
            prefab = (GameObject)Instantiate(Resources.Load(BloodRingWindowPath, typeof(GameObject)));
        }
		if (prefab!=null){
            prefab.name = prefab.name.Replace("(Clone)", string.Empty);
			Window prefabWindow=prefab.GetComponent<Window>();
			if (prefabWindow){
				GlobalsBridge.Instance.WindowsManager.ShowWindowDelayed(prefabWindow,gameObject);
				BloodRingWnd=prefabWindow;
				FlashRing=prefabWindow.transform.GetComponentInChildren<MovieClipBehaviour>();
                FlashRing.listenToLabels = true;
                FlashRing.OnCurrentLabelChanged -= OnCurrentLabelChanged;
                FlashRing.OnCurrentLabelChanged += OnCurrentLabelChanged;
			}
		}
	}
	/// <summary>
	/// Takes the clip out of a window instance, unparents it so it survives the window object being
	/// destroyed, enlarges its collider to 1000 by 1000, and leaves it invisible. Returns null only
	/// if the prefab fails to load.
	/// </summary>
	MovieClipBehaviour GetAFlashRing(){
		if (FlashRing!=null){
			return FlashRing;
		}
        GameObject prefab = GameObject.Find("BloodRingWindow");
        if (prefab == null) {
            prefab = (GameObject)Instantiate(Resources.Load(BloodRingWindowPath, typeof(GameObject)));
        }
		if (prefab!=null){
			MovieClipBehaviour newFlashRing=prefab.transform.GetComponentInChildren<MovieClipBehaviour>();
			newFlashRing.GetComponent<BoxCollider>().size = new Vector3(1000,1000,1);
			newFlashRing.transform.parent=null;
			newFlashRing.movieClip.alpha = 0;
			Destroy(prefab);
            newFlashRing.listenToLabels = true;
            newFlashRing.OnCurrentLabelChanged -= OnCurrentLabelChanged;
            newFlashRing.OnCurrentLabelChanged += OnCurrentLabelChanged;
			return newFlashRing;
		}
		return null;
	}
    /// <summary>
    /// Label at which the stone animation now playing counts as finished.
    /// </summary>
    string nextLabel = string.Empty;
    /// <summary>
    /// When the playing clip reaches nextLabel, it stops there and the next pending stone starts.
    /// The chain ends when StoneProcess finds no stone in FalseState.
    /// </summary>
    void OnCurrentLabelChanged(string prev, string curr) {
        if (isRunBloodRing && nextLabel == curr) {
            isRunBloodRing = false;
            FlashRing.movieClip.gotoAndStop(nextLabel);
            StoneProcess();
        }
    }
}
