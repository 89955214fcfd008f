/*
 * Scales the object so its movie clip's pixel width and height cover the same number of screen
 * pixels through the given camera at the object's depth.
 */
using UnityEngine;

using pumpkin.display;

[AddComponentMenu("Vampires/SWFScaler")]
public class SWFScaler : MonoBehaviour
{
    public void Scale(Camera cam)
    {
        MovieClipBehaviour behaviour = GetComponent<MovieClipBehaviour>();

        float movieClipWidth = behaviour.movieClip.width;
        float movieClipHeight = behaviour.movieClip.height;

        Vector2 unitsSize = CMHelper.returnSizeInUnitsFromPixelsInDepth(cam, movieClipWidth, movieClipHeight, transform.position.z);

        // Each axis gets world units per clip pixel. The z scale reuses the x ratio.
        transform.localScale = new Vector3(unitsSize.x / movieClipWidth, unitsSize.y / movieClipHeight, unitsSize.x / movieClipWidth);
    }
}
