/*
 * Runs a lock mini-game in which the player turns the socket by dragging around it. The socket can
 * reach its home angle MinAngle only once the object named "Pin" sits near its target, and each
 * success opens one bolt. Drag input adds up an angle in destObjectRot. Update limits that angle
 * using the pin's TargetDist, wobbles it when it hits the limit, and detects success. OpenBolt
 * then moves a bolt and either completes the game through the base handler or, after two seconds,
 * calls TryToOpenNextBolt to reset the socket and re-aim the pin. On release the socket eases back
 * to 0.
 */
using UnityEngine;

public class LockSocket : MGMainHandler {
	public enum LockType {
		DoorWithMultipleBolts,
		CarDoor
	};

	public float MinAngle;
	public float MaxAngle = 90.0f;
	public LockType lockType = LockType.DoorWithMultipleBolts;
	public int boltsCount = 3;
	public float boltMoveLength = 10;
	public string SoundGroup = string.Empty;
	public string SocketRotateSound = string.Empty;
	public string UnlockSound = string.Empty;

	private Vector3 prevMousePos;
	private float prevMouseRot;
	private Vector3 destObjectPos;
	private float destObjectRot;
	private Vector3 deltaMouseObjectPos;
	private Camera mCamera;
	private bool isMouseDown;
	private LockPin pin;
	private float snakeAngle;
	private bool isSnaking;
	private GameObject ConfirmParticles;
	private bool isTargetPosition;
	public int openBoltsCount = 0;
	private GameObject[] bolts;
	private GameObject bolt;
	private bool wasRotateSoundPlayed;
	private TutorialHandHandler tutorialHandler;

	void Start() {
		isTargetPosition = false;

		mCamera = (Camera)Camera.main;

		tutorialHandler = TutorialHandHandler.instance;
		
		pin = GameObject.Find("Pin").GetComponent<LockPin>();
		
		// Bolts are found by scene name: Bolt1..BoltN for the multi-bolt door, or a single Bolt
		// for the car door. The array is sized boltsCount in both cases.
		bolts = new GameObject[boltsCount];
		switch (lockType) {
		case LockType.DoorWithMultipleBolts:
			for (int i = 0; i < boltsCount; ++i) {
				bolts[i] = GameObject.Find ("Bolt" + (i + 1).ToString ());
			}
			break;
		case LockType.CarDoor:
			bolt = GameObject.Find("Bolt");
			break;
		}

		var input = gameObject.GetComponent<DeviceInput>();
		if (input == null)
			input = gameObject.AddComponent<DeviceInput>();
		
		input.OnDown += OnDown;
		input.OnUpOutside += OnUp;
		input.OnDrag += OnDrag;
	}

	void OnDown(GameObject sender) {
		if (!isTargetPosition) {
			destObjectPos = transform.position;
			destObjectRot = transform.eulerAngles.z;
			Vector2 mousePos = tutorialHandler.isActive ?
				tutorialHandler.handScreenPosition :
				GlobalsBridge.Instance.InputManager.GetMousePosition(gameObject);
			prevMousePos = mCamera.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, transform.position.z - mCamera.transform.position.z));
			deltaMouseObjectPos = prevMousePos - destObjectPos;
			prevMouseRot = Mathf.Atan2(deltaMouseObjectPos.y, deltaMouseObjectPos.x) * Mathf.Rad2Deg;
			isMouseDown = true;
			// Stops the return tween started by OnUp so it does not fight the drag.
			iTween.Stop (gameObject);
		}
	}

	void OnUp(GameObject sender) {
		if (!isTargetPosition) {
			isMouseDown = false;
			isSnaking = false;
			wasRotateSoundPlayed = false;
			destObjectRot = 0.0f;
			iTween.RotateTo(gameObject, iTween.Hash("z", 0.0f, "easetype", iTween.EaseType.easeOutCubic, "time", 0.5f));
		}
	}

	void OnDrag(GameObject sender) {
		if (!isTargetPosition && isMouseDown) {
			Vector2 mousePos = tutorialHandler.isActive ?
				tutorialHandler.handScreenPosition :
				GlobalsBridge.Instance.InputManager.GetMousePosition(gameObject);
			Vector3 curMousePos = mCamera.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, transform.position.z - mCamera.transform.position.z));
			curMousePos.z = 0;
			if (curMousePos != prevMousePos) {
				deltaMouseObjectPos = curMousePos - destObjectPos;
				float mouseRot = Mathf.Atan2(deltaMouseObjectPos.y, deltaMouseObjectPos.x) * Mathf.Rad2Deg;
				destObjectRot += mouseRot - prevMouseRot;
				if (destObjectRot < 0)
					destObjectRot += 360;
				if (destObjectRot > 360)
					destObjectRot -= 360;
				if (Mathf.Abs(mouseRot - prevMouseRot) > 0.5f && !wasRotateSoundPlayed) {
					if (SoundGroup != string.Empty && SocketRotateSound != string.Empty) {
						GlobalsBridge.Instance.AudioManager.PlaySoundInGroup(SoundGroup, SocketRotateSound);
						wasRotateSoundPlayed = true;
					}
				}
				prevMouseRot = mouseRot;
				prevMousePos = curMousePos;
			}
			else {
				wasRotateSoundPlayed = false;
			}
		}
	}

	protected void Update() {
		if (!isTargetPosition && isMouseDown) {
			float angle = destObjectRot;
			// The further the pin is from its target, the higher this floor. TargetDist 0 gives
			// MinAngle; 10 gives 18, so MinAngle + 13; and 47.2 or more gives MinAngle + 80.
			// Success below needs the floor within 1 of MinAngle, which means TargetDist under
			// about 3.33.
			float minAngle = MinAngle + Mathf.Clamp(pin.TargetDist * 1.8f, 5, 85) - 5;
			// Angles at or below 90 are shifted up by 360 before being clamped to MaxAngle, so a
			// turn just past 0 reads as 390 rather than 30.
			if (angle <= 90)
				angle += 360;
			if (angle > MaxAngle)
				angle = MaxAngle;
			// Hitting the floor starts a wobble, and snakeAngle restarts at 0 only on first
			// contact. The wobble ends once the angle is above the floor again and snakeAngle is
			// below 0.5, where the offset is at most about 1.44 degrees.
			if (angle < minAngle) {
				angle = minAngle;
				if (!isSnaking) {
					isSnaking = true;
					snakeAngle = 0;
				}
			}
			else if (isSnaking && snakeAngle < 0.5f)
				isSnaking = false;
			// Success snaps the socket to MinAngle and freezes input through isTargetPosition. It
			// is never reached while the tutorial hand is active.
			if (Mathf.Abs(angle - MinAngle) < 1 && !tutorialHandler.isActive) {
				angle = MinAngle;
				isTargetPosition = true;
				OpenBolt ();
			}
			if (isSnaking && !isTargetPosition) {
				// snakeAngle advances at 25 radians per second and wraps at PI. The abs(sin) term
				// therefore adds 0 to 3 degrees, repeating about every 0.13 s.
				snakeAngle += Time.deltaTime * 25.0f;
				if (snakeAngle >= Mathf.PI)
					snakeAngle -= Mathf.PI;
				angle += Mathf.Abs(Mathf.Sin(snakeAngle)) * 3;
			}
			transform.rotation = Quaternion.Euler(0, 0, angle);
		}
	}

	void OpenBolt ()
	{
		// Each call opens one bolt. On the multi-bolt door, the next bolt in order slides by
		// -boltMoveLength on x. On the car door, the same bolt moves up by boltMoveLength again.
		// openBoltsCount counts calls in both cases.
		if (openBoltsCount < boltsCount) {
			switch (lockType) {
			case LockType.DoorWithMultipleBolts:
				iTween.MoveBy (bolts [openBoltsCount], iTween.Hash("x", -boltMoveLength, "time", 1.5f, "easetype", iTween.EaseType.easeInOutCubic));
				break;
			case LockType.CarDoor:
				iTween.MoveBy (bolt, iTween.Hash("y", boltMoveLength, "time", 1.0f, "easetype", iTween.EaseType.easeInOutCubic));
				break;
			}
			openBoltsCount++;
			if (SoundGroup != string.Empty && UnlockSound != string.Empty) {
				GlobalsBridge.Instance.AudioManager.PlaySoundInGroup(SoundGroup, UnlockSound);
			}
			if (openBoltsCount == boltsCount) {
				OnGameCompleted();
			}
			else {
				// Invoke finds the method by name, so TryToOpenNextBolt must keep this name.
				// isTargetPosition stays true for the two seconds, and input is ignored until
				// then.
				Invoke("TryToOpenNextBolt", 2);
			}
		}
	}

	void TryToOpenNextBolt () {
		isTargetPosition = false;
		isMouseDown = false;
		isSnaking = false;
		destObjectRot = 0.0f;
		iTween.RotateTo(gameObject, iTween.Hash("z", 0.0f, "easetype", iTween.EaseType.easeOutCubic, "time", 0.5f));
		// Gives the pin a new random target and zero rotation, so the socket is blocked again
		// until the pin is realigned.
		pin.Init();
	}
}
