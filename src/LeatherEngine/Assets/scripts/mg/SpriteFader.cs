using UnityEngine;

/// <summary>
/// Fades a tk2d sprite: alpha (set by code or animated) is written to the sprite's color whenever it changes.
/// </summary>
[RequireComponent(typeof(tk2dSprite))]
public class SpriteFader : MonoBehaviour
{
	public float alpha = 1f;
	
	protected tk2dBaseSprite sprite;
	protected float appliedAlpha = -1f;
	
	void Start() {
		sprite = GetComponent<tk2dBaseSprite>();
		Apply();
	}
	
	void LateUpdate() {
		if (alpha != appliedAlpha) {
			Apply();
		}
	}
	
	void Apply() {
		if (sprite == null)
			return;
		Color c = sprite.color;
		sprite.color = new Color(c.r, c.g, c.b, alpha);
		appliedAlpha = alpha;
	}
}
