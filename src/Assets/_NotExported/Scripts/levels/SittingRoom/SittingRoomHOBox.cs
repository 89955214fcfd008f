/*
 * A hidden-object box that plays one of two iTween events on click to open or close, ignoring
 * touches while an animation runs. OpenComplete and CloseComplete flip the state and switch the
 * colliders of the hidden object inside. The pass type is cleared when an animation starts and set
 * back to HiddenObject only on close.
 */
using UnityEngine;

public class SittingRoomHOBox : SittingRoomHOBoxAndWindow
{
	public iTweenEvent toOpen;
	public iTweenEvent toClose;
	
	ObjectPassType opt;
	
	public override void Start()
	{
		base.Start();
		opt = GetComponent<ObjectPassType>();
		
		// One second after start, the hidden object's colliders are switched off so it cannot be
		// clicked inside the closed box.
		Invoke("SetState", 1f);
	}
	
	public override void OnUp(GameObject go)
	{
		base.OnUp(go);
	}
	
	public override void Process()
	{
		if (!touchProhibit)
		{
			opt.SetType(ObjectPassType.PassType.None);
			// isOpen and isClose are kept opposite, and only the completion methods flip them.
			if (isOpen)
				toClose.Play();
			else if (isClose)
				toOpen.Play();
			
			touchProhibit = true;
		}
	}
	
	void OpenComplete()
	{
		isOpen = !isOpen;
		isClose = !isClose;
		
		touchProhibit = false;
		
		HiddenObject ho	= GetComponentInChildren<HiddenObject>();
		if (ho != null)
			ColliderWorker.ActivateRecursivilityColliders(ho.gameObject);
	}
	
	void CloseComplete()
	{
		isOpen = !isOpen;
		isClose = !isClose;
		
		touchProhibit = false;
		
		opt.SetType(ObjectPassType.PassType.HiddenObject);
		
		HiddenObject ho	= GetComponentInChildren<HiddenObject>();
		if (ho != null)
			ColliderWorker.UnActivateRecursivilityColliders(ho.gameObject);
	}
	
	void SetState()
	{
		HiddenObject ho	= GetComponentInChildren<HiddenObject>();
		if (ho != null)
			ColliderWorker.UnActivateRecursivilityColliders(ho.gameObject);
	}
}
