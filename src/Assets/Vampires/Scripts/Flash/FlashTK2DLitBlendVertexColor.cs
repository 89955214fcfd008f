/*
 * At Start, re-shades the movie clip of this object's MovieClipBehaviour with the shader found as
 * tk2d/LitBlendVertexColor.
 */
using UnityEngine;


public class FlashTK2DLitBlendVertexColor : FlashShaderMounter
{
	void Start () 
	{
		ReplaceMaterials(GetComponent<MovieClipBehaviour>().movieClip, Shader.Find("tk2d/LitBlendVertexColor"));
	}
}
