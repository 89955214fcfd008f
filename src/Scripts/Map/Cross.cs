/*
 * A clickable map location that reveals itself through a cloud and a marker animation according to
 * per-level triggers. CrossManager collects every Cross by rootLocationName and supplies the
 * shared Marker and MarkerMouse clips, which Start copies. PrepareClouds sets the resting state
 * when the map opens, MakeClouds plays the reveal once per location, and DeviceInput events show a
 * hover marker and travel through StrategyLevelSystemType.GoTo. A location counts as current when
 * the previous level is one of its child locations, and the current location ignores input.
 */
using UnityEngine;
using System;
using GameData;

[Serializable]
public class Cross: MonoBehaviour 
{
    private enum CROSS_HERE_STATES
    {
        IS_HERE,
        IS_THERE,
        IS_NOTHING
    };
    private enum CROSS_LOCK_STATES
    {
        IS_LOCK,
        IS_UNLOCK
    };

    /// <summary>
    /// An empty root name makes Awake skip all setup, so that cross gets no input handling.
    /// </summary>
    [SerializeField] public string rootLocationName = string.Empty;
    [SerializeField] public string[] childLocationName;
    [SerializeField] public string lockedTrigger = string.Empty;
    /// <summary>
    /// This class only uses the first cloud.
    /// </summary>
    [SerializeField] public GameObject[] Clouds = new GameObject[1];
    [SerializeField] public tk2dTextMesh Text;
    [SerializeField] public tk2dSlicedSprite Ramka;

    /// <summary>
    /// Only index 0 is filled, with the first cloud's starting position, so PrepareClouds can put a
    /// moved cloud back.
    /// </summary>
    protected Vector3[] FirstlyCloudPosition = new Vector3[3];
    protected MovieClipBehaviour Marker;
    protected MovieClipBehaviour MarkerMouse;
    protected DeviceInput deviceInput;
    private TriggerManager tm;
    private CrossManager cm;
    
    private Vector2 OpeningDimension = Vector2.zero;
    /// <summary>
    /// Text width in pixels that the frame already covers; MakeSubstrate widens the frame only by
    /// the text width beyond this amount.
    /// </summary>
    private float CenteredPieceInPix = 50f;

    public TriggerManager TM
    {
        get
        {
            if (tm == null)
            {
                tm = GlobalsBridge.Instance.TriggerManager;
            }
            return tm;
        }
    }
    
    public CrossManager CM
    {
        get
        {
            if (cm == null)
            {
                cm = CrossManager.instance;
            }
            return cm;
        }
    }
    
    void Awake()
    {
        if (rootLocationName.Length == 0)
        {
            return;
        }
        
        if (deviceInput == null)
        {
            // No other code in this class assigns deviceInput, so Awake adds the component here.
            deviceInput = gameObject.AddComponent<DeviceInput>();
        }
        
        deviceInput.OnUp += OnUp;
        deviceInput.OnEnter += OnEnter;
        deviceInput.OnExit += OnExit;

        FirstlyCloudPosition[0] = Clouds[0].transform.localPosition;
    }
    
    void Start()
    {
        Marker = CM.Marker;
        MarkerMouse = CM.MarkerMouse;
        // The frame's starting size is the base that MakeSubstrate widens from.
        OpeningDimension = Ramka.dimensions;
    }

    void Disable()
    {
        deviceInput.OnUp -= OnUp;
        deviceInput.OnEnter -= OnEnter;
        deviceInput.OnExit -= OnExit;
    }

    public void MakeSubstrate()
    {
        if (Ramka != null && Text != null)
        {
            Vector2 dimensions = Text.GetMeshDimensionsForString(Text.text);
            // Example: text 80 pixels wide gives diff 80, so the frame becomes its original width
            // plus 30. Text of 50 pixels or less leaves the frame unchanged.
            float diff = CMHelper.returnPixelsFromUnitsInDepth(Text.viewCamera, dimensions.x);
            if (diff > CenteredPieceInPix)
            {
                Ramka.dimensions = new Vector2(OpeningDimension.x + diff - CenteredPieceInPix, Ramka.dimensions.y);
            }
        }
    }

    public void PrepareClouds()
    {
        // A true lock trigger takes priority over everything else: MapActive is cleared, the cloud
        // returns to its start position with any running tween removed, the marker stops, and the
        // cross is hidden.
        if (IsLockedByMeansOfTrigger(lockedTrigger))
        {
            TriggerVerificator.SetTriggerLevelFalse(rootLocationName, "MapActive");

            Clouds[0].SetActive(true);
            Clouds[0].transform.localPosition = FirstlyCloudPosition[0];
            Extensions.WhiteSprite(Clouds[0]);
            iTween is_tween = Clouds[0].GetComponent<iTween>();
            if (is_tween)
            {
                Destroy(is_tween);
            }
            
            StopMarker();

            collider.enabled = false;
            gameObject.SetActive(false);
        }
        else if (TM.GetLevelTriggerState(rootLocationName, "MapActive") == TriggerManager.TriggerState.TrueState ||
            TM.GetLevelTriggerState(rootLocationName, "Active") == TriggerManager.TriggerState.TrueState)
        {
            // Revealed locations lose their cloud and become clickable. The current location
            // instead shows the finished marker and stays unclickable.
            if (TM.GetLevelTriggerState(rootLocationName, "MarkerShow") == TriggerManager.TriggerState.TrueState)
            {
                Clouds[0].SetActive(false);
                collider.enabled = true;

                if (IsCurrentLevel())
                {
                    Marker.renderer.enabled = true;
                    Marker.movieClip.alpha = 1f;
                    Marker.transform.position = gameObject.transform.position;
                    Marker.transform.Translate(2 * Vector3.back);
                    collider.enabled = false;
                    Marker.movieClip.gotoAndStop("end");
                }
            }
        }
        else
        {
            // Locations with neither MapActive nor Active true stay under their cloud and cannot
            // be clicked.
            collider.enabled = false;
            Extensions.WhiteSprite(Clouds[0]);
            Clouds[0].SetActive(true);
        }
    }
    
    public void MakeClouds()
    {
        // The reveal runs only when the location is active, MapActive is not false, and MarkerShow
        // is not yet true. MarkerShow is set before RunClouds, so later calls skip the reveal.
        if (TM.GetLevelTriggerState(rootLocationName, "MapActive") == TriggerManager.TriggerState.TrueState ||
            TM.GetLevelTriggerState(rootLocationName, "Active") == TriggerManager.TriggerState.TrueState)
        {
            if (TM.GetLevelTriggerState(rootLocationName, "MapActive") == TriggerManager.TriggerState.FalseState)
            {
                return;
            }
            if (TM.GetLevelTriggerState(rootLocationName, "MarkerShow") != TriggerManager.TriggerState.TrueState)
            {
                TM.SetLevelTriggerTrue(rootLocationName, "MarkerShow");
                RunClouds();
            }
        }
        else
        {
            collider.enabled = false;
            Clouds[0].SetActive(true);
        }
    }
    
    /// <summary>
    /// Returns true when the previous level's name appears in childLocationName, and false when
    /// there is no previous level.
    /// </summary>
    private bool IsCurrentLevel() 
    {
        if (GlobalsBridge.Instance.LevelsManager.PrevLevel == null)
        {
            return false;
        }
        
        string prevLevelName = GlobalsBridge.Instance.LevelsManager.PrevLevel.GetName();

        foreach (string childLocation in childLocationName)
        {
            if (childLocation == prevLevelName) 
            {
                return true;
            }
        }
        return false;
    }
    
    private void RunClouds()
    {
        GameObject cloud = Clouds[0].gameObject;
        // The cloud fades over 1 second while moving to a local x equal to its world x minus a
        // random amount from the range -30 to 30.
        iTween.ColorTo(cloud, iTween.Hash("a", 0, "time", 1.0f, "includechildren", false));
		iTween.MoveTo(cloud, iTween.Hash("x", cloud.transform.position.x - Randomizer.GetRandValue(-30, 30), "time", 1.5f, "easetype", iTween.EaseType.linear, "isLocal", true));
        
        if (IsCurrentLevel())
        {
            RunMarker();
        }
    }
    
    public void RunMarker()
    {
        // runMarker lets CrossManager.Update hold the clip once it reaches its "end" label.
        CM.runMarker = true;
        Marker.renderer.enabled = true;
        Marker.transform.position = gameObject.transform.position;
        Marker.transform.Translate(2 * Vector3.back);
        Marker.movieClip.alpha = 1f;
        Marker.movieClip.gotoAndPlay("start");
    }
    
    public void StopMarker()
    {
        // Jumps the marker to its last frame, hides the hover marker, and destroys the hover sound
        // if one is stored.
        Marker.currentFrame = Marker.movieClip.totalFrames - 1;
        CM.runMarker = false;
        MarkerMouse.movieClip.alpha = 0;
        MarkerMouse.currentFrame = 0;
        MarkerMouse.movieClip.stopAll();
        MarkerMouse.renderer.enabled = false;
        
        if (CM.SoundMarker != null)
        {
            Destroy(CM.SoundMarker.gameObject);
        }
    }
    
    public void RunMarkerMouse()
    {
        CM.runMarkerMouse = true;
        MarkerMouse.renderer.enabled = true;
        MarkerMouse.currentFrame = 0;
        MarkerMouse.movieClip.alpha = 0.5f;
        MarkerMouse.movieClip.gotoAndPlay("start");
        MarkerMouse.transform.position = gameObject.transform.position;
        MarkerMouse.transform.Translate(2 * Vector3.back);
        
        // The hover sound is stored on the manager, so StopMarker on any cross can destroy it.
        CM.SoundMarker = GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Sounds", "CircleOnMap");
    }
    
    public void OnEnter(GameObject go)
    {
        if (!IsCurrentLevel())
        {
            RunMarkerMouse();
        }
    }
    
    public void OnExit(GameObject go)
    {
        if (!IsCurrentLevel())
        {
            StopMarker();
        }
    }
    
    public void OnUp(GameObject go)
    {
        if (!IsCurrentLevel())
        {
			// Travel follow-up runs only when GoTo reports success, but the hover marker is
			// stopped in either case.
			if (StrategyLevelSystemType.GoTo(rootLocationName))
			{
                // Поскольку тутор для склепа помечается как законченный ещё до открытия карты, нужно его закончить уже после перехода в склеп.
                if (rootLocationName == "Vault"
                    && StrategyVampiresTutorial.IsTutorialActive() && StrategyVampiresTutorial.GetCurrentPhase() == TutorialMessage.Phases.GoToTomb)
                {
                    // В таких случаях как ниже, когда складываются два тутора подряд, лучше вызвать одним махом два.
                    StrategyVampiresTutorial.CompleteCurrentPhase();
                    StrategyVampiresTutorial.DisableTutorial();                    
                }

                JournalManager jourManager = GlobalsBridge.Instance.JournalManager;
                jourManager.JourFiller.ReleaseFillingText();
                JournalAndMapManager.instance.CloseJournalFromCross();
            }

            StopMarker();
        }
    }
    
    /// <summary>
    /// An empty trigger name means the cross is never locked.
    /// </summary>
    private bool IsLockedByMeansOfTrigger(string trigger)
    {
        if (trigger.Length == 0)
        {
            return false;
        }
        return (TM.GetTriggerState(trigger) == TriggerManager.TriggerState.TrueState);
    }
}
