/*
 * Lets the player pick up a gear, drag it across the board, snap it over a free axis found by a
 * raycast, and either drop it there or send it back to StartPosition. Pressing lifts the gear to z
 * -2 and makes its rigidbody kinematic. Releasing over an axis records the neighbouring gears that
 * are close enough to mesh, settles the gear at z 0 and asks the parent handler to check
 * alignment. CollisionGears is kept symmetric between gears, and an axis's IsClosed flag marks it
 * as taken while a gear sits on it.
 */
using UnityEngine;
using System.Collections.Generic;

public class GearObject : MonoBehaviour
{
	/// <summary>
	/// Inner and outer radii; OnUp adds this gear's MinRadius to another gear's MaxRadius to decide
	/// whether the two mesh.
	/// </summary>
	public float MinRadius;
	public float MaxRadius;
	public float DeltaAngle;
	public float HalfDeltaAngle;
	
	public GearObject RelativeGear;
	public GearObject RelativeGear2;
	
	public Vector3 StartPosition;
	public Vector3 TargetPosition;
	
	public bool isTargetPosition;
	public bool isMovingToTarget;
	public bool isMountedToAxis;
	public bool isFixedToAxis;
	public bool isMouseDown;
	private bool isMovingOverFinger;
	
	public float CogWidth = 0.5f;
	public float CogHeight = 0.35f;
	public int CogCount = 6;
	public float Depth = 0.2f;
	public float CogAlpha = 30;
	public float m = 0.25f;
	public bool CanMove = true;
	/// <summary>
	/// Gears this one meshes with. Every add and remove is mirrored on the other gear's set, and
	/// FixedUpdate pushes more gently while the set is not empty.
	/// </summary>
	public HashSet<GearObject> CollisionGears = new HashSet<GearObject>();
	
	private Camera mCamera;
	private GearEngineHandler parentHandler;
	private Vector3 prevMousePos;
    private Vector3 currMousePos;
    private Vector3 deltaMousePos;
    private Vector3 currPosition;
    private Transform shadow;
    private Transform sprite;
    private GearAxis axis;
    /// <summary>
    /// World units the gear is raised above the finger on phones, so the touch does not hide it.
    /// </summary>
    private float CenterOverFingerDistance = 7.5f;

    /// <summary>
    /// Shadow offsets grow from near to far as the gear rises; the z of 5 keeps the shadow behind
    /// the gear.
    /// </summary>
    private Vector3 NearShadowOffset = new Vector3(0.18f, -0.18f, 5);
    private Vector3 MiddleShadowOffset = new Vector3(0.62f, -0.36f, 5);
    private Vector3 FarShadowOffset = new Vector3(0.93f, -0.54f, 5);
    /// <summary>
    /// Added whenever the gear is lifted or snapped and subtracted again when it is set down, so
    /// the sprite looks raised while held.
    /// </summary>
    private Vector3 SpriteDragOffset = new Vector3(-0.155f, 0.09f, -1f);
    private void Awake()
    {
    	// The handler is looked up by object name, so a scene without that object fails here.
    	parentHandler = GameObject.Find("__MG_Handler").GetComponent<GearEngineHandler>();
    	
    	mCamera = Camera.main;
    	shadow = transform.FindChild("Shadow");
    	sprite = transform.FindChild("Sprite");
        #region mouse drag stuff
        DeviceInput input = GetComponent<DeviceInput>();
		if (input == null) {
            input = gameObject.AddComponent<DeviceInput>();
        }
		
        input.OnDown += OnDown;
        // A release outside the object is routed to OnUp too, so letting go anywhere ends the
        // drag.
        input.OnUpOutside += OnUp;
        input.OnDrag += OnDrag;
        #endregion
    }
       

    private void Update()
    {
    	// On phones, after a press the gear slides up at eight times CenterOverFingerDistance per
    	// second, which is 60 units per second. It stops once it is 7.5 units above the pointer,
    	// about 0.125 s later. OnDrag ignores input until this slide finishes.
    	if (isMouseDown && !isMovingToTarget && isMovingOverFinger) {
    		currPosition.y += CenterOverFingerDistance * 8 * Time.deltaTime;
    		if (currPosition.y - currMousePos.y >= CenterOverFingerDistance) {
    			currPosition.y = currMousePos.y + CenterOverFingerDistance;
    			isMovingOverFinger = false;
    		}   		
    		transform.position = currPosition;
    	}
    	if (shadow != null) {
    		// A held gear gets the far shadow. A gear resting at its start, where that start is
    		// not also its target, gets the near shadow. Any other gear gets the middle one.
    		if (isMouseDown) {
        		shadow.position = transform.position + FarShadowOffset;
        	} else if (transform.position == StartPosition && transform.position != TargetPosition) {
        		shadow.position = transform.position + NearShadowOffset;
        	} else {
        		shadow.position = transform.position + MiddleShadowOffset;
        	}
        	shadow.rotation = sprite.rotation;
    	}    	    	
    }
    
    private void FixedUpdate()
    {
    	// A gear that is mounted on an axis but not yet fixed is pushed along +z, a hundred times
    	// more weakly while it touches other gears, and is fixed once it reaches z 0.
    	if (isMountedToAxis && !isFixedToAxis) {
    		if (transform.position.z >= 0) {
    			FixToAxis();
    		} else if (CollisionGears.Count == 0) {
    			rigidbody.AddForce(0, 0, 0.1f);
    		} else {
    			rigidbody.AddForce(0, 0, 0.001f);
    		}
    	}
    }
	
    private void OnDown(GameObject sender)
    {
    	if (CanMove && !parentHandler.isSolved) {    	
        	isMouseDown = true;
        	if (Platformer.IsPhone) {
    			isMovingOverFinger = true;
        	}
        	var m = GlobalsBridge.Instance.InputManager.GetMousePosition(gameObject);
        	// The screen point is projected at the gear's depth from the camera, so pointer deltas
        	// come out in world units on the gear's plane.
        	currMousePos = mCamera.ScreenToWorldPoint(new Vector3(m.x, m.y, transform.position.z - mCamera.transform.position.z));
        	prevMousePos = currMousePos;
        	
        	Vector3 objX = transform.position;
        	// z becomes -2 here and then -3 with SpriteDragOffset, lifting the gear above the
        	// resting ones.
        	objX.z = -2;
        	objX += SpriteDragOffset;
        	transform.position = objX;
        	
        	currPosition = objX;
        	
        	// Lifting a gear frees the axis it stood on, so other gears can take it.
        	DismountFromAxis();
        	
        	// Everything except z rotation is frozen and the body is made kinematic, so only the
        	// drag code moves it.
        	rigidbody.constraints = RigidbodyConstraints.FreezePositionX
        				| RigidbodyConstraints.FreezePositionY
        				| RigidbodyConstraints.FreezeRotationX
        				| RigidbodyConstraints.FreezeRotationY
        				| RigidbodyConstraints.FreezePositionZ;
        	rigidbody.isKinematic = true;  
        	
        	// Neighbours remove this gear before its own set is cleared, which keeps both sides
        	// consistent.
        	foreach (GearObject gear in CollisionGears) {
				gear.CollisionGears.Remove(this);
			}
			CollisionGears.Clear();	
			
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Parking","TakeGear");		
        }
    }

    private void OnDrag(GameObject sender)
    {
    	if (CanMove && !parentHandler.isSolved && !isMovingOverFinger) {
	        var m = GlobalsBridge.Instance.InputManager.GetMousePosition(gameObject);
	        currMousePos = mCamera.ScreenToWorldPoint(new Vector3(m.x, m.y, transform.position.z - mCamera.transform.position.z));
	        // currPosition follows the raw pointer delta even while the shown position is snapped
	        // to an axis. Moving far enough off the axis therefore unsnaps the gear.
	        deltaMousePos = currMousePos - prevMousePos; 
	        prevMousePos = currMousePos;
	        
	        Vector3 objX = currPosition;
	        
	        objX.x += deltaMousePos.x;
	        objX.y += deltaMousePos.y;
	        objX.z = -2;
	        currPosition = objX;
	        	        
	        isMountedToAxis = false;	        
	        axis = null;

	        RaycastHit hit;
	        // The ray starts half a unit in front of the gear and looks along +z for whatever lies
	        // under it.
	        Physics.Raycast(currPosition + Vector3.forward * 0.5f, Vector3.forward, out hit);
	        
	        if (hit.collider != null && hit.collider.name.IndexOf("Axis") >= 0) {
	        	GearAxis hitAxis = hit.collider.GetComponent<GearAxis>();
	        	// A closed axis already carries a gear and is not offered for snapping.
	        	if(!hitAxis.IsClosed) {
	        		axis = hitAxis;
	        		objX = hit.collider.transform.position;
		        	objX.z = -2;
		        	objX += SpriteDragOffset;
	   				isMountedToAxis = true;
	   			}
	        }
	        
	        transform.position = objX;
    	}
    }

    private void OnUp(GameObject sender)
    {
    	if (CanMove && !parentHandler.isSolved) {
        	isMouseDown = false; 
        	var objX = transform.position;
	        if (isMountedToAxis) {
	        	// Example: a gear snapped at z -3 goes to -1.4 here and to -0.4 after the offset
	        	// is removed; FixToAxis then sets z to 0 anyway.
	        	objX.z += 1.6f;	
	        	GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Parking","SetGear");	
	        	
	        	foreach (GearObject gear in parentHandler.gearsList) {
					if (this != gear) {
						// Two gears mesh when their xy centres are closer than this gear's
						// MinRadius plus the other gear's MaxRadius minus 0.23; for radii 1 and
						// 1.5 that limit is 2.27. The test uses the snapped position, before the
						// offset is removed.
						float gearDist = MinRadius + gear.MaxRadius - 0.23f;
		        		Vector2 gearPos = gear.transform.position;
		        		Vector2 objXPos = transform.position;
		        		if ((gearPos-objXPos).magnitude < gearDist) {
		        			CollisionGears.Add(gear);
		        			gear.CollisionGears.Add(this);
		        		}
					}
				}
								
				objX -= SpriteDragOffset;
				transform.position = objX;
				FixToAxis();
				
				rigidbody.isKinematic = false;
	        } else {
	        	// Dropping a gear away from any axis sends it back to its start.
	        	transform.position = StartPosition;
	        }
    	}
    }    
    
    public void FixToAxis() {
    	FixToAxis(true);
    }
    
    /// <summary>
    /// Passing updateCords as false keeps the current z, for callers that have already set the
    /// position directly. If no axis is known yet, one is found by the same raycast as in OnDrag.
    /// The axis is then closed and the body is limited to z rotation. The handler's alignment check
    /// runs last, so it sees the fixed state.
    /// </summary>
    public void FixToAxis(bool updateCords) {
    	if (updateCords) {
	    	var objX = transform.position;
   			objX.z = 0;
   			transform.position = objX;
   		}
   		
   		if (axis == null) {
   			RaycastHit hit;
	        Physics.Raycast(transform.position + Vector3.forward * 0.5f, Vector3.forward, out hit);
	        
	        if (hit.collider != null && hit.collider.name.IndexOf("Axis") >= 0) {
	        	axis = hit.collider.GetComponent<GearAxis>();
	        }
   		}
   		        
        isFixedToAxis = true;
   		
   		if (axis != null)
			axis.IsClosed = true;
		rigidbody.constraints = RigidbodyConstraints.FreezePositionX
					| RigidbodyConstraints.FreezePositionY
					| RigidbodyConstraints.FreezeRotationX
					| RigidbodyConstraints.FreezeRotationY
					| RigidbodyConstraints.FreezePositionZ;
   		parentHandler.CheckGearsAlign(this);   
    }
    
    /// <summary>
    /// Clears both mount flags and reopens the axis so another gear can use it.
    /// </summary>
    public void DismountFromAxis() {
    	isMountedToAxis = false;
    	isFixedToAxis = false;
    	if (axis != null)
    		axis.IsClosed = false;
    	axis = null;
    } 
    
    /// <summary>
    /// Lifts the gear to z -2 and sets isMouseDown, so the far shadow shows during an automatic
    /// move to TargetPosition.
    /// </summary>
    public void MoveToTargetPositionStarted() {
    	DismountFromAxis();
    	isMouseDown = true;
    	transform.position = new Vector3(transform.position.x, transform.position.y, -2);
    }
    
    /// <summary>
    /// Ends the automatic move: re-enables the collider, marks the gear as being at its target and
    /// settles it at z 0 on its axis.
    /// </summary>
    public void MoveToTargetPositionFinished() {    	
    	collider.enabled = true;
    	isMouseDown = false;
    	isTargetPosition = true;
    	isMountedToAxis = true;
    	isFixedToAxis = true;
    	FixToAxis();    	
    	GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Parking","SetGear");
    }
    
    public void MoveToStartPosition() {
    	transform.position = StartPosition;
    	DismountFromAxis();
    }
    
    /// <summary>
    /// Places the gear at TargetPosition without changing that z, then fixes it to the axis found
    /// there.
    /// </summary>
    public void MoveToTargetPosition() {
    	transform.position = TargetPosition;
    	FixToAxis(false);
    }
}
