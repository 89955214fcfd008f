/*
 * After the base mounter sets the localized text, fits the text to a box collider and aligns it to
 * one of nine anchor points inside the collider's bounds. The text is moved by the gap between
 * matching anchor points of the two bounds, and the collider's center is moved back by the same
 * amount. A ResizableTextDialog on the parent is then initialized again.
 */
using UnityEngine;

public class LocalizationStringMounterToCollider : LocalizationStringMounter
{
    public enum Anchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight };

    public Collider myCollider;
    public Anchor myAnchorCollider = Anchor.MiddleCenter;

    public override void Init()
    {
        base.Init();

        // Falls back to the collider on this object when none is assigned.
        if (myCollider == null)
            myCollider = collider;

        if (myCollider != null)
        {
            // textMesh is passed by reference, so TextFormer may replace the mesh this component
            // holds.
            TextFormer.CreateTextFromCollider(ref textMesh, myCollider);

            // Committing here makes the renderer bounds read below match the formed text.
            textMesh.MakePixelPerfect();
            textMesh.Commit();

            Bounds myTextBounds = textMesh.GetComponent<MeshRenderer>().bounds;
            Bounds myColliderBounds = (myCollider as BoxCollider).bounds;
            Vector3 shift = new Vector3(0, 0, 0);


            // Each case takes min, center or max on x and on y for its anchor and subtracts the
            // text's value from the collider's: for MiddleLeft with collider min.x -50 and text
            // min.x -30, shift.x is -20 and the text moves 20 units left.
            switch (myAnchorCollider)
            {
                case Anchor.UpperLeft:
                    shift = new Vector3(myColliderBounds.min.x - myTextBounds.min.x, myColliderBounds.max.y - myTextBounds.max.y, 0.0f);
                    break;
                case Anchor.UpperCenter:
                    shift = new Vector3(myColliderBounds.center.x - myTextBounds.center.x, myColliderBounds.max.y - myTextBounds.max.y, 0.0f);
                    break;
                case Anchor.UpperRight:
                    shift = new Vector3(myColliderBounds.max.x - myTextBounds.max.x, myColliderBounds.max.y - myTextBounds.max.y, 0.0f);
                    break;
                case Anchor.MiddleLeft:
                    shift = new Vector3(myColliderBounds.min.x - myTextBounds.min.x, myColliderBounds.center.y - myTextBounds.center.y, 0.0f);
                    break;
                case Anchor.MiddleCenter:
                    shift = new Vector3(myColliderBounds.center.x - myTextBounds.center.x, myColliderBounds.center.y - myTextBounds.center.y, 0.0f);
                    break;
                case Anchor.MiddleRight:
                    shift = new Vector3(myColliderBounds.max.x - myTextBounds.max.x, myColliderBounds.center.y - myTextBounds.center.y, 0.0f);
                    break;
                case Anchor.LowerLeft:
                    shift = new Vector3(myColliderBounds.min.x - myTextBounds.min.x, myColliderBounds.min.y - myTextBounds.min.y, 0.0f);
                    break;
                case Anchor.LowerCenter:
                    shift = new Vector3(myColliderBounds.center.x - myTextBounds.center.x, myColliderBounds.min.y - myTextBounds.min.y, 0.0f);
                    break;
                case Anchor.LowerRight:
                    shift = new Vector3(myColliderBounds.max.x - myTextBounds.max.x, myColliderBounds.min.y - myTextBounds.min.y, 0.0f);
                    break;
            }

            (myCollider as BoxCollider).center -= shift;
            // The box center was pushed back by the same shift, so when the collider belongs to
            // this transform it stays in place while only the text moves.
            textMesh.transform.Translate(shift);

            textMesh.MakePixelPerfect();
            textMesh.Commit();

            if(transform.parent.GetComponent<ResizableTextDialog>() != null)
                transform.parent.GetComponent<ResizableTextDialog>().Init();
        }
        else
            Debug.LogError(gameObject.name + " Attention! Collider is not assigned!");
    }
}
