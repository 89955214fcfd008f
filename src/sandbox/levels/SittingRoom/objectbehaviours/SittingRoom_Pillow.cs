/*
 * Toggles a sitting-room pillow from closed to open on the first press and keeps it open on later
 * loads through a level trigger. The helmet piece under it can only be clicked while the pillow is
 * open.
 */
using UnityEngine;

public class SittingRoom_Pillow : MonoBehaviour
{
	public GameObject PillowOpen;
	public GameObject PillowClose;
	public GameObject PieceOfHelmet;
	
	private TriggerManager TM;
	private DeviceInput deviceInput;
	
	 void Start()
	{
		TM = GlobalsBridge.Instance.TriggerManager;
		deviceInput = gameObject.IsHereDeviceInput();
		deviceInput.OnUp += OnUp;
		
		if (TM.GetLevelTriggerState("SittingRoom", "PillowOpen") == TriggerManager.TriggerState.TrueState)
		{
			// A zero-time tween snaps the open pillow and its children to full opacity, so a
			// reload shows it open without a fade.
			iTween.ColorTo(PillowOpen, iTween.Hash("a", 1, "time", 0f, "includechildren", true));
			PillowClose.SetActive(false);
		}
		else
		{
			if (PieceOfHelmet.activeInHierarchy)
			{
				// While the pillow is closed, the helmet piece's collider is off, so the piece
				// cannot be picked through the pillow.
				PieceOfHelmet.collider.enabled = false;
			}
		}
	}

	private void OnUp(GameObject go)
	{
		if (TM.GetLevelTriggerState("SittingRoom", "PillowOpen") != TriggerManager.TriggerState.TrueState)
		{
			PillowOpen.SetActive(true);
			// The open sprite is set to alpha 0 first, so the one-second fade starts from
			// invisible while the closed sprite fades out and is destroyed.
			PillowOpen.GetComponent<tk2dSprite>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			iTween.ColorTo(PillowOpen, iTween.Hash("a", 1, "time", 1f));
			iTween.ColorTo(PillowClose, iTween.Hash("a", 0, "time", 1f, "oncompletedestroy", true));

			if (PieceOfHelmet.activeInHierarchy)
			{
				PieceOfHelmet.collider.enabled = true;
			}
			
			TM.SetLevelTriggerTrue("SittingRoom", "PillowOpen");
		}
	}
}
