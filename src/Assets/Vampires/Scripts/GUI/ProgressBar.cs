/*
 * A Slider shown as a fill bar: setting Vaule clamps through SetPosition and then shrinks the
 * sliced sprite's width to that percentage of its width at Start.
 */
using UnityEngine;


public class ProgressBar : Slider
{
	public int StartValue = 100;

	Vector2 maxDimension = Vector2.zero;
	private int value;
	tk2dSlicedSprite sprite;

	public int Vaule
	{
		get
		{
			return value;
		}
		set
		{
			this.value = value;
			UpdateSprite();
		}
	}
	void Start()
	{
		value = StartValue;
		sprite = GetComponent<tk2dSlicedSprite>();
		maxDimension = sprite.dimensions;
		UpdateSprite();
	}
	
	void UpdateSprite()
	{
		SetPosition (value, false);
		// Width scales as position / 100: a start width of 200 and a value of 40 give 80, and
		// borderLeft gets the same fraction.
		float newSize = maxDimension.x * position / 100;
		sprite.dimensions = new Vector2(newSize, maxDimension.y);
		
		sprite.borderLeft = newSize / maxDimension.x;
		sprite.Build();
	}
}
