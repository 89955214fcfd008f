/*
 * Coordinates a group of child MoveObject pieces: Awake collects them, gives each this handler and
 * a distance-to-target scaled by CMHelper.returnPPUFromDepth, and sets their finger-centring mode.
 * The pieces report focus, move, rotate and target events through the public On* methods. Those
 * methods play grouped sounds, block zoom input while a piece is held, and scroll the camera.
 * moveObjectList also serves as the draw order, where slot i has depth i + 10 and slot 0 is on
 * top. onTargetCount counts arrivals, and when it reaches the list length OnFinish plays the
 * finish effect and completes the game.
 */
using UnityEngine;

public class MoveObjectHandler : MGMainHandler
{	
	public string SoundGroup = string.Empty;
	public string ObjectMoveSound = string.Empty;
	public string ObjectRotateSound = string.Empty;
	public string ObjectSetSound = string.Empty;
	
	public bool stopDuplicatedSound;

	public bool playMoveSoundOnFirstMove = true;
	public bool playMoveSoundOnAnyMove = true;
	public bool playMoveSoundOnMouseDown;

	public bool SortMoveObjects = true;
	
	public bool SetHighlightOnTarget;
	
	public float DistanceToTarget = 15f;
	public bool MoveCenterOverFingerOnTablet;
	public float BoundOverFingerDistance = 10f;
	
	public bool ScrollCamera;

	protected MoveObject[] moveObjectList;
	protected int onTargetCount;
	protected GameObject targetEffectTemplate;
	
	protected OrthoCameraZoomer cameraZoomer;
	protected OrthoCameraZoomerScrollable cameraScrollable;
	public float ScrollDistance = 100;
	
	bool isFirstMove = true;
	
	protected override void Awake()
	{
		base.Awake();
		
		onTargetCount = 0;
		moveObjectList = GetComponentsInChildren<MoveObject>();

		foreach (MoveObject o in moveObjectList)
		{
			o.ParentHandler = this;
			// The handler's DistanceToTarget is multiplied by the CMHelper.returnPPUFromDepth
			// value for the main camera at this handler's z, so 15 with a factor of 2 gives each
			// piece 30.
			o.DistanceToTarget = DistanceToTarget * CMHelper.returnPPUFromDepth(Camera.main, transform.position.z);
			// Finger centring is turned on only when the flag is set and Platformer.IsPhone is
			// true; otherwise it is explicitly cleared, overriding whatever the piece had.
			if (MoveCenterOverFingerOnTablet && Platformer.IsPhone)
			{
				o.moveCenterOverFinger = true;				
				o.BoundOverFingerDistance = BoundOverFingerDistance;
			}
			else
			{
				o.moveCenterOverFinger = false;
			}
		}
		
		// The template is looked up by scene name; if it is absent, OnTarget simply skips the
		// arrival effect.
		targetEffectTemplate = GameObject.Find("TargetEffect");
		
		// The zoomer is only looked up on phones, so elsewhere cameraZoomer stays null and zoom
		// blocking and scrolling are skipped; cameraScrollable is null unless the zoomer is the
		// scrollable subtype.
		if (Platformer.IsPhone)
		{
			cameraZoomer = FindObjectOfType(typeof(OrthoCameraZoomer)) as OrthoCameraZoomer;
			cameraScrollable = cameraZoomer as OrthoCameraZoomerScrollable;
		}
	}
	
	protected virtual void Start ()
	{
		// Initial depths follow child order: the first piece gets 10, the second 11, and so on.
		int i = 0;
		foreach (MoveObject o in moveObjectList)
		{
			o.SetDepth(i + 10);
			i++;
		}
	}
	
	// -------------------------------------------
	// MoveObject event handlers
	// -------------------------------------------
	
	public void OnSetFocus(MoveObject sender)
	{
		// Reset on every grab so OnStartMove can tell the first drag of this grab from later ones.
		isFirstMove = true;
		
		if (cameraZoomer != null)
		{
			GlobalsBridge.Instance.InputManager.BlockMovingZoomEvents = true;
		}
		
		SetObjectTop(sender);
		if (playMoveSoundOnMouseDown)
		{
			PlayMoveSound(sender);
		}
	}
	
	public void OnLostFocus(MoveObject sender)
	{
		if (cameraZoomer != null)
		{			
			GlobalsBridge.Instance.InputManager.BlockMovingZoomEvents = false;
		}
		
		if (ScrollCamera)
		{
			CheckScrollByObject(null);
		}
	}
	
	public void OnStartMove(MoveObject sender)
	{
		// && binds tighter than ||, so the sound plays on the first move of a grab when
		// playMoveSoundOnFirstMove is set, or on every move when playMoveSoundOnAnyMove is set.
		if (playMoveSoundOnFirstMove && isFirstMove || playMoveSoundOnAnyMove)
		{
			PlayMoveSound(sender);
		}
		
		isFirstMove = false;
	}
	
	public void OnMove(MoveObject sender)
	{
		if (ScrollCamera)
		{
			CheckScrollByObject(sender.gameObject);
		}
	}
	
	public void OnRotate(MoveObject sender)
	{
		PlayRotateSound(sender);
	}
	
	public virtual void OnTarget(MoveObject sender)
	{
		OnTarget(sender, true, true);
	}
	
	public virtual void OnTarget(MoveObject sender, bool playSound, bool playEffect)
	{
		// Counts calls, so the finish check depends on each piece reporting its arrival once.
		onTargetCount++;
		
		// Arrival ends the drag, so the zoom block is released and the scroll check runs as on a
		// normal release.
		OnLostFocus(sender);
		
		if (playSound)
		{
			PlaySetSound();
		}
						
		// With 8 pieces, OnFinish runs on the eighth arrival, before the last piece's own effect
		// is spawned.
		if (onTargetCount == moveObjectList.Length)
		{
			OnFinish();
		}
		if (targetEffectTemplate != null && playEffect)
		{
			// The effect is placed 10 units further along z than the piece, and either a legacy
			// ParticleEmitter or a ParticleSystem on it is started.
			GameObject effect = Instantiate(targetEffectTemplate, sender.transform.position + new Vector3(0, 0, 10), Quaternion.identity) as GameObject;
			if (effect.GetComponent<ParticleEmitter>() != null)
			{
				effect.GetComponent<ParticleEmitter>().emit  = true;
			}
			else if (effect.GetComponent<ParticleSystem>())
			{
				effect.GetComponent<ParticleSystem>().Play();
			}
		}
	}
		
	protected virtual void OnFinish()
	{
		// Needs a scene object named FinishEffect carrying a ParticleSystem; PuzzleHandler
		// overrides this method.
		GameObject effect = GameObject.Find("FinishEffect");
		if (effect != null)
		{
			effect.GetComponent<ParticleSystem>().Play();
		}
		OnGameCompleted();
	}
	
	protected void PlayMoveSound(MoveObject sender)
	{
		// With stopDuplicatedSound set, the sound stored on this piece from its last move is
		// stopped first, so one piece never stacks move sounds.
		if (stopDuplicatedSound && sender.moveSound != null)
		{
			sender.moveSound.Stop();
		}
		
		// Sounds play only when both the group and clip names are non-empty, and the returned
		// handle is kept on the piece for the next stop.
		if (SoundGroup != string.Empty && ObjectMoveSound != string.Empty)
		{
			sender.moveSound = GlobalsBridge.Instance.AudioManager.PlaySoundInGroup(SoundGroup, ObjectMoveSound);
		}
	}
	
	protected void PlayRotateSound(MoveObject sender)
	{
		if (stopDuplicatedSound && sender.rotateSound != null)
		{
			sender.rotateSound.Stop();
		}
		
		if (SoundGroup != string.Empty && ObjectRotateSound != string.Empty)
		{
			sender.rotateSound = GlobalsBridge.Instance.AudioManager.PlaySoundInGroup(SoundGroup, ObjectRotateSound);
		}
	}
	
	/// <summary>
	/// The set sound's handle is not stored, so it cannot be stopped later.
	/// </summary>
	protected void PlaySetSound()
	{
		if (SoundGroup != string.Empty && ObjectSetSound != string.Empty)
		{
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup(SoundGroup, ObjectSetSound);
		}
	}
	
	public void SetObjectTop(MoveObject topObject)
	{
		if (SortMoveObjects)
		{
			// Shifts every entry above the piece down one slot and renumbers it; for [A,B,C] with
			// C on top, slot 2 becomes B (12), slot 1 A (11), and slot 0 C (10), giving [C,A,B].
			int index = IndexFinder.FindIndex<MoveObject>(moveObjectList, topObject);
		
			for (int i = index; i > 0; i--)
			{
				moveObjectList[i] = moveObjectList[i - 1];
				moveObjectList[i].SetDepth(i + 10);
			}
			moveObjectList[0] = topObject;
			moveObjectList[0].SetDepth(10);
		}
	}
	
	public void SetObjectBack(MoveObject backObject)
	{
		if (SortMoveObjects)
		{
			// Shifts the following entries up one slot, leaving depth alone for pieces already at
			// or moving to their target; for [A,B,C] with A sent back, the result is [B,C,A] with
			// depths 10, 11, 12.
			int index = IndexFinder.FindIndex<MoveObject>(moveObjectList, backObject);
		
			for (int i = index; i < moveObjectList.Length - 1; i++)
			{
				moveObjectList[i] = moveObjectList[i + 1];
			
				if (!moveObjectList[i].isTargetPosition &&
					!moveObjectList[i].isMovingToTarget)
				{
					moveObjectList[i].SetDepth(i + 10);
				}
			}
			moveObjectList[moveObjectList.Length - 1] = backObject;
			moveObjectList[moveObjectList.Length - 1].SetDepth(10 + moveObjectList.Length - 1);
		}
	}
	
	protected override void SolveGameProcess()
	{	
		float curDelay = 0.0f;
		
		#region sorting
		
		// Sorting by name reorders the same list used for draw order, so later SetObjectTop calls
		// work on the sorted order.
		System.Array.Sort(moveObjectList, new MoveObjectNameComparer());
		
		#endregion
		
		#region MoveObjects
		
		// Each unplaced piece is sent to its target 0.5 s after the previous one (0, 0.5, 1.0 s
		// …); pieces already placed add no delay.
		for (int ii = 0; ii < moveObjectList.Length; ii++)
		{
			if (!moveObjectList[ii].isTargetPosition)
			{
				moveObjectList[ii].needAdjacentToMount = false;
				moveObjectList[ii].Invoke("MoveToTargetPosition", curDelay);			
				curDelay += 0.5f;
			}
		}
		
		#endregion
	}
	
	/// <summary>
	/// Does nothing unless a scrollable zoomer was found on a phone in Awake.
	/// </summary>
	public void CheckScrollByObject(GameObject obj)
	{
		if (cameraScrollable != null)
		{
			cameraScrollable.CheckScrollByObject(obj, Camera.main, ScrollDistance);			
		}
	}	
}
