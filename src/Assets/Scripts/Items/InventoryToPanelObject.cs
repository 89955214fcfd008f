/*
 * Turns a clicked scene object into an inventory item by flying it into the inventory panel. A
 * mouse-up calls Process(), which adds the item to the panel once through PreProcess, sets its
 * picked trigger and then takes one of two paths. Outside the inventory interface state it only
 * fades the object and fires its events. In that state it blocks the slider, converts the object's
 * position into the inventory camera's space and flies it along an iTween path, with an optional
 * full-sprite clone; OnPathComplete and then InstallFinished finish the install. A static list
 * tracks flying objects so other code can ask whether any are still moving.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[AddComponentMenu("Vampires/InventoryToPanelObject")]
[RequireComponent(typeof(DeviceInput))]
public class InventoryToPanelObject : MonoBehaviour
{
	/// <summary>
	/// When true, StartMoving asks the WindowsManager to remove the current pop-up window, with
	/// flyTime as its argument.
	/// </summary>
	public bool isRemoveWindow = false;

    [HideInInspector]
	public bool isProcess = false;

    // information
	public InventoryPanel.InventoryInfo info = new InventoryPanel.InventoryInfo();
	/// <summary>
	/// Passed to LevelsManager.GoByWay once the item is installed, or at once on the non-inventory
	/// path; an empty string skips the call.
	/// </summary>
	public string goByWay = string.Empty;
	/// <summary>
	/// Trigger that PreProcess sets true; OnEnable reads it so that an item already picked is
	/// deactivated instead of shown again.
	/// </summary>
	public string isPickedTrigger = string.Empty;
	public bool hideByPickedTrigger = true;
    /// <summary>
    /// When not empty, a clone showing this sprite name flies instead of this object, and this
    /// object fades out and is destroyed.
    /// </summary>
    public string fullSpriteName = string.Empty;

    // variables for visual effects
    [HideInInspector] public static GameObject InventoryTailPartical = null;
    [HideInInspector] public static GameObject InventoryBumPartical  = null;
    /// <summary>
    /// Index 0 holds the tail particle made during flight and index 1 holds the impact particle
    /// made on arrival.
    /// </summary>
    private GameObject[] internalHintPartical = new GameObject[2];

    // sound
    public string pickedSoundGroupName = string.Empty;
    public string pickedSoundName = string.Empty;
    public bool playDefaultSound = true;

    [HideInInspector]
    public DeviceInput DevInput = null;

    // delegates
    public delegate void ObjectStartMovingDelegate(InventoryToPanelObject sender);
    public event ObjectStartMovingDelegate ObjectStartMoving;
    public delegate void ObjectWasInstalledDelegate(InventoryToPanelObject sender);
    public event ObjectWasInstalledDelegate ObjectWasInstalled;

    [HideInInspector]
    public static float flyTime = 1f;
    [HideInInspector]
    public static float dissapearTime = 0.5f;

	public bool mustBePicked;

	/// <summary>
	/// Set only on the full-sprite clone, so that StartMovingFullObj can start the flight once the
	/// clone's fade-in ends.
	/// </summary>
	private Vector3 internEndPlace;
	private Camera dstCam;
	/// <summary>
	/// Guards PreProcess so the item is added to the panel and its trigger is set only once.
	/// </summary>
	private bool wasPreprocessed;

    public string Name
    {
        get
        {
            return this.info.name;
        }

        set
        {
            this.info.name = value;
        }
    }

    #region ObjectsList

    /// <summary>
    /// Holds each flying object at most once; entries for destroyed objects stay until
    /// AreObjectsInProces prunes them.
    /// </summary>
    protected static List<GameObject> ObjectsInProcess = new List<GameObject>();

    public static void AddObjectToInProcess(GameObject go)
    {
        if (!ObjectsInProcess.Contains(go))
        {
            ObjectsInProcess.Add(go);
        }
    }

    public static void RemoveObjectFromInProcess(GameObject go)
    {
        if (ObjectsInProcess.Contains(go))
        {
            ObjectsInProcess.Remove(go);
        }
    }

    /// <summary>
    /// Drops entries that Unity reports as null because their objects were destroyed, and only then
    /// counts, so that a destroyed object is never reported as still flying.
    /// </summary>
    public static bool AreObjectsInProces()
    {
        ObjectsInProcess.RemoveAll(
        delegate(GameObject obj)
        {
            return obj == null;
        }
        );

        return ObjectsInProcess.Count > 0;
    }

    #endregion

    // Use this for initialization
	void OnEnable () 
    {
        // The component is required, but it is added here when missing so that ConnectMouseEvent
        // always has an input source.
        this.DevInput = this.gameObject.GetComponent<DeviceInput>();
        if (this.DevInput == null)
        {
            this.DevInput = this.gameObject.AddComponent<DeviceInput>();
        }
		ConnectMouseEvent ();

		// The item is hidden only when a picked trigger is named, hiding by it is enabled, and the
		// trigger is already true.
		if (isPickedTrigger != string.Empty && hideByPickedTrigger && GlobalsBridge.Instance.TriggerManager.GetTriggerState (isPickedTrigger) == TriggerManager.TriggerState.TrueState)
		{
			this.gameObject.SetActive (false);
		}
		else
		{
			LoadParticles ();
			// The coroutine waits until the end of the frame before it measures renderer bounds.
			StartCoroutine (EnableMeshCollider ());
		}
	}

	public static void LoadParticles()
	{
		if (InventoryTailPartical == null) {
			InventoryTailPartical = Resources.Load ("Prefabs/Particles/Inventory/InventoryTail") as GameObject;
		}
		if (InventoryBumPartical == null) {
			InventoryBumPartical  = Resources.Load ("Prefabs/Particles/Inventory/InventoryBum")  as GameObject;
		}
	}

	public void ConnectMouseEvent()
	{
		DevInput.OnUp += OnUp;
	}

	public void DisconnectMouseEvent()
	{
		DevInput.OnUp -= OnUp;
	}

	/// <summary>
	/// Ignores clicks while a flight is running, so Process cannot start twice.
	/// </summary>
	private void OnUp(GameObject sender)
	{
		if (isProcess == false)
			Process();
	}

	public void PreProcess()
	{
		if (wasPreprocessed == true) {
			return;
		}
		
		// Registers the item data with the panel before any visuals start, so the slider can
		// compute its mount place.
		InventoryPanel.Instance.AddToPanel(info);
		
		if (isPickedTrigger != string.Empty) {
			GlobalsBridge.Instance.TriggerManager.SetTriggerTrue (isPickedTrigger);
		}
		wasPreprocessed = true;
	}

	public void ProcessWithInventoryDeskMoving()
	{
		// Passing wasPreprocessed skips a second add if PreProcess has already run; unhooking the
		// mouse stops any later clicks.
		Process(wasPreprocessed);
		DisconnectMouseEvent();
	}

	public void Process()
	{
		// In the inventory state the desk is first told ShowDesk(false) before the flight starts.
		if (GameInterfaceManager.CurrentState == GameInterfaceManager.InterfaceState.Inventory)
		{
			InventoryPanel.Instance.ShowDesk(false);
		}
		ProcessWithInventoryDeskMoving ();
	}

	public void Process(bool wasAlreadyAdded)
	{
		// Unparenting keeps the object's world transform independent of its old parent while it
		// flies and is rescaled.
		isProcess = true;
		if (transform.parent != null)
			transform.parent = null;
		
		// The collider is disabled at the end of the frame, not at once, because this call can
		// come from the collider's own input event.
		StartCoroutine(DisableCollider());

		if (wasAlreadyAdded == false)
			PreProcess();

        // чтобы показать итем без начала анимации интерфейса инвентаря (например, в гардеробной)
        if (GameInterfaceManager.CurrentState != GameInterfaceManager.InterfaceState.Inventory)
        {
            // Outside the inventory interface no flight happens: the panel is set to show the new
            // item, the object fades to alpha 0 over one second, and the install callbacks fire at
            // once.
            InventoryPanel.Instance.DeskShowState = InventoryPanel.InventoryDeskShowState.SHOW;
            InventoryPanel.Instance.newItemToShow = info.name;

            iTween.ColorTo(this.gameObject, new Color(1, 1, 1, 0), 1);

            if (ObjectWasInstalled != null)
            {
                ObjectWasInstalled(this);
                // Subscribers are cleared after the call, so each install is reported only once.
                ObjectWasInstalled = null;
            }

            if (goByWay != string.Empty)
                GlobalsBridge.Instance.LevelsManager.GoByWay (goByWay);

            return;
        }
        else
        {
            // block inventory
            InventoryPanel.Instance.Slider.IsBlocked = true;
            // disable desk button to exclude simultaneous calls of desk windows
            InventoryPanel.Instance.DisableDeskButton();

		    // calc endPlace where the object to be placed
		    Vector3 endPlace = InventoryPanel.Instance.Slider.GetPreMountPlace(info);

		    // pre-build panel to know mountposition - place where object will be placed
		    InventoryPanel.Instance.PreBuildPanel(info);

		    // calc flypath between objects bum and tail
		    float flyZ = InventoryPanel.Instance.GetInventoryItemsCamera().transform.position.z + 2;
		    // srcCam may be null if no window camera holds the object; the zoom check below tests
		    // for null, but the orthographic check does not.
		    Camera srcCam = WindowsManager.GetCameraThatContainsObject(this.gameObject);
		    Camera dstCam = InventoryPanel.Instance.GetInventoryItemsCamera();

		    GameObject flyingObject = this.gameObject;

            if(!string.IsNullOrEmpty(fullSpriteName))    // требуется полный спрайт, дупим спрайт и прячем его 
            {
                // The clone copies this component, so its picked trigger is cleared and it is
                // activated even if the source was hidden.
                flyingObject = (GameObject)Instantiate(this.gameObject);
                flyingObject.GetComponent<InventoryToPanelObject>().isPickedTrigger = string.Empty;
                flyingObject.SetActive(true);
                flyingObject.collider.enabled = false;

                for (int i = 0; i < flyingObject.transform.childCount; i++ )
                {
                    Destroy(flyingObject.transform.GetChild(i).gameObject);
                }

                // The child objects are removed first so that only the full sprite flies; it
                // starts fully transparent and fades in below.
                flyingObject.Sprite().spriteId = flyingObject.Sprite().GetSpriteIdByName(this.fullSpriteName);

                flyingObject.Sprite().color = new Color(1, 1, 1, 0);

                InventoryToPanelObject comp = flyingObject.GetComponent<InventoryToPanelObject>();
                comp.internEndPlace = endPlace;
                comp.dstCam = dstCam;
                // The event subscribers are handed to the clone, because the clone raises the
                // start and install events, not this object.
                comp.ObjectStartMoving = this.ObjectStartMoving;
                comp.ObjectWasInstalled = this.ObjectWasInstalled;

                // Removing before adding keeps exactly one subscription; the clone, not the
                // original, cleans up when the desk hides.
                InventoryPanel.Instance.OnInventoryDeskHiding -= comp.RemovingVisualEffect;

                InventoryPanel.Instance.OnInventoryDeskHiding += comp.RemovingVisualEffect;
                InventoryPanel.Instance.OnInventoryDeskWasShown -= comp.ProcessWithInventoryDeskMoving;


            }
            else
            {
                InventoryPanel.Instance.OnInventoryDeskHiding -= RemovingVisualEffect;
                InventoryPanel.Instance.OnInventoryDeskHiding += RemovingVisualEffect;
                InventoryPanel.Instance.OnInventoryDeskWasShown -= ProcessWithInventoryDeskMoving;
                // Only the non-clone path listens for level ending.
                LevelsManager.OnLevelEnding += OnLevelEnding;
            }

		    // Moves the object from the source camera's view into the inventory camera's space at
		    // depth flyZ, which is the camera's z plus 2.
		    flyingObject.transform.position = WindowsManager.ConvertPosition(flyingObject.transform.position, srcCam, dstCam, flyZ);

		    if (srcCam != null && CameraZoomer.instance != null && srcCam == CameraZoomer.instance.camera)
		    {
			    // Keeps the apparent size under a zoomed camera: with CurrentZoom 2 and minZoom 1,
			    // the scale is doubled.
			    flyingObject.transform.localScale = flyingObject.transform.localScale * CameraZoomer.instance.CurrentZoom/CameraZoomer.instance.minZoom;
		    }

		    // A sprite seen through a perspective camera is re-bound to the orthographic inventory
		    // camera and resized pixel-perfect.
		    if (!srcCam.isOrthoGraphic && flyingObject.Sprite() != null)
		    {
			    flyingObject.Sprite().viewCamera = dstCam;
			    flyingObject.Sprite().MakePixelPerfect();
		    }

		    // play the sound of picking the item
			if (!string.IsNullOrEmpty (pickedSoundGroupName) && !string.IsNullOrEmpty (pickedSoundName)) {
				GlobalsBridge.Instance.AudioManager.PlaySoundInGroup (pickedSoundGroupName, pickedSoundName);
			}

            if (flyingObject != this.gameObject)
            {
                iTween.ColorTo(this.gameObject, iTween.Hash("a", 0, "time", 0.5f, "oncompletedestroy", true));
                // The original fades out in 0.5 seconds and is destroyed, while the clone fades in
                // over the same time and then calls StartMovingFullObj.
                iTween.ColorTo(flyingObject, iTween.Hash("a", 1, "time", 0.5f, "oncomplete", "StartMovingFullObj"));
                AddObjectToInProcess(flyingObject);
            }
            else
            {
                StartMoving(endPlace, dstCam, flyingObject);
                AddObjectToInProcess(this.gameObject);
            } 
		    
		    InventoryPanel.Instance.ProcessHideDeskWithAnySecondsDelay ();
        }
	}

	IEnumerator DisableCollider()
	{
		yield return new WaitForEndOfFrame ();
		if (this.collider != null)
			this.collider.enabled = false;
	}

    void StartMovingFullObj()
    {      
        StartMoving(internEndPlace, dstCam, this.gameObject); 
    }

    /// <summary>
    /// Returns a uniform scale that maps the longer side of s2 onto the same axis of s1, with z
    /// always 1. For example, s1=(2,1) and s2=(4,2) give o=0.5, sclX=2/4=0.5 and
    /// sclY=(2*0.5)/2=0.5. For s1=(1,3) and s2=(2,6), both come out as 3/6=0.5. Equal sides take
    /// the y branch.
    /// </summary>
    public static Vector3 CalcScale(Vector3 s1, Vector3 s2)
    {
        s2.Set(Mathf.Abs(s2.x), Mathf.Abs(s2.y), Mathf.Abs(s2.z));
        float o = (s2.x < s2.y) ? s2.x / s2.y : s2.y / s2.x;
        float sclX = 1;
        float sclY = 1;

        if (s2.x > s2.y)
        {
            sclX = s1.x / s2.x;
            sclY = (s1.x * o) / s2.y;
        }
        else
        {
            sclY = s1.y / s2.y;
            sclX = (s1.y * o) / s2.x;
        }


        return new Vector3(sclX, sclY, 1);
    }

	void StartMoving(Vector3 endPlace, Camera dstCam, GameObject obj)
	{
		// process flying itself
		iTweenPath path = obj.AddComponent<iTweenPath>();
		// The end point keeps the object's current z so the path stays in one depth plane.
		Vector3 newEnd = new Vector3(endPlace.x, endPlace.y, obj.transform.position.z);
		PathCreator.CreatePath(ref path, obj.name, obj.transform.position, newEnd,
	                       		3, -InventoryPanel.Instance.InventoryPreCuttingCamera.orthographicSize * 0.25f, 
	                           InventoryPanel.Instance.InventoryPreCuttingCamera.orthographicSize * 0.8f);

        // Fallback scale for an object without a tk2d sprite; otherwise it scales to fit the
        // bounds of the panel's item sprite.
        Vector3 toScale = new Vector3(0.25f, 0.25f, 0.25f);
        tk2dBaseSprite sprite = obj.GetComponent<tk2dBaseSprite>();
        if (sprite != null)
        {
            Vector3 srcSize = InventoryFromPanelObject.GetBoundsForItemSprite(info).size;
            Vector3 myPrevSize = sprite.GetBounds().size;
            toScale = CalcScale(srcSize, myPrevSize);
        }
        
        ObjectPassType type = obj.GetComponent<ObjectPassType>();
        if (type != null)
            type.SetType(ObjectPassType.PassType.None);

        iTween.ScaleTo  (obj, iTween.Hash("scale", toScale,  "time", flyTime, "easetype", iTween.EaseType.linear));
        // Scale and move run linearly over the same flyTime, and OnPathComplete is sent to this
        // object when the move ends.
        iTween.MoveTo (obj, iTween.Hash("path", iTweenPath.GetPath(path.pathName), "time", flyTime, "easetype", iTween.EaseType.linear, "oncomplete", "OnPathComplete"));

		// When the panel has its own item sprite, that sprite flies the same path one unit nearer
		// in z. It starts sized like the flying object, grows to scale 1 and fades in, while the
		// object fades out in half the time. The sprite is destroyed when its fade ends.
		GameObject sprObj = InventoryFromPanelObject.GetItemSprite(info);
		if (sprObj != null)
		{
            Vector3 myPrevSize = sprObj.Sprite().GetBounds().size;
            Vector3 srcSize = (sprite != null) ? sprite.renderer.bounds.size : myPrevSize;
            sprObj.TransparentSprite();
            sprObj.transform.localScale = CalcScale(srcSize, myPrevSize);

            Vector3[] flypath = iTweenPath.GetPath(path.pathName);
            for (int i = 0; i < flypath.Length; i++ )
                flypath[i] = new Vector3(flypath[i].x, flypath[i].y, flypath[i].z - 1);

            sprObj.transform.position = flypath[0];
            iTween.ScaleTo(sprObj, iTween.Hash("scale", Vector3.one, "time", flyTime, "easetype", iTween.EaseType.linear));
            iTween.MoveTo(sprObj, iTween.Hash("path", flypath, "time", flyTime, "easetype", iTween.EaseType.linear, "oncomplete", "OnPathComplete"));

            iTween.ColorTo(obj, iTween.Hash("a", 0f, "time", flyTime * 0.5f, "includechildren", true));
            iTween.ColorTo(sprObj, iTween.Hash("a", 1f, "time", flyTime, "oncompletedestroy", true));
		}

		// run visual effects
        RunHintParticalTailEffect();

		// play the sound of moving the item
		if (playDefaultSound) {
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup ("Sounds", "ItemsToInventory");
		}

		if (isRemoveWindow == true)
		{
			GlobalsBridge.Instance.WindowsManager.RemoveCurrentPopUpWindow(flyTime);
		}

        // Unlike ObjectWasInstalled, this event is not cleared after it is raised.
        if (ObjectStartMoving != null)
        {
            ObjectStartMoving(this);
        }
	}

	void OnPathComplete()
    {	    
        // destroy tail partical
		Destroy (internalHintPartical[0], internalHintPartical[0].GetComponent<ParticleSystem>().startLifetime);
        // run bum partical
        RunHintParticalBumEffect();   
        InventoryPanel.Instance.ShowInventoryItem(info);

        // unblock inventory
        InventoryPanel.Instance.Slider.IsBlocked = false;
        // enable desk button 
        InventoryPanel.Instance.EnableDeskButton();

        // destroy object 
        Invoke("InstallFinished", flyTime);

        // play the sound of installing the item
		if (playDefaultSound) {
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Sounds", "ItemWasInstalled");
		}

        if (ObjectWasInstalled != null)
        {
            ObjectWasInstalled(this);
            ObjectWasInstalled = null;
        }

        RemoveObjectFromInProcess(this.gameObject);
	}



	/// <summary>
	/// Last step of a normal install: it runs GoByWay, unhooks the desk-hiding and level-ending
	/// handlers, clears isProcess and destroys the object.
	/// </summary>
	void InstallFinished()
	{
		if (goByWay != string.Empty)
			GlobalsBridge.Instance.LevelsManager.GoByWay (goByWay);

		InventoryPanel.Instance.OnInventoryDeskHiding -= RemovingVisualEffect;
		LevelsManager.OnLevelEnding -= OnLevelEnding;

        isProcess = false;
        
        RemoveObjectFromInProcess(this.gameObject);

		Destroy (this.gameObject);
	}

	/// <summary>
	/// Runs the hint partical tail effect.
	/// </summary>
	public void RunHintParticalTailEffect()
	{
		internalHintPartical[0] = (GameObject)Instantiate(InventoryTailPartical, this.transform.position, Quaternion.identity);
		internalHintPartical[0].transform.parent = this.gameObject.transform;
		// Moves the particle one unit back in local z so it is easier to see.
		internalHintPartical[0].transform.localPosition = new Vector3(0, 0, 1); // координаты чутка передвигаем, чтобы партикл был виднее
		
		ParticleSystem components = internalHintPartical[0].GetComponent<ParticleSystem>();
		components.Play();
		components.startLifetime = flyTime;
	}

    public void RunHintParticalBumEffect()
    {
        internalHintPartical[1] = (GameObject)Instantiate(InventoryBumPartical, this.transform.position, InventoryBumPartical.transform.rotation);
		internalHintPartical[1].transform.parent = this.gameObject.transform;
		
        ParticleSystem components = internalHintPartical[1].GetComponent<ParticleSystem>();
        components.Play();
		components.startLifetime = flyTime;
    }

	/// <summary>
	/// When mustBePicked is set, the item is processed without closing the current window, because
	/// isRemoveWindow is cleared first.
	/// </summary>
	void OnDelayedRemove(Window.DRCData data)
	{
		if (mustBePicked == true)
		{
			isRemoveWindow = false;
			Process();
		}
	}

	#region scaling colliders

	// collider must be > 1CM
	// we have bound the collider to be no less than 40x40 pixels (80x80 on larger screens)
	IEnumerator EnableMeshCollider()
	{
		// recalc the new scale in the next frame
		yield return new WaitForEndOfFrame();

		if (gameObject.renderer == null) {
			yield break;
		}

		// The minimum touch size is 40x40 pixels on a screen 320 pixels high and 80x80 on any
		// other height. It is converted to world units at the object's distance from the camera.
		Vector2 size = (Screen.height == 320)? new Vector2 (40, 40) : new Vector2 (80, 80);
		Camera cam = Camera.main;
		if (gameObject.Sprite() != null) {
			cam = gameObject.Sprite().viewCamera;
		}
		size = CMHelper.returnSizeInUnitsFromPixelsInDepth (cam, size.x, size.y, cam.transform.position.z - gameObject.transform.position.z);
		Vector2 boundSize = gameObject.renderer.bounds.size;
		bool forX = boundSize.x < size.x;
		bool forY = boundSize.y < size.y;
		
		// Stops when both axes already meet the minimum.
		if ( !(forX || forY) )
		{
			yield break;
		}
		
		BoxCollider bc = gameObject.GetComponent<BoxCollider> ();
		bool bcEnabled = true;
		if (bc != null) {
			// BoxCollider
			bcEnabled = bc.enabled;
			bc.enabled = true;
			if (forX) {
				bc.size = new Vector3 (size.x, bc.size.y, bc.size.z);
			}
			
			if (forY) {
				bc.size = new Vector3 (bc.size.x, size.y, bc.size.z);
			}
		} else {
			// meshcollider, changing to boxcollider
			MeshCollider mc = GetComponent<MeshCollider> ();
			if (mc != null) {
				bcEnabled = mc.enabled;
				mc.enabled = true;
				Vector3 prevSize = mc.bounds.size;
				// A mesh collider is swapped for a box collider of its world bounds, so that it
				// can be enlarged on one axis.
				Destroy (mc);
				bc = gameObject.AddComponent<BoxCollider> ();
				bc.size = prevSize;
				
				if (forX) {
					bc.size = new Vector3 (size.x, bc.size.y, prevSize.z);
				}
				
				if (forY) {
					bc.size = new Vector3 (bc.size.x, size.y, prevSize.z);
				}
			}
		}

		if (bc != null) {
			bc.enabled = bcEnabled;
			// The sizes so far are in world units; dividing by lossyScale turns them into the box
			// collider's local size. For example, with a lossyScale x of 2, a world width of 1
			// becomes a local width of 0.5.
			bc.size = 
				new Vector3 (bc.size.x / transform.lossyScale.x, 
				             bc.size.y / transform.lossyScale.y, 
				             bc.size.z / transform.lossyScale.z);
		}
	}
    #endregion

    /// <summary>
    /// Removings the visual effect.
    /// </summary>
    void RemovingVisualEffect()
    {
		InventoryPanel.Instance.OnInventoryDeskHiding -= RemovingVisualEffect;
		LevelsManager.OnLevelEnding -= OnLevelEnding;

		InventoryPanel.Instance.BuildPanel();

		if (transform != null) {
			RemoveObjectFromInProcess(this.gameObject);
			Destroy (this.gameObject);
		}
    }

    void OnDestroy()
    {
        RemoveObjectFromInProcess(this.gameObject);
    }

    /// <summary>
    /// If the level ends mid-flight, the install is completed at once: the item is shown, the
    /// inventory is unblocked, listeners are notified and the object is destroyed.
    /// </summary>
    void OnLevelEnding()
    {
		InventoryPanel.Instance.OnInventoryDeskHiding -= RemovingVisualEffect;
		LevelsManager.OnLevelEnding -= OnLevelEnding;

        if (isProcess)
		{
            InventoryPanel.Instance.ShowInventoryItem(info);
            
            // unblock inventory
            InventoryPanel.Instance.Slider.IsBlocked = false;
            // enable desk button 
            InventoryPanel.Instance.EnableDeskButton();
            
            if (ObjectWasInstalled != null)
            {
                ObjectWasInstalled(this);
                ObjectWasInstalled = null;
            }

            RemoveObjectFromInProcess(this.gameObject);
            Destroy(this.gameObject);
            isProcess = false;
        }
    }
}
