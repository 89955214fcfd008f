/*
 * Draws a bar whose width follows a Slider's position from 0 to 100, and re-initialises once per
 * window show.
 */
using UnityEngine;

[RequireComponent (typeof (tk2dSlicedSprite))]
public class MainMenuSliderBarReceiver : MonoBehaviour {
	
	public Slider slider;

	protected tk2dSlicedSprite sprite;
	
	protected bool wasInited = false;
	
	protected Vector2 maxDimension = Vector2.zero;
	
	public virtual void Start () {
		sprite = GetComponent<tk2dSlicedSprite>();
		maxDimension = sprite.dimensions;
	}
	
	/// <summary>
	/// The subscription to slider changes happens only when the SliderStarted message arrives.
	/// </summary>
	void SliderStarted(){
		slider.OnPositionChanged += OnPositionChanged;
	}
	
	/// <summary>
	/// wasInited prevents a second Init when both show messages arrive. OnHideWindow clears it, so
	/// the next show runs Init again.
	/// </summary>
	void OnShowWindow(){
        if (!wasInited)
            Init();
	}

    void OnAnimatedWindowShowStarted() {
        if (!wasInited)
            Init();
    }
	
	void OnHideWindow(){
		wasInited = false;
	}
	
	public virtual void Init(){
		wasInited = true;
	}
	
	public virtual void OnPositionChanged(int pos){
		if(sprite != null){
			
			// With a full width of 200 and pos 25, the width becomes 50 and borderLeft becomes
			// 0.25. Nothing happens before Start has cached the sprite.
			float sizeX = maxDimension.x*pos/100.0f;
			sprite.dimensions = new Vector2(sizeX, maxDimension.y);
			sprite.borderLeft = sizeX/maxDimension.x;
			sprite.Build();
			slider.position = pos;
		}
	}
}
