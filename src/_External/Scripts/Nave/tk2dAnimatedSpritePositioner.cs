/*
 * Positioner for a tk2dAnimatedSprite. It caches the sprite and its current definition, makes it
 * pixel-perfect on request, and, while a camera is set, re-syncs each frame when the transform's
 * position or local scale differs from the cached values.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Vampires/tk2dAnimatedSpritePositioner")]
public class tk2dAnimatedSpritePositioner : tk2dSpritePositioner
{
		
	public override void UpdateComponent ()
	{
		// Without a tk2dAnimatedSprite on the object, the next line throws on the null reference.
		_sprite = GetComponent<tk2dAnimatedSprite> ();
		_spriteDef = _sprite.Collection.spriteDefinitions [_sprite.spriteId];
		UpdateDetermineComponent();
	}
	
	public override void DoMakePixelPerfect ()
	{
		if (autoPixelPerfect)
		{
			_sprite.MakePixelPerfect ();
			BoundSize = _sprite.GetUntrimmedBounds().size;
		}
	}
	
 #region Update   
	public override void Update ()
	{
		if (RepresentCamera)
		{
			if (previousTransform != trans.position)
			{
				/* Проверка изменения репрезентного положения позиции. */
				CorrectionPositionFromTransform();
			}
			
			if (previousScale != trans.localScale) {
                CorrectionScaleFromEditor();
            }
		}
	}
  #endregion      
}
