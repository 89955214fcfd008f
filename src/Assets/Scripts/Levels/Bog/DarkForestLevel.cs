/*
 * Runs one step of a four-step forest maze. On the entry step it creates a random route of
 * directions and a mask of active spider nests, and saves both. Each direction handler checks the
 * chosen direction against the saved route and loads the next step, the start, the bog or the
 * outdoors. When the flashlight is on, Update waits until its collider comes close to the crow on
 * screen, and the crow then flies along the path named after the correct direction. The spotlight
 * angle follows the camera's field of view, and location hints reach the touch cursor one frame
 * late.
 */
using UnityEngine;

/**
 * Bog entering. Dark forest
 */
public class DarkForestLevel : MonoBehaviour
{
	/// <summary>
	/// Sets both the route length and the lowest nest bit Awake may draw, so nest bits 0 to 3 are
	/// never set by the generation below.
	/// </summary>
	private const int levelCount = 4;
	/// <summary>
	/// Awake picks exactly this many distinct nests from bits levelCount to TotalNestCount - 1,
	/// which is bits 4 to 15.
	/// </summary>
	private const int ActiveNestCount = 5;
	private const int TotalNestCount = 16;
	
	/// <summary>
	/// Index of this step in the route; step 0 builds the route, can lead back outdoors, and
	/// ignores wrong turns.
	/// </summary>
	public int levelIndex;
	public ObjectPassType forwardControl;
	
	/// <summary>
	/// Holds one Direct value, cast to int, per step, and is shared with the player's save.
	/// </summary>
	int[] rightWay;
	private GameObject crow;
	private GameObject flashlight;
	private GameObject flashlightCollider;
	private GameObject flashLightControl;
	private Light flashlightLight;
	public FlashLightInventoryTouchCursor FLIT;
	
	/// <summary>
	/// Values are stored as ints in rightWay; Backward is 0, which Awake reads as a route not yet
	/// built.
	/// </summary>
	private enum Direct
	{
		Backward,
		Forward,
		Right,
		Left
	}
	
	private bool isCrowLighted = false;
	private Vector2 crowScreenPos;
	
	private Camera mCamera;
	private float currCameraFOV;
	private float prevCameraFOV;
	private float FOV2LightAngle;
	
	/**
	 * Initial process
	 */
	void Awake()
	{
		LocationHint.onObjectHinted += ProcessHint;
		
		rightWay = GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.DarkForestRightWay;
		if (levelIndex == 0) {
			// A built route always starts with 1, so a null array or a 0 at index 0 means it must
			// be generated.
			if ((rightWay == null) || (rightWay[0] == 0)) {
				rightWay = new int[levelCount];
				
				// первое направления - всегда 1
				rightWay[0] = 1;
				
				// каждое следующее - случайно
				for (int i = 1; i < levelCount; i++) {
					// Integer Random.Range leaves out its maximum, so each later step gets 1 to 3
					// (Forward, Right or Left) and never Backward.
					rightWay[i] = Random.Range(1, levelCount);
				}
				
				int bits = 0;
				
				bool[] isBiasedForIterativeNest = new bool[TotalNestCount];
				// i only advances when a new bit is drawn, so repeats are redrawn; for example,
				// draws of 7, 7 and 12 set bits 7 and 12 with i at 2.
				for (int i = 0; i < ActiveNestCount;) {
					int k = Random.Range(levelCount, TotalNestCount);
					if (!isBiasedForIterativeNest[k]) {
						isBiasedForIterativeNest[k] = true;
						// Each chosen nest k sets bit k of the saved mask that SpiderNest reads;
						// bit 12, for example, adds 4096.
						bits |= (1 << k);
						i++;
					}
				}
				GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.DarkForestRightWay = rightWay;
				GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.DarkForestNestsData = bits;
				
				// set has passed
				GlobalsBridge.Instance.TriggerManager.SetTrigger("DarkForest_Passed", true);
			}
			
			if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("DarkForest_Completed") == TriggerManager.TriggerState.TrueState) {
				// Once the maze is complete, the entry step's forward exit goes straight to the
				// bog.
				forwardControl.Destination = "Bog";
			}
		}
		
		crow = GameObject.Find ("Crow");
		flashlight = GameObject.Find("Flashlight");
		flashlightCollider = GameObject.Find ("Flashlight/Collider");
		flashLightControl = GameObject.Find ("FlashLightActivationControl");
		flashlightLight = flashlight.light;
		// Found once here, so the crow's screen position is the one at load time.
		crowScreenPos = (Vector2)Camera.main.WorldToScreenPoint(crow.transform.position);
		
		// When the flashlight is already on, its activation control is hidden; otherwise the
		// flashlight itself starts hidden until EnableFlashlight.
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("DarkForest_FlashLightIsActive") == TriggerManager.TriggerState.TrueState) {
			if (flashLightControl != null) {
				flashLightControl.SetActive(false);
			}
		} else {
			flashlight.SetActive(false);
		}
		
		// Integer Random.Range(0, 1) always returns 0, so the rain plays on every load.
		if (Random.Range(0, 1) == 0) {
			GameObject.Find("Rain").GetComponent<ParticleSystem>().Play();
		}
		
		mCamera = Camera.main;
		prevCameraFOV = currCameraFOV = mCamera.fieldOfView;
		// Stores the spot angle per degree of field of view; for example, a 30-degree spot at 60
		// degrees FOV gives 0.5, so zooming to 40 degrees gives a 20-degree spot.
		FOV2LightAngle = flashlightLight.spotAngle / currCameraFOV;
	}
	
	void Start()
	{
		// Delays the opening line by one second.
		Invoke("ShowStartupDialog", 1f);
		
		// gloomy only if flashlight is not active
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("DarkForest_FlashLightIsActive") != TriggerManager.TriggerState.TrueState) {
			// Without the flashlight the zoom is stopped, and OnLevelEnding runs it again when the
			// level ends.
			CameraZoomer.StopZoom(flashlight);
			LevelsManager.OnLevelEnding += OnLevelEnding;
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		// wait for collision
		if (!(isCrowLighted || !flashlight.activeSelf)) {
			// Runs only while the crow is not yet lit and the flashlight is active, and setting
			// isCrowLighted makes OnCrowEnter fire once per load.
			Vector2 flashlightColliderScreenPos = (Vector2)Camera.main.WorldToScreenPoint(flashlightCollider.transform.position);
			if ((flashlightColliderScreenPos - crowScreenPos).magnitude < 150) {
				isCrowLighted = true;
				OnCrowEnter(null);
			}
		}
		
		currCameraFOV = mCamera.fieldOfView;
		// The spot angle is recomputed only when the field of view has changed since the last
		// frame.
		if (currCameraFOV != prevCameraFOV) {
			flashlightLight.spotAngle = FOV2LightAngle * currCameraFOV;
			prevCameraFOV = currCameraFOV;
		}
	}
	
	void OnDestroy()
	{
		// The hint event is static, so unsubscribing keeps it from calling into a destroyed level.
		LocationHint.onObjectHinted -= ProcessHint;
	}

	void ShowStartupDialog()
	{
		// On step 0 without the flashlight the player hears that it is too dark; with the
		// flashlight, a repeat visit gets another line, and a first visit only records WasHere.
		if (levelIndex == 0) {
			if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("DarkForest_FlashLightIsActive") != TriggerManager.TriggerState.TrueState) {
				QuickReplicaController.ShowQuickReplica("DarkForest_SoDark");
			} else 
			if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("DarkForest_WasHere") == TriggerManager.TriggerState.TrueState) {
				QuickReplicaController.ShowQuickReplica("DarkForest_AlreadyWasHere");
			} else {
				GlobalsBridge.Instance.TriggerManager.SetTrigger("DarkForest_WasHere", true);
			}
		} else if (levelIndex == 1) {
			QuickReplicaController.ShowQuickReplica("DarkForest_Crow_Replica");
		}
	}
	
	#region Direction
	void GoToBackward()
	{
		GoToNext(Direct.Backward);
	}

	void GoToForward()
	{
		GoToNext(Direct.Forward);
	}
	
	void GoToRight()
	{
		GoToNext(Direct.Right);
	}
	
	void GoToLeft()
	{
		GoToNext(Direct.Left);
	}

	/**
	 * Run next level
	 */
	void GoToNext(Direct direct)
	{
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Sounds", "Walk");
		
		// ------------------------
		if (rightWay[levelIndex] == (int)direct) {
			// The maze is finished on the last step, or on step 0 once every nest bit has been
			// cleared.
			if ((levelIndex == (levelCount - 1)) ||
				((levelIndex == 0) && (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.DarkForestNestsData == 0))) {
				GlobalsBridge.Instance.TriggerManager.SetTriggerTrue("DarkForest_Completed");
				
				GlobalsBridge.Instance.LevelsManager.GoByWay("DarkForest_To_Bog");
				ResetDarkForestState(direct);
			} else {
				// спавн следущего (правильного) уровня 
				GlobalsBridge.Instance.LevelsManager.GoByWay("Go_To_DarkForest_Next");
			}
		} else {
			// A wrong turn on later steps sends the player back to the start and records it; on
			// step 0 a wrong turn loads nothing here.
			if (levelIndex != 0) {  // выход из norm уровней (в looping)
				GlobalsBridge.Instance.LevelsManager.GoByWay("Go_To_DarkForest_Start");
				GlobalsBridge.Instance.TriggerManager.SetTrigger("DarkForestWasWrongPass", true);
			}
		}
		
		// ------------------------
		// переход "назад"
		if (direct == Direct.Backward) {
			// Backward on step 0 leaves the maze and resets its state; on later steps it returns
			// to the start.
			if (levelIndex == 0) {
				// обратно в лес
				GlobalsBridge.Instance.LevelsManager.GoByWay("DarkForest_To_OutDoors");
				ResetDarkForestState(direct);
			} else {
				GlobalsBridge.Instance.LevelsManager.GoByWay("Go_To_DarkForest_Start");
			}
			
		} else {
			// осталось двигать пейзаж
			if ((direct == Direct.Left) || (direct == Direct.Right)) {
				// Shifts each path node after the first by sideExtend * i^1.2, so a right turn
				// moves node 1 by 10, node 2 by about 23 and node 3 by about 37, while node 0
				// stays in place.
				if (levelIndex != 0) {
					const float sideExtend = 10f;
					float dir = (direct == Direct.Right) ? sideExtend : -sideExtend;
					iTweenPath pathComponent = Paralax.Instance.GetComponent<iTweenPath>();
					for (int i =1; i < pathComponent.nodeCount; i++) {
						pathComponent.nodes[i] += new Vector3(dir * Mathf.Pow(i, 1.2f), 0, 0);
					}
				}
			}
			
			// Abort timer if exists in interface
			if (PassTipInventoryInterface.Instance != null) {
				PassTipInventoryInterface.Instance.StopHintOfPassType();
			}
				
			// Clean particles
			// Parent of all InteractiveParticles which are not been moving while paralax moving - particles
			GlobalsBridge.Instance.InteractiveParticlesManager.StopSceneSystem(true);

			// Run collapse
			// Call start ending
			ObjectPassTypeBlocker [] blockers = (ObjectPassTypeBlocker []) FindObjectsOfType(typeof (ObjectPassTypeBlocker));
			foreach (ObjectPassTypeBlocker item in blockers) {
				item.OnLevelStartEnding();
			}

			// Turn of colliders
			Collider [] colliders = (Collider [])FindObjectsOfType(typeof(Collider));
			foreach(Collider item in colliders) {
				// except window's colliders
				if (((item.gameObject.transform.root != null) 
					 && (item.gameObject.transform.root.GetComponent<Window>() == null))
				    || (item.gameObject.transform.root == null)) {
					// HACK so as not to break calculation of sorting
					if (item.gameObject.transform.position.z < -10) {
						continue;
					}
					item.enabled = false;
				}
			}
			
			// Run paralax animation
			Paralax.Instance.GetComponent<iTweenEvent>().Play();
		}
	}

	void ResetDarkForestState(Direct direct)
	{
		
		// Clears WasHere so the next entry to the maze counts as a first visit.
		GlobalsBridge.Instance.TriggerManager.SetTrigger("DarkForest_WasHere", false);
		
		if ((GlobalsBridge.Instance.TriggerManager.GetTriggerState("DarkForest_FlashLightIsActive") == TriggerManager.TriggerState.TrueState) &&
			(direct == Direct.Backward)) {
			// Drop back flashlight to inventory
			ReturnFlashLightToInventory();
		}
	}
	#endregion

	#region flashlight
	void EnableFlashlight()
	{
		flashlight.SetActive(true);
		flashLightControl.SetActive(false);
	}
	
	/// <summary>
	/// Only works when the active inventory item is named FlashLight; it then shows the light, uses
	/// the item, saves the trigger and zooms. Anything else gets the too-dark line.
	/// </summary>
	void TryToActivateFlashLight()
	{
		if ((InventoryPanel.Instance.ActiveObject != null) &&
			(InventoryPanel.Instance.ActiveObject.name == "FlashLight")) {
			EnableFlashlight();
			InventoryPanel.Instance.UseCurrentObject();
			GlobalsBridge.Instance.TriggerManager.SetTrigger("DarkForest_FlashLightIsActive", true);
			
			// zoom camera
			CameraZoomer.RunZoom(flashlight);
		} else {
			QuickReplicaController.ShowQuickReplica("DarkForest_SoDark");
		}
	}
	
	void ReturnFlashLightToInventory()
	{
	}
	#endregion
	
	#region crow
	/// <summary>
	/// Does nothing unless the flashlight is active; it turns off the crow's collider so it cannot
	/// trigger again and starts flight 0.75 seconds later, after the take-off crossfade.
	/// </summary>
	public void OnCrowEnter(GameObject sender)
	{
		if (flashlight.activeSelf) {
			crow.collider.enabled = false;
			crow.animation.CrossFade("StartFly", 0.2f);
			
			Invoke("CrowFly", 0.75f);
		}
	}
	
	void CrowFly()
	{
		if (CameraZoomer.CanMakeZoomOut()) {
			CameraZoomer.instance.ZoomOut();
		}
		
		crow.animation.PlayQueued("Fly");
		// The path object is chosen by the name of the correct direction; a route entry of 3, for
		// example, selects CrowPathLeft.
		Vector3[] points = GameObject.Find("CrowPath" + ((Direct)rightWay[levelIndex]).ToString())
			.GetComponent<iTweenPath>().nodes.ToArray();
		iTween.MoveTo(crow,
		              iTween.Hash("path", points,
		            			"orienttopath", true,
		              			"speed", 150f,
		              			"easetype", iTween.EaseType.linear));
	}
	#endregion
	
	#region Hints
	protected void ProcessHint(GameObject hintedObject)
	{
		// The position is read at the end of the frame, not when the hint fires.
		StartCoroutine(WaitOneFrame(hintedObject));	
	}
	#region enumerator
	System.Collections.IEnumerator WaitOneFrame(GameObject hintedObject)
	{
		yield return new WaitForEndOfFrame();
		Vector3 screenPos = Camera.main.WorldToScreenPoint(hintedObject.transform.position);
		if (FLIT != null) {
			FLIT.MoveRayFromHint(screenPos);
		}
	}
	#endregion
	#endregion
	
	#region Light processing
	private void OnLevelEnding()
	{
		// Unsubscribes itself, so the zoom runs only once per subscription.
		LevelsManager.OnLevelEnding -= OnLevelEnding;
		CameraZoomer.RunZoom(flashlight);
	}
	#endregion
}
