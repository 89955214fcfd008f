/*
 * Runs the dragging mini-game. It links every child DragObject to itself, remembers the target,
 * orders the objects by depth, and replaces scene gravity with a push along +z while it exists. It
 * plays the move sound its objects request, and solving the game fades out the target and reports
 * completion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DragObjectHandler : MGMainHandler
{
	DragObject[] DragObjects;
	DragObject targetObject;
	bool needForceToShowTarget;
	float forceAlpha, forceAmp = 800, forceDelta = (Mathf.PI / 4f);
	Vector3 defaultGravity;

	public string SoundGroup = "JessRoom";
	public string ObjectMoveSound = "MovingPaper";
	public bool stopDuplicatedSound;


	public class DragObjectComparer : IComparer<DragObject>
	{
		int IComparer<DragObject>.Compare(DragObject a, DragObject b)
		{
			return a.transform.position.z.CompareTo(b.transform.position.z);
		}
	}

	protected override void Awake()
	{
		base.Awake();
		DragObjects = GetComponentsInChildren<DragObject>();
		foreach (DragObject drObject in DragObjects)
		{
			drObject.ParentHandler = this;
			if (drObject.isTargetObject)
			{
				targetObject = drObject;
			}
		}

		// Ascending z order, via DragObjectComparer.
		System.Array.Sort(DragObjects, new DragObjectComparer());

		defaultGravity = Physics.gravity;
		// Physics.gravity is scene-wide, so the earlier value is saved here and restored in
		// OnDestroy.
		Physics.gravity = new Vector3( 0, 0, 80 );
	}

	void FixedUpdate()
	{
	}

	protected override void OnGameFinished()
	{
		base.OnGameFinished();
	}

	public SoundObject PlayObjectMoveSound()
	{
		// Returns null when either the group or the sound name is empty, so callers must handle no
		// sound.
		if (SoundGroup != string.Empty && ObjectMoveSound != string.Empty)
			return GlobalsBridge.Instance.AudioManager.PlaySoundInGroup(SoundGroup, ObjectMoveSound);
		return null;
	}

	void OnDestroy()
	{
		Physics.gravity = defaultGravity;
	}

	protected override void SolveGameProcess()
	{
		needForceToShowTarget = true;
		forceAlpha = 0;

		// Completion is reported with 2f while each target fades out over 0.5 seconds and is then
		// destroyed.
		OnGameCompleted(2f);

		foreach (DragObject drObject in DragObjects)
		{
			if (drObject.isTargetObject)
			{
				iTween.ColorTo(
					drObject.gameObject,
					iTween.Hash( 
					    "a", 0f,
						"time", 0.5f,
						"easetype", iTween.EaseType.linear,
						"oncompletedestroy", true
					)
				);
			}
		}
	}
}
