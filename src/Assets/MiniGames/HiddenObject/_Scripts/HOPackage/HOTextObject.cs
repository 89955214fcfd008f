/*
 * Builds text labels as tk2d text meshes cloned from a shared font template, with an optional
 * offset shadow copy and an animated strike-through line. The template and the line prefab are
 * static: the first CreateTextObject call creates them and every later label reuses them, so that
 * call needs the LocalizationManager and DeskObject.Instance to be ready. The shadow is built once
 * and then hidden or shown; the cross is built once and afterwards only hidden.
 */
using UnityEngine;

public class HOTextObject : MonoBehaviour
{
    private static GameObject templateText = null;

    private static GameObject crossLine = null;

    private static Color textColor = Color.black;

    private static Color shadowColor = new Color( 1f, 1f, 1f, 1f );

    public tk2dTextMesh baseText;

    private tk2dTextMesh shadowText;

    private tk2dSprite crossText;

    private Transform crossTextTransform;

    public static HOTextObject CreateTextObject( string Text, GameObject Parent )
    {
        if( templateText == null )
        {
            templateText = GlobalsBridge.Instance.LocalizationManager.CurLocalization.GetItem<Localizedtk2dStyle>( "HOText" ).InstanciateFont( "HOTextItem" );
            templateText.GetComponent<tk2dTextMesh>().viewCamera = DeskObject.Instance.HOPreCuttingCamera;
            templateText.GetComponent<tk2dTextMesh>().anchor = TextAnchor.MiddleCenter;
            templateText.transform.position = new Vector3( 0f, 0f, -1000f );
            templateText.transform.localScale = new Vector3( 1f, 1f, 1f );
        }

        if( crossLine == null )
        {
            crossLine = ( GameObject )Instantiate( Resources.Load( "Prefabs/HiddenObject/CrossLine" ) );
            crossLine.SetActive( false );
            crossLine.GetComponent<tk2dSprite>().viewCamera = DeskObject.Instance.HOPreCuttingCamera;
        }

        GameObject mainTextObject = (GameObject)Instantiate( templateText );
        mainTextObject.transform.parent = DeskObject.Instance.transform;
        HOTextObject res = mainTextObject.AddComponent<HOTextObject>();

        tk2dTextMesh mainTextMesh = mainTextObject.GetComponent<tk2dTextMesh>();

        // maxChars is sized to this first text, so the mesh is built for exactly its character
        // count.
        mainTextMesh.maxChars = Text.Length;
        mainTextMesh.text = Text;

        mainTextMesh.color = textColor;
        mainTextMesh.color2 = textColor;
        mainTextMesh.text = Text;   

        // MakePixelPerfect and Commit run after every property is set, so the mesh is rebuilt once
        // with all of them.
        mainTextMesh.MakePixelPerfect();

        mainTextMesh.Commit();

        res.baseText = mainTextMesh;

        return res;
    }

    /// <summary>
    /// Updates the shadow too, so both copies keep the same text.
    /// </summary>
    public void setText( string text )
    {
        baseText.text = text;
        baseText.Commit();
        if( shadowText != null )
        {
            shadowText.text = text;
            shadowText.Commit();
        }
    }

    /// <summary>
    /// The shadow is a child clone offset by x and y pixels, converted to world units at depth 1
    /// through the positioner's camera; later calls only reactivate it and ignore x and y.
    /// </summary>
    public void ConnectShadow( int x, int y )
    {
        if( shadowText == null )
        {
            shadowText = ( tk2dTextMesh )Instantiate( baseText, baseText.transform.position, Quaternion.identity );
            shadowText.transform.parent = baseText.transform;

            Vector3 shadowOffset = CMHelper.returnUnitsFromPixelsInDepth( shadowText.GetComponent<tk2dTextMeshPositioner>().RepresentCamera, x, y, 1f );
            shadowOffset += baseText.transform.position;

            shadowText.transform.position = shadowOffset;

            shadowText.color = shadowColor;
            shadowText.color2 = shadowColor;

            shadowText.Commit();
        }
        else
        {
            shadowText.gameObject.SetActive( true );
        }
    }

    public void DisconnectShadow()
    {
        if( shadowText != null )
        {
            shadowText.gameObject.SetActive( false );
        }
    }

    public void ConnectCross()
    {
        if( crossText == null )
        {
            GameObject newCrossText = ( GameObject )Instantiate( crossLine );

            crossText = newCrossText.GetComponent<tk2dSprite>();
            crossText.gameObject.SetActive( true );

            float halfPos = baseText.GetComponent<MeshRenderer>().bounds.size.x / 2f;

            crossText.transform.parent = baseText.transform;
            crossTextTransform = crossText.transform;

            // The line's x scale that makes its untrimmed width match the text: a text 4 units
            // wide over a 2-unit sprite gives 2.
            float scaleFactor = baseText.GetComponent<MeshRenderer>().bounds.size.x / crossText.GetComponent<tk2dSprite>().GetUntrimmedBounds().size.x;

            // The line starts at zero width, positioned from the text's left edge, and iTween then
            // grows it over 1.5 seconds.
            crossTextTransform.localScale = new Vector3( 0f, 1f, 1f );
            crossTextTransform.localPosition = new Vector3( -halfPos + crossText.GetComponent<MeshRenderer>().bounds.size.x / 2f, -0.75f, -1f );

            // OnCrossUpdate and EndOfCrossed are called by name on this label's object; each
            // update passes the text's left edge so the line grows rightward from it.
            iTween.ScaleTo( crossText.gameObject, iTween.Hash( new object[] { "scale", new Vector3( scaleFactor, 1f, 1f ), "time", 1.5f, "onupdate", "OnCrossUpdate", "oncomplete", "EndOfCrossed",
                                                                                                              "onupdateparams", -halfPos, "onupdatetarget", gameObject, "oncompletetarget", gameObject } ) );
        }
    }

    private void EndOfCrossed()
    {
        // At the end only x is reset to 0, centering the full-width line on the text horizontally
        // while its y and z stay as they are.
        crossTextTransform.localPosition = new Vector3( 0f, crossTextTransform.localPosition.y, crossTextTransform.localPosition.z );
    }

    public void OnCrossUpdate( float leftXPosition )
    {
        // Places the line half its current width right of the left edge, so its left end stays
        // fixed while its scale grows.
        crossTextTransform.localPosition = new Vector3( leftXPosition + ( crossText.GetComponent<MeshRenderer>().bounds.size.x / 2f ), -0.75f, -1f );
    }

    public void DisconnectCross()
    {
        if( crossText != null )
        {
            crossText.gameObject.SetActive( false );
        }
    }
}
