/*
 * Adapts the sprite positioner to a tk2d text mesh. Empty overrides turn off all size tracking, so
 * only position and depth are kept in step. Pixel-perfect snapping goes through the text mesh and
 * is committed at once. Update reacts only to position changes, never to scale.
 */
using UnityEngine;

public class tk2dTextMeshPositioner : tk2dSpritePositioner {
    protected tk2dTextMesh      _textMesh;
    
    protected override void UpdatePixelSize() {
        
    }

    protected override void UpdateUnitySize() {
        
    }

    protected override void ReCalculateUnitySize() {
        
    }
    public override void UpdateComponent() {
        _textMesh = GetComponent<tk2dTextMesh>();
        VerifyCamera();
        ReCalculateUnitySize();
    }

    public override void DoMakePixelPerfect() {
        if(autoPixelPerfect) {
            _textMesh.MakePixelPerfect();
            _textMesh.Commit();
        }
    }

    protected override void CorrectionScaleFromEditor() {

    }
    

    public override void Update() {
        if(RepresentCamera && previousTransform != transform.position) {
            CorrectionPositionFromTransform();
        }
    }
}
