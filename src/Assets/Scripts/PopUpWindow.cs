/*
 * Lays out the parts of a pop-up frame from its sliced-sprite size: side decorations, close
 * button, header strip and a bottom note backing. It can first size the frame to fit the parent's
 * sprite. Start finds the parts and lays them out once. The component then removes itself unless
 * the editor is outside play mode, where ExecuteInEditMode lets Update redo the layout every
 * frame. Sizes are in pixels and are converted to units through viewCamera.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PopUpWindow : MonoBehaviour
{
    private tk2dSprite leftDecor;
    private tk2dSprite rightDecor;
    private tk2dSprite background;
    private tk2dSlicedSprite header;
    private GameObject note;
    private tk2dSlicedSprite noteBack;
    private GameObject closeButton;
    
    public Camera viewCamera;
    public bool closeButtonOnCenter;
    
    public bool AutoFitByBackground = true;

    void Start()
    {
        // With no camera assigned, the first Camera under the root is used; with no camera at all,
        // UpdateChildren does nothing.
        if (viewCamera == null)
        {
            Camera viewCameraTemp = transform.root.GetComponentInChildren<Camera>();
            if (viewCameraTemp != null)
            {
                viewCamera = viewCameraTemp;
            }
        }
        leftDecor = transform.FindChild("LeftDecoration").gameObject.GetComponent<tk2dSprite>();
        rightDecor = transform.FindChild("RightDecoration").gameObject.GetComponent<tk2dSprite>();
        // The background to fit is the parent's sprite, and the note parts live under the parent's
        // FoundDescription child. Each of these optional parts stays null when missing and is
        // skipped in layout.
        if (transform.parent != null && transform.parent.gameObject.GetComponent<tk2dSprite>() != null)
        {
            background = transform.parent.gameObject.GetComponent<tk2dSprite>();
        }
        if (transform.FindChild("ButtonControl") != null)
        {
            closeButton = transform.FindChild("ButtonControl").gameObject;
        }
        if (transform.FindChild("Header") != null)
        {
            header = transform.FindChild("Header").gameObject.GetComponent<tk2dSlicedSprite>();
        }
        if (transform.parent != null && transform.parent.FindChild("FoundDescription/Description"))
        {
            note = transform.parent.FindChild("FoundDescription/Description").gameObject;
        }
        if (transform.parent != null && transform.parent.FindChild("FoundDescription/ShadowBorder"))
        {
            noteBack = transform.parent.FindChild("FoundDescription/ShadowBorder").gameObject.GetComponent<tk2dSlicedSprite>();
        }
        if (GetComponent<tk2dSlicedSprite>() != null)
        {
            GetComponent<tk2dSlicedSprite>().BorderOnly = true;
        }
        UpdateChildren();
        // The component is kept only in the editor outside play mode.
        if (!Application.isEditor || Application.isPlaying)
        {
            Destroy(this);
        }
    }
    
    void Update()
    {
        UpdateChildren();
    }
    
    public void UpdateChildren()
    {
        if (viewCamera)
        {
            tk2dSlicedSprite backgroundSlicedSprite = GetComponent<tk2dSlicedSprite>(); 
            if (AutoFitByBackground && (background != null))
            {
                var backgoundBounds = background.GetBounds();
                Vector3 sizeOffset = new Vector3(0, 0, -2); // must be -2, because close button with -1 dept must be before background and rest of sprites
                // The frame is the background's pixel size plus 24 by 8, less 4 in width, so a 200
                // by 100 background gives 220 by 108.
                Vector2 desiredAdditionalSize = new Vector2(24, 8);
                
                Vector2 size = viewCamera.returnSizeInPixelsFromUnitsInDepth(backgoundBounds.size.x, backgoundBounds.size.y, 0);
                size += desiredAdditionalSize;
                size.x -= 4;
                
                // A header adds its height, and the frame moves up by half the header height less
                // 4 pixels, so the extra height sits above the background.
                if (header != null) {
                    size.y += header.dimensions.y;
                    sizeOffset.y += viewCamera.returnUnitsFromPixelsInDepth(header.dimensions.y/2 - desiredAdditionalSize.y / 2, backgroundSlicedSprite.transform.position.z);
                }

                backgroundSlicedSprite.transform.localPosition = new Vector3(sizeOffset.x, sizeOffset.y, backgroundSlicedSprite.transform.localPosition.z);            

                backgroundSlicedSprite.dimensions = size;                    
                backgroundSlicedSprite.MakePixelPerfect();                    
            }
            
            // Everything below is placed from this size, whether it was fitted above or set by
            // hand.
            var backgroundSize = backgroundSlicedSprite.dimensions;
                
            // The decorations go at x = -width/2 + 1 and width/2 + 1 at z -1; for a width of 220
            // that is -109 and 111 pixels.
            var PositionBorder = viewCamera.returnSizeInUnitsFromPixelsInDepth(-backgroundSize.x/2 + 1, 0, leftDecor.transform.position.z);
            leftDecor.transform.localPosition = new Vector3(PositionBorder.x, PositionBorder.y, -1);
            
            PositionBorder = viewCamera.returnSizeInUnitsFromPixelsInDepth(backgroundSize.x/2 + 1, 0, rightDecor.transform.position.z);
            rightDecor.transform.localPosition = new Vector3(PositionBorder.x, PositionBorder.y, -1);
            
            if ((closeButton != null) && closeButton.gameObject.activeInHierarchy)
            {
                // When centred, the close button sits 4 pixels inside the bottom edge. Otherwise
                // it goes near the top-right corner, 32 pixels in from the right and 17 down from
                // the top.
                if (closeButtonOnCenter)
                {
                    PositionBorder = viewCamera.returnSizeInUnitsFromPixelsInDepth(0, -(backgroundSize.y/2 - 4), closeButton.transform.position.z);
                }
                else
                {
                    PositionBorder = viewCamera.returnSizeInUnitsFromPixelsInDepth(backgroundSize.x/2 - 32, backgroundSize.y/2 - 17, closeButton.transform.position.z);
                }
                closeButton.transform.localPosition = new Vector3(PositionBorder.x, PositionBorder.y, -1);
                closeButton.GetComponent<tk2dBaseSprite>().MakePixelPerfect();
            }
            
            if ((header != null) && header.gameObject.activeInHierarchy)
            {
                // The header is 14 pixels narrower than the frame, and its top sits 3 pixels under
                // the frame's top edge.
                header.dimensions = new Vector2(backgroundSize.x - 14, header.dimensions.y);
                PositionBorder = viewCamera.returnSizeInUnitsFromPixelsInDepth(0, backgroundSize.y/2 - header.dimensions.y/2 - 3, 0);
                header.transform.localPosition = new Vector3(0, PositionBorder.y, 1);
            }
            
            if (noteBack != null) 
            {
                // The note backing is 15 pixels narrower than the frame, and its bottom sits 4
                // pixels above the frame's bottom edge, placed in world space from the frame's
                // position.
                noteBack.dimensions = new Vector2(backgroundSize.x - 15, noteBack.dimensions.y);
                PositionBorder = viewCamera.returnSizeInUnitsFromPixelsInDepth(0, -(backgroundSize.y/2 - noteBack.dimensions.y/2 - 4), noteBack.transform.position.z);
                noteBack.transform.position = new Vector3(backgroundSlicedSprite.transform.position.x, backgroundSlicedSprite.transform.position.y + PositionBorder.y, noteBack.transform.position.z);
                if (note != null) 
                {
                    // Briefly reparenting the note under the backing lets a local position of
                    // (0,0,-1) centre it just in front of the backing. Restoring the parent keeps
                    // that spot, because Unity preserves world position when the parent changes.
                    Transform parent = note.transform.parent;
                    note.transform.parent = noteBack.transform;
                    note.transform.localPosition = new Vector3(0,0,-1);
                    note.transform.parent = parent;
                    note.MakePixelPerfect();
                }
            }
        }
    }
}
