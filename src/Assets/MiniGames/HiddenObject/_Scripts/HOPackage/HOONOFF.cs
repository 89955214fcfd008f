/*
 * Switches between two states by fading one object in and the other out over half a second,
 * enabling or disabling their colliders, and notifying each listed HiddenObject. Start applies
 * CurrType, and SetCurrentType applies it again.
 */
using System.Collections.Generic;
using UnityEngine;

public class HOONOFF : MonoBehaviour
{
    public enum TypeOfHOONOFF
    {
        ON,
        OFF
    }

    public TypeOfHOONOFF CurrType;

    public GameObject onObject;

    public GameObject offObject;

    public List<HiddenObject> onObjectBlock;

    public List<HiddenObject> offObjectBlock;

    private void Start()
    {
        SetCurrentType();
    }

    public void SetCurrentType()
    {
        Set( CurrType );
    }

    private void Set( HOONOFF.TypeOfHOONOFF t )
    {
        if( t == TypeOfHOONOFF.ON )
        {
            SetOn();
        }
        else
        {
            SetOff();
        }
    }

    private void SetOn()
    {
        On( onObject, onObjectBlock );
        Off( offObject, offObjectBlock );
        // CurrType is set after the swap, so it reflects the last state applied.
        CurrType = TypeOfHOONOFF.ON;
    }

    private void SetOff()
    {
        Off( onObject, onObjectBlock );
        On( offObject, offObjectBlock );
        CurrType = TypeOfHOONOFF.OFF;
    }

    private void On( GameObject go, List<HiddenObject> onObjectBlock1 )
    {
        // With includechildren false only the object's own color is faded; child colors are left
        // unchanged.
        iTween.ColorTo( go, iTween.Hash( new object[] { "a", 1, "time", 0.5f, "includechildren", false } ) );
        ColliderWorker.ActivateRecursivilityColliders( go );
        foreach( HiddenObject onObject12 in onObjectBlock1 )
        {
            // Null entries in the block lists are skipped.
            if( onObject12 != null )
            {
                onObject12.SetOnFromHOONOFF();
            }
        }
    }

    private void Off( GameObject go, List<HiddenObject> offObjectBlock1 )
    {
        iTween.ColorTo( go, iTween.Hash( new object[] { "a", 0, "time", 0.5f, "includechildren", false } ) );

        ColliderWorker.UnActivateRecursivilityColliders( go );
        foreach( HiddenObject onObject12 in offObjectBlock1 )
        {
            if( onObject12 != null )
            {
                onObject12.SetOffFromHOONOFF();
            }
        }
    }
}
