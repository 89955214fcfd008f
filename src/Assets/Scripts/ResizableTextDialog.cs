/*
 * Init resizes a sliced-sprite dialog and its box collider to fit the current text, keeping the
 * margin between the background and the old collider.
 */
using UnityEngine;

public class ResizableTextDialog : MonoBehaviour 
{
    public tk2dTextMesh text;
    
    protected tk2dSlicedSprite background;
    
    public void Init()
    {
        background = GetComponent<tk2dSlicedSprite>();
        
        Vector2 sizetextLocal = text.GetMeshDimensionsForString(text.text);
    
        var backgoundSize = (Vector2)background.viewCamera.returnSizeInUnitsFromPixelsInDepth(
            background.dimensions.x,
            background.dimensions.y,
            background.transform.position.z);
        
        // The margin is the background size minus the collider size in units: a 10-unit background
        // with an 8-unit collider and 5-unit text ends up 7 units wide.
        float sizeX = backgoundSize.x - collider.bounds.size.x;
        float sizeY = backgoundSize.y - collider.bounds.size.y;

        background.dimensions = background.viewCamera.returnSizeInPixelsFromUnitsInDepth(
            sizetextLocal.x + sizeX,
            Mathf.Abs(sizetextLocal.y) + sizeY,
            background.transform.position.z);
        
        (collider as BoxCollider).size = new Vector3(sizetextLocal.x, Mathf.Abs(sizetextLocal.y), 1);
    }
}
