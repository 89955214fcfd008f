/*
 * Drives a full-screen popup that reveals hidden symbols and counts how many have been picked.
 * When the popup is shown, it zooms the camera out, makes every HiddenSymbol visible and clickable
 * as an item, and disables non-portal colliders. It counts the HiddenSymbol triggers that are
 * already true and listens for the rest. At six picked symbols the window is removed with the
 * removing flag set, so OnHideWindow sets AllHiddenSymbolsAquired and removes the Monocle from the
 * inventory. Delayed removal restores the colliders and symbols.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Prism : MonoBehaviour, TriggerManager.ITriggerListener
{
	/// <summary>
	/// Number of picked symbols. OnWindowWasShown fills it, OnTriggerChanged adds one per call, and
	/// OnHideWindow resets it to 0.
	/// </summary>
	protected int n;
	
	protected float orgScale = 100;
	protected float aspect = 1.0f;
	protected List<Collider> disabledColliders;
	/// <summary>
	/// Static, so all instances share it; OnLevelLoaded reads it to decide whether to re-apply the
	/// symbols.
	/// </summary>
	public static bool PrismActive = false;
	
	void Start()
	{
		gameObject.Sprite().MakeFullScreen();
	}
	
	void OnShowWindow()
	{
		CameraZoomer.RunZoom(transform.root.gameObject);
		
		if (CameraZoomer.CanMakeZoomOut())
		{
			CameraZoomer.instance.ZoomOutFinishedFunction += OnZoomedOut;
			CameraZoomer.instance.ZoomOut();
		}

		LevelsManager.OnLevelLoaded += OnLevelLoaded;	
		InventoryPanel.Instance.HideDesk(false);
	}
	
	void OnZoomedOut ()
	{
		CameraZoomer.instance.ZoomOutFinishedFunction -= OnZoomedOut;
		CameraZoomer.StopZoom(transform.root.gameObject);
	}
	
	void OnWindowWasShown() 
	{
		PrismActive = true;
		
		TransferSymbols();
		disabledColliders = ColliderWorker.DisableAllNonPortalColliders();
		
		// Checks HiddenSymbol1_Picked through HiddenSymbol6_Picked. With 2 already true, n becomes
		// 2 and listeners are added for the other 4.
		for (int i = 1; i < 7; i++)
		{
			if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("HiddenSymbol" + i + "_Picked") == TriggerManager.TriggerState.TrueState)
				n++;
			else
				GlobalsBridge.Instance.TriggerManager.AddListener("HiddenSymbol" + i + "_Picked", this);
		}
	
		DialogHelper.ReplicaProcess("JessHouse_Tod_Replica_2");                
        GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("JessHouse", "MonocleActive");	
		
		GlobalsBridge.Instance.TriggerManager.SetTriggerTrue("MonocleActivated"); // for "Monocle" achivment
	}
	
	void OnDelayedRemove(Window.DRCData data)
	{
		ColliderWorker.EnableColliders(disabledColliders);
		// Symbols return to their normal state using the removal delay carried in data.
		TransferSymbolsBack(data.Delay);
        GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("JessHouse", "MonocleDeactivated");
		PrismActive = false;
	}
	
	private void TransferSymbols () 
	{
		HiddenSymbol[]  w = (HiddenSymbol[])FindObjectsOfType(typeof(HiddenSymbol));

		for (int i = 0; i < w.Length; i++) 
		{
			var child = w[i];
			iTween.ColorTo(child.gameObject, Color.white, 0.5f);
			child.collider.enabled = true;
			child.GetComponent<ObjectPassType>().SetType(ObjectPassType.PassType.Item);
		}
	}
	
	private void TransferSymbolsBack (float t) 
	{
		HiddenSymbol[]  w = (HiddenSymbol[])FindObjectsOfType(typeof(HiddenSymbol));

		for (int i = 0; i < w.Length; i++) 
		{
			w[i].Init(t);
		}
	}	
	
	void OnLevelLoaded(LevelsManager.Level loadedLevel)
	{
		// The old level's list is emptied, so a later OnDelayedRemove re-enables only colliders
		// disabled after this load.
		if (disabledColliders != null)
			disabledColliders.Clear();
				
		if (!PrismActive) 
			return;
		
		// The window hides in the JournalAndMap level and is shown again in any other level.
		if (GlobalsBridge.Instance.LevelsManager.CurLevel.GetName() == "JournalAndMap")
		{
			transform.root.gameObject.Window().Hide(false);
		}
		else
		{
			if (!transform.root.gameObject.Window().visible)
				transform.root.gameObject.Window().Show(false);
		}		
			
		StartCoroutine(LevelWasLoaded());
	}
	
	/// <summary>
	/// Waits until the end of the frame, then re-applies the symbol changes and collider disabling
	/// in the loaded level.
	/// </summary>
	IEnumerator LevelWasLoaded()
	{
		yield return new WaitForEndOfFrame();
		TransferSymbols();
		disabledColliders = ColliderWorker.DisableAllNonPortalColliders();
	}

	private bool removing = false;
	
	public void OnTriggerChanged(string triggerName)
	{
		// Each call counts one more picked symbol, whichever trigger changed. Reaching 6 starts a
		// 1.5-second removal and sets removing, so OnHideWindow applies the completion effects.
		n++;
		if (n >= 6)
		{
			GlobalsBridge.Instance.WindowsManager.RemovePopUpWindow(transform.root.GetComponent<Window>().name, 1.5f, true);
			removing = true;
		}
	}
	
	private void OnHideWindow () 
	{
		LevelsManager.OnLevelLoaded -= OnLevelLoaded;
		n = 0;
		if (removing)
		{
			GlobalsBridge.Instance.TriggerManager.SetTriggerTrue("AllHiddenSymbolsAquired");
			
			InventoryPanel.Instance.RemoveFromPanel("Monocle");
		}
	}
	
	public static void Hide ()
	{
		GlobalsBridge.Instance.WindowsManager.RemovePopUpWindow("Monocle", 1.5f, false);
	}
	
	public static void HideImmediate ()
	{
		GlobalsBridge.Instance.WindowsManager.RemoveWindow("Monocle", true);
	}
	
	void OnDestroy()
	{
		LevelsManager.OnLevelLoaded -= OnLevelLoaded;
		
		// The trigger listener is removed only outside the editor.
		if (!Application.isEditor)
			GlobalsBridge.Instance.TriggerManager.RemoveListener(this);
	}
}
