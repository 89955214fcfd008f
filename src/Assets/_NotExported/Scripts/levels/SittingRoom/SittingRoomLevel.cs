/*
 * Sets up the sitting room from level triggers and plays the cabinet reveal. CodeLockOpen is
 * invoked by name from the lock button after the code matches. The reveal hides the lock's
 * pass-control object, plays the floor and 3D cabinet animations, and moves the picture down by
 * 400 units. After 2.75 s the 2D cabinet fades in, and that fade's completion destroys the 3D
 * cabinet.
 */
using UnityEngine;

public class SittingRoomLevel : MonoBehaviour
{
	public static SittingRoomLevel instance = null;

	protected TriggerManager TM;
	protected DialogsManager DM;
	
	public GameObject Cabinet2D;
	public GameObject Cabinet3D;
	public GameObject FloorSkew;
	public GameObject FloorStreaks;
	public GameObject FloorDust;
	public GameObject Picture;
	
	void Start()
	{
		// The first instance is kept; SittingRoomButton reaches the level through this static
		// field.
		if (instance == null)
			instance = this;
		TM = GlobalsBridge.Instance.TriggerManager;
		DM = GlobalsBridge.Instance.DialogsManager;
		
		// The 2D cabinet is hidden until the batteries are picked, unless the cabinet has already
		// appeared. Once the batteries are picked, it is shown with all its children deactivated.
		// Example: with CabinetAppereance true and batteries not picked, the first check hides it
		// and the second shows it again.
		if (TM.GetLevelTriggerState("SittingRoom","HO_BattariesPicked") == TriggerManager.TriggerState.FalseState)
			Cabinet2D.SetActive(false);
		if (TM.GetLevelTriggerState("SittingRoom","CabinetAppereance") == TriggerManager.TriggerState.TrueState)
		    if (TM.GetLevelTriggerState("SittingRoom","HO_BattariesPicked") == TriggerManager.TriggerState.FalseState)
				Cabinet2D.SetActive(true);
		if (TM.GetLevelTriggerState("SittingRoom","HO_BattariesPicked") == TriggerManager.TriggerState.TrueState)
		{
			Cabinet2D.SetActive(true);
			Radical.DeactivateChildren(Cabinet2D.transform);
		}
	}
	
	void OnZackDialogFinished()
	{
		
	}
	
	public void CodeLockOpen()
	{
		GameObject.Find("PassControlToLock").SetActive(false);
		StartCabinetAnimation();
	}
	
	public void StartCabinetAnimation()
	{
		// The camera zooms out first only if CameraZoomer allows it, so the animations are
		// visible.
		if (CameraZoomer.CanMakeZoomOut())
			CameraZoomer.instance.ZoomOut();
		
		FloorSkew.animation.Play();
		Cabinet3D.animation.Play();
		FloorStreaks.animation.Play();
		FloorDust.animation.Play();
		
		// The 2D cabinet is made transparent here. StartCabinet2DToOneAlpha later activates it and
		// fades only its own sprite, not its children, to opaque.
		Cabinet2D.GetComponent<tk2dSprite>().color = new Color(1,1,1,0);
		
		iTween.MoveTo(Picture, iTween.Hash("y", Picture.transform.position.y - 400, 
										   "Time", 1f, "easetype", iTween.EaseType.linear));
		
		Invoke("StartCabinet2DToOneAlpha", 2.75f);
		
		// The trigger lets Start show the 2D cabinet directly on later visits.
		TM.SetLevelTriggerTrue("SittingRoom","CabinetAppereance");

        GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("SittingRoom", "CupboardPlay");
	}
	
	public void StartCabinet2DToOneAlpha()
	{
		Cabinet2D.SetActive(true);
		iTween.ColorTo(Cabinet2D, iTween.Hash(
			"a", 1,
			"time", 1,
			"includechildren", false,
			"oncompletetarget", gameObject,
			"oncomplete", "RemoveCabinet"));
	}
	
	void RemoveCabinet()
	{
		Destroy(Cabinet3D);
	}
	
	void changeAlphaCabinet(float val)
	{
		
	}
}
