using UnityEngine;

/// <summary>
/// Fades a mesh: alpha (set by code or animated) is written to its renderer's material color whenever it changes.
/// </summary>
public class MeshFader : MonoBehaviour
{
	public float alpha = 1f;
	
	protected float appliedAlpha = -1f;
	
	void Start()
	{
		Apply();
	}
	
	void LateUpdate()
	{
		if (alpha != appliedAlpha)
		{
			Apply();
		}
	}
	
	void Apply()
	{
		if (renderer == null || renderer.material == null)
			return;
		Color c = renderer.material.color;
		renderer.material.color = new Color(c.r, c.g, c.b, alpha);
		appliedAlpha = alpha;
	}
}
