/*
 * Restores the sitting-room picture to one of three saved states when the scene starts, and plays
 * its fall once the stones minigame has been passed. If the cabinet has appeared, the object is
 * hidden and its animation and lock object are removed. If the picture already fell, the fallen
 * pose is shown and the lock object is enabled. Otherwise the lock stays off, and a passed
 * minigame schedules PicturePlay one second later. PicturePlay records the fall trigger, so later
 * loads take the second branch.
 */
using UnityEngine;

public class SittingRoomPicture : MonoBehaviour
{
	private TriggerManager TM;
	
	public Animation internalAnim;
	public GameObject picture;
	public GameObject passControlToLock;
	
	 void Start()
	{
		TM = GlobalsBridge.Instance.TriggerManager;

		if (TM.GetLevelTriggerState("SittingRoom", "CabinetAppereance") == TriggerManager.TriggerState.TrueState)
		{
			gameObject.SetActive(false);
			Destroy(internalAnim);
			Destroy(passControlToLock);
		}
		else if (TM.GetLevelTriggerState("SittingRoom", "PictureTookAFall") == TriggerManager.TriggerState.TrueState)
		{
			GetComponentInChildren<ObjectPassType>().SetType(ObjectPassType.PassType.None);

			// Setting every clip's normalized time to 1 before Play jumps straight to the final
			// fallen pose instead of replaying the fall.
			foreach (AnimationState animationState in internalAnim)
			{
				animationState.normalizedTime = 1.0f;
			}

			internalAnim.Play();
			passControlToLock.SetActive(true);
			Destroy(picture.transform.GetComponentInChildren<ParticleSystem>());
		}
		else
		{
			passControlToLock.SetActive(false);

			if (TM.GetTriggerState("SittingRoom_MG_PictureStonesPassed") == TriggerManager.TriggerState.TrueState)
			{
				Invoke("PicturePlay", 1);
				// The collider goes off immediately, during the one-second wait before the fall
				// starts.
				ColliderWorker.UnActivateCollider(picture);
			}
		}
	}

	
	private void PicturePlay()
	{
		if (CameraZoomer.CanMakeZoomOut()) 
		{
			CameraZoomer.instance.ZoomOut();
		}
		
		// The trigger is recorded before the animation plays, so a reload during the fall restores
		// the finished state in Start.
		TM.SetLevelTriggerTrue("SittingRoom", "PictureTookAFall");
		
		internalAnim.Play();

		Destroy(picture.transform.GetComponentInChildren<ParticleSystem>());
		GetComponentInChildren<ObjectPassType>().SetType(ObjectPassType.PassType.None);
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("SittingRoom", "PictureFallen");
	}

	
	private void runFallenPictureTweener()
	{
		iTweenEvent.GetEvent(GameObject.Find("PictureFallen"), "SittingRoomFallenPicture").Play();
	}

	
	private void completeFallenPicture()
	{
		passControlToLock.SetActive(true);
	}
}
