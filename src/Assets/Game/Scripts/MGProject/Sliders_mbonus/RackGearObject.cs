/*
 * Holds inspector-set material, depth and cog dimensions for a rack gear; Start is empty.
 */
using UnityEngine;

public class RackGearObject : MonoBehaviour
{
	
	public Material material;
	public float CogWidth = 0.5f;
	public float CogHeight = 0.35f;
	public int CogCount = 6;
	public float Depth = 0.2f;
	
	public float CogAlpha = 30;

	public float m = 0.25f;
	
	void Start ()
	{
	}
}
