/*
 * Moves one dialog character on and off screen from the left or right edge. Start caches the
 * view's half-size and the collider's bounds, then parks the hero just past its edge, aligned to
 * the bottom. ShowFirstTime and HideLastTime slide the hero in and out, while Show and Hide fade
 * it for each replica. Tween completions go to the owning DialogController. A speaking animation
 * plays from Show until Hide or the end of the voice clip.
 */
using UnityEngine;
using System;

public class HeroController : MonoBehaviour
{
	public Camera viewCamera;
	
	public enum HeroOrientation
	{
		Left,
		Right,
	}
	
	[SerializeField]
	protected HeroOrientation orientation = HeroOrientation.Left;
	
	/// <summary>
	/// With Hidden starting true and this false, Hide does nothing before the first Show, and the
	/// first Show slides the hero in rather than fading it.
	/// </summary>
	protected bool wasShownFirstTime = false;
	
	protected DialogController controller;
	
	protected Vector2 cameraSize;
	protected Bounds spriteBounds;
	
	[NonSerialized]
	[HideInInspector]
	public float showTime = 2;
	
	[NonSerialized]
	[HideInInspector]
	public iTween.EaseType easeType = iTween.EaseType.easeInOutQuart;
	
	[NonSerialized]
	public bool Hidden = true;
	
	/// <summary>
	/// Collider bounds centre in world space, subtracted so the collider, not the pivot, lines up
	/// with the screen edges.
	/// </summary>
	protected Vector3 offset = Vector3.zero;
	
	public DialogController Controller {get{return controller;} set{controller = value;}}
	
	private void Start()
	{
		// Without a camera nothing is cached, so later moves use zero sizes.
		if (viewCamera == null)
			return;
		cameraSize = new Vector2(viewCamera.orthographicSize*viewCamera.aspect, viewCamera.orthographicSize);
		
		float scl = (orientation == HeroOrientation.Left)?-1:1;
		
		if (collider != null)
		{
			spriteBounds = collider.bounds;
			
			offset = spriteBounds.center;
		}
		
		// Example: orthographic size 5 and aspect 1.5 give half-width 7.5. With extents.x 2, a
		// left-side hero starts at x = -9.5 minus the offset, fully past the left edge.
		transform.position = new Vector3(scl*(cameraSize.x + Mathf.Abs(spriteBounds.extents.x))-offset.x, -cameraSize.y+spriteBounds.extents.y-offset.y, transform.position.z);
	}
	
	public void ShowFirstTime()
	{
		if (wasShownFirstTime)
			return;
		
		float scl = (orientation == HeroOrientation.Left)?-1:1;
		// Target x is the half-width minus the extents, -5.5 in the example, so the outer edge
		// touches the screen edge.
		iTween.MoveTo(gameObject, iTween.Hash("x", scl*(cameraSize.x - Mathf.Abs(spriteBounds.extents.x))-offset.x, "time", showTime, "easetype", easeType, "oncomplete", "OnHeroWasShown", "oncompletetarget", controller.gameObject, "oncompleteparams", this));
		wasShownFirstTime = true;
		Hidden = false;
	}
	
	public void HideLastTime()
	{
		if (Hidden)
			return;
		
		float scl = (orientation == HeroOrientation.Left)?-1:1;
		iTween.MoveTo(gameObject, iTween.Hash("x", scl*(cameraSize.x + Mathf.Abs(spriteBounds.extents.x))-offset.x, "time", showTime, "easetype", easeType, "oncomplete", "OnHeroWasHidden", "oncompletetarget", controller.gameObject, "oncompleteparams", this));
		Hidden = true;
	}
	
	public void Show()
	{
		// The speaking animation starts even when the hero is already visible.
		StartSpeaking();
		if (!wasShownFirstTime)
		{
			ShowFirstTime();
			return;
		}
		if (!Hidden)
			return;
		
		// Fades alpha back in for a hero that has appeared before.
		iTween.ColorTo(gameObject, iTween.Hash("a", 1f, "time", showTime, "oncomplete", "OnHeroWasShown", "oncompletetarget", controller.gameObject, "oncompleteparams", this));
		
		Hidden = false;
	}
	
	public void Hide()
	{
		if (Hidden)
			return;
		StopSpeaking();
		
		iTween.ColorTo(gameObject, iTween.Hash("a", 0f, "time", showTime, "oncomplete", "OnHeroWasHiden", "oncompletetarget", controller.gameObject, "oncompleteparams", this));
		
		Hidden = true;
	}
	
	public void Flip()
	{
		Vector3 scl = transform.localScale;
		scl.Set(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
		transform.localScale = scl;
	}
	
	public HeroOrientation Orientation
	{
		get { return orientation; } 
		set
		{ 
			orientation = value;
			float scl = (orientation == HeroOrientation.Left)?-1:1;
			// Re-parks the hero off screen on the new side, using values cached in Start; before
			// Start they are zero.
			transform.position = new Vector3(scl*(cameraSize.x + Mathf.Abs(spriteBounds.extents.x))-offset.x, -cameraSize.y+spriteBounds.extents.y-offset.y, transform.position.z);
		}
	}
	
	public void StartSpeaking()
	{
		// Restarts the clip from frame 1 when the object has a flash sprite; StopSpeaking holds it
		// on that frame.
		if (Extensions.FlashSprite(gameObject) != null)
			Extensions.FlashSprite(gameObject).movieClip.gotoAndPlay(1);
	}
	public void StopSpeaking()
	{
		if (Extensions.FlashSprite(gameObject) != null)
			Extensions.FlashSprite(gameObject).movieClip.gotoAndStop(1);
	}
	
	// CALLBACKS
	public void HandleSoundFinished(SoundObject sender, AudioManager.Sound sound)
	{
		// Unsubscribes itself, so each sound stops the animation only once.
		sender.SoundFinished-=HandleSoundFinished;
		
		StopSpeaking();
	}
}
