/*
 * A sprite toggle: releasing flips isChecked and reports the new state through OnCheckedChanged.
 * The sprite chosen on enter, exit and press depends on that state, and any sprite id of -1 leaves
 * the current sprite as it is.
 */
using UnityEngine;


public class CheckBox : SpriteButton
{
	public delegate void OnCheckedChangedDelegate(bool state);
	public event OnCheckedChangedDelegate OnCheckedChanged;
	
	public bool isChecked = false;
	public int buttonCheckedHoverSpriteId = -1;
	
	public override void OnEnter(GameObject sender)
	{
		if (!isChecked)
		{
			if (buttonHoverSpriteId != -1)
			{
				sprite.spriteId = buttonHoverSpriteId;
			}
		}
		else
		{
			if (buttonCheckedHoverSpriteId != -1)
			{
				sprite.spriteId = buttonCheckedHoverSpriteId;
			}			
		}
	}
	
	public override void OnExit(GameObject sender)
	{
		// While checked, the down sprite is the resting image; wasDown keeps the pressed image if
		// the pointer leaves during a press.
		if (!isChecked)
		{
			if (buttonDefaultSpriteId != -1 && !wasDown)
			{
				sprite.spriteId = buttonDefaultSpriteId;
			}
		}
		else if (buttonDownSpriteId != -1 && !wasDown)
		{
			sprite.spriteId = buttonDownSpriteId;
		}
	}
	
	public override void OnDown(GameObject sender)
	{
		if (!isChecked)
		{
			if (buttonDownSpriteId != -1)
			{
				sprite.spriteId = buttonDownSpriteId;
			}
		}
		else if (buttonDefaultSpriteId != -1)
		{
			sprite.spriteId = buttonDefaultSpriteId;
		}
		wasDown = true;
	}
	
	public override void OnUp(GameObject sender)
	{
		// OnUp changes no sprite and raises no click event; the new state reaches only
		// OnCheckedChanged listeners.
		isChecked = !isChecked;
		if (OnCheckedChanged != null)
		{
			OnCheckedChanged.Invoke(isChecked);
		}
		wasDown = false;
	}
}
