/*
 * Gives every material drawn by a Sprite in a display-object tree the given shader and keeps its
 * main texture. Children are visited only inside Sprite containers, so a container that is not a
 * Sprite ends the walk on its branch.
 */
using pumpkin.display;
using SpritePumkin = pumpkin.display.Sprite;
using UnityEngine;


public class FlashShaderMounter : MonoBehaviour
{
	public virtual void ReplaceMaterials(DisplayObjectContainer parent, Shader shader)
	{
		if (parent is SpritePumkin)
		{
			SpritePumkin displayObject = parent as SpritePumkin;
			for (int i = 0; i < displayObject.graphics.drawOPs.Count; i++)
			{
				GraphicsDrawOP drawOP = displayObject.graphics.drawOPs[i];
				if (drawOP.material != null)
				{
					Texture tex = drawOP.material.mainTexture;
					drawOP.material.shader = shader;
					drawOP.material.mainTexture = tex;
				}
			}
			for (int i = 0; i < parent.numChildren; i++)
			{
				DisplayObject child = parent.getChildAt(i);
				if (child is DisplayObjectContainer)
				{
					ReplaceMaterials(child as DisplayObjectContainer, shader);
				}
			}
		}
	}
}
