/*
 * Runs a rotary-dial memory game. Start picks four random numbers and subscribes dial input.
 * Touching the Lever switches to show, animates the lever down and up, and chains iTween callbacks
 * to roll the dial to each number and back (RollDiskToNumber, then RollDiskBack, then
 * RollDiskNext). After the fourth number the state becomes estimate, and the player dials by hand.
 * Each release off zero reads a number and compares it with the next stored one, and four correct
 * entries complete the game. A wrong entry clears userRight, so completion waits for another lever
 * showing.
 */
using UnityEngine;

public class PhoneHandler : MGMainHandler
{
	GameObject lever;
	
	private enum PhoneState { start, show, estimate }
	PhoneState state;
	int showNumIndex;
	int userShowNumIndex;
	
	bool isDiskRotating;
	
	private const int NumCount = 4;	
	int[] numbers = new int[NumCount];
	
	Vector3 prevMousePos; //previos position of mose
	float prevMouseRot; // prev position od mouse
	float destObjectRot; // destinate rotation of detal
	Vector3 deltaMouseObjectPos; // delta position between detal and mouse(where pressed) 
	
	Camera mCamera;
	
	bool userRight = true;

	void Start ()
	{
		isDiskRotating = false;
		
		state = PhoneState.start;
		mCamera = Camera.main;
		
		lever = GameObject.Find("Lever");
		lever.GetComponent<TouchController>().OnTouch += OnLeverTouch;
		
		for (int ii = 0; ii < NumCount; ii++)
		{
			// The upper bound is exclusive for ints, so each number is 1 to 10, that is 30° to
			// 300° of dial.
			numbers[ii] = Random.Range(1, 11);
		}
		
		DeviceInput dInput = GetComponent<DeviceInput>();
		if (dInput == null)
		{
			dInput = gameObject.AddComponent<DeviceInput>();
		}
		
		dInput.OnDown += OnDown;
		dInput.OnUpOutside += OnUp;
		dInput.OnDrag += OnDrag;
	}
	
	void OnDown(GameObject sender)
	{
			destObjectRot = transform.eulerAngles.z;
						
			Vector2 mouse = GlobalsBridge.Instance.InputManager.GetMousePosition(gameObject);
			prevMousePos = mCamera.ScreenToWorldPoint(new Vector3(mouse.x, mouse.y, transform.position.z - mCamera.transform.position.z));
			deltaMouseObjectPos = prevMousePos - transform.position;
			prevMouseRot = Mathf.Atan2(deltaMouseObjectPos.y, deltaMouseObjectPos.x) * Mathf.Rad2Deg;			
			
			// Presses whose angle from the centre falls between -80° and -10° do not turn the
			// dial.
			isDiskRotating = (prevMouseRot < -10 && prevMouseRot > -80) ? false : true;
	}
	
	void OnDrag(GameObject sender)
	{
		if (state == PhoneState.show) return;
		if (!isDiskRotating) return;
		
		Vector2 mouse = GlobalsBridge.Instance.InputManager.GetMousePosition(gameObject);
		Vector3 mousePos = mCamera.ScreenToWorldPoint(new Vector3(mouse.x, mouse.y, transform.position.z - mCamera.transform.position.z));

		deltaMouseObjectPos = mousePos - transform.position;
		float mouseRotation = Mathf.Atan2(deltaMouseObjectPos.y, deltaMouseObjectPos.x) * Mathf.Rad2Deg;
		
		
		// The dial angle accumulates pointer turns and is wrapped once into 0–360.
		destObjectRot += (mouseRotation - prevMouseRot);
		
		if (destObjectRot < 0) { destObjectRot += 360; }
		if (destObjectRot > 360) { destObjectRot -= 360; }
		
		// closest num indent (round to nums)
		float closestNumRot = Mathf.Round(destObjectRot / 30) * 30;
		// Just below a 30° step with the pointer in the -20° to -80° band, the angle is raised to
		// that step; 88° with the pointer at -50° becomes 90°.
		if (destObjectRot < closestNumRot && 
			mouseRotation < -20 && 
			mouseRotation > -80)
			destObjectRot = closestNumRot;
		
		
		// Angles under 60° go to 0 or 60 depending on where the dial is now: from 75° a drag to
		// 55° holds at 60, while from 10° it drops to 0.
		if (destObjectRot < 60)
		{
			if (transform.eulerAngles.z < 60 || transform.eulerAngles.z >= 180)
				destObjectRot = 0;
			else
				destObjectRot = 60;
		}
		
		prevMouseRot = mouseRotation;
				
		// The dial is rotated directly, with no physics or tween, while dragging.
		transform.rotation = Quaternion.Euler(0, 0, destObjectRot);
	}
	
	void OnUp(GameObject sender)
	{		
		if (state == PhoneState.show) return;
		if (!isDiskRotating) return;
		
		// A dial left off zero is tweened back to zero.
		if (transform.eulerAngles.z != 0)
		{
			RollDiskBack();
		}
		
		if (state == PhoneState.estimate)
		{
			// Releases within 1° of zero are ignored, as are any after four entries; a release at
			// 270° reads (360 − 270) / 30 = 3, matching the −90° turn the showing uses for 3.
			if (userShowNumIndex < NumCount && Mathf.Abs(Mathf.DeltaAngle(0, transform.eulerAngles.z)) > 1)
			{
				int userNum = Mathf.RoundToInt((360 - transform.eulerAngles.z) / 30);
				if (numbers[userShowNumIndex] != userNum)
				{
					userRight = false;
				}
				
				userShowNumIndex++;
				
				// Completion needs all four entries correct, since userRight is only reset at the
				// end of a new showing.
				if (userShowNumIndex == NumCount && userRight)
				{
					OnGameCompleted();
				}
				
			}
		}
	}
	
	void OnLeverTouch(GameObject sender)
	{
		// A second lever touch during a showing is ignored.
		if (state == PhoneState.show) return;
		
		state = PhoneState.show;
		showNumIndex = 0;
		
		LeverAnimationDown();
	
		RollDiskToNumber(true);
	}
	
	void LeverAnimationDown()
	{
		// The lever drops to y 54, and its oncomplete on this object raises it back to 58.
		iTween.MoveTo(lever ,iTween.Hash("y", 54f, "easetype", iTween.EaseType.easeOutQuart, "time", 0.5f, "oncomplete", "LeverAnimationUp", "oncompletetarget", gameObject));
	}
	
	void LeverAnimationUp()
	{
		iTween.MoveTo(lever ,iTween.Hash("y", 58f, "easetype", iTween.EaseType.easeOutQuart, "time", 0.5f));
	}
	
	void RollDiskToNumber(bool isFirstNum)
	{
		float num = 30*numbers[showNumIndex];
		
		// The dial turns clockwise by 30° per unit at 90°/s, so 4 takes about 1.33 s; the first
		// number waits 1 s and later ones 1.5 s.
		iTween.RotateAdd(gameObject ,iTween.Hash("z", -num, "easetype", iTween.EaseType.easeInOutSine , "speed", 90f, "delay", isFirstNum ? 1 : 1.5f, "oncomplete", "RollDiskBack"));		
	}
	
	void RollDiskBack()
	{
		if (state == PhoneState.show)
		{
			// Adding 360 − angle completes the turn back to zero, so from 240° it adds 120°; only
			// in show does it chain RollDiskNext after a 1.5 s delay.
			iTween.RotateAdd(gameObject ,iTween.Hash("z", 360 - transform.eulerAngles.z, "easetype", iTween.EaseType.easeInOutSine , "speed", 120f, "delay", 1.5f, "oncomplete", "RollDiskNext"));			
		}
		else
		{
			iTween.RotateAdd(gameObject ,iTween.Hash("z", 360 - transform.eulerAngles.z, "easetype", iTween.EaseType.easeInOutSine , "speed", 120f));			
		}
	}
	
	void RollDiskNext()
	{
		showNumIndex++;
		
		if (showNumIndex < NumCount)
		{
			RollDiskToNumber(false);
		}
		else
		{
			state = PhoneState.estimate;
			userShowNumIndex = 0;
			userRight = true;
		}
	}
}
