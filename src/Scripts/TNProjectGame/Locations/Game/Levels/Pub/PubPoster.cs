/*
 * Shows the map poster on the pub wall as pieces are hung. Start restores the sprites from the
 * global Pub_Map2IsInstalled and Pub_Map3IsInstalled triggers. PosterInstalled fades in the pieces
 * picked up elsewhere and sets those triggers. With both pieces, it swaps the separate pictures
 * for the assembled one and sets Pub_MapPiecesAreInstalled.
 */
using UnityEngine;

public class PubPoster : MonoBehaviour
{
	public tk2dSprite picture1;

	public tk2dSprite picture2;

	public tk2dSprite picture3;

	public tk2dSprite assembledPicture;

	private TriggerManager TM;

	private void Start()
	{
		TM = GlobalsBridge.Instance.TriggerManager;
		// With both pieces hung, only the assembled picture is visible, and the method returns
		// before the collider and active-state changes below. picture1 keeps its authored colour
		// on the other path.
		if (TM.GetTriggerState("Pub_Map2IsInstalled") == TriggerManager.TriggerState.TrueState && TM.GetTriggerState("Pub_Map3IsInstalled") == TriggerManager.TriggerState.TrueState)
		{
			assembledPicture.color = new Color(1f, 1f, 1f, 1f);
			picture2.color = new Color(1f, 1f, 1f, 0f);
			picture3.color = new Color(1f, 1f, 1f, 0f);
			picture1.color = new Color(1f, 1f, 1f, 0f);
			return;
		}
		if (TM.GetTriggerState("Pub_Map2IsInstalled") == TriggerManager.TriggerState.TrueState)
		{
			picture2.color = new Color(1f, 1f, 1f, 1f);
		}
		else
		{
			picture2.color = new Color(1f, 1f, 1f, 0f);
		}
		if (TM.GetTriggerState("Pub_Map3IsInstalled") == TriggerManager.TriggerState.TrueState)
		{
			picture3.color = new Color(1f, 1f, 1f, 1f);
		}
		else
		{
			picture3.color = new Color(1f, 1f, 1f, 0f);
		}
		assembledPicture.color = new Color(1f, 1f, 1f, 0f);
		assembledPicture.GetComponent<BoxCollider>().enabled = false;
		assembledPicture.gameObject.SetActive(false);
	}

	private void PosterInstalled()
	{
		// Both branches key on the pick-up triggers, not the installed ones, so a piece already
		// hung is faded in and flagged again on a later call.
		if (TM.GetTriggerState("Parking_HO_MapPiecePicked") == TriggerManager.TriggerState.TrueState)
		{
			iTween.ColorTo(picture2.gameObject, Color.white, 1f);
			TM.SetTriggerTrue("Pub_Map2IsInstalled");
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Pub", "Pub_AttachProjectorToWall");
		}
		if (TM.GetTriggerState("JessRoom_MapPiece3Picked") == TriggerManager.TriggerState.TrueState)
		{
			iTween.ColorTo(picture3.gameObject, Color.white, 1f);
			TM.SetTriggerTrue("Pub_Map3IsInstalled");
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Pub", "Pub_AttachProjectorToWall");
		}
		if (TM.GetTriggerState("Parking_HO_MapPiecePicked") == TriggerManager.TriggerState.TrueState && TM.GetTriggerState("JessRoom_MapPiece3Picked") == TriggerManager.TriggerState.TrueState)
		{
			// Start deactivated the assembled picture, so it is reactivated before its fade-in and
			// collider are turned on.
			assembledPicture.gameObject.SetActive(true);
			iTween.ColorTo(assembledPicture.gameObject, Color.white, 1f);
			iTween.ColorTo(picture1.gameObject, Color.clear, 1f);
			iTween.ColorTo(picture2.gameObject, Color.clear, 1f);
			iTween.ColorTo(picture3.gameObject, Color.clear, 1f);
			assembledPicture.GetComponent<BoxCollider>().enabled = true;
			TM.SetTriggerTrue("Pub_MapPiecesAreInstalled");
		}
		// The held inventory item is consumed on every call, whatever matched above.
		InventoryPanel.Instance.UseCurrentObject();
	}
}
