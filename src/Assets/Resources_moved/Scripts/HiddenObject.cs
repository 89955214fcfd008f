/*
 * Makes a clickable hidden-object item for a Unity scene and plays its collection effect. Awake
 * adds an input component, tags the item and creates the shared particle templates if none exist.
 * Init builds a hidden companion sprite, FlyObject, and subscribes to the release event. A release
 * runs ProcessHiddenObject, which chains three iTween stages that end by moving FlyObject along a
 * generated path, with a pooled tail particle riding on it. OnPathComplete hands the particle
 * back, removes the item from the desk, starts the game check once no removable objects remain,
 * and destroys both objects.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class HiddenObject : MonoBehaviour
{
	#region public fields
	
	#region serializable fields
	
	/// <summary>
	/// Serializable so it shows in the inspector. Awake overwrites Name with the GameObject name at
	/// play time, and a true isCollect makes Init skip all setup.
	/// </summary>
	[Serializable]
    public class HiddenObjectInfo
    {
        public string Name = string.Empty;
		public string LocalName = string.Empty;
        public bool isCollect = false;
		public bool Duplicate = false;
    }
    public HiddenObjectInfo HOInfo = new HiddenObjectInfo();
    
	#endregion
	
	#endregion

	#region protected fields

	/// <summary>
	/// Added in Awake only while playing, so it stays null in edit mode, and ConnectMouseEvent and
	/// DisconnectMouseEvent depend on it.
	/// </summary>
	protected DeviceInput DevInput;
	protected tk2dSprite sprite;
    protected string PathName = string.Empty;

    /// <summary>
    /// Child copy of the item's sprite with "11" replaced by "12" in the texture name. It is
    /// invisible until a click, then flies to the desk and is destroyed in OnPathComplete.
    /// </summary>
    protected tk2dSprite FlyObject;
    /// <summary>
    /// The pool entry this item has borrowed. It is set in startIterate and handed back in
    /// OnPathComplete.
    /// </summary>
    private GameObject internalTailPartical;

    private Camera hoCamera;
    private OrthoCameraZoomer cameraZoomer;

    
	#endregion

	#region static fields

    /// <summary>
    /// Template copy loaded from Resources and shared by every instance. Pool entries are
    /// instantiated from it.
    /// </summary>
    private static GameObject HOTailPartical = null;
    /// <summary>
    /// Pool of tail particles, shared by all items: BUSY while borrowed, FREE after return. The
    /// Awake of every instance empties this map, which drops the entries but does not destroy their
    /// GameObjects.
    /// </summary>
    private static Dictionary<GameObject, bool> HOTailParticals = new Dictionary<GameObject, bool>();
    private static bool FREE = false;
    private static bool BUSY = true;

    private static GameObject HOHintPartical = null;
    /// <summary>
    /// Holds this item's two hint emitters. While it is not empty, RunHintParticalEffect does
    /// nothing, so two hints cannot overlap.
    /// </summary>
    private List<GameObject> internalHintPartical = new List<GameObject>();

    public HOONOFF hoONOFF = null;
    public GameObject interactiveAreaOn = null;
    public GameObject interactiveAreaOff = null;
    /// <summary>
    /// Set by the on/off switches. When it is not null, the hint effect is centred on it instead of
    /// on the item.
    /// </summary>
    public GameObject interactiveArea = null;
    
	#endregion
    /// <summary>
    /// Target scale multiplier for the first grow stage. Nothing in this class changes it from 1.
    /// </summary>
    private float orthoRatio = 1.0f;

    #region preparing data before Start

    #region public properties

    //You should use this property instead of HOInfo.LocalName
    public string LocalName { get { return HOInfo.LocalName; } set{HOInfo.LocalName = value;} }
    public bool Duplicate  { get { return HOInfo.Duplicate; } set{HOInfo.Duplicate = value;} }
    //End

    #endregion

    #region unity event functions

    void Awake()
    {
        //need disable for dirty tools
        if (Application.isPlaying)
        {
            // Skipped in edit mode, so sprite stays null there and Init does nothing.
            DevInput = gameObject.AddComponent<DeviceInput>();
            sprite = GetComponent<tk2dSprite>();

            if (HOTailPartical == null)
            {
                HOTailPartical = (GameObject)Instantiate(Resources.Load("Prefabs/Particles/HiddenObject/HiddenObjectTail"));
                HOTailPartical.name = "HOTailParticalTemplate";
            }

            if (HOHintPartical == null)
            {
                HOHintPartical = (GameObject)Instantiate(Resources.Load("Prefabs/Particles/HiddenObject/HiddenObjectHint"));
                HOHintPartical.name = "HOHintParticalTemplate";
            }
            HOInfo.Name = name;
            tag = "HOObject";
        }
        // Runs in edit mode too, and it requires a tk2dSpritePositioner with a RepresentCamera on
        // this object.
        hoCamera = gameObject.GetComponent<tk2dSpritePositioner>().RepresentCamera;
        cameraZoomer = hoCamera.GetComponent<OrthoCameraZoomer>();

        HOTailParticals.Clear();
    }

    public void Init()
    {
        if (sprite != null)
        {
            //if is not collect
            if (!HOInfo.isCollect)
            {
                ConnectMouseEvent();
                FlyObject = new GameObject().AddComponent<tk2dSprite>();
                FlyObject.transform.parent = gameObject.transform;
                FlyObject.transform.localPosition = Vector3.zero;
                // The copy uses the same collection as the item, but the texture name has "11"
                // replaced by "12".
                FlyObject.SwitchCollectionAndSprite(sprite.Collection,sprite.GetSpriteTextureName().Replace("11","12"));
                FlyObject.viewCamera = sprite.viewCamera;
                // Alpha starts at 0 so that firstIterate can fade it in to white.
                FlyObject.color = new Color(1f, 1f, 1f, 0f);
                FlyObject.MakePixelPerfect();
                FlyObject.renderer.enabled = false;
            }
        }
    }

    /// <summary>
    /// Returns the first FREE entry, re-enabling its renderer, or instantiates a new one at this
    /// item's position. The result is always marked BUSY. A reused entry keeps its old position
    /// until startIterate parents it and zeroes it.
    /// </summary>
    private GameObject ExtractTailPartical()
    {
        if (HOTailParticals.Count == 0)
        {
            GameObject newTailPartical = (GameObject)Instantiate(HOTailPartical, gameObject.transform.position, Quaternion.identity);
            HOTailParticals.Add(newTailPartical, BUSY);
            return newTailPartical;
        }
        GameObject go = null;

        foreach (var item in HOTailParticals)
        {
            if (item.Value == FREE)
            {
                go = item.Key;
                break;
            }
        }

        if (go != null)
        {
            HOTailParticals[go] = BUSY;
            go.renderer.enabled = true;
            return go;
        }
        go = (GameObject)Instantiate(HOTailPartical, gameObject.transform.position, Quaternion.identity);
        HOTailParticals.Add(go, BUSY);
        return go;
        
    }

    /// <summary>
    /// Entries that are not in the map are ignored. Unparenting matters because the particle rides
    /// under FlyObject, which OnPathComplete destroys right after.
    /// </summary>
    private void ReturnTailPartical(GameObject go)
    {
        if (HOTailParticals.ContainsKey(go))
        {
            HOTailParticals[go] = FREE;
            //cause using other partical template
            go.transform.parent = null;
            go.renderer.enabled = false;
        }
    }

    /// <summary>
    /// Gives the item a click area of at least 80×80 pixels, converted to world units at depth 1 by
    /// the zoom camera. For example, if 80 px comes to 0.8 units and the renderer is 0.5 wide, the
    /// box width becomes 0.8 while its height stays the same. Items tagged as background lose their
    /// colliders instead.
    /// </summary>
    public void EnableMeshCollider()
    {
        Vector2 sizeInPixels = new Vector2(80.0f, 80.0f);
        Camera cam = CameraZoomer.instance.camera;
        sizeInPixels = CMHelper.returnSizeInUnitsFromPixelsInDepth(cam, sizeInPixels.x, sizeInPixels.y, 1.0f);

        bool needToBeBiggerX = gameObject.renderer.bounds.size.x < sizeInPixels.x;
        bool needToBeBiggerY = gameObject.renderer.bounds.size.y < sizeInPixels.y;

        BoxCollider boxCollider = GetComponent<BoxCollider>();
        if (boxCollider != null)
        {
            if (tag == "HOBackgroundObject")
            {
                boxCollider.enabled = false;
                Destroy(boxCollider);
            }
            else
            {
                if (needToBeBiggerX)
                {
                    boxCollider.size = new Vector3(sizeInPixels.x, boxCollider.size.y, boxCollider.size.z);
                }
                if (needToBeBiggerY)
                {
                    boxCollider.size = new Vector3(boxCollider.size.x, sizeInPixels.y, boxCollider.size.z);
                }
            }
        }

        MeshCollider meshCollider = GetComponent<MeshCollider>();
        if (meshCollider != null)
        {
            if (tag == "HOBackgroundObject")
            {
                meshCollider.enabled = false;
                Destroy(meshCollider);
                meshCollider = null;
            }
            else
            {
                if (meshCollider.enabled)
                {
                    meshCollider.enabled = true;
                }
            }
        }

        // A mesh collider that is too small on either axis is swapped for a box of the mesh's
        // bounds, enlarged on the short axes, and it keeps the old enabled state.
        if (meshCollider != null)
        {

            if (needToBeBiggerX || needToBeBiggerY)
            {
                bool enabling = meshCollider.enabled;
                // In Unity a disabled collider reports empty bounds, so it is enabled before its
                // size is read.
                meshCollider.enabled = true;
                Vector3 tempColliderSize = meshCollider.bounds.size;
                Destroy(meshCollider); //need to renew mesh
                meshCollider = null;
                boxCollider = gameObject.AddComponent<BoxCollider>();
                boxCollider.size = tempColliderSize;
                if (needToBeBiggerX)
                {
                    boxCollider.size = new Vector3(sizeInPixels.x, boxCollider.size.y, tempColliderSize.z);
                }
                if (needToBeBiggerY)
                {
                    boxCollider.size = new Vector3(boxCollider.size.x, sizeInPixels.y, tempColliderSize.z);
                }
                boxCollider.enabled = enabling;
            }
        }
    }
    #endregion
    #region mouse event and state
    /// <summary>
    /// Each call adds another subscription, and the handler unsubscribes on its first run.
    /// </summary>
    public void ConnectMouseEvent()
    {
        DevInput.OnUp += OnUp;
    }

    public void DisconnectMouseEvent()
    {
        DevInput.OnUp -= OnUp;
    }
    #endregion

    #endregion

    /// <summary>
    /// Any non-null transform starts the game check.
    /// </summary>
    void CheckParentGame(Transform transf)
    {
        if (transf != null)
        {
            HiddenObjectGame.instance.CheckGame();
        }
    }

    /// <summary>
    /// Called by name from the final iTween stage. The particle is returned first so that
    /// destroying FlyObject does not take it along.
    /// </summary>
    void OnPathComplete()
    {
        ReturnTailPartical(internalTailPartical);
        #region rebuild
        //need to rebuild sheet because other HOObject have different TextCrossLine
        DeskObject.Instance.RebuildSheetFromHOTextCrossLine();
        #endregion
        DeskObject.Instance.RemoveFromDesk(this);
        internalTailPartical.transform.parent = null;
        // Only the last removable item starts the game check.
        if (DeskObject.Instance.RemovableObjects.Count == 0)
        {
            CheckParentGame(gameObject.transform);
        }
        Destroy(gameObject);
        Destroy(FlyObject.gameObject);
    }

    void OnUp(GameObject sender)
    {
        ProcessHiddenObject();
    }

    /// <summary>
    /// Unsubscribes first, so further clicks cannot restart the effect. The start scale follows the
    /// zoom: CurrentZoom 2 with minZoom 1 gives a ratio of 2 and a scale of 0.5×2 = 1.0. The
    /// position is mapped from the zoom camera onto the pre-cutting camera's plane, 2 units ahead
    /// of it.
    /// </summary>
    public void ProcessHiddenObject()
    {
        DisconnectMouseEvent();
        var cameraRatio = (cameraZoomer.CurrentZoom / cameraZoomer.minZoom);

        float paperBoardZPos = DeskObject.Instance.HOPreCuttingCamera.transform.position.z+2.0f;

        var screenPos = WindowsManager.ConvertPosition(gameObject.transform.position, CameraZoomer.instance.camera, DeskObject.Instance.HOPreCuttingCamera, paperBoardZPos);
        var targettrans = FlyObject.transform;
        targettrans.position = new Vector3(screenPos.x, screenPos.y, paperBoardZPos);
        targettrans.localScale = new Vector3(0.5f * cameraRatio, 0.5f * cameraRatio, 1.0f);
        FlyObject.transform.parent = null;
        FlyObject.renderer.enabled = true;
        GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Sounds", "ItemFound");

        // The path is built from FlyObject's position here and stored in PathName. That happens
        // before thirdIterate reads it, one second later.
        firstIterate();
		startIterate(paperBoardZPos);
        DeskObject.Instance.preRemoveFromDesk(this);
        HOAntiClick.instance.UnSetAnticlick();
    }

	void startIterate(float zPosition){

        CreateTweenPath(FlyObject.gameObject ,zPosition);
        //here particles
        internalTailPartical = ExtractTailPartical();
        var ps = internalTailPartical.GetComponent<ParticleSystem>();
        ps.Play();

        var trans = internalTailPartical.transform;
        trans.parent = FlyObject.gameObject.transform;
        trans.localPosition = Vector3.zero;

	}
	
	/// <summary>
	/// iTween calls the oncomplete methods by name on this GameObject, so renaming secondIterate,
	/// thirdIterate or OnPathComplete breaks the chain. The original item fades to transparent
	/// during the grow.
	/// </summary>
	void firstIterate(){
        iTween.ScaleTo(FlyObject.gameObject, iTween.Hash(
                "scale",new Vector3(1.0f * orthoRatio,1.0f * orthoRatio,1),
                "time",0.5f,
                "easetype", iTween.EaseType.linear,
                "oncomplete","secondIterate",
                "oncompletetarget",gameObject
             ));
		iTween.ColorTo(FlyObject.gameObject,Color.white,0.5f);
        iTween.ColorTo(gameObject,new Color(1f,1f,1f,0f),0.5f);
	}
	/// <summary>
	/// Shrinks all three axes, z included, to 0.5 over half a second.
	/// </summary>
	void secondIterate(){
		iTween.ScaleTo(FlyObject.gameObject, iTween.Hash(
                "scale",new Vector3(0.5f,0.5f,0.5f),
                "time",0.5f,
                "easetype", iTween.EaseType.linear,
                "oncomplete","thirdIterate",
                "oncompletetarget",gameObject
             ));
	}
	void thirdIterate(){
		// Fades FlyObject and its children, the tail particle among them, while it travels the
		// one-second path.
		iTween.ColorTo(FlyObject.gameObject,iTween.Hash("a",0,"time",1,"includechildren",true));
        iTween.MoveTo(FlyObject.gameObject, iTween.Hash(
                "path",iTweenPath.GetPath(PathName),
                "time",1.0f,
                "easetype", iTween.EaseType.linear,
                "oncomplete","OnPathComplete",
                "oncompletetarget",gameObject
             ));
	}
	void OnExit(){
    }

    public string GetRightName()
    {
        return LocalizationStringMounter.GetRightName(HOInfo.LocalName);
    }

    #region path

    /// <summary>
    /// Builds a path named after this item, from FlyObject's position to the indicator's x and the
    /// desk's y at the given depth. The name is kept for thirdIterate.
    /// </summary>
    void CreateTweenPath(GameObject go, float zPosition)
    {
        iTweenPath tweenpath = go.AddComponent<iTweenPath>();
        PathCreator.CreatePath(ref tweenpath
            , name
            , new Vector3(go.transform.position.x, go.transform.position.y, zPosition)
            , new Vector3(DeskObjectSheetIndicator.instance.transform.position.x, DeskObject.Instance.transform.position.y, zPosition), 4);
        PathName = tweenpath.pathName;
    }
    #endregion

    /// <summary>
    /// Fades only this object over 0.5 s, and hints then target the off area.
    /// </summary>
    public void SetOffFromHOONOFF()
    {
        iTween.ColorTo(gameObject, iTween.Hash("a", 0, "time", 0.5f, "includechildren", false));
        interactiveArea = interactiveAreaOff;
    }

    /// <summary>
    /// Fades this object back in over 0.5 s, and hints then target the on area.
    /// </summary>
    public void SetOnFromHOONOFF()
    {
        iTween.ColorTo(gameObject, iTween.Hash("a", 1, "time", 0.5f, "includechildren", false));
        interactiveArea = interactiveAreaOn;
    }

    /// <summary>
    /// Places two emitters at opposite ends of a pivot 5 units toward the camera and turns the
    /// pivot 180° over 1.5 s. The radius is half the sprite's diagonal ×1.2: a 40×30 sprite gives
    /// sqrt((1600+900)/4) = 25, then 30. Emission is scaled by 25/30 ≈ 0.83, capped at 1 for small
    /// sprites.
    /// </summary>
    public void RunHintParticalEffect()
    {
        HiddenObjectGame.instance.SetProcessHint();

        if (internalHintPartical.Count == 0)
        {
            GameObject objectEmpty = new GameObject();
            Vector2 size = sprite.GetComponent<MeshRenderer>().bounds.size;
            float diameter = Mathf.Sqrt((size.x * size.x + size.y * size.y) / 4.0f) * 1.2f;
            float ejectionRatio = 25.0f / diameter;
            if (ejectionRatio > 1.0f)
            {
                ejectionRatio = 1.0f;
            }

            objectEmpty.transform.parent = transform;
            if (interactiveArea != null)
            {
                objectEmpty.transform.position = interactiveArea.transform.position;
                objectEmpty.transform.Translate(new Vector3(0, 0, -5));
            }
            else
            {
                objectEmpty.transform.position = transform.position;
                objectEmpty.transform.Translate(new Vector3(0, 0, -5));
            }
            float lifeDuration = 1.5f;

            Vector3 currentPosition;
            currentPosition = objectEmpty.transform.position + new Vector3(diameter, 0, 0);

            Quaternion rotState = Quaternion.Euler(new Vector3(0, 0, 0));
            objectEmpty.transform.localRotation = rotState;

            GameObject particle1 = null;
            particle1 = (GameObject)Instantiate(HOHintPartical, currentPosition, Quaternion.identity);
            ParticleSystem ps1 = particle1.GetComponent<ParticleSystem>();
            float emissionRate1 = ps1.emissionRate;
            particle1.transform.parent = objectEmpty.transform;
            ps1.emissionRate = emissionRate1 * ejectionRatio;
            ps1.Play();
            ps1.startLifetime = lifeDuration;
            GameObject particle2 = null;

            currentPosition = objectEmpty.transform.position - new Vector3(diameter, 0, 0);

            particle2 = (GameObject)Instantiate(HOHintPartical, currentPosition, Quaternion.identity);
            ParticleSystem ps2 = particle2.GetComponent<ParticleSystem>();
            float emissionRate2 = ps2.emissionRate;
            particle2.transform.parent = objectEmpty.transform;
            ps2.emissionRate = emissionRate2 * ejectionRatio;
            ps2.Play();
            ps2.startLifetime = lifeDuration;
			iTween.RotateTo(objectEmpty, iTween.Hash("z", 180, "time", lifeDuration,"easetype", iTween.EaseType.linear));

            // Detaches every child of this item, the pivot among them, so the effect keeps its
            // world placement regardless of the item.
            objectEmpty.transform.parent.DetachChildren();

            particle1.transform.Translate(new Vector3(0, 0, -5));
            particle2.transform.Translate(new Vector3(0, 0, -5));

			internalHintPartical.Add(particle1);
			internalHintPartical.Add(particle2);

            // Set later than the 1.5 s lifetime so the particles can finish.
            Invoke("DestroyHintEffect", 2.5f);
        }
    }
    /// <summary>
    /// Destroying the pivot, the parent of both emitters, removes them all. Clearing the list
    /// allows the next hint.
    /// </summary>
    void DestroyHintEffect()
    {
        Destroy(internalHintPartical[0].transform.parent.gameObject);
        internalHintPartical.Clear();
    }

}
