/*
 * Assigns one layer to a GameObject and to all its descendants, inactive ones included.
 */
using UnityEngine;

public static class LayerHelper
{
	public static void SetLayerRecursive( GameObject go, int layer )
	{
		go.layer = layer;
		Transform[] transforms = go.GetComponentsInChildren< Transform >( true );
		for( int i = 0; i < transforms.Length; i++ )
		{
			transforms[ i ].gameObject.layer = layer;
		}
	}
}
