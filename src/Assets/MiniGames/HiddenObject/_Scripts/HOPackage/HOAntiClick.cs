/*
 * Counts taps inside the zoom camera's sensitive area that hit no object of that camera and no
 * visible window. Each counted tap plays a wrong sound, and the sixth one triggers a penalty. The
 * penalty plays a particle burst at the tap, shakes the main camera, zooms the camera in and back
 * out over two chained iTween value tweens, and blocks the pause menu until the second tween ends
 * and resets the counter. Taps are ignored while the penalty runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HOAntiClick : MonoBehaviour
{
    public Camera camera;

    /// <summary>
    /// The penalty fires when the counter exceeds this value, so with 5 it fires on the sixth
    /// counted tap.
    /// </summary>
    protected int clicks = 5;

    protected int time = 1;

    private int counter;

    /// <summary>
    /// Set from the start of the penalty until EndFromTo2 calls endBum; ProcessClick ignores taps
    /// while it is set.
    /// </summary>
    private bool startCoroutine = false;

    /// <summary>
    /// Static, so one particle object is created on first use and shared by every instance.
    /// </summary>
    private static GameObject HOAntiClickEffect;

    protected List<GameObject> Crosses = new List<GameObject>();

    private float firstOrthoSize;

    private float secondOrthoSize;

    private SoundObject soundObject;

    private Vector2 Began = Vector2.zero;
    private Vector2 End = Vector2.zero;

    private float distance;

    private void Start() {}

    public static HOAntiClick instance = null;

    private void Awake()
    {
        HOAntiClick.instance = this;
    }

    private void runBum() 
    {
        if (HOAntiClickEffect == null)
        HOAntiClickEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Particles/HiddenObject/HiddenObjectAntiClick"));
        // Falls back to the main camera when none is assigned; the zoom tweens also drive this
        // camera.
        if (camera == null)
        {
            camera = Camera.main;
        }
        HOAntiClickEffect.transform.position  = camera.ScreenToWorldPoint( new Vector3( Input.mousePosition.x, Input.mousePosition.y, this.gameObject.transform.position.z ) );
        HOAntiClickEffect.GetComponent<ParticleSystem>().Play();
        
        this.firstOrthoSize = camera.orthographicSize;
        // Zooms in by shrinking the orthographic size by 10; EndFromTo1 later tweens back to the
        // stored first size.
        this.secondOrthoSize = camera.orthographicSize - 10f;
        this.FromTo1( this.firstOrthoSize, this.secondOrthoSize, 1f );
       
        this.soundObject = GlobalsBridge.Instance.AudioManager.PlaySoundInGroup( "Sounds", "hos_anticlick" );

        iTween.ShakePosition( Camera.main.gameObject, iTween.Hash(new object[] { "amount", new Vector3( 2f, 2f, 0f ), "time", 2f }));
        iTween.ShakeRotation( Camera.main.gameObject,iTween.Hash( new object[] { "amount", new Vector3( 0f, 0f, 2f ), "time", 1f, "delay", 0.5f } ) );

        this.startCoroutine = true;
        PauseMenuButton.instance.EnableBlocker();
    }

    private void endBum()
    {
        this.counter = 0;
        this.startCoroutine = false;
        PauseMenuButton.instance.DisableBlocker();
        
        if( this.soundObject != null )
        {
            UnityEngine.Object.Destroy( this.soundObject.gameObject );
        }
    }

    private void FromTo1( float _from, float _to, float _time )
    {
        // iTween calls ChangeCamSize and EndFromTo1 by name on this object, so renaming those
        // methods breaks the zoom and the reset.
        Hashtable args = iTween.Hash( new object[] { "from", _from, "to", _to, "time", _time, "onupdate", "ChangeCamSize", "easetype", iTween.EaseType.linear, "oncomplete", "EndFromTo1" } );
        iTween.ValueTo( this.gameObject, args );
    }

    private void EndFromTo1()
    {
        // The return tween starts from the current size rather than the tween target, so it begins
        // wherever the first tween left the camera.
        this.FromTo2( this.camera.orthographicSize, this.firstOrthoSize, 1f );
    }
    
    private void FromTo2( float _from, float _to, float _time )
    {
        Hashtable args = iTween.Hash( new object[] { "from", _from, "to", _to, "time", _time, "onupdate", "ChangeCamSize", "easetype", iTween.EaseType.linear, "oncomplete", "EndFromTo2" } );
        iTween.ValueTo( this.gameObject, args );
    }

    private void EndFromTo2()
    {
        this.endBum();
    }

    private void ChangeCamSize( float val )
    {
        this.camera.orthographicSize = val;
    }

    /// <summary>
    /// Clears the tap count without affecting a penalty already running.
    /// </summary>
    public void UnSetAnticlick()
    {
        this.counter = 0;
    }

    private void UpdateFromPC()
    {
        if( Input.GetMouseButtonDown( 0 ) )
        {
            this.VerifyClickInCameras();
        }
    }

    private void UpdateFromTablet()
    {
        if( Input.touchCount == 1 )
        {
            if( Input.GetTouch( 0 ).phase.Equals( TouchPhase.Began ) )
            {
                this.Began = Input.GetTouch( 0 ).position;
            }
            else if( Input.GetTouch( 0 ).phase.Equals( TouchPhase.Ended )
                  || Input.GetTouch( 0 ).phase.Equals( TouchPhase.Canceled ) )
            {
                this.End = Input.GetTouch( 0 ).position;

                this.distance = Vector2.Distance( this.Began, this.End );

                // A touch counts as a tap only if it ended within 15 pixels of where it began;
                // longer movements are treated as drags.
                if( this.distance < 15f )
                {
                    this.VerifyClickInCameras();
                }
            }
        }
    }

    private void VerifyClickInCameras()
    {
        // Taps outside CameraZoomer's sensitive rectangle, or when no CameraZoomer exists, are
        // never counted.
        if( CameraZoomer.instance != null && CameraZoomer.instance.SensitiveAreaRect.Contains( Input.mousePosition ) )
        {
            bool passAllHits = true;

            RaycastHit[] hits = Physics.RaycastAll( CameraZoomer.instance.camera.ScreenToWorldPoint( Input.mousePosition ), Vector3.forward, 1000f );
            if( hits.Length > 0 )
            {
                for( int i = 0; i < hits.Length; i++ )
                {
                    Transform transform = hits[i].transform;
                    if( transform != null )
                    {
                        // A hit on an object that WindowsManager assigns to the zoom camera means
                        // the tap landed on something, so it is not a miss.
                        if( CameraZoomer.instance.camera == WindowsManager.GetCameraThatContainsObject( transform.gameObject ) )
                        {
                            passAllHits = false;
                        }
                    }
                }
            }

            hits = Physics.RaycastAll( GlobalsBridge.Instance.WindowsManager.sceneCameras[0].ScreenToWorldPoint( Input.mousePosition ), Vector3.forward, 1000f );

            if( hits.Length > 0 )
            {
                for( int i = 0; i < hits.Length; i++ )
                {
                    Transform transform = hits[i].transform;
                    if( transform != null )
                    {
                        Window component = hits[i].transform.transform.root.GetComponentInChildren<Window>();
                        // A visible Window under any hit's root ends the check at once, so taps on
                        // open windows never count.
                        if( component != null && component.visible )
                        {
                            passAllHits = false;
                            return;
                        }
                    }
                }
            }

            if( passAllHits )
            {
                this.ProcessClick();
            }
        
        }
    }
    
    private void ProcessClick()
    {
        if( !this.startCoroutine )
        {
            // Every counted tap plays the wrong sound, including the one that starts the penalty.
            this.counter++;
            
            this.StartWrong();
            
            if( this.counter > this.clicks )
            {
                this.runBum();
            }
        }    
    }

    // Update is called once per frame
    private void Update()
    {
        if( DeskObject.Instance != null && DeskObject.Instance.Sheets != null && DeskObject.Instance.Sheets.HowMuchObjects() > 0 )
        {
            // The editor reads mouse presses; builds read single touches.
            if( Application.isEditor )
            {
                this.UpdateFromPC();
            }
            else
            {
                this.UpdateFromTablet();
            }
        }
    }

    private void StartWrong()
    {
        GlobalsBridge.Instance.AudioManager.PlaySoundInGroup( "Sounds", "WrongAppliance" );
    }

    private void OnDestroy()
    {
        // Outside the editor the pause blocker is released, so a penalty cut short by destruction
        // does not leave it on.
        if( !Application.isEditor )
        {
            if( PauseMenuButton.instance != null )
            {
                PauseMenuButton.instance.DisableBlocker();
            }
        }
    }
}
