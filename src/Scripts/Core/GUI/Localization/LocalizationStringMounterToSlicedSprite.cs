/*
 * Grows a tk2dSlicedSprite so that its inner area, what remains inside the borders, can hold the
 * localized text; it never shrinks the sprite. It then rebuilds the sprite and scales its box
 * collider by the same ratio.
 */
using UnityEngine;

public class LocalizationStringMounterToSlicedSprite : LocalizationStringMounter
{
	public tk2dSlicedSprite slicedSprite;
    
    public override void Start()
    {
        Init();
    }

    public override void Init()
    {
        base.Init();
		
		if(slicedSprite != null) {			
			Vector2 textMeshBounds = textMesh.GetMeshDimensionsForString(textMesh.text);

			textMeshBounds = CMHelper.returnSizeInPixelsFromUnitsInDepth(slicedSprite.viewCamera, textMeshBounds.x, textMeshBounds.y, 1);
			textMeshBounds = new Vector2 (Mathf.Abs(textMeshBounds.x), Mathf.Abs(textMeshBounds.y));
			
			float width = slicedSprite.dimensions.x;
			float heigth = slicedSprite.dimensions.y;
			
			// Borders count as fractions of the size: width 200 with left and right borders 0.1
			// leaves 160, and text 180 pixels wide makes the new width 20 + 20 + 180 = 220.
			float stableWidth  = width - slicedSprite.borderLeft * (width) - slicedSprite.borderRight * (width);
			float stableHeigth = heigth - slicedSprite.borderTop * (heigth) - slicedSprite.borderBottom * (heigth);
			
			if(textMeshBounds.x > stableWidth) {
				stableWidth = textMeshBounds.x;
			}
			if(textMeshBounds.y > stableHeigth) {
				stableHeigth = textMeshBounds.y;
			}
			
			Vector2 defaultScale = slicedSprite.dimensions;
			
			slicedSprite.dimensions = new Vector2(slicedSprite.borderLeft*width + slicedSprite.borderRight*width + stableWidth,
												  slicedSprite.borderTop*heigth + slicedSprite.borderBottom*heigth + stableHeigth);
			// Ratio of new size to old, 220 / 200 = 1.1 in that example, which then scales the
			// collider.
			defaultScale = new Vector2(slicedSprite.dimensions.x / defaultScale.x, slicedSprite.dimensions.y / defaultScale.y);
			
	        slicedSprite.Build(); // rebuild that with changed dimensions
			
			if (slicedSprite.collider != null && slicedSprite.collider is BoxCollider)
			{
				Vector3 newColliderSize = (slicedSprite.collider as BoxCollider).size;
				
				newColliderSize.Scale((Vector3)defaultScale);
				
				(slicedSprite.collider as BoxCollider).size = newColliderSize;
			}
		}
    }
}
