/*
 * Runs the side-street scene from saved trigger states. On load it restores which props are shown
 * (pipes, catapult, bullets, key and ampula). It then reacts to scene messages such as a dropped
 * pipe, items used from the inventory and clicks toward the house. Those handlers set triggers and
 * leave the scene through LevelsManager.GoByWay or a strategy-level jump, usually after an Invoke
 * delay or an iTween oncomplete callback. The house route has two paths: when
 * SideStreet_MGTod_Passed is set, the camera zooms toward the cutscene. Otherwise it zooms in with
 * all colliders off, zooms back out and opens the MGTod preview window.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SideStreetScript : MonoBehaviour
{
	/// <summary>
	/// Found by name in Start. The failure path, the inventory handlers and StartMGTod tint or fade
	/// its Root/Objects/Brush and Root/Objects/PuffBox children, so they rely on Start having run
	/// first.
	/// </summary>
	Window MGTodWnd;
	
	public GameObject key;
	public GameObject keyFake;
	
	public Window		pipesWnd;		
	public tk2dSprite	pipes;
	public tk2dSprite	pipesCompleted;
	public GameObject	pipesWater;
	public ParticleSystem	pipesSmoke;
	public GameObject	pipesPreviewPipe;
	
	public tk2dSprite 	bullets;
	public tk2dSprite	catapulte;
	public GameObject	ampula, pipeInMGPreview, pipeInMGPreviewBW, sunFX;
	
	/// <summary>
	/// Set when either house-route zoom begins, and TryGoToJessHouse returns early while it is
	/// true. Only GoToJessHouseFail clears it, so on the pass path it stays set until the scene
	/// changes.
	/// </summary>
	bool			zooming				= false;
	/// <summary>
	/// Colliders switched off for the failure zoom and given back to ColliderWorker.EnableColliders
	/// after the zoom-out. It stays null until the first failure zoom.
	/// </summary>
	List<Collider>	disabledColliders;
	
	void Start()
	{
		MGTodWnd = GameObject.Find("MGTodPreviewWindow").GetComponent<Window>();
		
		// Key and ampula start hidden or inert. The block below brings them back only when the
		// pipes mini-game was passed and the key has not yet been picked.
		key.SetActive(false);
		ampula.collider.enabled = false;
		ampula.GetComponent<ObjectPassType>().SetType(ObjectPassType.PassType.None);
		ampula.GetComponent<InventoryToPanelObject>().mustBePicked = false;
		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("SideStreet", "PipeDropped") == TriggerManager.TriggerState.TrueState)
		{
			// A zero-time ColorTo snaps the preview pipe to white on reload, matching the
			// one-second fade that PipeDropped plays the first time.
			iTween.ColorTo(pipesPreviewPipe, Color.white, 0f);
		}
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("SideStreet_MG_WaterPipesPassed") == TriggerManager.TriggerState.TrueState &&
			GlobalsBridge.Instance.TriggerManager.GetTriggerState("SideStreet_KeyPicked") != TriggerManager.TriggerState.TrueState)
		{
			ampula.collider.enabled = true;
			ampula.GetComponent<ObjectPassType>().SetType(ObjectPassType.PassType.Item);
			ampula.GetComponent<InventoryToPanelObject>().mustBePicked = true;
			
			pipeInMGPreview.SetActive(false);
			pipeInMGPreviewBW.SetActive(false);
			
			key.SetActive(true);
			keyFake.SetActive(false);
			
			// The pipes window is asked to show, and ShowCompletedPipes runs one second later
			// through Invoke.
			GlobalsBridge.Instance.WindowsManager.ShowWindow(pipesWnd, null);
			
			Invoke("ShowCompletedPipes", 1f);
		}
		
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("SideStreet_CatapultActive") == TriggerManager.TriggerState.TrueState)
		{
			catapulte.color = Color.white;
		}
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("SideStreet_BulletsActive") == TriggerManager.TriggerState.TrueState)
		{
			bullets.color = Color.white;
		}
		
		// Returning from the MGTod mini-game without having played cutscene 2 resumes the house
		// route after 0.25 s. Because the passed trigger is set, this takes the zoom-to-cutscene
		// branch of TryGoToJessHouse.
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("SideStreet_MGTod_Passed") == TriggerManager.TriggerState.TrueState &&
			GlobalsBridge.Instance.TriggerManager.GetTriggerState("CutScene2Played") != TriggerManager.TriggerState.TrueState)
		{
			Invoke("TryGoToJessHouse", 0.25f);
		}
	}
	
	/// <summary>
	/// Deactivates the pipes window and the pipes collider while four one-second tweens run: the
	/// plain pipes and the water fade out, the completed pipes fade in and the ampula goes to
	/// white. Only the pipes fade has a callback, and it reaches OnCompletedPipesShown on this
	/// object.
	/// </summary>
	public void ShowCompletedPipes()
	{
		pipesSmoke.Stop();
		pipes.collider.enabled = false;
		
		pipesWnd.DeactivateWindow();
		
		iTween.ColorTo(pipes.gameObject,
		   iTween.Hash("a", 0,
					   "time", 1f,
		               "includechildren", false,
					   "oncomplete", "OnCompletedPipesShown",
					   "oncompletetarget", gameObject));
		iTween.ColorTo(pipesCompleted.gameObject,
		   iTween.Hash("a", 1,
					   "time", 1f));
		iTween.ColorTo(pipesWater,
		   iTween.Hash("a", 0,
					   "time", 1f));
		
		iTween.ColorTo(ampula, Color.white, 1f);
	}
	
	void OnCompletedPipesShown()
	{
		StartCoroutine(ActivateCoroutine());
	}
	
	/// <summary>
	/// Waits for the end of the frame after the fade callback before the pipes window is activated
	/// again.
	/// </summary>
	IEnumerator ActivateCoroutine()
	{
		yield return new WaitForEndOfFrame();
		
		pipesWnd.ActivateWindow();
	}
	
	/// <summary>
	/// Only shows a quick replica and sets the PubWindowWasShown level trigger; the scene does not
	/// change here.
	/// </summary>
	void TryGoToPub()
	{
		QuickReplicaController.ShowQuickReplica("SideStreet_GartlicInPub");
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("SideStreet", "PubWindowWasShown");
	}
	
	void TryGoToJessHouse()
	{
		if (zooming)
			return;
		
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("SideStreet_MGTod_Passed") == TriggerManager.TriggerState.TrueState)
		{
			if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("CutScene2Played") == TriggerManager.TriggerState.TrueState)
			{
				GlobalsBridge.Instance.LevelsManager.GoByWay("SideStreet_To_JessHouse");
			}
			else
			{
				sunFX.SetActive(true);
				sunFX.animation.Play("SunFXPass");
				// Tweens the camera zoom over 2.5 s from its current value to maxZoom, writing
				// each value through CameraOrtoSizeUpdate. ShowCS2 is invoked after 2 s, so the
				// cutscene way starts before this tween reaches its end.
				iTween.ValueTo(gameObject, iTween.Hash(
								"from",CameraZoomer.instance.CurrentZoom,
								"to", 			  CameraZoomer.instance.maxZoom,
								"time", 		  2.5f,
								"easetype", 	  iTween.EaseType.easeInOutSine,
								"onupdate",		  "CameraOrtoSizeUpdate"));
				GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("SideStreet", "FirstPassed");
				zooming = true;
				Invoke("ShowCS2", 2f);
			}
		}
		else
		{
			// The global trigger records that the house was clicked at least once before the
			// mini-game was passed.
			if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("SideStreet_FirstClick") != TriggerManager.TriggerState.TrueState)
				GlobalsBridge.Instance.TriggerManager.SetTriggerTrue("SideStreet_FirstClick");
			
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("SideStreet", "BlindnessTod");
			
			sunFX.SetActive(true);
			sunFX.animation.Play("SunFXFail");
			
			// In the failure branch the camera first runs toward the hint object. The same 2.5 s
			// zoom tween then runs, and its completion calls GoToJessHouseFail_GoBack.
			CameraZoomer.RunZoom(AHint.instance.gameObject);
			
			iTween.ValueTo(gameObject, iTween.Hash(
				           "from",CameraZoomer.instance.CurrentZoom,
			               "to", 			  CameraZoomer.instance.maxZoom,
			               "time", 		  2.5f,
			               "easetype", 	  iTween.EaseType.easeInOutSine,
			               "onupdate",		  "CameraOrtoSizeUpdate",
			               "oncomplete","GoToJessHouseFail_GoBack"));
			
			// Every scene collider is switched off for the whole failure sequence, which keeps
			// other clicks from landing during it. GoToJessHouseFail restores them from this list.
			disabledColliders = ColliderWorker.DisableAllSceneColliders(null);
			
			zooming = true;
		}
	}
	
	/// <summary>
	/// Only the exact FalseState of CutScene2Played selects the cutscene; any other state goes
	/// straight to the house.
	/// </summary>
	void GoToJessHouseFinish()
	{
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("CutScene2Played") == TriggerManager.TriggerState.FalseState)
			GlobalsBridge.Instance.LevelsManager.GoByWay("SideStreet_To_CutScene2");
		else
			GlobalsBridge.Instance.LevelsManager.GoByWay("SideStreet_To_JessHouse");
	}
	
	void ShowCS2()
	{
		GlobalsBridge.Instance.LevelsManager.GoByWay("SideStreet_To_CutScene2");
	}
	
	void GoToJessHouseFail_GoBack()
	{
		// Removing before adding leaves a single subscription even if this runs twice, so
		// GoToJessHouseFail fires once per zoom-out.
		CameraZoomer.instance.ZoomOutFinishedFunction -= GoToJessHouseFail;
		CameraZoomer.instance.ZoomOutFinishedFunction += GoToJessHouseFail;
		CameraZoomer.instance.ZoomOut();
	}
	
	void GoToJessHouseFail()
	{
		// Unsubscribes at once so later zoom-outs started elsewhere do not rerun this handler.
		CameraZoomer.instance.ZoomOutFinishedFunction -= GoToJessHouseFail;
		
		// When both items are already placed, the mini-game starts directly. The early return then
		// skips restoring colliders, resetting zooming, the accent music and the replica below.
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("SideStreet_BrushActive") == TriggerManager.TriggerState.TrueState &&
			GlobalsBridge.Instance.TriggerManager.GetTriggerState("SideStreet_PuffboxActive") == TriggerManager.TriggerState.TrueState)
		{
			StartMGTod();
			return;
		}
		else
		{
			// Each item already placed is shown at full white in the preview window before it
			// opens, so partial progress stays visible.
			if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("SideStreet_BrushActive") == TriggerManager.TriggerState.TrueState)
				MGTodWnd.transform.FindChild("Root/Objects/Brush").GetComponent<tk2dSprite>().color = Color.white;
			if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("SideStreet_PuffboxActive") == TriggerManager.TriggerState.TrueState)
				MGTodWnd.transform.FindChild("Root/Objects/PuffBox").GetComponent<tk2dSprite>().color = Color.white;
			
			GlobalsBridge.Instance.WindowsManager.ShowWindow(MGTodWnd, null);
		}
		
		if (disabledColliders != null)
			ColliderWorker.EnableColliders(disabledColliders);
		zooming = false;
		
		// Accent music plays only the first time this failure path completes, guarded by a global
		// trigger.
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("SideStreet_AccentPlayed") == TriggerManager.TriggerState.FalseState)
		{
			GlobalsBridge.Instance.AudioManager.PlayAccentMusic();
			GlobalsBridge.Instance.TriggerManager.SetTriggerTrue("SideStreet_AccentPlayed");
		}
		QuickReplicaController.ShowQuickReplica("SideStreet_SunBurn");
	}
	
	/// <summary>
	/// Accepts only PuffBrush or PuffBox as the active inventory object. Each one sets its trigger,
	/// fades its preview sprite to white over one second, and the item is consumed. Once both
	/// triggers are true, StartMGTod runs one second later. Example: placing PuffBox while
	/// BrushActive is already true starts the mini-game.
	/// </summary>
	void GetWifeStuffFromInventory()
	{
		if (InventoryPanel.Instance.ActiveObject != null &&
			(InventoryPanel.Instance.ActiveObject.name == "PuffBrush" ||
		    InventoryPanel.Instance.ActiveObject.name == "PuffBox"))
		{
			if (InventoryPanel.Instance.ActiveObject.name == "PuffBrush")
			{
				GlobalsBridge.Instance.TriggerManager.SetTrigger("SideStreet_BrushActive", true);
				iTween.ColorTo(MGTodWnd.transform.FindChild("Root/Objects/Brush").gameObject, iTween.Hash("color", Color.white, "time", 1f));
			}
			if (InventoryPanel.Instance.ActiveObject.name == "PuffBox")
			{
				GlobalsBridge.Instance.TriggerManager.SetTrigger("SideStreet_PuffboxActive", true);
				iTween.ColorTo(MGTodWnd.transform.FindChild("Root/Objects/PuffBox").gameObject, iTween.Hash("color", Color.white, "time", 1f));
			}
			InventoryPanel.Instance.UseCurrentObject();
			if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("SideStreet_BrushActive") == TriggerManager.TriggerState.TrueState &&
				GlobalsBridge.Instance.TriggerManager.GetTriggerState("SideStreet_PuffboxActive") == TriggerManager.TriggerState.TrueState)
				Invoke("StartMGTod", 1f);
		}
	}
	
	/// <summary>
	/// Catapult sets its trigger and tints its sprite. Bullets also adds 15 to the current player's
	/// saved bullet count for the garlic shoot game, then saves. Any other name skips to the final
	/// check. When both triggers are true, the pub mini-game is reached after 1.5 s.
	/// </summary>
	void GetCatapultFromInventory()
	{
		if (InventoryPanel.Instance.ActiveObject.name == "Catapult")
		{
			GlobalsBridge.Instance.TriggerManager.SetTrigger("SideStreet_CatapultActive", true);
			iTween.ColorTo(catapulte.gameObject, iTween.Hash("color", Color.white, "time", 1f));
			InventoryPanel.Instance.UseCurrentObject();
		}
		else if (InventoryPanel.Instance.ActiveObject.name == "Bullets")
		{
			PlayersManager.Player player 			= GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer;
			player.save.CountOfBulletsToGarlicShootGame += 15;
			player.Save();
			GlobalsBridge.Instance.TriggerManager.SetTrigger("SideStreet_BulletsActive", true);
			iTween.ColorTo(bullets.gameObject, iTween.Hash("color", Color.white, "time", 1f));
			InventoryPanel.Instance.UseCurrentObject();
		}
		if (GlobalsBridge.Instance.TriggerManager.GetTriggerState("SideStreet_BulletsActive") == TriggerManager.TriggerState.TrueState &&
		    GlobalsBridge.Instance.TriggerManager.GetTriggerState("SideStreet_CatapultActive") == TriggerManager.TriggerState.TrueState)
		{
			Invoke("GoToPub", 1.5f);
			GlobalsBridge.Instance.TriggerManager.SetTriggerTrue("SideStreet_PassControlToPubIsWorked");
		}
	}
	
	void GoToPub()
	{
		StrategyLevelSystemType.GoTo("Pub_MG_GarlicShoot");
	}
	
	/// <summary>
	/// Marks the mini-game as started, starts one-second fades of both preview items to
	/// transparent, and goes by the mini-game way in the same call.
	/// </summary>
	void StartMGTod()
	{
		GlobalsBridge.Instance.TriggerManager.SetTrigger("SideStreet_MGTodStarted", true);
		iTween.ColorTo(MGTodWnd.transform.FindChild("Root/Objects/Brush").gameObject, iTween.Hash("a", 0f, "time", 1f));
		iTween.ColorTo(MGTodWnd.transform.FindChild("Root/Objects/PuffBox").gameObject, iTween.Hash("a", 0f, "time", 1f));
		
		GlobalsBridge.Instance.LevelsManager.GoByWay("SideStreet_To_SideStreet_MG_ScaredTod");
	}
	
	/// <summary>
	/// The onupdate target for both zoom tweens; each tweened value becomes the camera's current
	/// zoom.
	/// </summary>
	void CameraOrtoSizeUpdate(float value)
	{
		CameraZoomer.instance.CurrentZoom = value;
	}
	
	
	/// <summary>
	/// Fades the preview pipe in over one second; its completion calls PipeAppeared, which loads
	/// the water-pipes mini-game. The level trigger lets Start restore the pipe on a later visit.
	/// </summary>
	void PipeDropped()
	{
		iTween.ColorTo(pipesPreviewPipe, iTween.Hash("a",1f, "time", 1f, "oncomplete", "PipeAppeared", "oncompletetarget", gameObject));
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("SideStreet", "PipeDropped");
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("SideStreet", "PipeInstalled");
	}
	
	void PipeAppeared()
	{
		GlobalsBridge.Instance.LevelsManager.GoByWay("SideStreet_To_MG_WaterPipes");
	}
	
	/// <summary>
	/// Drops the zoom-out subscription so CameraZoomer does not call back into this script after it
	/// is destroyed.
	/// </summary>
	void OnDestroy()
	{
		if (CameraZoomer.instance != null)
			CameraZoomer.instance.ZoomOutFinishedFunction -= GoToJessHouseFail;
	}
}
