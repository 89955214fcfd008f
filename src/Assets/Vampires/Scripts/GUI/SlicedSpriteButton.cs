/*
 * Picture button using this object's tk2dSlicedSprite, set before the base Start runs.
 */
using UnityEngine;


[RequireComponent(typeof(tk2dSlicedSprite))]
public class SlicedSpriteButton : ToolKit2dPictureButton
{	
	public override void Start()
	{
		sprite = GetComponent<tk2dSlicedSprite>();
		base.Start();
	}
}
