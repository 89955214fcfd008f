/*
 * Runs the gear puzzle. Start finds the rack, the two rack gears, the gate axis and the start
 * gear, and stops gears colliding with each other and with the rack. In Easy mode it also
 * pre-places three gears and disables some axes. Update turns the rack gears and gate from the
 * rack's x offset. FixedUpdate clamps the rack at x = 2 and completes the game there.
 * SolveGameProcess moves movable gears onto targets that match their cog count. CheckGearsAlign
 * walks the chain of mounted gears from the start gear, snapping each rotation so the teeth mesh
 * and shifting the rack to match.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GearEngineHandler : MGMainHandler {
	
	public GearObject[] gearsList;
	public bool AutoRotateAlign;
	/// <summary>
	/// When AutoRotateAlign is on and this is set, FixedUpdate realigns the chain from this gear on
	/// every physics step.
	/// </summary>
	public GearObject TargetRotateAlign;
	
	private GameObject Rack;
	private GameObject RackGear1;
	private GameObject RackGear2;
	private GameObject GateAxis;
	private GameObject journal;

	private GearObject StartGear;
	
	private bool isFinished;
	private bool wasRackSoundPlayed;
	
	private float RackStartX;
	
	private int solverIterationCountDef;
	
	void Start() {

		Rack = GameObject.Find("RackAndCog");
		RackGear1 = GameObject.Find("RackGear1");
		RackGear2 = GameObject.Find("RackGear2");
		GateAxis = GameObject.Find("GateAxis");
		StartGear = GameObject.Find("_Gear01").GetComponent<GearObject>();
		
		RackStartX = Rack.transform.position.x;
		
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Parking", "SpinningGear1");
		
		// Overwrites any list set in the inspector with every GearObject in the scene.
		gearsList = GameObject.FindObjectsOfType(typeof(GearObject)) as GearObject[];
		foreach (GearObject gear1 in gearsList) {
			foreach (GearObject gear2 in gearsList) {
				if (gear1 != gear2) {
					Physics.IgnoreCollision(gear1.collider, gear2.collider);
				}
			}
			
			Physics.IgnoreCollision(gear1.collider, Rack.collider);
		}
		
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.gameModeType == GameMode.Easy) {

			GearObject gear1 = GameObject.Find("_Gear03").GetComponent<GearObject>();
			GearObject gear2 = GameObject.Find("_Gear07").GetComponent<GearObject>();
			GearObject gear3 = GameObject.Find("_Gear11").GetComponent<GearObject>();
			
			// In Easy mode, three gears are placed on their targets and locked, and some axes are
			// hidden or made non-clickable.
			gear1.MoveToTargetPosition();
			gear2.MoveToTargetPosition();
			gear3.MoveToTargetPosition();
			
			gear1.CanMove = false;
			gear2.CanMove = false;
			gear3.CanMove = false;

			GameObject.Find("_Axis11").SetActive(false);
			GameObject.Find("_Axis15").SetActive(false);
			GameObject.Find("_Axis17").SetActive(false);
			GameObject.Find("_Axis22").SetActive(false);
			GameObject.Find("_Axis23").SetActive(false);
			GameObject.Find("_Axis9").collider.enabled = false;
			GameObject.Find("_Axis6").collider.enabled = false;
			GameObject.Find("_Axis10").collider.enabled = false;
		}
		
		solverIterationCountDef = Physics.solverIterationCount;
		// The previous value is saved so OnDestroy can restore the global setting.
		Physics.solverIterationCount = 7; //lower then 7, loaded game has error about gears align
	}
	
	void DisableJournal() {

		journal = GameObject.Find ("JournalAndMapWindow");
		journal.SetActive(false);
	}
	
	protected void Update() {
		// Moving the rack one unit left of its start turns the rack gears by 28.9 degrees on z and
		// the gate by -11.2 degrees on y.
		float rackStep = (RackStartX - Rack.transform.position.x) * 28.9f;
		RackGear1.transform.rotation = Quaternion.Euler(0, 0, rackStep);
		RackGear2.transform.rotation = RackGear1.transform.rotation;
		
		float angle = (Rack.transform.position.x - RackStartX) * 11.2f;
		GateAxis.transform.rotation = Quaternion.Euler(0, angle, 0);
	}
	
	void FixedUpdate() {
		if(Rack.transform.position.x < 2) {
			Vector3 rackPos = Rack.transform.position;
			rackPos.x = 2;
			Rack.transform.position = rackPos;
			// isFinished makes completion and the start gear's torque reset happen once, even
			// though the clamp runs every step.
			if(!isFinished) {
				isFinished = true;
				OnGameCompleted();
				StartGear.constantForce.torque = Vector3.zero;
			}
		}
		
		// The slide sound plays once, the first time the rack passes x = 13.7.
		if(Rack.transform.position.x < 13.7f && !wasRackSoundPlayed) {
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Parking", "GearSlide");
			wasRackSoundPlayed = true;
		}
		
		if(AutoRotateAlign && TargetRotateAlign != null) {
			CheckGearsAlign(TargetRotateAlign);
		}
	}
	
	void OnDestroy() {
		Physics.solverIterationCount = solverIterationCountDef;
	}
	
	protected override void SolveGameProcess() {
			// Maps cog count to the free target positions. Gears with equal cog counts can take
			// each other's targets.
			Dictionary<int, List<Vector2>> targetPositions = new Dictionary<int, List<Vector2>>();
			float startDelay = 0;
			
			// Sorting by name makes the order in which gears claim targets repeatable.
			Array.Sort(gearsList, new GearObjectNameComparer());
			foreach (GearObject tempGear in gearsList) {
				if(tempGear.CanMove) {
					if(!targetPositions.ContainsKey(tempGear.CogCount)) {
						targetPositions[tempGear.CogCount] = new List<Vector2>();
					}
					targetPositions[tempGear.CogCount].Add(tempGear.TargetPosition);
				}
			}
			
			foreach (GearObject currGear in gearsList) {
				if(currGear.CanMove) {
					int existsIndex = -1;
					for(int i = 0; i < targetPositions[currGear.CogCount].Count; i++) {
						// A gear within 0.1 units of a free target of its size claims that target
						// and is fixed there. Removing the target stops a second gear from
						// claiming the same spot.
						if(Vector2.Distance(targetPositions[currGear.CogCount][i], currGear.transform.position) < 0.1f) {
							existsIndex = i;
							break;
						}
					}
					
					if(existsIndex >= 0) {
						currGear.FixToAxis();
						currGear.isTargetPosition = true;
						targetPositions[currGear.CogCount].RemoveAt(existsIndex);
					} else {
						// A mounted gear sitting on no target is sent back to its start over 1 s,
						// and later moves wait 1 s for it.
						if(currGear.isMountedToAxis) {
							currGear.isMountedToAxis = false;
							
							iTween.MoveTo(currGear.gameObject, iTween.Hash("x", currGear.StartPosition.x,
							                                                     "y", currGear.StartPosition.y,
							                                                     "time", 1f,
							                                                     "easetype", iTween.EaseType.easeInOutQuad));
							startDelay = 1f;
						}
					}
				}
			}
			
			foreach (GearObject tempGear in gearsList) {
				// Each movable gear added one target and each claimed target was removed, so the
				// list holds what is left for unplaced gears. Each gear starts one second after
				// the previous one, for example at 1 s and then 2 s when a gear was sent back. Its
				// collider is off while it moves.
				if(tempGear.CanMove && !tempGear.isTargetPosition && !tempGear.isMovingToTarget) {
					tempGear.collider.enabled = false;
					tempGear.isMovingToTarget = true;
					Vector2 position = targetPositions[tempGear.CogCount][0];
					iTween.MoveTo(tempGear.gameObject, iTween.Hash("x", position.x, 
					                                                     "y", position.y, 
					                                                     "time", 1.5f, 
						                                                     "delay", startDelay,
					                                                     "easetype", iTween.EaseType.easeInOutQuad,
					                                                     "onstart", "MoveToTargetPositionStarted",
					                                                     "oncomplete", "MoveToTargetPositionFinished"));
					targetPositions[tempGear.CogCount].RemoveAt(0);
					startDelay++;
				}
			}
	}
	
	public void CheckGearsAlign(GearObject newGear) {
		HashSet<GearObject> closedSet = new HashSet<GearObject>();
		int gearMask = 1 << LayerMask.NameToLayer("MGPhysics2");
		// Alignment starts at newGear, where needAlign turns true, and passes down the chain.
		// Gears reached before newGear keep their rotation. direct starts at 1.
		CheckGearsRecursive(StartGear, null, newGear, closedSet, false, gearMask, 1);
	}
	
	private void CheckGearsRecursive(GearObject currGear, GearObject prevGear, GearObject newGear, HashSet<GearObject> closedSet, bool needAlign, int mask, int direct) {
		// The closed set stops the walk from revisiting gears when the chain forms a loop.
		closedSet.Add(currGear);
		
		if(currGear == newGear) {
			needAlign = true;
		}
		
		if(needAlign) {
			// The ratio of previous to current cog count scales the previous gear's turn. For
			// example, 20 cogs against 10 gives a ratio of 2, so the smaller gear turns twice as
			// far in the opposite sense.
			float ratio = ((float)prevGear.CogCount / (float)currGear.CogCount);
			float vx = currGear.transform.position.x - prevGear.transform.position.x;
			float vy = currGear.transform.position.y - prevGear.transform.position.y;
			float gearToGearAngle = Mathf.Atan2(vy, vx) * Mathf.Rad2Deg - 180; //global
			float nextGearToPrevAngle = Mathf.Atan2(-vy, -vx) * Mathf.Rad2Deg; //global

			float cogStep = 360f / prevGear.CogCount; //local
			float nextCogStep = 360f / currGear.CogCount; //local
			// CogCount / 2 is integer division, so 15 cogs counts as 7. With 10 cogs and an
			// 18-degree step, this gives 180 - (90 - 9) = 99.
			float gearZeroAngle = 180 - (prevGear.CogCount / 2 * cogStep - cogStep / 2); //local

			//solve correct angle for currGear
			float nextGearOldAngle = currGear.transform.eulerAngles.z;
			float nextGearNewAngle = (prevGear.transform.eulerAngles.z - gearToGearAngle + gearZeroAngle) * ratio * -1 + nextGearToPrevAngle;
			// Repeat wraps negative values, so -30 becomes 330.
			nextGearNewAngle = Mathf.Repeat(nextGearNewAngle, 360); //strictly in 0-360 range

			//solve posiible correct angles 
			float absAngle = Mathf.Repeat(nextGearNewAngle, nextCogStep);
			if (direct == -1) {
				absAngle -= nextCogStep;
			}

			// The two candidates are the tooth boundaries just below and just above the old angle,
			// each plus the phase. With a 36-degree step, an old angle of 100 and a phase of 5,
			// they are 77 and 113. The closer one, 113, is chosen.
			float angle1 = Mathf.Floor(nextGearOldAngle / nextCogStep) * nextCogStep + absAngle;
			float angle2 = Mathf.Ceil(nextGearOldAngle / nextCogStep) * nextCogStep + absAngle;
			float correctAngle = Mathf.Abs(angle1 - nextGearOldAngle) < Mathf.Abs(angle2 - nextGearOldAngle) ? angle1 : angle2; //get closest to current angle

			currGear.transform.rotation = Quaternion.Euler(0, 0, correctAngle); //set correct angle

		}
		
		// Neighbours are looked for within MaxRadius + 0.5 on the gear layer. Only unvisited gears
		// fixed to an axis, with centres farther apart than the sum of the MinRadius values, are
		// followed. direct flips at each mesh.
		Collider[] overlaps = Physics.OverlapSphere(currGear.transform.position, currGear.MaxRadius + 0.5f, mask);
		foreach (Collider overlap in overlaps) {
			GearObject gear = overlap.GetComponent<GearObject>();
			if(gear != null) {
				if(!closedSet.Contains(gear) && gear.isFixedToAxis) {
					if((currGear.transform.position - gear.transform.position).magnitude > (currGear.MinRadius + gear.MinRadius)) {
						CheckGearsRecursive(gear, currGear, newGear, closedSet, needAlign, mask, -direct);
					}
				}
			} else {
				RackGearObject rackGear = overlap.GetComponent<RackGearObject>();
				if(rackGear != null) {
					CheckRack(rackGear, currGear, -direct);
				}
			}
		}
	}

	private void CheckRack(RackGearObject currRack, GearObject prevGear, int direct) {
		float vx = currRack.transform.position.x - prevGear.transform.position.x;

		//solve old configuration
		float gearStep = 360f / prevGear.CogCount;
		// One rack tooth period is two cog widths. The integer division 3 / 4 inside func
		// truncates the same way as in CheckGearsRecursive.
		float rackStep = currRack.CogWidth * 2;
		float func = 270 - (prevGear.CogCount * 3 / 4 * gearStep - gearStep / 2);
		// Converts the gear's rotation into the rack phase it implies, in the range [0, rackStep).
		// The phase is mirrored when direct is 1.
		float realOffset = Mathf.Repeat((prevGear.transform.eulerAngles.z + func) / gearStep * rackStep, rackStep);
		if (direct == 1) {
			realOffset = rackStep - realOffset;
		}

		//solve possiible correct values
		float newOffset = Mathf.Floor(vx / rackStep) * rackStep - realOffset;
		float newOffset2 = Mathf.Ceil(vx / rackStep) * rackStep - realOffset;
		float correctOffset = Mathf.Abs(newOffset - vx) < Mathf.Abs(newOffset2 - vx) ? newOffset : newOffset2; //select closest config

		Vector3 rackPos = currRack.transform.position;
		rackPos.x = prevGear.transform.position.x + correctOffset;
		currRack.transform.position = rackPos;
	}
	
	public class GearObjectNameComparer : IComparer<GearObject> {
		public int Compare(GearObject a, GearObject b) {
			// Orders gears by object name with string.Compare, giving SolveGameProcess a
			// repeatable order.
			return string.Compare(a.name, b.name);
		}
	}

}
