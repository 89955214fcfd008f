/*
 * Runs a two-bolt unlocking puzzle under raised gravity. Start saves and replaces the scene
 * gravity, turns off contact between one top collider and five hook colliders, finds both bolts,
 * and waits 0.2 s before recording bolt 2's position. Update reads bolt 1's z angle and bolt 2's
 * movement to play open and drop sounds. FixedUpdate pushes bolt 1 with torque while it is inside
 * an angle window. OnTriggerEnter marks each bolt dropped when one of its child colliders enters
 * this trigger, and completes the game once both have dropped.
 */
using UnityEngine;

public class FishingRodUnlockHandler : MGMainHandler {
	private Vector3 defGravity;
	private GameObject DoorBolt1;
	private GameObject DoorBolt2;
	public bool isBolt1Open;
	public bool isBolt2Open;
	public bool isBolt1Droped;
	public bool isBolt2Droped;
	
	private bool isPositionStable;
	private Vector3 prevBolt2Pos;
	
	private void Start() {
		// Physics.gravity is global, so the old value is kept here and restored in OnDestroy.
		defGravity = Physics.gravity;
		Physics.gravity = new Vector3(0, -120, 0);
		
		Physics.IgnoreCollision(GameObject.Find("DoorBoltTop12/Collider1").collider, GameObject.Find("FishingHook/HookCollidersGroup/HookCollider1").collider);
		Physics.IgnoreCollision(GameObject.Find("DoorBoltTop12/Collider1").collider, GameObject.Find("FishingHook/HookCollidersGroup/HookCollider2").collider);
		Physics.IgnoreCollision(GameObject.Find("DoorBoltTop12/Collider1").collider, GameObject.Find("FishingHook/HookCollidersGroup/HookCollider3").collider);
		Physics.IgnoreCollision(GameObject.Find("DoorBoltTop12/Collider1").collider, GameObject.Find("FishingHook/HookCollidersGroup/HookCollider4").collider);
		Physics.IgnoreCollision(GameObject.Find("DoorBoltTop12/Collider1").collider, GameObject.Find("FishingHook/HookCollidersGroup/HookCollider5").collider);
		
		DoorBolt1 = GameObject.Find("DoorBolt1");
		DoorBolt2 = GameObject.Find("DoorBolt2");
		
		// Until InitStartPos runs, isPositionStable is false and Update skips every bolt 2 check,
		// so movement in the first 0.2 s plays no sound.
		Invoke("InitStartPos", 0.2f);
	}

	private void InitStartPos() {
		prevBolt2Pos = DoorBolt2.transform.position;
		isPositionStable = true;
	}

	private void Update() {
		// The 178/179 gap gives hysteresis. Below 178 the bolt counts as opened and TryOpen plays
		// once. Above 179 it counts as closed and BoltDroped plays once. Angles in between keep
		// the current state.
		float bolt1rot = DoorBolt1.transform.eulerAngles.z;
		if(bolt1rot < 178 && !isBolt1Open) {
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("TheLake", "TryOpen");
			isBolt1Open = true;
		}
		if(bolt1rot > 179 && isBolt1Open) {
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("TheLake", "BoltDroped");
			isBolt1Open = false;
		}
		
		if(isPositionStable && !isBolt2Droped) {
			// Any change from the last stored position counts as movement. z is clamped to [-2,
			// 2], so a bolt at z = 3.1 is put back at 2. The clamped value is stored, so the clamp
			// itself does not register as new movement.
			if(DoorBolt2.transform.position != prevBolt2Pos) {
				if(!isBolt2Open) {
					GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("TheLake", "TryOpen");
					isBolt2Open = true;
				}
				Vector3 v = DoorBolt2.transform.position;
				v.z = Mathf.Clamp(v.z, -2f, +2f);
				DoorBolt2.transform.position = v;
				prevBolt2Pos = v;
			} else if(isBolt2Open && DoorBolt2.rigidbody.IsSleeping()) {
				GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("TheLake", "BoltDroped");
				isBolt2Open = false;
			}
		}
	}

	private void FixedUpdate() {
		float bolt1rot = DoorBolt1.transform.eulerAngles.z;
		// The -60 z torque applies on each physics step only while the angle is within 90–160
		// degrees inclusive.
		if(bolt1rot <= 160 && bolt1rot >= 90) {
			DoorBolt1.rigidbody.AddTorque(0, 0, -60);
		}
	}
	
	private void OnDestroy() {
		Physics.gravity = defGravity;	
	}
	
	private void OnTriggerEnter(Collider other) {
		// Bolts are recognised by the parent's name, so the entering collider must be a direct
		// child of DoorBolt1 or DoorBolt2. Each flag is set once, so Unlocked plays at most once
		// per bolt.
		if(other.transform.parent != null && other.transform.parent.name == "DoorBolt1" && !isBolt1Droped) {
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("TheLake", "Unlocked");
			isBolt1Droped = true;
		}
		if(other.transform.parent != null && other.transform.parent.name == "DoorBolt2" && !isBolt2Droped) {
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("TheLake", "Unlocked");
			isBolt2Droped = true;
		}
		
		// Completion needs both bolts dropped, in either order.
		if(isBolt1Droped && isBolt2Droped) {
			OnGameCompleted();
		}
	}
}
