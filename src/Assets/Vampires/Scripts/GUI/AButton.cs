/*
 * Abstract base for GUI buttons. It holds the sound group and the sound names that subclasses
 * play, and a wasDown flag that the press handlers share to track a press in progress. It also
 * holds a click event, raised with this button's GameObject as sender.
 */
using UnityEngine;

public abstract class AButton : MonoBehaviour 
{
	public string soundGroup = "Sounds";
	public string enterSoundName = "Enter";
	public string clickSoundName = "Click";
	
	protected bool wasDown;
	
	public delegate void OnButtonClickedDelegate(GameObject sender);
	public event OnButtonClickedDelegate OnButtonClicked;
	
	public abstract void Start();
	
	public abstract void OnEnter(GameObject sender);
	public abstract void OnExit(GameObject sender);
	public abstract void OnDown(GameObject sender);
	public abstract void OnUp(GameObject sender);
	public abstract void OnUpOutside(GameObject sender);
	
	public virtual void RaiseClickedEvent()
	{
		if (OnButtonClicked != null) 
		{
			OnButtonClicked.Invoke(gameObject);	
		}
	}
}
