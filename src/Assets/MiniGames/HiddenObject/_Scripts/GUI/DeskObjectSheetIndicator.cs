/*
 * Lays out a centered row of clones of templateEmptyIndicator under this object and moves
 * templateFullIndicator onto one of them. RebuildIndicator must run first, since SetIndicator does
 * nothing while the row is empty; Awake stores the component in the static instance, so the last
 * one to wake is the one reachable there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DeskObjectSheetIndicator : MonoBehaviour
{
    public GameObject templateFullIndicator;

    public GameObject templateEmptyIndicator;

    public static DeskObjectSheetIndicator instance = null;

    /// <summary>
    /// Clones of templateEmptyIndicator in row order; the list grows and shrinks at its end so
    /// existing clones are reused.
    /// </summary>
    private List<Transform> EmptyIndicators = new List<Transform>();

    private Vector2 SizeOfIndicator = Vector2.zero;


    private void Awake()
    {
        DeskObjectSheetIndicator.instance = this;
    }


    private void OnEnableInterface()
    {
        if( this.templateEmptyIndicator != null )
        {
            Extensions.TransparentSprite( this.templateEmptyIndicator );
        }
    }

    /// <summary>
    /// With n above 1 the row is resized to exactly n clones; with n of 0 or 1 every clone is
    /// destroyed and both templates go to Extensions.TransparentSprite.
    /// </summary>
    public void RebuildIndicator( int n )
    {
        if( n > 1 )
        {
            this.SizeOfIndicator = this.templateEmptyIndicator.GetComponent<tk2dSprite>().GetBounds().size;
            if( this.EmptyIndicators.Count < n )
            {
                int num = n - this.EmptyIndicators.Count;
                for( int i = 0; i < num; i++ )
                {
                    GameObject gameObject = ( GameObject )UnityEngine.Object.Instantiate( this.templateEmptyIndicator );
                    this.EmptyIndicators.Add( gameObject.transform );
                }
            }
            else if( this.EmptyIndicators.Count > n )
            {
                int num = this.EmptyIndicators.Count - n;
                while( num-- > 0 )
                {
                    UnityEngine.Object.Destroy( this.EmptyIndicators[this.EmptyIndicators.Count - 1].gameObject );
                    this.EmptyIndicators.RemoveAt( this.EmptyIndicators.Count - 1 );
                }
            }
            // Each clone's center is at (2i+1) half-widths plus a 3-unit gap per earlier clone:
            // with width 10 and n = 3 the centers are 5, 18 and 31.
            float num2 = this.SizeOfIndicator.x / 2f;
            float num3 = 3f;
            for( int i = 0; i < this.EmptyIndicators.Count; i++ )
            {
                Transform transform = this.EmptyIndicators[i];
                transform.parent = base.gameObject.transform;
                transform.localPosition = new Vector3( ( float )( 2 * i + 1 ) * num2 + num3 * ( float )i, 0f, 0f );
                Extensions.WhiteSprite( transform.gameObject );
            }
            // Half the row's total width is subtracted so the row is centered on this object:
            // three widths plus two gaps is 36, half is 18, giving -13, 0 and 13.
            float num4 = ( num2 * ( float )this.EmptyIndicators.Count * 2f + num3 * ( float )( this.EmptyIndicators.Count - 1 ) ) * 0.5f;
            for( int i = 0; i < this.EmptyIndicators.Count; i++ )
            {
                this.EmptyIndicators[i].localPosition += new Vector3( -num4, 0f, 0f );
            }
        }
        else
        {
            for( int i = this.EmptyIndicators.Count - 1; i >= 0; i-- )
            {
                UnityEngine.Object.Destroy( this.EmptyIndicators[i].gameObject );
            }
            this.EmptyIndicators.Clear();
            Extensions.TransparentSprite( this.templateEmptyIndicator );
            Extensions.TransparentSprite( this.templateFullIndicator );
        }
    }

    /// <summary>
    /// Clamps n into 0 to count-1, so an out-of-range index marks the first or last clone, and
    /// places the full marker one unit back along z from that clone.
    /// </summary>
    public void SetIndicator( int n )
    {
        if( this.EmptyIndicators.Count > 0 )
        {
            if( n < 0 )
            {
                n = 0;
            }
            if( n > this.EmptyIndicators.Count - 1 )
            {
                n = this.EmptyIndicators.Count - 1;
            }
            if( this.templateFullIndicator != null )
            {
                this.templateFullIndicator.transform.localPosition = this.EmptyIndicators[n].transform.localPosition + Vector3.back;
                Extensions.WhiteSprite( this.templateFullIndicator );
            }
        }
    }
}
