/*
 * Marks a scene object with an interaction kind, and that kind sets its hover cursor, whether a
 * front "FalseCollider" blocker copy of its collider exists, and whether a glow particle effect is
 * attached. Start wires pointer events from a DeviceInput component, can reshape the collider into
 * a bottom strip, applies the trigger steps once without fades, then listens for trigger changes
 * and level ending. Each ChangeTriggersList entry is a step: CheckTriggersState walks them in
 * order while their triggers are true, switching Type and worksWithObject and showing or hiding
 * linked objects, then refreshes the blocker and glow. Clicking it with a non-matching completed
 * inventory item shows a random wrong-appliance replica.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Component sets the type of the object
/// </summary>
[AddComponentMenu("Vampires/ObjectPassType")]
public class ObjectPassType : MonoBehaviour, TriggerManager.ITriggerListener
{
	#region Enums
	/// <summary>
	/// Each value maps to a cursor name in CursorsDict. NoPass and WaitForClick share values with
	/// None and InteractiveObject, so they hit the same dictionary entries and type checks.
	/// </summary>
	public enum PassType
	{
		None,
		LevelForward,
		LevelBackward,
		LevelLeft,
		LevelRight,
		HiddenObject,
		MiniGame,
		Window,
		Dialog,		
		Item,
		InteractiveObject,
		SpeakingHero,
		InactiveWindow,
		InactiveSpeakingHero,
		HiddenObjectONOFF,
		FakeTransfer,
		NoPass = None, WaitForClick = InteractiveObject
	}

	#endregion

	#region Public fields	

	/// <summary>
	/// SetCursorByType indexes this directly, so a PassType value without an entry throws
	/// KeyNotFoundException; the aliases need no entries of their own.
	/// </summary>
	public static Dictionary<PassType, string> CursorsDict;
	public PassType Type;
	/// <summary>
	/// When false, hovering leaves the cursor alone, and a None-typed component on the same object
	/// will not defer to this one.
	/// </summary>
	public bool ControlCursor = true;
	/// <summary>
	/// Read only in Start: when false, no trigger listeners are registered, so later trigger
	/// changes apply only through SetType or a direct CheckTriggersState call.
	/// </summary>
	public bool HandleTriggersRuntime = true;
	/// <summary>
	/// setActive and setAlpha govern the Start pass (isRuntime false); the Runtime pair governs
	/// passes from trigger changes and SetType.
	/// </summary>
	public bool setActive = true;
	public bool setAlpha = true;
	public bool setActiveRuntime = true;
	public bool setAlphaRuntime = true;
	/// <summary>
	/// Seconds for each iTween fade, used only in runtime passes.
	/// </summary>
	public float alphaFadingTime = 1;

	/// <summary>
	/// Becomes i + 1 for the last of the leading true triggers: with triggers 0 and 1 true and 2
	/// false it is 2; if trigger 0 is false it keeps its old value.
	/// </summary>
	public int SequenceIndex = 0;
	
	/// <summary>
	/// Item name this object accepts; empty disables the wrong-item check in OnUp. Each applied
	/// step overwrites it, possibly with empty.
	/// </summary>
	public string worksWithObject = string.Empty;
	public bool useObject = true;

	/// <summary>
	/// When true, Start turns the box collider into a strip along the bottom screen edge, and the
	/// flag is passed on to the blocker.
	/// </summary>
	public bool goBackTransfer = false;
	
	/// <summary>
	/// Order matters: CheckTriggersState stops at the first entry whose trigger is not true, so
	/// later entries never apply before earlier ones.
	/// </summary>
	public List<ChangeTriggerData> ChangeTriggersList = new List<ChangeTriggerData>();
	
	[Serializable]
	public class ChangeTriggerData
	{
		/// <summary>
		/// Not serialized, so it starts false on every loaded instance and then makes each step
		/// apply at most once.
		/// </summary>
		[NonSerialized]
		public bool wasProcessed = false;
		public string trigger = string.Empty;
		public PassType type;	
		public GameObject enableObject;
		public GameObject disableObject;
		public string worksWithObject = string.Empty;
	}
	#endregion
	#region Protected fields
	
	/// <summary>
	/// Glow created by UpdateInteractiveObject, parented to this object; destroyed at level end or
	/// when the type or game mode no longer calls for it.
	/// </summary>
	protected GameObject interactiveParticles;
	/// <summary>
	/// Copy of this object's collider pushed 0.1 forward, carrying an ObjectPassTypeBlocker.
	/// </summary>
	protected GameObject falseCollider;
	
	[SerializeField]
	protected string destination = string.Empty;
	
	#endregion

	#region Properties
	public GameObject FalseCollider
	{
		get { return falseCollider; }
	}

	public string Destination
	{
		get { return destination; }
		set { destination = value; }
	}
	#endregion
	#region MonoBehaviour methods
	static ObjectPassType()
	{
		CursorsDict = new Dictionary<PassType, string>()
		{			
			{PassType.None,			"Arrow"},			
			{PassType.LevelForward,	"DirectTop"},			
			{PassType.LevelBackward,"DirectBottom"},			
			{PassType.LevelLeft,	"DirectLeft"},			
			{PassType.LevelRight,	"DirectRight"},			
			{PassType.HiddenObject,	"Zoom"},
			{PassType.HiddenObjectONOFF,	"Zoom"},
			{PassType.MiniGame,		"Zoom"},			
			{PassType.Window,		"Zoom"},						
			{PassType.Dialog,		"Zoom"},			
			{PassType.Item,			"Hand"},			
			{PassType.InteractiveObject, "Gears"},			
			{PassType.SpeakingHero,	"Teeth"},			
			{PassType.InactiveWindow, "Zoom"},
			{PassType.InactiveSpeakingHero,	"Teeth"},
			{PassType.FakeTransfer,	"Zoom"}
		};
	}	
	
	/// <summary>
	/// Trigger state is applied with isRuntime false, so initial steps use setActive/setAlpha and
	/// set alpha instantly instead of tweening.
	/// </summary>
	void Start()
	{		
		// Ensures the component exists so the four handlers below can always be attached.
		if (GetComponent<DeviceInput>() == null)
		{
			gameObject.AddComponent<DeviceInput>();
		}
		DeviceInput device = GetComponent<DeviceInput>();
		device.OnEnter += OnEnter;
		device.OnExit += OnExit;
		device.OnOver += OnOver;
		device.OnUp += OnUp;
		
		// Scales BoxCollider
		if (goBackTransfer)
		{
			// The pixel-to-unit helpers run with CMHelper.targetHeight set to Screen.height, and
			// the old value is restored afterwards so other callers see it unchanged.
			int saveTargetHeight = CMHelper.targetHeight;
			CMHelper.targetHeight = Screen.height;
			Camera c = Camera.main;
			// Strip is full screen width and 140 pixels scaled by Screen.height over the
			// resolution height: a 1536-pixel screen at resolution height 768 gives 280 pixels.
			Vector2 sizePixels = new Vector2(Screen.width, 140f * ((float)Screen.height / Settings.curResolution.height));
			Vector3 sizeUnits =  CMHelper.returnSizeInUnitsFromPixelsInDepth(c, sizePixels.x, sizePixels.y, transform.position.z);
			(collider as BoxCollider).size = new Vector3(sizeUnits.x, sizeUnits.y, (collider as BoxCollider).size.z);
			// Pixel offset from screen centre that puts the strip's centre on the bottom edge:
			// screen 768 and strip 140 give -384 + 70 = -314.
			float posY = CMHelper.returnUnitsFromPixelsInDepth(c, - Screen.height/2f + sizePixels.y/2, transform.position.z);
			transform.position = new Vector3(transform.position.x, posY, transform.position.z);
			CMHelper.targetHeight = saveTargetHeight;
		}

		CheckTriggersState(false);
		if (HandleTriggersRuntime)
		{
			for(int i = 0; i < ChangeTriggersList.Count; i++)
			{
				GlobalsBridge.Instance.TriggerManager.AddListener(ChangeTriggersList[i].trigger, this);
			}
		}

		// Subscribed here once; OnLevelEnding removes the subscription itself.
		LevelsManager.OnLevelEnding += OnLevelEnding;
		
		// CheckTriggersState already refreshed the blocker; this call reuses the existing one
		// instead of creating another.
		UpdateFalseCollider();
	}
	
	/// <summary>
	/// Objects inside a window get no blocker. Transfer, zoom and dialog kinds get one, created on
	/// demand and refreshed with the current Type and goBackTransfer; other kinds hide an existing
	/// one with Hide(true).
	/// </summary>
	void UpdateFalseCollider()
	{				
		if (WindowsManager.IsObjectInWindow(gameObject))
		{
			return;
		}
		
		if (
				Type == PassType.HiddenObject ||
				Type == PassType.LevelBackward ||
				Type == PassType.LevelForward ||
				Type == PassType.LevelLeft ||
				Type == PassType.LevelRight ||		
				Type == PassType.MiniGame ||
				Type == PassType.Window ||
				Type == PassType.Dialog ||
				Type == PassType.FakeTransfer
			)
		{
			if (falseCollider == null)
			{
				CreateFalseCollider();
			}
			
			falseCollider.SetActive(true);
			falseCollider.GetComponent<ObjectPassTypeBlocker>().parent = this.gameObject;
			falseCollider.GetComponent<ObjectPassTypeBlocker>().ObjType = Type;
			falseCollider.GetComponent<ObjectPassTypeBlocker>().goBackTransfer = goBackTransfer;
		}
		else
		{
			if (falseCollider != null)
			{
				falseCollider.GetComponent<ObjectPassTypeBlocker>().Hide(true);
			}
		}
	}
	
	public void HideFalseColliderIcon()
	{
		if (falseCollider != null)
		{
			falseCollider.GetComponent<ObjectPassTypeBlocker>().Hide(false);
		}
	}
	
	/// <summary>
	/// With a rigidbody, every collider in the children is copied: the first onto the blocker
	/// itself, the rest onto "Part" children placed at their positions. Without one, only this
	/// object's own collider is copied.
	/// </summary>
	void CreateFalseCollider()
	{
		if (falseCollider != null)
		{
			return;
		}
		
		falseCollider = new GameObject ("FalseCollider");
		falseCollider.transform.parent = transform;
		falseCollider.transform.localPosition = Vector3.zero;
		falseCollider.transform.localScale = Vector3.one;		

		// анимируемый объект, сделаем корректировку для колайдера
		if (rigidbody != null)
		{
			Collider[] cols = GetComponentsInChildren <Collider>();
			for(int i = 0; i < cols.Length; i++)
			{
				if (i == 0)
				{
					SetupCollider(falseCollider, cols[i]);
				}
				else 
				{
					GameObject part = new GameObject("Part");
					part.transform.position = cols[i].transform.position;
					part.transform.parent = falseCollider.transform;
					SetupCollider(part, cols[i]);
				}
			}
		}
		else 
		{			
			SetupCollider(falseCollider, collider);
		}	
		
		// чтобы колайдер выводился перед всеми объектами, чтобы перехватывать нажатия
		falseCollider.transform.localPosition = new Vector3(0, 0, -.1f);
		
		// For rigidbody objects the blocker moves under this object's parent and gets a kinematic,
		// gravity-free, near-massless rigidbody; Unity keeps its world position when reparenting.
		if (rigidbody != null)
		{
			falseCollider.transform.parent = transform.parent;
			falseCollider.AddComponent<Rigidbody>();
			falseCollider.rigidbody.mass = .0000001f;
			falseCollider.rigidbody.angularDrag = 0;
			falseCollider.rigidbody.useGravity = false;
			falseCollider.rigidbody.isKinematic = true;
		}
		
		// Added last, after the collider copies exist.
		falseCollider.AddComponent<ObjectPassTypeBlocker>();
	}
	
	public void DestroyFalseCollider()
	{
		if (falseCollider == null)
		{
			return;
		}
		
		// DeInit runs before Destroy so the blocker can release what it holds.
		falseCollider.GetComponent<ObjectPassTypeBlocker>().DeInit();
		Destroy(falseCollider);
	}
	
	/// <summary>
	/// Only box and mesh colliders are copied; any other kind leaves the target without a collider.
	/// Mesh copies share the source mesh.
	/// </summary>
	void SetupCollider (GameObject src, Collider srcCollider)
	{
		if (srcCollider is BoxCollider)
		{
			BoxCollider col = src.AddComponent <BoxCollider>();
			col.center = (srcCollider as BoxCollider).center;
			col.size = (srcCollider as BoxCollider).size;
		}
		else if (srcCollider is MeshCollider)
		{
			src.AddComponent <MeshCollider>().sharedMesh = (srcCollider as MeshCollider).sharedMesh;
		}
	}	
	
	/// <summary>
	/// Scans the whole scene with FindObjectsOfType; OnUp calls it on every click.
	/// </summary>
	public static void HideAllFalseColliderIcons()
	{
		ObjectPassType[] opTypes = (ObjectPassType[])FindObjectsOfType(typeof(ObjectPassType));
		for(int i = 0; i < opTypes.Length; i++)
		{			
			if (opTypes[i].FalseCollider != null)
			{
				opTypes[i].HideFalseColliderIcon();
			}
		}
	}

	public void OnLevelEnding()
	{
		LevelsManager.OnLevelEnding -= OnLevelEnding;
		
		for(int i = 0; i < ChangeTriggersList.Count; i++)
		{
			GlobalsBridge.Instance.TriggerManager.RemoveListener(ChangeTriggersList[i].trigger, this);
		}
		
		if (interactiveParticles != null)
		{
			Destroy(interactiveParticles);
		}		
	}

	/// <summary>
	/// Error path: an item is held, it is completed, and its name differs from worksWithObject.
	/// Another ObjectPassType on the same object that accepts the item cancels the error.
	/// </summary>
	private void OnUp (GameObject sender)
	{
		HideAllFalseColliderIcons();
		
		if ( !string.IsNullOrEmpty(worksWithObject) ) // если объект используется для спец. комбинации
		{
			if ( InventoryPanel.Instance != null && InventoryPanel.Instance.ActiveObject != null &&
				 InventoryPanel.Instance.ActiveObject.name != worksWithObject &&
				 InventoryPanel.Instance.ActiveObject.info.completed) // и при этом вещь не подходит				
			{
				// и если на этом объекте есть нужная вещь, то все окей, например, два крючка на двери. Ключ будет взят на другом объекте
				ObjectPassType[] passes = GetComponents<ObjectPassType>();
				for(int i = 0; i < passes.Length; i++)
				{
					if (passes[i].worksWithObject == InventoryPanel.Instance.ActiveObject.name)
					{
						return;
					}
				}
								
				QuickReplicaController controller = (QuickReplicaController)FindObjectOfType(typeof(QuickReplicaController));		
				if (controller != null)
				{
					string[] ids = new string[3] {"WrongAppliance_0", "WrongAppliance_1", "WrongAppliance_2"};
					// Unless the controller is playing, a wrong-appliance replica already current
					// suppresses a new one; while playing, the error is always shown.
					if (controller.curState != QuickReplicaController.State.Play)
					{
						for(int i = 0; i < 3; i++)
						{
							if (GlobalsBridge.Instance.DialogsManager.GetDialog(ids[i]).Replicas[0] == controller.curReplica)
							{
								return;
							}
						}
					}
					QuickReplicaController.ShowQuickReplicaError(ids[Randomizer.GetRandValue(0, 3)]);
				}
			}
		}
	}
	private void OnExit (GameObject sender)
	{
		SetDefaultCursor();
	}
	/// <summary>
	/// Enter and Over both apply the type cursor, so it is restored on every hover event.
	/// </summary>
	private void OnEnter (GameObject sender)
	{
		SetCursorByType();
	}
	private void OnOver (GameObject sender)
	{
		SetCursorByType();
	}
	/// <summary>
	/// Any watched trigger re-runs the whole list in runtime mode; already applied steps are
	/// skipped.
	/// </summary>
	public void OnTriggerChanged(string triggerName)
	{
		CheckTriggersState(true);
	}
	
	/// <summary>
	/// The glow follows this component's enabled state.
	/// </summary>
	void OnEnable()
	{
		if ( interactiveParticles != null )
		{
			interactiveParticles.SetActive(true);
		}						
	}
	
	void OnDisable()
	{
		if ( interactiveParticles != null )
		{
			interactiveParticles.SetActive(false);
		}
	}
	#endregion
	
	#region Public methods
	
	#endregion
	#region Protected methods
	/// <summary>
	/// A None-typed component yields when a sibling ObjectPassType on the same object controls the
	/// cursor with a real type. While an item is held only the inventory cursor's type changes,
	/// otherwise the named cursor is set.
	/// </summary>
	private void SetCursorByType()
	{
		if (ControlCursor)
		{	
			if (Type == PassType.None)
			{
				ObjectPassType[] passes = GetComponents<ObjectPassType>();
				for(int i = 0; i < passes.Length; i++)
				{
					if (passes[i] != this && passes[i].Type != PassType.None && passes[i].ControlCursor)
					{
						return;
					}
				}
			}
			
			string value = CursorsDict[Type];
			if (InventoryPanel.Instance != null && InventoryPanel.Instance.ActiveObject != null)
			{
				if (GlobalsBridge.Instance.CursorManager.CurrentCursor is InventoryCursor)
				{
					(GlobalsBridge.Instance.CursorManager.CurrentCursor as InventoryCursor).ChangeType(value);
				}
			}
			else
			{
				GlobalsBridge.Instance.CursorManager.SetCursor(value);
			}
		}
	}
	
	private void SetDefaultCursor()
	{
		if (ControlCursor)
		{
			if (InventoryPanel.Instance != null && InventoryPanel.Instance.ActiveObject != null)
			{
				if (GlobalsBridge.Instance.CursorManager.CurrentCursor is InventoryCursor)
				{
					(GlobalsBridge.Instance.CursorManager.CurrentCursor as InventoryCursor).ChangeType("Arrow");
				}
			}
			else
			{
				GlobalsBridge.Instance.CursorManager.SetCursor("Arrow");
			}
		}
	}			
	
	/// <summary>
	/// After setting Type, a true step not yet applied still overrides it, because
	/// CheckTriggersState assigns that step's type.
	/// </summary>
	public void SetType(PassType type)
	{
		Type = type;
		CheckTriggersState(true);
	}
	
	public void CheckTriggersState(bool isRuntime)
	{
		for(int i = 0; i < ChangeTriggersList.Count; i++)
		{
			if (GlobalsBridge.Instance.TriggerManager.GetTriggerState(ChangeTriggersList[i].trigger) == 
				TriggerManager.TriggerState.TrueState)
			{
				SequenceIndex = i + 1;
				
				if (ChangeTriggersList[i].wasProcessed)
				{
					continue;
				}
				Type = ChangeTriggersList[i].type;					
				
				if ( (setActive && !isRuntime) || 
					 (setActiveRuntime && isRuntime) )
				{
					if (ChangeTriggersList[i].enableObject != null)
					{
						ChangeTriggersList[i].enableObject.SetActive(true);						
					}										
				}
				if ( (setActive && !isRuntime) || 
					 (setActiveRuntime && isRuntime))
				{
					// When alpha fading is on for this pass, the disable object is not switched
					// off here; SetAlphaRecursively does that after or during the fade.
					if (!(isRuntime ? setAlphaRuntime : setAlpha) && ChangeTriggersList[i].disableObject != null)
					{
						ChangeTriggersList[i].disableObject.SetActive(false);
					}					
				}
				
				if (
					 (setAlpha && !isRuntime) ||
					 (setAlphaRuntime && isRuntime)					 
				   )
				{
					
					if (ChangeTriggersList[i].enableObject != null)
					{
						SetAlphaRecursively(ChangeTriggersList[i].enableObject, true, isRuntime);
					}
					if (ChangeTriggersList[i].disableObject != null)
					{
						SetAlphaRecursively(ChangeTriggersList[i].disableObject, false, isRuntime);
					}
				}
				
				worksWithObject = ChangeTriggersList[i].worksWithObject;
				ChangeTriggersList[i].wasProcessed = true;
			}
			else
			{
				// Steps beyond the first false trigger are not examined, even if their triggers
				// are true.
				break;
			}
		}

		// Runs even when no step applied, so a direct Type change is reflected in the blocker and
		// glow.
		UpdateFalseCollider();
		UpdateInteractiveObject();
	}
	
	public void UpdateInteractiveObject()
	{
		// Glow exists only in Adult mode (or with no current player) and for objects active in the
		// hierarchy; otherwise any existing glow is destroyed.
		if ((GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null &&
			GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.gameModeType != GameMode.Adult) ||
		    !gameObject.activeInHierarchy)
		{
			if (interactiveParticles != null)
			{
				Destroy( interactiveParticles );
			}
			return;
		}
		
		if (Type == PassType.InteractiveObject ||
			Type == PassType.Item ||
			Type == PassType.Window ||
			Type == PassType.FakeTransfer)
		{
			if (interactiveParticles == null)
			{
				// проверяем, есть ли уже свечение на этом объекте
				int n = 0;
				ParticleSystem[] effects = GetComponentsInChildren<ParticleSystem>();
				for(int i = 0; i < effects.Length; i++)
				{
					// An existing particle system named with "InteractiveObject" in the children
					// stops a second glow being created.
					if (effects[i].gameObject.name.Contains("InteractiveObject"))
					{
						n++;
					}
				}

				if(n >= 1)
				{
					return;
				}

				
				Camera c = WindowsManager.GetCameraThatContainsObject(gameObject);
				Camera cFX = LocationHint.GetHintFXCamera();
	
				interactiveParticles = (GameObject)Instantiate( Resources.Load ("Prefabs/Particles/Scene/InteractiveObject") );
				interactiveParticles.gameObject.tag = "InteractiveObjectParticles";
				interactiveParticles.transform.parent = transform;
				interactiveParticles.transform.localPosition = Vector3.zero;
	
				GlobalsBridge.Instance.InteractiveParticlesManager.AddParticles( interactiveParticles );
				
				// смещаем вперед расстояние до позиции Z объекта для эффектов в рамках сцены
				if (c != null && cFX != null)
				{					
					// For main-camera objects the glow moves through the screen point into the
					// hint FX camera, with z halfway to that camera's far clip plane.
					if (c == Camera.main)
					{
						// переносим в оконную камеру в основной
						Vector3 posLocalCamWnd = c.WorldToScreenPoint(interactiveParticles.transform.position);
						Vector3 posWorldCamMain = cFX.ScreenToWorldPoint(posLocalCamWnd);
						posWorldCamMain.z = cFX.transform.position.z + cFX.farClipPlane/2;
						interactiveParticles.transform.position = posWorldCamMain;
					}
					else
					{
						Vector3 pos = interactiveParticles.transform.position;
					
						// устанавливаем частицы перед всеми объектами, чтобы можно было кликать по таким предметам, даже если они находятся перед нимим
						for(int i = 0; i < transform.childCount; i++)
						{
							if (transform.GetChild(i).position.z < pos.z)
							{
								pos.z = transform.GetChild(i).position.z;
							}
						}
						// Otherwise the glow sits one unit in front of the nearest child: object z
						// 5 with children at 3 and 7 gives z 2.
						pos.z -= 1;
						interactiveParticles.transform.position = pos;					
					}
				}				
			}
		}
		else
		{
			if (Type != PassType.InteractiveObject &&
				Type != PassType.Item &&
				Type != PassType.Window)
			{
				if (interactiveParticles != null)
				{
					Destroy( interactiveParticles );
				}
			}
		}
	}
	
	/// <summary>
	/// Alpha is 1 when showing, 0 when hiding; only active sprites are found. Non-tween mode sets
	/// colour to white with that alpha at once and deactivates the parent when hiding with
	/// setActive. In tween mode the last sprite's tween calls DeactivateObjects on completion, so
	/// with no active sprites the parent stays active. Without setActive, colliders are enabled or
	/// disabled to match instead.
	/// </summary>
	void SetAlphaRecursively(GameObject parent, bool isEnable, bool isTween)
	{		
		float alpha = isEnable ? 1 : 0;
		
		tk2dBaseSprite[] sprites = parent.GetComponentsInChildren <tk2dBaseSprite> (false);
		int n = 0;
		
		if (isTween)
		{
			foreach(tk2dBaseSprite widget in sprites)
			{			
				n++;
				if (n == sprites.Length &&
				    setActive && !isEnable )
				{				
					iTween.ColorTo( widget.gameObject, 
					iTween.Hash( 
					"a", alpha, 
					"time", alphaFadingTime, 
					"includechildren", false,
					"oncomplete", "DeactivateObjects",					
					"oncompletetarget", gameObject,
					"oncompleteparams", parent)); 
				}
				else
				{
					iTween.ColorTo( widget.gameObject, 
					iTween.Hash( 
					"a", alpha, 
					"time", alphaFadingTime, 
					"includechildren", false));
				}
			}
		}
		else
		{
			foreach(tk2dBaseSprite widget in sprites)
			{
				widget.color = new Color(1, 1, 1, alpha);
			}
			
			if (setActive &&
				!isEnable)
			{
				parent.SetActive(false);
			}
		}
		
		if (!setActive)
		{
			Collider[] cols = parent.GetComponentsInChildren <Collider> (false);
			foreach(Collider collider in cols)
			{
				collider.enabled = isEnable;
			}
		}		
	}
	
	/// <summary>
	/// Target of the iTween oncomplete message sent to this gameObject with the faded parent as
	/// argument.
	/// </summary>
	void DeactivateObjects (GameObject parent)
	{				
		parent.SetActive(false);
	}

	
	/// <summary>
	/// Outside the editor this listener is removed from every trigger it was registered for.
	/// </summary>
	void OnDestroy()
	{
		if (!Application.isEditor)
		{
			GlobalsBridge.Instance.TriggerManager.RemoveListener(this);
		}
	}

	
	#endregion
}
