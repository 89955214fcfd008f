/*
 * Picture button using this object's tk2dSprite, set before the base Start runs.
 */
using UnityEngine;


[RequireComponent(typeof(tk2dSprite))]
[ExecuteInEditMode]
public class SpriteButton : ToolKit2dPictureButton
{
	public override void Start()
	{
		sprite = GetComponent<tk2dSprite>();
		base.Start();
	}
}
