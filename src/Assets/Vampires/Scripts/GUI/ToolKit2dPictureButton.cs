using UnityEngine;

/// <summary>
/// A button drawn by a tk2d sprite: it shows its default, hover and down sprites (-1 = keep the current one)
/// and raises the click on release.
/// </summary>
public class ToolKit2dPictureButton : ToolKit2dButton
{
	public int buttonDefaultSpriteId = -1;
	public int buttonHoverSpriteId = -1;
	public int buttonDownSpriteId = -1;
	
	public bool isEnabled = true;
	
	protected tk2dBaseSprite sprite;
	// the pointer is over the button (a release is reported as up outside too)
	protected bool isOver;
	
	public bool Enabled
	{
		get { return isEnabled; }
		set
		{
			isEnabled = value;
			wasDown = false;
			ShowSprite(buttonDefaultSpriteId);
		}
	}
	
	public override void Start()
	{
		if (sprite == null)
		{
			sprite = GetComponent<tk2dBaseSprite>();
		}
		
		if (buttonDefaultSpriteId == -1 && sprite != null)
		{
			buttonDefaultSpriteId = sprite.spriteId;
		}
		
		if (Application.isPlaying)
		{
			DeviceInput input = GetComponent<DeviceInput>();
			if (input == null)
			{
				input = gameObject.AddComponent<DeviceInput>();
			}
			input.OnDown -= OnDown;
			input.OnEnter -= OnEnter;
			input.OnExit -= OnExit;
			input.OnUp -= OnUp;
			input.OnUpOutside -= OnUpOutside;
			
			input.OnDown += OnDown;
			input.OnEnter += OnEnter;
			input.OnExit += OnExit;
			input.OnUp += OnUp;
			input.OnUpOutside += OnUpOutside;
		}
	}
	
	/// <summary>
	/// Changes the sprite shown at rest and shows it now.
	/// </summary>
	public void SetButtonDefaultSpriteId(int id)
	{
		buttonDefaultSpriteId = id;
		ShowSprite(id);
	}
	
	protected void ShowSprite(int id)
	{
		if (sprite == null)
		{
			sprite = GetComponent<tk2dBaseSprite>();
		}
		if (id != -1 && sprite != null)
		{
			sprite.spriteId = id;
		}
	}
	
	public override void OnEnter(GameObject sender)
	{
		isOver = true;
		if (isEnabled)
		{
			ShowSprite(buttonHoverSpriteId);
		}
	}
	
	public override void OnExit(GameObject sender)
	{
		isOver = false;
		if (isEnabled && !wasDown)
		{
			ShowSprite(buttonDefaultSpriteId);
		}
	}
	
	public override void OnDown(GameObject sender)
	{
		if (isEnabled)
		{
			ShowSprite(buttonDownSpriteId);
			wasDown = true;
		}
	}
	
	public override void OnUp(GameObject sender)
	{
		if (isEnabled)
		{
			ShowSprite(buttonHoverSpriteId != -1 ? buttonHoverSpriteId : buttonDefaultSpriteId);
			
			RaiseClickedEvent();
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup(soundGroup, clickSoundName);
			
			wasDown = false;
		}
	}
	
	public override void OnUpOutside(GameObject sender)
	{
		wasDown = false;
		if (isEnabled)
		{
			ShowSprite(isOver && buttonHoverSpriteId != -1 ? buttonHoverSpriteId : buttonDefaultSpriteId);
		}
	}
}
