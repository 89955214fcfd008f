/*
 * Scales its object once at start by a factor tied to a target screen height, then enables the
 * anchor. Example: with ConcreateResolution = 640, a scale factor of 2 and a 640-pixel screen,
 * koeff = 2 × 0.5 × 640 / 640 = 1.
 */
using UnityEngine;

public class tk2dSpriteScalerForConcreaeteResolution : MonoBehaviour 
{

    public ControlsAnchor controlsAnchor;
    public float ConcreateResolution = 640;

    // Use this for initialization
    void Awake () 
    {
        if(controlsAnchor == null) 
        {
            controlsAnchor = this.GetComponent<ControlsAnchor>();
        }
    }

    void Start () 
    {
        float koeff = xpromo.GetScaleFactor()* 0.5f * ConcreateResolution / Screen.height;
        gameObject.transform.localScale *= koeff;
        gameObject.Sprite().scale*=koeff;
        
        // Enabled only after both the transform and the sprite scale have been multiplied.
        controlsAnchor.enabled = true;
    }
	
}
