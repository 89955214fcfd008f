/*
 * Runs the corridor's reward sequences. A few frames after start, it opens the chest once the
 * symbols puzzle is passed and plays the spear handoff once the knight puzzle is passed, or it
 * shows the finished state if that step is already done. Each sequence is a chain of Invoke calls
 * ending in a trigger or an inventory transfer. The knight handlers either enter the knight puzzle
 * or accept the oiler to start oiling.
 */
using UnityEngine;
using System.Collections;

public class CorridorScript : MonoBehaviour {
	
	public GameObject spear;
	
	private Window MGKnightWnd;
	
	public SmoothSpritesSequencer chestAnimation;
	private GameObject spearToItem;
	
	IEnumerator LateInit () {
		// Waits five end-of-frame yields, then runs both checks.
		int i = 0;
		while(i < 5)
		{
			yield return new WaitForEndOfFrame ();
			i++;
		}
		CheckToOpenChest();
		CheckToGetSpear();
	}
	
	void Start(){
		StartCoroutine(LateInit());	
	}
	
	void CheckToOpenChest(){
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("Corridor_MG_SymbolsPassed") == TriggerManager.TriggerState.TrueState)
		{
			if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("Corridor_ChestOpen") == TriggerManager.TriggerState.TrueState)
			{
				chestAnimation.ShowEndPhase();
				return;
			}
			// Corridor_ChestOpen is set only in OpenChestFinish, one second after the animation
			// starts, so leaving earlier replays the opening next time.
			Invoke("OpenChest", 2f);
		}
	}
	
	void OpenChest(){
		if (CameraZoomer.CanMakeZoomOut())
		{
			CameraZoomer.instance.ZoomOut();
		}
		chestAnimation.StartAnimation();
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Corridor", "OpenChest");
		Invoke("OpenChestFinish", 1f);
	}
	
	void OpenChestFinish(){
		GlobalsBridge.Instance.TriggerManager.SetTrigger("Corridor_ChestOpen", true);
	}
	
	void CheckToGetSpear(){
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("Corridor_MG_KnightPassed") == TriggerManager.TriggerState.TrueState)
		{
			if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("Corridor_SpearPicked") == TriggerManager.TriggerState.TrueState)
			{
				spear.SetActive(false);
				return;
			}
			if (CameraZoomer.instance != null && CameraZoomer.instance.IsZoom)
			{
				CameraZoomer.instance.ZoomOut();
			}
			Invoke("GetSpear", 0.5f);
		}
	}
	
	void GetSpear(){
		spear.animation.Play();
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Corridor", "TakeSpear");
		// Starts the item handoff 0.8 s before the clip ends.
		Invoke("GetSpearToItem", spear.animation.clip.length - 0.8f);
	}
	
	void GetSpearToItem(){
		spearToItem = GameObject.Find("Spear/SpearToItem");
		iTween.ColorTo(spearToItem, iTween.Hash("a", 1f, "time", 0.5f));
		iTween.ColorTo(spear, iTween.Hash("a", 0f, "time", 0.5f, "delay", 0.1f, "includechildren", false));
		Invoke("GetSpearFinish", 0.8f);
	}
	
	void GetSpearFinish(){
		spearToItem.GetComponent<InventoryToPanelObject>().Process();
	}
	
	void TryToPlayMGKnight(){
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("Corridor_KnightOiled") == TriggerManager.TriggerState.TrueState)
		{
			GlobalsBridge.Instance.LevelsManager.GoByWay("Corridor_To_MG_Knight");
		}
		else
		{
			if (MGKnightWnd == null)
			{
				// Cached on first lookup; GetOilerFromInventory uses this cached window, so
				// TryToPlayMGKnight must have run first.
				MGKnightWnd = GameObject.Find("KnightPreviewWindow").GetComponent<Window>();
			}
			
			if (!MGKnightWnd.visible)
			{
				QuickReplicaController.ShowQuickReplica("Corridor_Knight");
			}
		}
	}
	
	void GetOilerFromInventory(){
		if (InventoryPanel.Instance.ActiveObject != null && InventoryPanel.Instance.ActiveObject.name == "Oiler")
		{
			InventoryPanel.Instance.UseCurrentObject();
			
			GameObject oiler = MGKnightWnd.transform.FindChild("Root/Objects/Oiler").gameObject;
			oiler.animation.Play();
			
			GlobalsBridge.Instance.TriggerManager.SetTrigger("Corridor_KnightOiling", TriggerManager.TriggerState.TrueState);
			
			MGKnightWnd.DeactivateWindow();
		}
	}
}
