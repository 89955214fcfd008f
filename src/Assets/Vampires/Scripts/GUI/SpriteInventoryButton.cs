/*
 * On release, an enabled button shows its hover sprite, raises its click event, and then plays its
 * click sound after a delay.
 */
using UnityEngine;


[RequireComponent(typeof(tk2dSprite))]
public class SpriteInventoryButton : SpriteButton
{
	
	public float timeDelayClick = 0;

	public override void Start()
	{
		sprite = GetComponent<tk2dSprite>();
		base.Start();
	}
	
	public override void OnUp(GameObject sender)
	{
		if (isEnabled)
		{
			if (buttonHoverSpriteId != -1)
			{
				sprite.spriteId = buttonHoverSpriteId;
			}
			
			RaiseClickedEvent();
			// Invoke finds the method by its name string, so renaming DelayClickSound would
			// silently stop the sound.
			Invoke ("DelayClickSound", timeDelayClick);
			
			wasDown = false;
		}
	}
    public void DelayClickSound()
    {
        GlobalsBridge.Instance.AudioManager.PlaySoundInGroup(soundGroup, clickSoundName);
    }
}
