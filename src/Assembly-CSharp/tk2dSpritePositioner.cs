/*
 * Keeps a tk2d sprite's transform in step with a pixel-based layout, converting between screen
 * pixels and world units through the representing camera. Init finds a camera, reads the sprite
 * definition, fixes the depth layer and snaps the position, then derives the pixel values from the
 * transform. Setting the pixel size or the unity size rewrites localScale and recomputes the other
 * measure. Each frame, Update compares the transform with previousTransform and previousScale and
 * re-derives pixel position or sizes only when they differ. Every path that writes the transform
 * refreshes those two fields so its own change is not handled again.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Vampires/tk2dSpritePositioner")]
public class tk2dSpritePositioner : Positioner {
#region vars

    protected tk2dSprite _sprite;
    protected tk2dSpriteDefinition _spriteDef;

    /// <summary>
    /// Reciprocals of the definition's region size, so that pixel size times these gives
    /// localScale. They keep their old values if no definition is found.
    /// </summary>
    protected float antiRegionW;
    protected float antiRegionH;

    /// <summary>
    /// Untrimmed sprite bounds; on each axis the unity size is localScale times this value.
    /// </summary>
    protected Vector2 BoundSize;

    protected float internalPPU;

    protected Transform trans;

#endregion // vars

#region INIT

    /// <summary>
    /// Caches the transform so that Update works even before Init runs.
    /// </summary>
    public void Awake() {
        trans = transform;
    }

    public override void Init() {
        trans = transform;
        // Without any camera, no conversion is possible, so Init does nothing further.
        if (VerifyCamera() != null) {
                 
            UpdateComponent();         
            difinitionOfDepth(trans.position.z);

            trans.position = TextFormer.CorrectSpritePosition(_sprite, trans.position, _representCamera);
            UpdateFromOutside();
        }
    }
#endregion // INIT

#region CALCULATING

    protected Vector3 returnUnitsFromPixelsInDepth(float x, float y, float z) {
        return CMHelper.returnUnitsFromPixelsInDepth(RepresentCamera, x, y, z);
    }

    protected override void UpdatePixelSize() {
        // Example: a 64-pixel-wide region gives antiRegionW = 1/64, so a PixelSize.x of 128 gives
        // localScale.x = 2. With BoundSize.x = 0.5, the unity width is then 1.
        trans.localScale = new Vector3(PixelSize.x*antiRegionW, PixelSize.y*antiRegionH, trans.localScale.z);
        previousScale = trans.localScale; 
        _UnitySize = new Vector2(trans.localScale.x * BoundSize.x, trans.localScale.y * BoundSize.y);
    }

    protected override void UpdateUnitySize() {
        if(_spriteDef == null) return;
        // Inverse of UpdatePixelSize: a UnitySize.x of 1 with BoundSize.x = 0.5 gives localScale.x
        // = 2, and with a 64-pixel region the pixel width becomes 128.
        trans.localScale = new Vector3(UnitySize.x / BoundSize.x, UnitySize.y / BoundSize.y, trans.localScale.z);
        previousScale = trans.localScale;
        _PixelSize = new Vector3(trans.localScale.x * _spriteDef.regionW, trans.localScale.y * _spriteDef.regionH);
    }

    protected override void ReCalculateTransformPosition() {
        trans.position = returnUnitsFromPixelsInDepth(Position.x, Position.y, _depthLayer);
        trans.position = TextFormer.CorrectSpritePosition(_sprite, trans.position, _representCamera);
        // Recorded so that Update does not treat this computed move as an outside change.
        previousTransform = trans.position;
    }

    protected override void ReCalculatePixelPosition() {
        _Position = CMHelper.returnPixelsFromUnitsInDepthPrecise(RepresentCamera, trans.position.x, trans.position.y, trans.position.z);   
        // On Windows the precise result is rounded, x up and y down (10.2, 20.7 becomes 11, 20).
        // On macOS and iOS the non-precise conversion replaces it. Other platforms keep the
        // precise value.
        if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer) {
            _Position = new Vector2(Mathf.Ceil(_Position.x), Mathf.Floor(_Position.y));
        } else if(Application.platform == RuntimePlatform.OSXEditor
               || Application.platform == RuntimePlatform.OSXPlayer
               || Application.platform == RuntimePlatform.IPhonePlayer) {
            _Position = CMHelper.returnPixelsFromUnitsInDepth(RepresentCamera, trans.position.x, trans.position.y, trans.position.z);
        }
    }

    protected override void ReCalculateUnitySize() {
        _UnitySize = new Vector2(trans.localScale.x * BoundSize.x, trans.localScale.y * BoundSize.y);
    }

    public override void UpdateComponent() {
        _sprite = GetComponent<tk2dSprite>();
        _spriteDef = _sprite.GetCurrentSpriteDef();
        if(_spriteDef == null) {
             Debug.Log(gameObject.name + " cant get sprite definition");   
        }
        UpdateDetermineComponent();       
    }

    protected void UpdateDetermineComponent() { 
        if(_spriteDef != null) {
            antiRegionW = (float)(1d/_spriteDef.regionW);
            antiRegionH = (float)(1d/_spriteDef.regionH);
        }

        BoundSize = _sprite.GetUntrimmedBounds().size;

        VerifyCamera();
        // Refreshes the unity size from the current scale and the new bounds.
        ReCalculateUnitySize();
    }

    protected override void ReCalculateDepth() {
        // z is set first because both pixel-perfect scaling and position conversion read the
        // depth. The unity size is refreshed last because MakePixelPerfect may have changed the
        // scale and bounds.
        trans.position = new Vector3(trans.position.x, trans.position.y, depthLayer);
        DoMakePixelPerfect();
        ReCalculateTransformPosition(); 
        _UnitySize = new Vector2(trans.localScale.x * BoundSize.x, trans.localScale.y * BoundSize.y);
    }

    protected override void ReCalculateCamera() {
        if(RepresentCamera) {
            UpdateFromOutside();
        }
    }
    #endregion // CALCULATING

    
#region PUBLIC
    #region GETTERS

    public override Camera VerifyCamera() {
        // Keeps an existing camera; otherwise it tries the main camera, then the first camera in
        // the list. Exceptions are only logged, and the result can still be null.
        try {
            if(_representCamera == null) {
                if(Camera.main) {
                    _representCamera = Camera.main;
                } else if(Camera.allCameras.Length > 0) {
                    _representCamera = Camera.allCameras[0];
                }
            }
        }
        catch(System.Exception e) {
            Debug.Log("Camera is not found : " + e.StackTrace);
        }
        return RepresentCamera;
    }

    #endregion // GETTERS

    #region LOGIC

    public override void DoMakePixelPerfect() {
        if(autoPixelPerfect) {
            _sprite.MakePixelPerfect();
            BoundSize = _sprite.GetUntrimmedBounds().size;
        }
    }

    /// <summary>
    /// Treats the current transform as the source of truth: pixel position and sizes are derived
    /// from it, and the previous values are synced so the next Update sees no change.
    /// </summary>
    public override void UpdateFromOutside() {
        UpdateComponent();
        ReCalculatePixelPosition();
        CorrectionScaleFromEditor();

        previousTransform = trans.position;
        previousScale = trans.localScale;

    }
    #endregion // LOGIC
    
#endregion // PUBLIC
#region PRIVATE
    #region GETTERS/SETTERS

    protected override void CorrectionScaleFromEditor() {

        if(_spriteDef == null) return;
        _PixelSize = new Vector3(trans.localScale.x * _spriteDef.regionW, trans.localScale.y * _spriteDef.regionH);
        _UnitySize = new Vector2(trans.localScale.x * BoundSize.x,trans.localScale.y * BoundSize.y);
    }
    #endregion // GETTERS/SETTERS
    #region LOGIC

    protected void difinitionOfDepth(float depth) {
        if(_roundLayerToInt) {
            _depthLayer = Mathf.RoundToInt(depth);
        } else {
            _depthLayer = depth;
        }
    }

    protected override void CorrectionPositionFromTransform() {
        // A z change sets a new depth layer, rounded if _roundLayerToInt is set, and moves z onto
        // it. In edit mode the position is also rebuilt from the stored pixel position.
        if(trans.position.z != _depthLayer) {
            difinitionOfDepth(trans.position.z);
            trans.position = new Vector3(trans.position.x, trans.position.y, depthLayer);
            if(!Application.isPlaying) {
                ReCalculateTransformPosition();
            }
            DoMakePixelPerfect();
        }

        // Only x or y movement changes the stored pixel position.
        if(trans.position.x != previousTransform.x || trans.position.y != previousTransform.y ) {
            ReCalculatePixelPosition();
        } 

        previousTransform = trans.position;
    }

    #endregion // LOGIC
#endregion // PRIVATE

#region EVENTS

    public virtual void Update() {
        if(RepresentCamera && trans != null) {
            // Scale changes coming from the editor or other code only refresh the derived sizes;
            // they never move the sprite.
            if( previousTransform != trans.position) {
                CorrectionPositionFromTransform();
            }
            if( previousScale != trans.localScale) {
                CorrectionScaleFromEditor();
            }
        }
    }

    void OnDestroy() {
        _sprite = null;
        _spriteDef = null;
    }
	#endregion // EVENTS
}
