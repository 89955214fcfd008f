/*
 * Turns a pin around its own position by following the pointer's angle around it. While the
 * tutorial hand is active, the hand's position is used instead of the pointer. TargetDist reports
 * how far the pin sits from a random target angle, and LockSocket reads it. DeviceInput events
 * feed OnDown and OnDrag, which add up the turn in destObjectRot. While the pointer is held,
 * Update clamps that value each frame and applies it as the z rotation. Init must run again to
 * pick a new target.
 */
using UnityEngine;

public class LockPin : MonoBehaviour {

	public float MinAngle;
	public float MaxAngle = 180.0f;
	public float TargetDist;
	public string SoundGroup = string.Empty;
	public string PinRotateSound = string.Empty;

	private float targetAngle;
	private Vector3 prevMousePos;
	private float prevMouseRot;
	private Vector3 destObjectPos;
	private float destObjectRot;
	private Vector3 deltaMouseObjectPos;
	private Camera mCamera;
	private bool isMouseDown;
	private GameObject ConfirmParticles;
	private bool isTargetPosition;
	private bool wasSoundPlayed;
	private TutorialHandHandler tutorialHandler;

	void Start() {
		mCamera = (Camera)Camera.main;

		tutorialHandler = TutorialHandHandler.instance;
			
		Init ();
		
		var input = gameObject.GetComponent<DeviceInput>();
		if (input == null)
			input = gameObject.AddComponent<DeviceInput>();
		
		input.OnDown += OnDown;
		input.OnUpOutside += OnUp;
		input.OnDrag += OnDrag;
	}

	public void Init() {

		isTargetPosition = false;

		// The target lies in [-90, 90]. Init also resets the pin to 0, so the starting distance is
		// just the target's magnitude: a target of -40 gives TargetDist 40.
		targetAngle = Random.Range(-90.0f, 90.0f);
		TargetDist = Mathf.Abs (targetAngle);
		transform.rotation = Quaternion.Euler (0, 0, 0);
	}

	void OnDown(GameObject sender) {
		if (!isTargetPosition) {
			destObjectPos = transform.position;
			destObjectRot = transform.eulerAngles.z;
			Vector2 mousePos = tutorialHandler.isActive ?
				tutorialHandler.handScreenPosition :
				GlobalsBridge.Instance.InputManager.GetMousePosition(gameObject);
			// The camera-to-pin z distance makes ScreenToWorldPoint land on the pin's own plane,
			// so the pointer's offset from the pin is measured in that plane.
			prevMousePos = mCamera.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, transform.position.z - mCamera.transform.position.z));
			deltaMouseObjectPos = prevMousePos - destObjectPos;
			prevMouseRot = Mathf.Atan2(deltaMouseObjectPos.y, deltaMouseObjectPos.x) * Mathf.Rad2Deg;
			isMouseDown = true;
		}
	}

	void OnUp(GameObject sender) {
		if (!isTargetPosition) {
			isMouseDown = false;
			wasSoundPlayed = false;
		}
	}

	void OnDrag(GameObject sender) {
		if (!isTargetPosition && isMouseDown) {
			Vector2 mousePos = tutorialHandler.isActive ?
				tutorialHandler.handScreenPosition :
				GlobalsBridge.Instance.InputManager.GetMousePosition(gameObject);
			Vector3 curMousePos = mCamera.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, transform.position.z - mCamera.transform.position.z));
			if (curMousePos != prevMousePos) {
				deltaMouseObjectPos = curMousePos - destObjectPos;
				float mouseRot = Mathf.Atan2(deltaMouseObjectPos.y, deltaMouseObjectPos.x) * Mathf.Rad2Deg;
				// Only the change in pointer angle since the last event is added, so the pin keeps
				// the offset it had when the press began. When Atan2 crosses ±180, the step jumps
				// by about 360, and the wrap below undoes it: 10 + (-359) = -349, which becomes
				// 11.
				destObjectRot += mouseRot - prevMouseRot;
				if (destObjectRot < 0)
					destObjectRot += 360;
				if (destObjectRot > 360)
					destObjectRot -= 360;
				// The rotate sound plays once per continuous motion. The flag is cleared on
				// release, or when a drag event sees no movement.
				if (Mathf.Abs(mouseRot - prevMouseRot) > 0.5f && !wasSoundPlayed) {
					if (SoundGroup != string.Empty && PinRotateSound != string.Empty) {
						GlobalsBridge.Instance.AudioManager.PlaySoundInGroup(SoundGroup, PinRotateSound);
						wasSoundPlayed = true;
					}
				}
				prevMouseRot = mouseRot;
				prevMousePos = curMousePos;
			}
			else {
				wasSoundPlayed = false;
			}
		}
	}

	void Update() {
		if (!isTargetPosition && isMouseDown) {
			float angle = destObjectRot;
			// These two steps map 0..360 onto [-180, 180). For example, 30 becomes 390 and then 30
			// again, 350 becomes -10, and 200 becomes -160.
			if (angle <= 90)
				angle += 360;
			if (angle >= 180)
				angle -= 360;
			if (angle < MinAngle)
				angle = MinAngle;
			if (angle > MaxAngle)
				angle = MaxAngle;
			// The distance is taken after clamping. A pin held at a MinAngle of 0 with a target of
			// -40 still reports 40.
			TargetDist = Mathf.Abs (targetAngle - angle);
			transform.rotation = Quaternion.Euler (0, 0, angle);
		}
	}
}
