/*
 * Runs a claw machine. The joystick slides the rope's first collider over a clamped XZ area. The
 * grab button drops the rope, holds, raises it, and carries any caught toys right and then forward
 * before letting go. Grab trigger callbacks keep GrabedToys (toys now inside) and HadToys (toys
 * caught and not yet landed), and toy collisions report drops onto the sectors. Update switches
 * between move and stop sounds on state changes, while FixedUpdate applies hold force and steers
 * toward a target toy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ToyCraneController : MonoBehaviour
{
	private	TouchJoystickController joystick;
	private	ToyCraneHandler toyCraneHandler;
	
	private RopeObject rope;
	private GameObject grab;
	private GameObject porshen;
	private GameObject shadowProjector;
	private GameObject shadowProjectorMountPoint;
	
	/// <summary>
	/// GrabedToys holds colliders now inside the grab trigger; HadToys keeps each caught toy until
	/// OnToyFallen sees it land on a sector.
	/// </summary>
	private HashSet<Collider> GrabedToys = new HashSet<Collider>();
	private HashSet<Collider> HadToys = new HashSet<Collider>();
	
	/// <summary>
	/// Limits for the local position of the rope's first collider, used by joystick moves, steering
	/// and the carry to the hole.
	/// </summary>
	private float MinX = -46.0f;
	private float MaxX =  46.0f;
	private float MinZ = -38.0f;
	private float MaxZ =  38.0f;

	private float craneSpeed = 20.0f;
	/// <summary>
	/// Overwritten in OnGrabDown with the joint's real spring before it is zeroed, and written back
	/// in OnGrabLetOut.
	/// </summary>
	private float springForce = 30.0f;
	private float ropeRiseDistance = 28.0f;
	private float holdForce = 300.0f;
	
	private float targetDistance = 20f;
	private float moveToTargetSpeed = 2.0f;
	private float moveToTargetForce = 20.0f;
	private float moveToTargetMaxForce = 30.0f;
	
	private float ropeStartPosY;
	private GameObject targetToy;

	private Vector3 shadowProjOffset = new Vector3(0, 75, 0);
	
	private bool isGrabMoveDown = false;
	private bool isGrabHold = false;	// grab catch toys
	/// <summary>
	/// The two flags work as a toggle so that each move/stop transition starts exactly one sound;
	/// starting true means no stop sound plays on the first idle frame.
	/// </summary>
	private bool wasStopSoundPlayed = true;
	private SoundObject moveSound;
	private SoundObject stopSound;
	private bool wasMoveSoundPlayed = false;
	private bool isMovingToHole;
	void Start()
    {
		joystick  = GetComponent<TouchJoystickController>();
		rope	  = GameObject.Find("CraneRope").GetComponent<RopeObject>();
		grab 	  = GameObject.Find("FuckenGrab");
		porshen   = GameObject.Find("Huershen");
		ropeStartPosY  = rope.transform.position.y;
		
		shadowProjector = GameObject.Find("BlobShadowProjector");
		shadowProjectorMountPoint = GameObject.Find("ShadowProjectorMountPoint");
		// Unparented so the shadow can be set in world space each frame, above the mount point.
		shadowProjector.transform.parent = null;
		
		// Is null if the shared handler is not a ToyCraneHandler; FindTargetToy reads its toys.
		toyCraneHandler = MGMainHandler.instance as ToyCraneHandler;
		
		GameObject.Find("GrabButton").GetComponent<TouchController>().OnTouch += OnGrabButtonClick;
		
		TriggerController trigger = grab.transform.FindChild("FuckTrigger").GetComponent<TriggerController>();
		trigger.OnTriggerEnterEvent += OnToyCatched;
		trigger.OnTriggerExitEvent	+= OnToyDroped;
		
		Transform toys_ = GameObject.Find("automate_lowpoly/Toys").transform;
		
		for (int i = 0; i < toys_.childCount; ++i)
		{
			GameObject toy_ = toys_.GetChild(i).gameObject;
			// Every toy gets a TriggerController so that its collisions reach OnToyFallen.
			TriggerController toyTrigger = toy_.AddComponent<TriggerController>();
			toyTrigger.OnCollisionEnterEvent += OnToyFallen;
		}
	}
	
	void Update()
	{
		bool isMovementStarted = false;
		
		// make shadow follow the porshen
		shadowProjector.transform.position = shadowProjectorMountPoint.transform.position + shadowProjOffset;
		// The joystick is ignored while the grab holds or carries toys to the hole.
		if (joystick.AxisPosition != Vector2.zero && !isGrabHold && !isMovingToHole)
		{
			isMovementStarted = true;
			
			// Move crane on the XZ plane
			Vector3 MovedPos = new Vector3(joystick.AxisPosition.x, 0.0f, joystick.AxisPosition.y);
			
			// Axis x maps to world X and axis y to Z; at full deflection the crane moves 20 units
			// per second, clamped to ±46 on X and ±38 on Z.
			Vector3 pos = rope.CollidersList[0].transform.localPosition + MovedPos * craneSpeed * Time.deltaTime;
			pos.x = Mathf.Clamp(pos.x, MinX, MaxX);
			pos.z = Mathf.Clamp(pos.z, MinZ, MaxZ);
			
			rope.CollidersList[0].transform.localPosition = pos;
		}	

		// Sounds are switched only on transitions between moving and idle, not every frame.
		if(isMovementStarted || isMovingToHole )
		{
			if( wasMoveSoundPlayed == false)
			{
				if( stopSound != null && stopSound.sound.isAnyPlaying() ){
					stopSound.Stop();
				}
				
				moveSound = GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("AntiquaryShop","ClawMoving");
				
				wasMoveSoundPlayed = true;
				wasStopSoundPlayed = false;
			}
		}
		else
		{
			if( wasStopSoundPlayed == false)
			{
				if( moveSound != null && moveSound.sound.isAnyPlaying() ){
					moveSound.Stop();
				}
				
				stopSound = GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("AntiquaryShop","ClawStopped");
				
				wasStopSoundPlayed = true;
				wasMoveSoundPlayed = false;
			}
		}
	}
	
	private void FixedUpdate()
	{
		porshen.transform.rotation = grab.transform.rotation;
		
		// While holding, a constant downward force of 300 pushes the piston, whose spring was
		// zeroed in OnGrabDown.
		if (isGrabHold)
			porshen.rigidbody.AddForce(new Vector3(0, -holdForce, 0));
		
		if (isGrabMoveDown)
		{
			// Steering runs only during the drop and only when FindTargetToy chose a target, which
			// happens only in game mode 0.
			if (targetToy != null)
			{
				// move cran to toy position on XZ plane
				Vector3 direction = targetToy.transform.position - rope.CollidersList[0].transform.position;
				direction.y = 0.0f;
				
				// The crane drifts in proportion to its horizontal distance from the toy; at 10
				// units away it moves 20 units per second and slows as it closes in.
				Vector3 pos = rope.CollidersList[0].transform.localPosition + direction * moveToTargetSpeed * Time.fixedDeltaTime;
				pos.x = Mathf.Clamp(pos.x, MinX, MaxX);
				pos.z = Mathf.Clamp(pos.z, MinZ, MaxZ);
				
				rope.CollidersList[0].transform.localPosition = pos;
				
				// move grab toward tartet toy
				direction = targetToy.transform.position - grab.transform.position;
				direction.y = 0.0f;
				
				// Force is distance × 20 capped at 30, so beyond 1.5 units the grab is pulled at
				// the full 30.
				grab.rigidbody.AddForce(direction.normalized * Mathf.Min(direction.magnitude * moveToTargetForce, moveToTargetMaxForce));
			}
		}
	}
	
	private void OnGrabButtonClick(GameObject sender)
	{		
		// Cancels pending OnGrabHold or FreeGrab calls from an earlier press and restores the
		// spring and flags before the new drop.
		CancelInvoke();
		OnGrabLetOut();
		if((int)GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.gameModeType == 0)
			FindTargetToy();
		
		isGrabMoveDown = true;
		
		// Lower the rope and move grab down
		iTween.Stop(rope.gameObject);
		// Lowers the rope to 28 below its start at speed 30; OnGrabDown is called on arrival.
		iTween.MoveTo(rope.gameObject, iTween.Hash("y", ropeStartPosY - ropeRiseDistance,
			"speed", 30.0f,
			"easetype", iTween.EaseType.linear,
			"oncompletetarget", gameObject, "oncomplete", "OnGrabDown"));
		
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("AntiquaryShop","ClawFallingDown");
	}
	
	private void OnGrabDown()
	{
		// Saves the spring and zeroes it so the hold force alone drives the piston until
		// OnGrabLetOut restores it.
		springForce = porshen.GetComponent<SpringJoint>().spring;
		porshen.GetComponent<SpringJoint>().spring = 0.0f;
		isGrabHold = true;
		isGrabMoveDown = false;
		Invoke("OnGrabHold", 1.0f);
	}
	
	private void OnGrabHold()
	{
		// Rise the rope with the grab
		iTween.MoveTo(rope.gameObject, iTween.Hash("y", ropeStartPosY,
			"speed", 20.0f,
			"easetype", iTween.EaseType.linear,
			"oncompletetarget", gameObject, "oncomplete", "MoveGrabRight"));
		
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("AntiquaryShop","ClawTakingUp");
		
		// Success or fail sound depends on whether any toy is inside the grab trigger when the
		// rise starts.
		if (GrabedToys.Count > 0)
		{
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("AntiquaryShop","ClawAccomplished");
		}
		else
		{
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("AntiquaryShop","ClawFail");
		}
	}
	
	private void MoveGrabRight()
	{
		// Carries only if something is still held: first right to x = MaxX − 10 = 36, then forward
		// to z = MinZ + 5 = −33, then OnGrabLetOut.
		if (GrabedToys.Count > 0)
		{
			iTween.MoveTo(rope.CollidersList[0].gameObject, iTween.Hash("x", MaxX - 10,
				"speed", 20.0f,
				"islocal", true,
				"easetype", iTween.EaseType.linear,
				"oncompletetarget", gameObject, "oncomplete", "MoveGrabFront"));
			
			// Keeps the move sound running and the joystick blocked during the carry.
			isMovingToHole = true;
		}
		else
			OnGrabLetOut();
	}
	
	private void MoveGrabFront()
	{
		iTween.MoveTo(rope.CollidersList[0].gameObject, iTween.Hash("z", MinZ + 5,
			"speed", 20.0f,
			"islocal", true,
			"easetype", iTween.EaseType.linear,
			"oncompletetarget", gameObject, "oncomplete", "OnGrabLetOut"));
	}
	
	private void OnGrabLetOut()
	{
		porshen.GetComponent<SpringJoint>().spring = springForce;
		isGrabHold = false;
		isMovingToHole = false;
	}
	
	private void FreeGrab()
	{
		// Stops the carry tween where it is before releasing.
		iTween.Stop(rope.CollidersList[0].gameObject);
		
		OnGrabLetOut();
	}
	
	private void OnToyCatched(GameObject sender, Collider otherCollider)
	{
		// Counts only colliders with a rigidbody that IsToyGameObject accepts; the set ignores a
		// toy that re-enters.
		if (IsToyGameObject(otherCollider.gameObject) && otherCollider.rigidbody != null)
		{
			Collider collider = otherCollider;
			
			if (!GrabedToys.Contains(collider))
			{
				GrabedToys.Add(collider);
				HadToys.Add(collider);
			}
		}
	}
	
	private void OnToyDroped(GameObject sender, Collider otherCollider)
	{
		if (IsToyGameObject(otherCollider.gameObject) && otherCollider.rigidbody != null)
		{
			Collider collider = otherCollider;
			
			if (GrabedToys.Contains(collider))
			{
				GrabedToys.Remove(collider);
				
				// If the last held toy slips out during the carry, the carry is cut short 0.5 s
				// later.
				if (GrabedToys.Count == 0)
				{
					GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("AntiquaryShop","ClawToyFallen");
					
					if (isMovingToHole)
						Invoke("FreeGrab", 0.5f);
				}
			}
		}
	}
	
	private void OnToyFallen(GameObject sender, Collision collision)
	{
		Collider collider = sender.collider;
		// A landing counts only for a toy that was caught and only while nothing is held; removing
		// it from HadToys makes each catch fire the trigger once.
		if (HadToys.Contains(collider) && GrabedToys.Count == 0)
		{
			if (collision.collider.name == "Sector1" || collision.collider.name == "Sector2")
			{
				GlobalsBridge.Instance.TriggerManager.SetTrigger("MGToyWasDroped", true);
				HadToys.Remove(collider);
			}
		}
	}
	
	private bool IsToyGameObject(GameObject obj)
	{
		// Accepts direct children of an object named Toys, or grandchildren for toys built from
		// several parts.
		if (obj.transform.parent.name == "Toys")
			return true;
		else if (obj.transform.parent.parent.name == "Toys")
			return true;
		
		return false;
	}
	
	private void FindTargetToy()
	{
		Vector2 cranePos = new Vector2(rope.CollidersList[0].transform.position.x, rope.CollidersList[0].transform.position.z);       
	
		float magn = 0;
		float minMagn = 1.0e9f;
		
		Vector2 posXZ;
		Transform com;
		
		// Clearing it ensures no stale target is steered toward when no toy is in range.
		targetToy = null;	// important
		
		foreach (GameObject toy in toyCraneHandler.toys)
		{			
			if (toy.transform.position.z <= 200) continue;
			
			// Prefers a CenterOfMass child both for measuring distance and as the steering target.
			com = toy.transform.FindChild("CenterOfMass");
			if (com != null)
				posXZ = new Vector2(com.transform.position.x, com.transform.position.z);
			else
				posXZ = new Vector2(toy.transform.position.x, toy.transform.position.z);
			
			magn = (posXZ - cranePos).magnitude;
			// Picks the nearest toy within 20 units horizontally; with toys at 5 and 15 it picks
			// the one at 5, and with toys only at 25 it picks none.
			if (magn <= targetDistance && magn < minMagn)
			{
				if (com != null)
					targetToy = com.gameObject;
				else
					targetToy = toy;
				
				minMagn = magn;
			}
		}
	}
}
