/*
 * Turns pointer drags into fishing rod motion. Horizontal movement tilts the handle and rod in
 * opposite directions, and vertical movement turns a reel whose angle decides how many leading
 * rope segments of the line are pinned to the mount point. FishingRodReel sends its drags into the
 * same UpdateFishingRodPosRot, and while the tutorial hand is active its screen position replaces
 * the pointer. Scene objects are found by name in Start, so they must exist by then.
 */
using UnityEngine;

public class FishingRodHandle : MonoBehaviour
{
	Camera mCamera;
	Vector3 prevMousePos;
	Vector3 currMousePos;
	Vector3 deltaMousePos;
	GameObject fishingRod;
	float handleAngle;
	bool moveSoundWasPlayed;
	bool rotateSoundWasPlayed;
	SoundObject rotateSound;

	GameObject Reel;
	GameObject LineMountPoint;
	public float reelRotation;
	RopeObject FishingRodLine;
	TutorialHandHandler tutorialHandler;

	void Start()
	{
		mCamera = Camera.main;
		fishingRod = GameObject.Find("FishingRod");
		Reel = GameObject.Find("Reel");
		LineMountPoint = GameObject.Find("LineMountPoint");
		FishingRodLine = GameObject.Find("FishingRodLine").GetComponent<RopeObject>();
		tutorialHandler = TutorialHandHandler.instance;
		handleAngle = 0f;

		DeviceInput deviceInput;
		deviceInput = this.GetComponent<DeviceInput>( );
		if( deviceInput == null ) {
			deviceInput = this.gameObject.AddComponent<DeviceInput>( );
		}
		deviceInput.OnDown += OnDown;
		deviceInput.OnUpOutside += OnUp;
		deviceInput.OnDrag += OnDrag;
	}

	/// <summary>
	/// Count of leading rope segments held at the mount point, before and after the latest reel
	/// update.
	/// </summary>
	int prevLockSegmentCount;
	int currLockSegmentCount;

	void Update()
	{
		// Copies the first free segment's rotation onto the last pinned one each frame; the bounds
		// skip this when no segment or every segment is pinned.
		if (currLockSegmentCount > 0 && currLockSegmentCount < FishingRodLine.CollidersList.Count)
		{
			FishingRodLine.CollidersList[currLockSegmentCount - 1].transform.rotation = FishingRodLine.CollidersList[currLockSegmentCount].transform.rotation;
		}
	}

	void OnDown(GameObject sender)
	{
		Vector2 mousePos = tutorialHandler.isActive ? tutorialHandler.handScreenPosition : GlobalsBridge.Instance.InputManager.GetMousePosition(gameObject);
		currMousePos = mCamera.ScreenToWorldPoint (new Vector3 (mousePos.x, mousePos.y, transform.position.z - mCamera.transform.position.z));
		prevMousePos = currMousePos;
	}

	void OnDrag(GameObject sender)
	{
		Vector2 mousePos = tutorialHandler.isActive ? tutorialHandler.handScreenPosition : GlobalsBridge.Instance.InputManager.GetMousePosition(gameObject);
		currMousePos = mCamera.ScreenToWorldPoint (new Vector3 (mousePos.x, mousePos.y, transform.position.z - mCamera.transform.position.z));
		deltaMousePos = currMousePos - prevMousePos;
		prevMousePos = currMousePos;

		UpdateFishingRodPosRot (deltaMousePos);
	}

	void OnUp(GameObject sender)
	{
		StopRotateSound();
	}

	public void UpdateFishingRodPosRot(Vector3 deltaMousePos)
	{
		// 0.8 degrees per world unit of horizontal drag, limited to ±30; e.g. a 10-unit drag to
		// the right adds 8 degrees.
		handleAngle += deltaMousePos.x * 0.8f;
		handleAngle = Mathf.Clamp(handleAngle, -30f, 30f);

		transform.rotation = Quaternion.Euler(0f, 0f, handleAngle);
		fishingRod.transform.rotation = Quaternion.Euler(0f, 0f, -handleAngle);

		// 3.5 degrees of reel per unit of vertical drag; dragging down makes the value more
		// negative and pins more segments.
		reelRotation += deltaMousePos.y * 3.5f;
		UpdateReelRotation ();

		// A horizontal step over 1.5 units plays the rod sound; a vertical step over 0.4 plays the
		// line sound and keeps it, so a later step with no vertical movement, or a release, can
		// stop it.
		if (Mathf.Abs(deltaMousePos.x) > 1.5f)
		{
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("TheLake", "MoveRod");
		}

		if (Mathf.Abs(deltaMousePos.y) > 0.4f)
		{
			SoundObject soundObject = GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("TheLake", "FishingLine");
			if (soundObject != null)
			{
				rotateSound = soundObject;
			}
		}

		if (rotateSound != null && Mathf.Abs(deltaMousePos.y) < 0.00001f)
		{
			StopRotateSound();
		}
	}

	public void StopRotateSound()
	{
		if (rotateSound != null)
		{
			rotateSound.Stop();
			rotateSound = null; 
		}
	}

	public void UpdateReelRotation()
	{
		// Range -520 to 0; every 20 degrees pins one segment, capped at 25, e.g. -130 pins 6 and
		// -520 would give 26 but is held at 25.
		reelRotation = Mathf.Clamp(reelRotation, -520f, 0f);
		Reel.transform.localRotation = Quaternion.Euler(0f, 0f, reelRotation);

		currLockSegmentCount = Mathf.Clamp((int)(-reelRotation) / 20, 0, 25);

		// Newly pinned segments become kinematic and are snapped onto the mount point.
		for (int i = prevLockSegmentCount; i < currLockSegmentCount; i++)
		{
			FishingRodLine.CollidersList[i].rigidbody.isKinematic = true;
			FishingRodLine.CollidersList[i].transform.parent = LineMountPoint.transform;
			FishingRodLine.CollidersList[i].transform.localPosition = Vector3.zero;
		}

		// Released segments go back under the line, start halfway between their spot and the first
		// segment that stayed free, and regain physics; at most one of the two loops runs per
		// call.
		for (int i = currLockSegmentCount; i < prevLockSegmentCount; i++)
		{
			FishingRodLine.CollidersList[i].transform.parent = FishingRodLine.transform;
			FishingRodLine.CollidersList[i].transform.position = (FishingRodLine.CollidersList[i].transform.position + FishingRodLine.CollidersList[prevLockSegmentCount].transform.position) / 2;
			FishingRodLine.CollidersList[i].rigidbody.isKinematic = false;

		}

		// Stored so the next call only touches segments whose state changed.
		prevLockSegmentCount = currLockSegmentCount;
	}
}
