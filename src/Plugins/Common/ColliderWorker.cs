/*
 * Switches colliders on and off, either on one object, through an object's hierarchy, or across
 * the whole scene by filter. The DisableAll methods only touch colliders that are enabled when
 * called, and they return exactly those. Handing the returned list to EnableColliders therefore
 * restores the earlier state without enabling colliders that were already off. The portal and
 * non-portal filters read each collider's ObjectPassType and its root's Window component, and they
 * leave alone colliders with z below -10.
 */
using System.Collections.Generic;
using UnityEngine;
public static class ColliderWorker
{
	/// <summary>
	/// Extension form; acts only on the first Collider on go itself, not on its children, and does
	/// nothing when go or the collider is null.
	/// </summary>
	public static void UnActivateCollider( this GameObject go )
	{
		if(go==null) return;

		Collider collider = getCollider( go );
		if( collider!=null )
		if( collider.enabled )
		collider.enabled = false;
	}

	/// <summary>
	/// The reverse of UnActivateCollider, called as a plain static method.
	/// </summary>
	public static void ActivateCollider( GameObject go )
	{
		if(go==null) return;

		Collider collider = getCollider( go );
		if( collider!=null )
		if( !collider.enabled )
		collider.enabled = true;
	}

	public static void ActivateRecursivilityColliders( GameObject go )
	{
		if(go==null) return;
		
		// GetComponentsInChildren includes go's own colliders but, with no includeInactive
		// argument, skips inactive children.
		Collider[] colliders = go.GetComponentsInChildren<Collider>();
		foreach( Collider collider in colliders )
		{
			if( !collider.enabled )
			collider.enabled = true;
		}
	}
	
	public static void UnActivateRecursivilityColliders( GameObject go )
	{
		if(go==null) return;
		
		Collider[] colliders = go.GetComponentsInChildren<Collider>();
		foreach( Collider collider in colliders )
		{
			if( collider.enabled )
			collider.enabled = false;
		}
	}

	/// <summary>
	/// Returns the first Collider on go only, or null for a null object.
	/// </summary>
	public static Collider getCollider( GameObject go )
	{
		if(go==null) return null;

		return go.GetComponent<Collider>();
	}

	/// <summary>
	/// Returns the colliders it turned off, so EnableColliders can restore them later.
	/// </summary>
	public static List<Collider> DisableAllNonPortalColliders(  ){
		List<Collider> ret = new List<Collider>();
		Collider[] cols = (Collider[])Object.FindObjectsOfType( typeof(Collider) );
		for( int i = 0; i < cols.Length; i++ ){
			if( cols[i].enabled == false )
				continue;

			// transform.root is the object itself when it has no parent, so this keeps colliders
			// whose topmost object has no Window.
			if( ( cols[i].gameObject.transform.root != null && cols[i].gameObject.transform.root.GetComponent<Window>() == null ) ||
			   ( cols[i].gameObject.transform.root == null ) )
			{
				// Colliders with world z below -10 are left alone; a z of exactly -10 is still
				// handled.
				if( cols[i].gameObject.transform.position.z >= -10.0f ){
					ObjectPassType pass = cols[i].GetComponent<ObjectPassType>();
					// Only colliders with an ObjectPassType and no HiddenSymbol are disabled, and
					// only when the type is none of the four Level directions; colliders without
					// an ObjectPassType stay on.
					if( pass != null && cols[i].GetComponent<HiddenSymbol>() == null && 
					   (pass.Type != ObjectPassType.PassType.LevelBackward && pass.Type != ObjectPassType.PassType.LevelForward
					    && pass.Type != ObjectPassType.PassType.LevelLeft && pass.Type != ObjectPassType.PassType.LevelRight )){
						cols[i].enabled = false;
						ret.Add( cols[i] );
					}
				}
			}
		}
		return ret;
	}

	public static List<Collider> DisableAllPortalColliders(  ){
		List<Collider> ret = new List<Collider>();
		Collider[] cols = (Collider[])Object.FindObjectsOfType( typeof(Collider) );
		for( int i = 0; i < cols.Length; i++ ){
			if( cols[i].enabled == false )
				continue;
			
			if( ( cols[i].gameObject.transform.root != null && cols[i].gameObject.transform.root.GetComponent<Window>() == null ) ||
			   ( cols[i].gameObject.transform.root == null ) )
			{
				if( cols[i].gameObject.transform.position.z >= -10.0f ){
					ObjectPassType pass = cols[i].GetComponent<ObjectPassType>();
					// A collider without its own ObjectPassType borrows its parent's, but only
					// when the parent also has a Rigidbody.
					if( pass == null && cols[i].transform.parent != null && cols[i].transform.parent.GetComponent<ObjectPassType>() != null && cols[i].transform.parent.GetComponent<Rigidbody>() != null )
					{
						pass = cols[i].transform.parent.GetComponent<ObjectPassType>();
					}

					if( pass != null && cols[i].GetComponent<HiddenSymbol>() == null ){
						// Here the four Level directions plus HiddenObject and MiniGame are the
						// types disabled, the opposite of the non-portal filter for the Level
						// types.
						if(( pass.Type == ObjectPassType.PassType.LevelBackward ||
						   pass.Type == ObjectPassType.PassType.LevelForward ||
						   pass.Type == ObjectPassType.PassType.LevelLeft ||
						   pass.Type == ObjectPassType.PassType.LevelRight ||
						   pass.Type == ObjectPassType.PassType.HiddenObject ||
						   pass.Type == ObjectPassType.PassType.MiniGame )){
							cols[i].enabled = false;
							ret.Add( cols[i] );
						}
					}
				}
			}
		}
		return ret;
	}

	public static void EnableColliders( List<Collider> disabledColliders ){
		if( disabledColliders == null )
			return;
		
		for(  int i = 0; i < disabledColliders.Count; i++ ){
			// Destroyed entries compare equal to null and are skipped; the list itself is not
			// changed.
			if( disabledColliders[i] != null && disabledColliders[i].enabled == false )
			{
				disabledColliders[i].enabled = true;
			}
		}
	}

	/// <summary>
	/// Disables every enabled collider except the excepted one and those whose root carries a
	/// Window styled TopMost or Interface, so those windows keep their colliders.
	/// </summary>
	public static List<Collider> DisableAllSceneColliders(Collider except = null)
    {
        List<Collider> ret = new List<Collider>();
        Collider[] cols = (Collider[])Object.FindObjectsOfType(typeof(Collider));
        for (int i = 0; i < cols.Length; i++)
        {
            if(cols[i].enabled==false)
                continue;

            if( cols[ i ].gameObject.transform.root != null && cols[ i ].gameObject.transform.root.GetComponent<Window>() != null &&
                ( cols[ i ].gameObject.transform.root.GetComponent<Window>().style == Window.WindowStyle.TopMost ||
                  cols[ i ].gameObject.transform.root.GetComponent<Window>().style == Window.WindowStyle.Interface ) )
                continue;

			if( except != null && cols[i] == except )
				continue;

            cols[i].enabled = false;
            ret.Add(cols[i]);
        }

        return ret;
    }

	/// <summary>
	/// Like DisableAllSceneColliders without the Window check; when except is null, no collider is
	/// spared.
	/// </summary>
	public static List<Collider> DisableAllColliders(Collider except){
		List<Collider> ret = new List<Collider>();
		Collider[] cols = (Collider[])Object.FindObjectsOfType( typeof(Collider) );
		for( int i = 0; i < cols.Length; i++ ){
			if( cols[i].enabled == false )
				continue;
			
			if( except != null && cols[i] == except )
				continue;

			cols[i].enabled = false; 
			ret.Add( cols[i] );
		}

		return ret;
	}

	public static List<Collider> DisableAllObjectsColliders( GameObject src,  Collider except)
    {
        List<Collider> ret = new List<Collider>();
        // Limited to src's active hierarchy, including src itself; src must not be null.
        Collider[] cols = src.GetComponentsInChildren<Collider>();
        for (int i = 0; i < cols.Length; i++)
        {
            if(cols[i].enabled == false)
                continue;

			if( except != null && cols[i] == except )
                continue;

            cols[i].enabled = false;
            ret.Add(cols[i]);
        }

        return ret;
    }
}
