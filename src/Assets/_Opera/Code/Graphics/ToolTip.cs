/*
 * A single on-screen tooltip made of a sliced sprite background and a text mesh, both drawn
 * through the inventory panel's pre-cutting camera. Start registers the static instance, binds
 * both parts to that camera and makes them fully transparent. MakeToolTip sets the text, sizes the
 * background to fit it and fades both parts in. RemoveToolTip fades them out, or clears them at
 * once, and forgets the source object. MakeToolTip does nothing until Start has captured the
 * camera.
 */
using UnityEngine;
using System.Collections;

public class ToolTip : MonoBehaviour {

    public float hideShowTime = 0.125f;
    public Vector2 offsetInPixels = new Vector2(0, 10);
    protected Vector3 offsetInUnits = Vector2.zero;

    protected tk2dSlicedSprite sprite;
    public tk2dTextMesh textMesh;

    protected Camera myCamera;

    [System.NonSerialized] 
    public bool visible = false;
    protected GameObject tooltipSrc;


    protected static ToolTip instance = null;
    public static ToolTip Instance {

        set {
            instance = value;
        }
        get {
            return instance;
        }
    }
   
    // Use this for initialization
    void Start() {
        // Instance is assigned in Start, so any script that reads it before this Start runs sees
        // null or an older tooltip.
        Instance = this;

        sprite = GetComponent<tk2dSlicedSprite>();
        textMesh = GetComponentInChildren<tk2dTextMesh>();

        myCamera = InventoryPanel.Instance.InventoryPreCuttingCamera;
        // Placed one unit in front of the camera so it is inside that camera's view.
        transform.position = myCamera.transform.position + Vector3.forward;
        sprite.viewCamera = myCamera;
        textMesh.viewCamera = myCamera;

        // Both parts start at alpha 0. Commit rebuilds the text mesh so the new colour actually
        // shows.
        sprite.color = new Color(1f, 1f, 1f, 0f);
        textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, 0f);
        textMesh.Commit();

        // Converts the pixel offset into world units at the sprite's depth from the camera, then
        // stores it with z set to 0.
        Vector2 OffsetInUnits = CMHelper.returnSizeInUnitsFromPixelsInDepth(myCamera, offsetInPixels.x, offsetInPixels.y, sprite.transform.position.z - myCamera.transform.position.z);
        offsetInUnits = new Vector3(OffsetInUnits.x, OffsetInUnits.y, 0);
    }

    public void MakeToolTip(string name, GameObject src) {

        // Returns early until Start has set the camera.
        if (myCamera == null) return;

        tooltipSrc = src;

        textMesh.transform.localPosition = new Vector3(0f, 0f, -1f);
        // maxChars is set one above the name's length so the new text is not cut off.
        textMesh.maxChars = name.Length + 1;
        textMesh.text = name;
        textMesh.anchor = TextAnchor.MiddleCenter;
        textMesh.Commit();
        Vector2 textMeshSize = textMesh.GetMeshDimensionsForString(textMesh.text);
        // The background is the text's measured size plus 10 by 5 units of padding, converted to
        // pixels at the sprite's depth.
        sprite.dimensions = CMHelper.returnSizeInPixelsFromUnitsInDepth(myCamera, Mathf.Abs(textMeshSize.x) + 10, Mathf.Abs(textMeshSize.y) + 5, sprite.transform.position.z - myCamera.transform.position.z);

        ShowObjects();
    }

    public void RemoveToolTip() {
        RemoveToolTip( false );
    }

    // removes tooltip from place
    public void RemoveToolTip( bool immediate ) {
        HideObjects( immediate );
        tooltipSrc = null;
    }

    void ShowObjects() {
        // Does nothing on an inactive object, and visible then keeps its old value.
        if (!gameObject.activeInHierarchy) return;
        iTween.Stop(sprite.gameObject);
        iTween.Stop(textMesh.gameObject);

        StartCoroutine(ShowRoutine());
        visible = true;
    }

    IEnumerator ShowRoutine() {
        // The fade begins at the end of the frame, after the Stop calls above. It goes to alpha
        // 0.8 for the background and 1 for the text over 0.125 s.
        yield return new WaitForEndOfFrame();
        iTween.ColorTo(sprite.gameObject, iTween.Hash("a", 0.8f, "time", 0.125f));
        iTween.ColorTo(textMesh.gameObject, iTween.Hash("a", 1, "time", 0.125f));
    }

    void HideObjects( bool immediate ) {
        if (!gameObject.activeInHierarchy ) return;
        iTween.Stop(sprite.gameObject);
        iTween.Stop(textMesh.gameObject);

        // The immediate path sets alpha directly, with no tween.
        if (immediate) {
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f);
            textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, 0f);
            textMesh.Commit();
        } else {
            StartCoroutine(HideRoutine());
        }
        visible = false;
    }

    IEnumerator HideRoutine() {
        yield return new WaitForEndOfFrame();
        iTween.ColorTo(sprite.gameObject, iTween.Hash("a", 0, "time", 0.125f));
        iTween.ColorTo(textMesh.gameObject, iTween.Hash("a", 0, "time", 0.125f));
    }

    // move tooltip to new pos
    public void MoveToolTip(Vector3 vec) {
        gameObject.transform.position = vec;
    }

    public void PositionTooltip( Vector3 objectPosition, Bounds objectBounds ) {
        // Centres on the object and stacks the sprite above its bounds. For example, an object at
        // y=5 with extents.y=1 and sprite extents.y=0.5 gives y=6.5, and z is the camera z plus 2.
        transform.position = new Vector3( objectPosition.x, objectPosition.y, myCamera.transform.position.z + 2f ) +
            new Vector3( 0f, objectBounds.extents.y, 0f ) + new Vector3( 0f, sprite.GetUntrimmedBounds().extents.y, 0f );
        sprite.MakePixelPerfect();
        textMesh.transform.localPosition = new Vector3( 0f, 0f, -1f );
        textMesh.MakePixelPerfect();
    }
}
