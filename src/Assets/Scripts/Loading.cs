/*
 * A lazily created loading screen that persists across scenes. It fades in, reports when it is
 * fully visible so a level can load, shows progress as a draining bottle and fades out again. Show
 * picks a camera, fires OnLoadingStartShown and starts a tween whose completion calls WasShown,
 * which raises OnLoadingWasShown with the requested level. Hide tweens out, and WasHidden raises
 * OnLoadingWasHidden and then deactivates the object.
 */
using UnityEngine;

public class Loading : MonoBehaviour
{
    public tk2dTextMesh text;
    public tk2dSprite bottle;
    public tk2dSprite blood;
    public tk2dSprite cap;
    
    protected static Loading instance = null;
    
    protected int loadingProgress;
    public float showTime = 0.5f;
    protected string orgString = string.Empty;
    
    protected Vector3 orgBloodScale = Vector3.one;
    protected float capDist;
    
    [System.NonSerialized]
    public LevelsManager.Level levelToLoad;
    
    public static Loading Instance
    {
        get
        {
            // The first access instantiates the LoadingScreen prefab from Resources and runs Init;
            // later accesses reuse that instance.
            if (instance == null)
            {
                GameObject loadingInstance = (GameObject)Instantiate(Resources.Load("Prefabs/Interface/LoadingScreen", typeof(GameObject)));
                instance = loadingInstance.GetComponent<Loading>();
                instance.Init();
            }
            return instance;
        }
    }
    
    public int LoadingProgress
    {
        get
        {
            return loadingProgress;
        }
        set
        {
            loadingProgress = value;
            // Setting the value redraws the bottle at once; the value is read as a percentage from
            // 0 to 100.
            UpdateProgress();
        }
    }
    
    private Color c2;
    
    void Awake()
    {
        // Captured before Init makes the text transparent, so that Show can pass it to the fade-in
        // tween under color1.
        c2 = text.color2;
        DontDestroyOnLoad(gameObject);
    }
    
    public void Init()
    {
        // The full blood scale and the cap's height above the blood are kept so UpdateProgress can
        // scale from them. Every part starts fully transparent, and Show fades it in.
        orgBloodScale = blood.scale;
        capDist = cap.transform.localPosition.y - blood.transform.localPosition.y;

        gameObject.Sprite().color = new Color(1, 1, 1, 0);

        bottle.color = new Color(1, 1, 1, 0);
        blood.color = new Color(1, 1, 1, 0);
        cap.color = new Color(1, 1, 1, 0);
        text.color = new Color(1, 1, 1, 0);
        text.color2 = new Color(1, 1, 1, 0);
        text.maxChars = orgString.Length + 5;
        text.Commit();
    }
    
    public event OnLoadingWasShownDelegate OnLoadingWasShown;
    public event OnLoadingStartShownDelegate OnLoadingStartShown;
    public event OnLoadingWasHiddenDelegate OnLoadingWasHidden;
    
    public void Show(LevelsManager.Level lvlToLoad)
    {
        LoadingProgress = 0;
        levelToLoad = lvlToLoad;
        // A null level draws the screen over the main camera. A real level draws it over the GUI
        // camera, whose clear flags become Depth.
        if (levelToLoad == null) {
            PlaceIntoMainCamera();
        }
        else
        {
            PlaceIntoGUICamera();
        }
        
        StartShow();

        iTween.ColorTo(gameObject, iTween.Hash("color", Color.white, "color1", c2, "time", showTime, "oncomplete", "WasShown", "ignoretimescale", true));
    }
    
    private void StartShow ()
    {
        if (OnLoadingStartShown != null) {
            OnLoadingStartShown();
        }
    }
    
    private void WasShown()
    {
        GlobalsBridge.ShowActivityView();
        if (OnLoadingWasShown != null)
        {
            OnLoadingWasShown(levelToLoad);
        }
        // The level is held only between Show and WasShown.
        levelToLoad = null;
    }
    
    public void Hide()
    {
        GlobalsBridge.HideActivityView();
        iTween.ColorTo(gameObject, iTween.Hash("color", new Color(1, 1, 1, 0), "color1", new Color(1, 1, 1, 0), "time", showTime, "oncomplete", "WasHidden", "ignoretimescale", true));
        // The bottle fades in half the time, and only the root tween's completion calls WasHidden.
        iTween.ColorTo(bottle.gameObject, iTween.Hash("color", new Color(1, 1, 1, 0), "color1", new Color(1, 1, 1, 0), "time", showTime / 2, "ignoretimescale", true));
    }
    
    private void WasHidden()
    {
        // Undoes the Depth clear flag set when the screen was placed over the GUI camera.
        GlobalsBridge.Instance.WindowsManager.guiCamera.clearFlags = CameraClearFlags.Nothing;
        if (OnLoadingWasHidden != null)
        {
            OnLoadingWasHidden();
        }
        gameObject.SetActive(false);
    }

    private Camera GetGUICamera(bool useMain)
    {
        if (useMain) {
            return Camera.main;
        }
        return GlobalsBridge.Instance.WindowsManager.guiCamera;
    }
    
    private void PlaceIntoGUICamera()
    {
        Camera guiCamera = GetGUICamera(false);
        guiCamera.clearFlags = CameraClearFlags.Depth;
        PlaceIntoCamera(guiCamera);
    }
    
    private void PlaceIntoMainCamera()
    {
        Camera guiCamera = GetGUICamera(true);
        PlaceIntoCamera(guiCamera);
    }
    
    private void PlaceIntoCamera(Camera cam)
    {
        gameObject.Sprite().viewCamera = cam;
        text.viewCamera = cam;
        
        gameObject.transform.parent = cam.transform;
        // The screen is parented to the camera and pushed to one unit before its far clip plane,
        // at the back of that camera's depth range.
        gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, cam.farClipPlane - 1);
        
        gameObject.Sprite().MakePixelPerfect();
        text.MakePixelPerfect();
    }
    
    private void UpdateProgress()
    {
        // Blood height shrinks as progress rises. At 25 it is 0.75 of full height, and the cap
        // sits at the blood's y plus 0.75 of its original offset, so it follows the liquid down.
        // At 100 both reach zero.
        blood.scale = new Vector3(orgBloodScale.x, orgBloodScale.y * (1.0f - loadingProgress/100.0f), orgBloodScale.z);
        cap.transform.localPosition = new Vector3(cap.transform.localPosition.x, blood.transform.localPosition.y + capDist * (1.0f - loadingProgress/100.0f), cap.transform.localPosition.z);
    }

    #region Nested type: OnLoadingStartShownDelegate
    public delegate void OnLoadingStartShownDelegate ();
    #endregion

    #region Nested type: OnLoadingWasHiddenDelegate
    public delegate void OnLoadingWasHiddenDelegate ();
    #endregion

    #region Nested type: OnLoadingWasShownDelegate
    public delegate void OnLoadingWasShownDelegate (LevelsManager.Level levelToLoad);
    #endregion
}
