/*
 * Picks a target for a location hint and then shows it. GetAHintObject ranks the candidates: first
 * an uncompleted inventory item, then an object or route given by the hint manager, then a
 * dark-forest exit direction. It stores its choice in hintedObject. LaunchHint then calls
 * CalculatingHint, which reads that stored choice. It closes windows or hides the prism where
 * needed, scrolls or hides the inventory panel, and places particle effects over each hinted
 * object through ShowEffect and RunHintParticalEffect. WaitingHintGameObject and
 * WaitingHintNumberEffect carry one deferred effect until the inventory desk finishes moving. The
 * remaining Find methods scan the scene for items and interactive objects by their pass type.
 */
using UnityEngine;
using System.Collections;
using System;

public class LocationHint : SimpleHint, ICheats 
{
	public delegate void ObjectHintedDelegate (GameObject hinetdObject);
	/// <summary>
	/// Raised by CalculatingHint with the first non-null hinted object, only for Hint-type choices
	/// that produced a target.
	/// </summary>
	public static event ObjectHintedDelegate onObjectHinted;
	
    [NonSerialized]
    public static Camera HintFXCamera;
	
	/// <summary>
	/// Written by GetAHintObject and consumed by CalculatingHint, which returns at once while it is
	/// null and resets it to null after handling Hint and Forest choices.
	/// </summary>
	protected HintResult hintedObject = null;
	
	/// <summary>
	/// Static, so every LocationHint instance shares this per-player map and it outlives any single
	/// instance.
	/// </summary>
	private static System.Collections.Generic.Dictionary<PlayersManager.Player, SimpleHintInfo> myPlayersHintInfo = new System.Collections.Generic.Dictionary<PlayersManager.Player, SimpleHintInfo>();
    
	
	/// <summary>
	/// Holds one deferred effect target while the inventory desk moves. A WaitingHintNumberEffect
	/// of -1 means nothing is waiting.
	/// </summary>
	private GameObject WaitingHintGameObject = null;
	private int WaitingHintNumberEffect = -1;
	
	public override void  Awake ()
	{
		// Assigned before base.Awake so the base class already sees this shared map if its Awake
		// reads playersHintInfo.
		playersHintInfo = myPlayersHintInfo;
		base.Awake ();
	}
	
	public void OnLevelStartEnding ()
	{
		// When a level starts ending, clears every running effect of both effecter types so none
		// carry into the next level.
		LocationHintParticleEffecter.HintCompletedAll ();
		LocationTransferHintParticalEffecter.HintCompletedAll ();
	}
    public static Camera GetHintFXCamera()
    {
        return HintFXCamera;
    }
    public override void OnEnableInterface()
    {
        base.OnEnableInterface();
		// Paired with the removal in OnDisableInterface, so the handler is registered only while
		// the interface is enabled.
		LevelsManager.OnLevelStartEnding += OnLevelStartEnding;
    }
	
    public override void OnDisableInterface()
    {
        base.OnDisableInterface();
		LevelsManager.OnLevelStartEnding -= OnLevelStartEnding;
    }
	
	private void OnGameInterfaceDestroy ()
	{
		// Removing a handler that is not registered leaves a C# event unchanged, so this is
		// harmless after OnDisableInterface has already run.
		LevelsManager.OnLevelStartEnding -= OnLevelStartEnding;
	}

	public override void CompeletedToUp()
	{
		base.CompeletedToUp ();
	}
	
	public override void CompeletedToDown()
	{
		base.CompeletedToDown ();
	}
	
	public override void LaunchHint()
	{
		base.LaunchHint ();
		// Runs after the base launch and acts on whatever GetAHintObject stored in hintedObject.
		CalculatingHint ();
	}

    //вызывается при включении и передает объект для подньятия до верхнего ряда
    public override GameObject GetAHintObject()
    {
		
		// Candidates are tried in priority order. First an uncompleted inventory item. Next the
		// first non-null object from the hint manager. If there is none and the hint names another
		// location, a pass object from the locator or a dark-forest exit is used. Otherwise a
		// dark-forest exit is the fallback. Each branch records its kind in hintedObject for
		// CalculatingHint.
		hintedObject = new HintResult ();
		
        GameObject result = null;
		bool isForest = false;
        result = FindUncompletedItems();
        if (result != null)
        {
            Debug.Log("LocationHint: Uncompleted Item " + result.name + " Was Found");
			hintedObject.type = HintResult.HintType.Uncompleted;
			hintedObject.uncompletedItem = result;
        }
        else
        {
			HintManager.HintResult r = GlobalsBridge.Instance.HintManager.FindObjectToShow();
			if (r.hintedObjects != null)
			{
				for (int i = 0; i < r.hintedObjects.Length; i++) 
				{
					if (r.hintedObjects[i] != null)
					{
						result = r.hintedObjects[i];
						break;
					}
				}
			}
			
			// Applies only when no object was found, a location name is given, and that location
			// is not the current level. Being already in the named location falls through to the
			// forest fallback below.
			if (result == null && r.locationName != string.Empty && GlobalsBridge.Instance.LevelsManager.CurLevel.GetName() != r.locationName)
			{
				ObjectPassType pt = GlobalsBridge.Instance.LocatorManager.FindPassWay(r.locationName);
				if (pt != null)
				{
					result = pt.gameObject;
					isForest = true;
					hintedObject.type = HintResult.HintType.Hint;
					hintedObject.result = r;
                } 
				else 
				{
					ObjectPassType.PassType type = ObjectPassType.PassType.None;
					result = GetForestHintedObject (ref type);
					if (result != null)
					{
						hintedObject.type = HintResult.HintType.Forest;
						hintedObject.forestDirection = type;
						isForest = true;
					}
				}
			} 
			else if (result != null)
			{
				// Prefers the first non-null hinted object that has no InventoryFromPanelObject.
				// If all of them have one, result stays the first non-null object. For example,
				// [null, panelItem, sceneObject] gives sceneObject.
				if (r.hintedObjects.Length > 0)
				{
					for (int i = 0; i < r.hintedObjects.Length; i++) 
					{
						if (r.hintedObjects[i] == null)
							continue;
						
						InventoryFromPanelObject inventoryInfo = r.hintedObjects[i].GetComponent<InventoryFromPanelObject>();
						if(inventoryInfo == null)
						{
							result = r.hintedObjects[i];
							break;
						}
					}
				}
				hintedObject.type = HintResult.HintType.Hint;
				hintedObject.result = r;
			} 
			else 
			{
				// Reached when nothing was hinted and there was either no location name or the
				// named location is the current level.
				ObjectPassType.PassType type = ObjectPassType.PassType.None;
				result = GetForestHintedObject (ref type);
				if (result != null)
				{
					hintedObject.type = HintResult.HintType.Forest;
					hintedObject.forestDirection = type;
					isForest = true;
				}
			}
        }
		
        if (result != null)
        {
			Camera cam = WindowsManager.GetCameraThatContainsObject(result);
			if(cam != null)
			{
				if( CameraZoomer.instance != null && cam != CameraZoomer.instance.camera )
				{
					result = null;
				}
			}

			if(!isForest)
				ToDown();
            GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Sounds", "HintClicked");
        }
        return result;
    }

	private GameObject GetForestHintedObject (ref ObjectPassType.PassType direction)
	{
		// Only levels whose name contains "DarkForest" qualify. The direction is written to the
		// ref argument before the scene search, so the caller gets it even when this returns null.
		if (GlobalsBridge.Instance.LevelsManager.CurLevel.GetName ().Contains("DarkForest"))
		{
			direction = CalculateHintForDarkForest (false);
			if (direction != ObjectPassType.PassType.None)
			{
				// Returns the first ObjectPassType in the scene whose Type matches the saved
				// direction.
				ObjectPassType[] ipts = (ObjectPassType[])FindObjectsOfType (typeof (ObjectPassType));
				for (int i = 0; i < ipts.Length; i++) 
				{
					if (ipts[i].Type == direction)
					{
						return ipts[i].gameObject;
					}
				}
			} 
		}
		return null;
	}
	/// <summary>
	/// Если объект уже в инвентарной панели то его перемещают в нужный слот
	/// Иначе пытаются поднять до верхнего ряда
	/// </summary>
	protected void CalculatingHint ()
	{
		// Does nothing while the pass-tip interface is already running a hint or when
		// GetAHintObject stored no choice.
		if (PassTipInventoryInterface.Instance.runHint || hintedObject == null)
			return;
		
		Apsalar.SendEvent ("Hint on the location: " + GlobalsBridge.Instance.LevelsManager.CurLevel.GetName ());
		GameObject result = null;
		switch (hintedObject.type) 
		{
			case HintResult.HintType.Uncompleted:
				// This branch returns early, so it skips the reset at the end and hintedObject
				// keeps this choice.
				if (hintedObject.uncompletedItem == null)
					return;
				InventoryFromPanelObject inventoryInfo = hintedObject.uncompletedItem.GetComponent<InventoryFromPanelObject>();
				InventoryPanel.Instance.Slider.ShowObject(hintedObject.uncompletedItem.name, true);
				return;
			case HintResult.HintType.Hint:
				// Uses the same first non-null selection as GetAHintObject, but on the stored copy
				// of the manager's result.
				HintManager.HintResult r = hintedObject.result;
				if (r.hintedObjects != null)
				{
					for (int i = 0; i < r.hintedObjects.Length; i++) 
					{
						if (r.hintedObjects[i] != null)
						{
							result = r.hintedObjects[i];
							break;
						}
					}
				}

				if (result == null && r.locationName != string.Empty && GlobalsBridge.Instance.LevelsManager.CurLevel.GetName() != r.locationName)
				{
					
					// On success r is rebuilt with the returned object as its only hinted object,
					// so the visibility, prism and effect loops below act on that route object.
					GameObject passtype = GlobalsBridge.Instance.LocatorManager.ShowWay(r.locationName);
					if (passtype != null)
					{
						result = passtype;
						r = new HintManager.HintResult(new GameObject[]{passtype}, r.locationName);
					}
					
				} 

				
				if (result != null)
				{
					// True as soon as any non-null hinted object lies outside the windows that
					// WindowsManager reports for it.
					bool not_visible = false;
					for (int i = 0; i < r.hintedObjects.Length; i++) 
					{
						if (r.hintedObjects[i] != null)
						{
							if (!WindowsManager.IsObjectInWindow(r.hintedObjects[i]))
							{
								not_visible = true;
							    break;
							}
						}
					}
					
					// Without the prism, a hidden target closes every activated visible
					// Normal-style window and zooms the camera on each closed window's object.
					if (!Prism.PrismActive && not_visible)
					{
						// если в диалоговых окнах то их все закрыть и открыть основное окно
						Window[] windows = GlobalsBridge.Instance.WindowsManager.GetVisibleWindowsOfType(Window.WindowStyle.Normal);
						// Each activated window is closed with the current popup removal time
						// before the zoom starts.
						if (windows != null)
						{
							for (int i = 0; i < windows.Length; i++) 
							{
								if (windows[i].activated)
								{
									GlobalsBridge.Instance.WindowsManager.RemoveWindow(windows[i], WindowAppearance.currentPopupRemovingTime, false);
									if (CameraZoomer.instance != null)
									{
										CameraZoomer.RunZoom(windows[i].gameObject);
									}
								}
							}
						}
					} else
					if (Prism.PrismActive)
					{
						// With the prism active, Prism.Hide runs once for each hinted object
						// lacking a HiddenSymbol. Targets that are all hidden symbols keep the
						// prism open.
						for (int i = 0; i < r.hintedObjects.Length; i++) 
						{
							if (r.hintedObjects[i] != null)
							{
								if (r.hintedObjects[i].GetComponent<HiddenSymbol>() == null)
								{
									Prism.Hide();
								}
							}
						}
					}
					
					if (onObjectHinted != null)
					{
						onObjectHinted (result);
					}
					
					// связи
					if (r.hintedObjects.Length > 0)
					{
						// displayed limits the inventory slider to the first panel item. A scene
						// object gets its effect right away, after the desk is shown, or after the
						// desk is hidden, depending on its index and whether the panel covers it.
						bool displayed = false;
						for (int i = 0; i < r.hintedObjects.Length; i++) 
						{
							if (r.hintedObjects[i] == null)
								continue;
							
							inventoryInfo = r.hintedObjects[i].GetComponent<InventoryFromPanelObject>();
							if (inventoryInfo != null)
							{
								if (displayed)
								{
									continue;
								}
								displayed = true;
								InventoryPanel.Instance.Slider.ShowObject(r.hintedObjects[i].name, true);
							}
							else 
							{
								if (!VerifyObjectForIncludedInInventoryPanel(r.hintedObjects[i]))
								{
									if (InventoryPanel.Instance.DeskShowState != InventoryPanel.InventoryDeskShowState.SHOW)
									{
										// нет смысла скруолить панель
										if (i == 0)
										{
											// Index 0 is shown at once without moving the desk.
											// Later indexes wait for the desk to be shown.
											ShowEffect(r.hintedObjects[i], i);
										}
										else 
										{
											
											// Removing before adding keeps exactly one
											// registration even when several objects or repeated
											// hints reach this line.
											InventoryPanel.Instance.OnInventoryDeskWasShown -= ShowEffectWithInventoryDeskMoving;
											InventoryPanel.Instance.OnInventoryDeskWasShown += ShowEffectWithInventoryDeskMoving;
											InventoryPanel.Instance.ShowDesk(false);
											// There is a single waiting slot, so when several
											// later objects take this path, each overwrites the
											// last and only the final one gets its effect when the
											// desk event fires.
											WaitingHintGameObject = r.hintedObjects[i];
											WaitingHintNumberEffect = i;
											
										}	
									}
									else 
									{
										ShowEffect(r.hintedObjects[i], i);
									}
									
								}
								else 
								{
									// панель инвинтаря находится перед целью
									WaitingHintGameObject = r.hintedObjects[i];
									// The index is stored so that the index 0 case can read both
									// waiting fields inside MakeRearrangeOfInventoryPanel.
									WaitingHintNumberEffect = i;
									if (i == 0)
									{
										MakeRearrangeOfInventoryPanel();
									}
									else 
									{
										// Later targets hidden by the panel wait four seconds
										// before the desk is hidden and their effect is shown.
										StartCoroutine(MakeRearrangedOfInventoryPanel(4, r.hintedObjects[i], i));
									}
								}
							}
						}
					}
				}
				break;
			case HintResult.HintType.Forest:
				if (PassTipInventoryInterface.Instance != null)
				{
					PassTipInventoryInterface.Instance.ShowTips(hintedObject.forestDirection, true);
				}
				break;
		}
		// Cleared so that a second launch without a new GetAHintObject call shows nothing.
		hintedObject = null;
	}
	
	public ObjectPassType.PassType CalculateHintForDarkForest (bool showTips)
	{
		// The index selects an entry of the save's DarkForestRightWay. A name containing
		// DarkForest2, DarkForest3 or DarkForest4 gives 1, 2 or 3, and any other name gives 0. For
		// example, a level name containing DarkForest3 reads DarkForestRightWay[2].
		int index = 0;
		if (GlobalsBridge.Instance.LevelsManager.CurLevel.GetName().Contains("DarkForest2"))
			index = 1;
		else if (GlobalsBridge.Instance.LevelsManager.CurLevel.GetName().Contains("DarkForest3"))
			index = 2;
		else if (GlobalsBridge.Instance.LevelsManager.CurLevel.GetName().Contains("DarkForest4"))
			index = 3;
		
		ObjectPassType.PassType newType = ObjectPassType.PassType.None;
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null && GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save != null)
		{
			// Stored values 0 to 3 map to Backward, Forward, Right and Left. Any other value, or a
			// missing player or save, leaves None.
			switch (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.DarkForestRightWay[index])
			{
				case 0:
					newType = ObjectPassType.PassType.LevelBackward;
					break;
				
				case 1:
					newType = ObjectPassType.PassType.LevelForward;
					break;
				
				case 2:
					newType = ObjectPassType.PassType.LevelRight;
					break;
				
				case 3:
					newType = ObjectPassType.PassType.LevelLeft;
					break;
			}
		}

		// GetForestHintedObject passes false, so tips appear there only later, from the Forest
		// case of CalculatingHint.
		if (showTips && PassTipInventoryInterface.Instance != null)
		{
			PassTipInventoryInterface.Instance.ShowTips(newType, true);
		}
		
		return newType;
	}
	
	private void ShowEffectWithInventoryDeskMoving()
	{
		// Unsubscribes itself first, so one ShowDesk request yields at most one deferred effect.
		InventoryPanel.Instance.OnInventoryDeskWasShown -= this.ShowEffectWithInventoryDeskMoving;
		// Requires an index above 0, which matches the only path in CalculatingHint that
		// subscribes this handler.
		if (WaitingHintGameObject != null && WaitingHintNumberEffect > 0)
		{
			ShowEffect(WaitingHintGameObject, WaitingHintNumberEffect);
			WaitingHintGameObject = null;
			WaitingHintNumberEffect = -1;
		}
	}

	
	private IEnumerator MakeRearrangedOfInventoryPanel(float time, GameObject go, int i)
	{
		// Uses the object and index passed in, not the waiting fields, so it does not disturb a
		// target stored by another path.
		yield return new WaitForSeconds(time);
		InventoryPanel.Instance.HideDesk(false);
		ShowEffect(go, i);
	}
	
	private void MakeRearrangeOfInventoryPanel()
	{
		// Acts only when a target is stored, and clears the slot after showing it so a later call
		// does nothing.
		if (WaitingHintGameObject != null && WaitingHintNumberEffect >= 0)
		{
			InventoryPanel.Instance.HideDesk(false);
			ShowEffect(WaitingHintGameObject, WaitingHintNumberEffect);
			WaitingHintGameObject = null;
			WaitingHintNumberEffect = -1;
		}
	}
	private void MakeRearrangeOfInventoryPanel(GameObject go, int current)
	{
		// Same as the parameterless overload but takes the target directly. It still clears both
		// waiting fields.
		if (go != null && current >= 0)
		{
			InventoryPanel.Instance.HideDesk(false);
			ShowEffect(go, current);
			WaitingHintGameObject = null;
			WaitingHintNumberEffect = -1;
		}
	}
	//определяет находится ли dst - объект в панели инвинтаря
	public bool VerifyObjectForIncludedInInventoryPanel(GameObject dst)
	{
		// Uses the collider's lowest bounds point when there is one. It returns true when that
		// point's screen Y is below the panel's pixel Y, meaning the panel sits over the target.
		Vector3 vector = dst.transform.position;
		Collider col = dst.GetComponent<Collider>();
		if (col != null)
			vector = col.bounds.min;

		Camera cameraSrc = WindowsManager.GetCameraThatContainsObject(dst);
		if (cameraSrc == null)
			cameraSrc = CameraZoomer.instance.camera;
		
		float screenDstY = cameraSrc.WorldToScreenPoint(vector).y;
		float screenSrcY = InventoryPanel.Instance.CurrentPanelPositionInPix.y;
		return screenDstY < screenSrcY;
	}

    //отвечает за показ эфектов
    //dst - осмотриваемый объект, current - порядковый номер эфекта
    public void ShowEffect(GameObject dst, int current)
    {
		// The collider centre, or the transform position when there is no collider, is the anchor.
		// It is then moved into the space of the hint FX camera.
		Vector3 vector = dst.transform.position;
		Collider col = dst.GetComponent<Collider>();
		if (col != null)
			vector = col.bounds.center;

		Camera cameraSrc = WindowsManager.GetCameraThatContainsObject(dst);
		if (cameraSrc == null)
			cameraSrc = CameraZoomer.instance.camera;

		Camera cameraDst = GetHintFXCamera();

		// ищем mainCamera и при необходимости растягиваем Z
		if (dst.GetComponent<MovieClipBehaviour>() != null && dst.collider != null)
			vector = dst.collider.bounds.center;

		if (cameraSrc != null && cameraDst != null)
        {
			// случай MainCamera
			if (cameraSrc == Camera.main)
			{
				// A main-camera target is projected to the screen and back through the FX camera.
				// Its z is set halfway down the FX far clip plane. For example, an FX camera at z
				// -10 with far plane 100 gives z 40.
				Vector3 rowScreenVector = cameraSrc.WorldToScreenPoint(vector);
				Vector3 result = cameraDst.ScreenToWorldPoint(rowScreenVector);
				result.z = cameraDst.transform.position.z + cameraDst.farClipPlane / 2; // ставим в середину камеры
				vector = result;
			} 
			else 
			{
				// Other cameras keep world space, but z is pulled one unit in front of the nearest
				// child of this hint object. For example, an anchor at z 5 with children at 3 and
				// 7 ends at z 2.
				for (int i = 0; i < transform.childCount; i++) 
				{
					if (transform.GetChild(i).position.z < vector.z)
					{
						vector.z = transform.GetChild(i).position.z;
					}
				}
				vector.z--;
			}
        }
		RunHintParticalEffect (dst, vector, current);
		
    }

    public void RunHintParticalEffect(GameObject dst, Vector3 position, int current)
    {
		// Pauses camera zoom for the effect and schedules StopHintParticalEffect after 3.5 seconds
		// to resume it.
		if (CameraZoomer.instance != null)
		{
			CameraZoomer.StopZoom(gameObject);
			Invoke("StopHintParticalEffect", 3.5f);
		}
		
		// Size comes from the sprite renderer bounds, else the object's BoxCollider, else a
		// child's BoxCollider, and is zero when none exist. It is converted to pixels at the
		// object's depth, then to FX units at half the far plane, the same depth ShowEffect uses
		// for main-camera targets.
		Vector2 effectSize = Vector2.zero;
		Camera cameraSrc = WindowsManager.GetCameraThatContainsObject(dst);
		if (cameraSrc == null)
			cameraSrc = CameraZoomer.instance.camera;
		
		Vector2 objectSize = Vector2.zero;
		if (dst.GetComponent<tk2dSprite>() != null)
			objectSize = dst.GetComponent<tk2dSprite>().GetComponent<MeshRenderer>().bounds.size;
		else if (dst.GetComponent<BoxCollider>() != null)
			objectSize = dst.GetComponent<BoxCollider>().size;
		else if (dst.transform.childCount > 0 && dst.transform.GetComponentInChildren<BoxCollider>() != null)
			objectSize = dst.transform.GetComponentInChildren<BoxCollider>().size;
		
		effectSize = CMHelper.returnPixelsFromUnitsInDepth(cameraSrc, objectSize.x, objectSize.y, dst.transform.position.z);
		effectSize = CMHelper.returnSizeInUnitsFromPixelsInDepth(HintFXCamera, effectSize.x, effectSize.y, HintFXCamera.farClipPlane * 0.5f);
        LocationHintParticleEffecter.CreateEffect(current, dst, position, effectSize);
    }
	
	private void StopHintParticalEffect()
	{
		if (CameraZoomer.instance != null)
		{
			// Resumes the zoom paused in RunHintParticalEffect.
			CameraZoomer.RunZoom(gameObject);
		}
	}
	
	public static bool isWindow(GameObject obj)
	{
		// Checks only the given object. Callers pass a transform root to test whether an item
		// lives in a window.
		return obj.GetComponent<Window>() != null;
	}
	
	public static Window GetWindow (GameObject itemInWindow)
	{
		return itemInWindow.transform.root.gameObject.GetComponent<Window>();
	}
	
	/// <summary>
	/// Finds the first MiniGame whose action list calls WindowsManager.ShowWindow with this
	/// window's name as its first parameter. Returns null when the item has no window or no such
	/// game exists.
	/// </summary>
	public GameObject FindWindowSource (GameObject itemInWindow)
	{
		Window window = GetWindow (itemInWindow);
		if (window == null)
		{
			return null;
		}
		
		MiniGame[] mgs = (MiniGame[])FindObjectsOfType (typeof (MiniGame));
		for (int i = 0; i < mgs.Length; i++) 
		{
			for (int n = 0; n < mgs[i].Actions.Count; n++) 
			{
				if (mgs[i].Actions[n].helper.strategyName == "WindowsManager" && mgs[i].Actions[n].helper.strategyOperation == "ShowWindow" 
					&& mgs[i].Actions[n].helper.paramValues[0] == window.name)
				{
						return mgs[i].gameObject;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Objects outside any window count as visible.
	/// </summary>
	public bool IsWindowVisible (GameObject obj)
	{
		Window window = GetWindow (obj);
		if (window != null)
		{
			return window.visible;
		}
		return true;
	}
	
	public GameObject FindOverlapper (GameObject obj)
	{
		// Casts a ray from the object toward negative z. The loop keeps a running minimum, so the
		// result is the intersecting sprite with the smallest positive z below the object's z. For
		// example, an object at z 10 with sprites at 8, 3 and -1 gives the sprite at 3.
		Ray ray = new Ray(obj.transform.position, Vector3.back);
		tk2dBaseSprite[] objs = (tk2dBaseSprite[])FindObjectsOfType (typeof (tk2dBaseSprite));
	
		float curZ = obj.transform.position.z;
		GameObject find = null;
		
		for (int i = 0; i < objs.Length; i++) 
		{
			if (objs[i].renderer.bounds.IntersectRay (ray))
			{
				if (objs[i].transform.position.z < curZ)
				{
					
					if (objs[i].transform.position.z > 0)
					{
						find = objs[i].gameObject;
						curZ = objs[i].transform.position.z;
					}
				}
			}
		}
		
		return find;
	}
	
	public static GameObject FindUncollectedItem (MonoBehaviour[] items)
	{
		// Skips disabled components, pass objects that are not of Item type, fully transparent
		// sprites outside windows, and items already being lifted. Returns the first remaining
		// item whose root is not a window.
		for (int i = 0; i < items.Length; i++) 
		{
			if (!items[i].enabled)
				continue;
			
			if (items[i] is ObjectPassType && (items[i] as ObjectPassType).Type != ObjectPassType.PassType.Item)
				continue;
			
			if (items[i].GetComponent<tk2dBaseSprite>() != null)
			{
				if (items[i].GetComponent<tk2dBaseSprite>().color.a == 0 && !isWindow(items[i].transform.root.gameObject))
				{
					continue;
				}
			}
			
			if (items[i] is InventoryToPanelObject && (items[i] as InventoryToPanelObject).isProcess)
				continue; // этот предмет уже поднимается
			
			
			if (items[i].transform.root == null)
			{
				return items[i].gameObject;
			} else
			if (items[i].transform.root != null && !isWindow(items[i].transform.root.gameObject))
			{
				return items[i].gameObject;
			}
		}
		return null;
	}	
	
	public static GameObject FindUncollectedItem ()
	{
		// Inventory items are searched before plain Item-type pass objects.
		InventoryToPanelObject[] inventory_items = (InventoryToPanelObject[])FindObjectsOfType (typeof (InventoryToPanelObject));
		GameObject res = FindUncollectedItem ((MonoBehaviour[])inventory_items);
		if (res != null)
			return res;
		
		// если предметов в инветаре нет, то проверить остальные объекты
		
		ObjectPassType[] objs = (ObjectPassType[])FindObjectsOfType (typeof(ObjectPassType));
		res = FindUncollectedItem ((MonoBehaviour[])objs);
		return res;
	}
	
	public GameObject FindUsableInteractiveObject (bool checkWorksWith)
	{
		ObjectPassType[] objs = (ObjectPassType[])FindObjectsOfType (typeof(ObjectPassType));
		
		for (int i = 0; i < objs.Length; i++) 
		{
				switch (objs[i].Type)
				{
					case ObjectPassType.PassType.Window:
						break;
					
					case ObjectPassType.PassType.InteractiveObject:
						// Because && binds tighter than ||, this accepts three cases. With
						// checkWorksWith, it accepts a required object already held in the
						// inventory, or the literal "none" or "wnone". Without it, it accepts an
						// empty requirement.
						if (checkWorksWith && !string.IsNullOrEmpty(objs[i].worksWithObject) && InventoryPanel.Instance.GetInventoryInfo(objs[i].worksWithObject) != null ||
							checkWorksWith && (objs[i].worksWithObject == "none" || objs[i].worksWithObject == "wnone") || 
							!checkWorksWith && string.IsNullOrEmpty(objs[i].worksWithObject))
						{
							if (!isWindow(objs[i].transform.root.gameObject))
							{
								return objs[i].gameObject;
							} else 
							{
								Window window = GetWindow (objs[i].gameObject);
								if (window.visible)
								{
									return objs[i].gameObject;
								} else 
								{
									// For a hidden window, the mini-game that opens it is returned
									// instead, only when checking requirements and the requirement
									// is non-empty and not "none".
									GameObject source = FindWindowSource (objs[i].gameObject);
									if (source != null)
									{
										ObjectPassType window_pass_type = source.GetComponentInChildren<ObjectPassType>();
										if (window_pass_type.Type == ObjectPassType.PassType.Window || window_pass_type.Type == ObjectPassType.PassType.InteractiveObject)
										{
											if (checkWorksWith && !string.IsNullOrEmpty(objs[i].worksWithObject) && objs[i].worksWithObject != "none")
											{
												return source;
											}
										}
									}
								}
							}
						}
						break;
				}
		}
		return null;
	}
	
	public GameObject FindNotUsableInteractiveObject ()
	{
		// Accepts any InteractiveObject whatever its requirement. Objects inside a window count
		// only when a source mini-game exists. A visible window yields the object itself, and a
		// hidden one yields the source.
		ObjectPassType[] objs = (ObjectPassType[])FindObjectsOfType (typeof(ObjectPassType));
		for (int i = 0; i < objs.Length; i++) 
		{
				switch (objs[i].Type)
				{
					case ObjectPassType.PassType.Window:
						break;
					
					case ObjectPassType.PassType.InteractiveObject:
						if (!isWindow(objs[i].transform.root.gameObject))
						{
							return objs[i].gameObject;
						} else 
						{
							GameObject source = FindWindowSource (objs[i].gameObject);
							if (source != null)
							{
								
								Window window = GetWindow(objs[i].gameObject);
								if (window.visible)
								{
									return objs[i].gameObject;
								} else
								{
									ObjectPassType window_pass_type = source.GetComponentInChildren<ObjectPassType>();
									if (window_pass_type.Type == ObjectPassType.PassType.Window || window_pass_type.Type == ObjectPassType.PassType.InteractiveObject)
									{
										return source;
									}
								}
							}
						}
						break;
				}
		}
		return null;
	}
	
	public GameObject FindUnSeenObject ()
	{
		// Returns the first Dialog, HiddenObject, MiniGame or SpeakingHero pass object that is
		// outside windows or inside a visible one.
		ObjectPassType[] objs = (ObjectPassType[])FindObjectsOfType (typeof(ObjectPassType));
		for (int i = 0; i < objs.Length; i++) 
		{
				if (!IsWindowVisible (objs[i].gameObject))
					continue;
				
				switch (objs[i].Type)
				{
					case ObjectPassType.PassType.Dialog:
						return objs[i].gameObject;
					
					case ObjectPassType.PassType.HiddenObject:
                        return objs[i].gameObject;
                    case ObjectPassType.PassType.MiniGame:
						return objs[i].gameObject;
					
					case ObjectPassType.PassType.SpeakingHero:
						return objs[i].gameObject;
				}
		}
		return null;
	}
	
	public GameObject FindUncompletedItems()
	{
        return InventoryPanel.Instance.FindUncompletedItems();
	}

	public void CheatSolvedGame(string cheat)
	{
		// The cheat name is ignored. It sets both the up and down times of the current simple-hint
		// settings to 0.1.
		HintSettingsManager.Instance.simpleHint.CURRENT.DownTime = 0.1f;
        HintSettingsManager.Instance.simpleHint.CURRENT.UpTime = 0.1f;
	}

	#region ICheats implementation
	public string[] GetNames ()
	{
		return new string[]{"LocationHint"};
	}
	#endregion

	/// <summary>
	/// Which field is meaningful depends on type. Uncompleted uses uncompletedItem, Hint uses
	/// result, and Forest uses forestDirection.
	/// </summary>
	protected class HintResult 
	{
		public HintType type = HintType.None;
		public HintManager.HintResult result = HintManager.HintResult.Empty;
		public GameObject uncompletedItem = null;
		public ObjectPassType.PassType forestDirection = ObjectPassType.PassType.None;
		public enum HintType 
		{
			None = 0, Uncompleted = 1, Forest = 2, Hint = 3
		}
	}
}
