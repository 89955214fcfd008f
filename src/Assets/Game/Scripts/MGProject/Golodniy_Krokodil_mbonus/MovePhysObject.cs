/*
 * Lets the player drag or spin a rigidbody piece with physics forces until it settles on
 * TargetPosition. Start places it at StartPosition through Positioner, stores its default drag,
 * sizes the rotate zone from the object, and subscribes to DeviceInput. OnDown chooses rotate or
 * move mode from how far from centre the press lands. OnDrag only updates the wanted pose in
 * destObjectPos and destObjectRot, while Update pushes the rigidbody toward that pose with force
 * or torque. When no push is needed and the piece is within 10 units and 5° of its target, it
 * snaps, turns kinematic and ignores input. A ring of markers cloned from RotationMarkerTemplate
 * follows it and shows rotate or move hints.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MovePhysObject : MonoBehaviour
{	
	public float StartRotation;
	public float TargetRotation;

	public bool canRotate = true;
	
	public Vector2 StartPosition = new Vector2();
	public Vector2 TargetPosition = new Vector2();
		
	public MoveObjectHandler ParentHandler;
	
	public GameObject Highlight;
	
	Vector3 prevMousePos; //previos position of mose
	float prevMouseRot; // prev position od mouse
	Vector3 destObjectPos; // destinate position of detal
	float destObjectRot; // destinate rotation of detal
	Vector3 deltaMouseObjectPos; // delta position between detal and mouse(where pressed) 
	
	Camera mCamera;
	
	bool isMouseDown;
	bool isRotation;
	
	/// <summary>
	/// Fraction of the object's mean width and height that sets the radius beyond which a press
	/// rotates instead of moves.
	/// </summary>
	float rotateMagnitudeSizeMultipler = 0.3f;
	float rotateMagnitude = 5f;
	
	float defDrag;
	float defAngularDrag;
	
	GameObject ConfirmParticles;
	
	bool isTargetPosition;
	
	
	GameObject rotationMarkerTemplate;
	
	GameObject[] markers;
	GameObject markersParent;
	float markerDistance = 4.5f;
	float markerInnerSpace = 3f;
	
	float markersDeltaAngle;
	
	void Start ()
	{
		isTargetPosition = false;
		rigidbody.isKinematic = false;		
		mCamera = Camera.main;
		GetComponent<Positioner>().Position = StartPosition;
		defDrag = rigidbody.drag;
		defAngularDrag = rigidbody.angularDrag;		
		// For a 40 × 60 object this gives 0.3 × 50 = 15, so presses farther than 15 units from the
		// centre rotate.
		rotateMagnitude = rotateMagnitudeSizeMultipler * (GetComponent<Positioner>().UnitySize.x + GetComponent<Positioner>().UnitySize.y)/2;
		
		Transform t = transform.FindChild("Highlight");
		if (t != null)
		{
			Highlight = t.gameObject;
		}
		
		rotationMarkerTemplate = GameObject.Find("RotationMarkerTemplate");
		
		// A DeviceInput is added when missing so the three handlers always have a source.
		DeviceInput inputComponent = GetComponent<DeviceInput>();
		if (inputComponent == null)
			inputComponent = gameObject.AddComponent<DeviceInput>();
		inputComponent.OnDown += OnDown;
		inputComponent.OnDrag += OnDrag;
		inputComponent.OnUpOutside += OnUp;
	}
	
	void OnDown(GameObject sender)
	{
		// Pieces already snapped to their target ignore presses.
		if (!isTargetPosition)
		{
			isMouseDown = true;
			
			// The wanted pose starts at the current pose, so no force is applied until the pointer
			// moves.
			destObjectPos = transform.position;
			destObjectRot = transform.eulerAngles.z;
						
			Vector2 mouse = GlobalsBridge.Instance.InputManager.GetMousePosition(gameObject);
			// The z passed is the camera-to-object distance, so the world point lies in the
			// object's plane.
			prevMousePos = mCamera.ScreenToWorldPoint(new Vector3(mouse.x, mouse.y, transform.position.z - mCamera.transform.position.z));
			
			deltaMouseObjectPos = prevMousePos - destObjectPos;
			
			// Angle of the press around the object's centre in degrees, used as the baseline for
			// rotation deltas.
			prevMouseRot = Mathf.Atan2(deltaMouseObjectPos.y, deltaMouseObjectPos.x) * Mathf.Rad2Deg;
			
			isRotation = deltaMouseObjectPos.magnitude > rotateMagnitude;
			
			// High drag while held damps overshoot from the large forces in Update; OnUp restores
			// the stored defaults.
			rigidbody.drag = 20;
			rigidbody.angularDrag = 20;
			
			if (Highlight != null)
			{
				iTween.ColorTo(Highlight ,iTween.Hash("a", 1f, "time", 0.5f));
			}
			
			// The marker ring is built lazily on the first press.
			if (markersParent == null)
			{
				InitRotationMarkers();
			}
			
			if (isRotation)
			{
				ShowRotationMarkers();
			}
			else
			{
				ShowMoveMarkers();
			}
		}
	}
	
	void OnUp(GameObject sender)
	{
		isMouseDown = false;
		
		rigidbody.drag = defDrag;
		rigidbody.angularDrag = defAngularDrag;
						
		if (Highlight != null)
		{
			iTween.ColorTo(Highlight ,iTween.Hash("a", 0f, "time", 0.5f));
		}
		
		if (isRotation)
		{
			HideRotationMarkers();
		}
		else
		{
			HideMoveMarkers();
		}
	}
	
	void OnDrag(GameObject sender)
	{
		Vector2 mouse = GlobalsBridge.Instance.InputManager.GetMousePosition(gameObject);
		Vector3 mousePos = mCamera.ScreenToWorldPoint(new Vector3(mouse.x, mouse.y, transform.position.z - mCamera.transform.position.z));
		
		// Ignores drag events in which the pointer has not moved.
		if (mousePos != prevMousePos)
		{
			if (isRotation)
			{
				deltaMouseObjectPos = mousePos - destObjectPos;			
				float mouseRotation = Mathf.Atan2(deltaMouseObjectPos.y, deltaMouseObjectPos.x) * Mathf.Rad2Deg;

				// The wanted angle accumulates pointer turns and is wrapped once into 0–360, so
				// 350 + 20 = 370 becomes 10.
				destObjectRot += (mouseRotation - prevMouseRot);
		
				if (destObjectRot < 0)
				{
					destObjectRot+=360f;
				}
				if (destObjectRot > 360)
				{
					destObjectRot-=360f;
				}
				
				prevMouseRot = mouseRotation;
			}
			else
			{
				// In move mode the wanted position follows the pointer delta, keeping the original
				// grab offset.
				destObjectPos += ( mousePos - prevMousePos);
				prevMousePos = mousePos;
			}
		}		
	}
	
	
	void Update ()
	{
		if (!isTargetPosition)
		{
			if (isMouseDown)
			{
				float currentObjectRot = transform.eulerAngles.z;					
				bool moveAnyway = true;
		
				if (isRotation)
				{
					// force1 is the turn in one direction and force2 in the other, both wrapped to
					// 0–360, and the shorter one wins with its sign; for a wanted angle of 10 and
					// a current one of 350, force1 = 20 and force2 = 340, giving +20.
					float force1 = destObjectRot - currentObjectRot;
					float force2 = currentObjectRot - destObjectRot;
									
					if (force1 < 0) 
					{ 
						force1 += 360; 
					}
					if (force2 < 0) 
					{ 
						force2 += 360; 
					}
					float force = force1 < force2 ? force1 : -force2;

					// Torque is added only when the error exceeds 0.5° and also exceeds ten times
					// the current angular velocity z; otherwise the piece coasts and the snap
					// check may run.
					if (Mathf.Abs(force) > 0.5f)
					{
						if (Mathf.Abs(force) > Mathf.Abs(rigidbody.angularVelocity.z) * 10f)
						{
							rigidbody.AddTorque(0,0,force * 200f);
							moveAnyway = false;
						}
					}
				}
				else
				{
					Vector3 currentObjectPos = transform.position;
					Vector3 moveForce = destObjectPos - currentObjectPos;
	                
					// Force is added only while the distance to the wanted position exceeds 0.3 ×
					// the current speed.
					if(moveForce.magnitude > rigidbody.velocity.magnitude *0.3f)
					{
						rigidbody.AddForce(moveForce * 200);
						moveAnyway = false;
					}
				}
		
				// moveAnyway stays true only on frames where no force or torque was added, so the
				// piece can only snap once it has nearly caught up with the pointer.
				if (moveAnyway)
				{
					if ((GetComponent<Positioner>().Position - TargetPosition).magnitude < 10f)
					{
						// Rotation must be within 5° of zero on either side of the 0/360 wrap.
						if (currentObjectRot > 355f || currentObjectRot < 5f)
						{
							isTargetPosition = true;
							// Kinematic with collider off, the piece stops reacting to physics and
							// other pieces, and isTargetPosition blocks further input.
							rigidbody.isKinematic = true;
			            	collider.enabled = false;
							
							GetComponent<Positioner>().Position = TargetPosition;
							
							GetComponent<Positioner>().depthLayer = 5;
							
							transform.rotation = Quaternion.Euler(0,0,0);
							
							// The confirmation particles are loaded from Resources, parented to
							// the piece and placed 10 units behind it on z.
							ConfirmParticles = (GameObject) Instantiate(Resources.Load("Prefabs/Particles/MiniGames/MagicFlames"));
				            ConfirmParticles.transform.parent = transform;
				            ConfirmParticles.transform.position = transform.position + new Vector3(0,0,10);
						}
					}
				}

			}
			
			// The marker ring follows the piece every frame while it is unplaced, held or not.
			if (markersParent != null)
			{
				markersParent.transform.position = transform.position;
			}
		}
	}
	
	void InitRotationMarkers()
	{
		Vector3 markerSize = rotationMarkerTemplate.GetComponent<MeshRenderer>().bounds.size;
		Vector3 objectSize = gameObject.GetComponent<MeshRenderer>().bounds.size;
		
		// The ring radius is half the larger object side plus 4.5, and the count is the
		// circumference over the marker's larger side plus 6; a 40-wide object with 5-wide markers
		// gives radius 24.5, about 153.9 around, spacing 11, so 13 markers about 27.7° apart.
		float rotationDistance = Mathf.Max(objectSize.x, objectSize.y)/2 +markerDistance;
		float rotationLength = rotationDistance * 2 * Mathf.PI;
		
		float markersSpace = Mathf.Max(markerSize.x, markerSize.y) + markerInnerSpace * 2;
		
		int markersCount = (int) (rotationLength / markersSpace);
		markersDeltaAngle = 2 * Mathf.PI / markersCount;
		
		markers = new GameObject[markersCount];
		
		markersParent = new GameObject("MarkersParent");
		markersParent.transform.position = Vector3.zero;
		markersParent.transform.rotation = Quaternion.identity;
		
		for (int ii = 0; ii < markersCount; ii++)
		{
			float angle = ii * markersDeltaAngle;
			markers[ii] = (GameObject) Instantiate(rotationMarkerTemplate);
			markers[ii].transform.parent = markersParent.transform;
			
			markers[ii].transform.localPosition = new Vector3(rotationDistance * Mathf.Cos(angle), rotationDistance * Mathf.Sin(angle), -1);
			// The +90° turns each marker tangent to the ring.
			markers[ii].transform.rotation = Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg + 90);
		}
	}
	
	void ShowRotationMarkers()
	{
		for (int ii = 0; ii < markers.Length; ii++)
		{
			markers[ii].transform.rotation = Quaternion.Euler(0, 0, ii * markersDeltaAngle * Mathf.Rad2Deg + 90);
			
			iTween.ColorTo(markers[ii], iTween.Hash("a", 1f, "time", 1.0f));
		}
		
		// RotateMarkers turns the ring 90° every 2 s and restarts itself from its oncomplete
		// callback, looping until StopRotationMarkers halts it one second after the fade-out
		// begins.
		RotateMarkers();
	}
	
	void HideRotationMarkers()
	{
		for (int ii = 0; ii < markers.Length; ii++)
		{
			iTween.ColorTo(markers[ii], iTween.Hash("a", 0f, "time", 1.0f));
		}
		
		Invoke("StopRotationMarkers", 1f);
	}
	
	void StopRotationMarkers()
	{
		iTween.Stop(markersParent);
	}
	
	void RotateMarkers()
	{
		iTween.RotateAdd(markersParent ,iTween.Hash("z", 90f, "islocal", true, "time", 2f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnRotateMarkersComplete", "oncompletetarget", gameObject));	
	}
	
	void OnRotateMarkersComplete()
	{
		RotateMarkers();
	}
	
	void ShowMoveMarkers()
	{
		// Trail lifetimes are zeroed while the ring and marker angles are reset, then each is set
		// back to the first marker's time.
		float baseTime = markers[0].GetComponent<TrailRenderer>().time;
		for (int ii = 0; ii < markers.Length; ii++)
		{
			markers[ii].GetComponent<TrailRenderer>().time = 0;
		}
		
		markersParent.transform.rotation = Quaternion.identity;
		for (int ii = 0; ii < markers.Length; ii++)
		{
			// Without the +90° offset, each marker points outward along its radius instead of
			// along the ring.
			markers[ii].transform.rotation = Quaternion.Euler(0, 0, ii * markersDeltaAngle* Mathf.Rad2Deg);
			
			markers[ii].GetComponent<TrailRenderer>().time = baseTime;
			iTween.ColorTo(markers[ii], iTween.Hash("a", 1f, "time", 1.0f));
		}
	}
	
	void HideMoveMarkers()
	{
		for (int ii = 0; ii < markers.Length; ii++)
		{
			iTween.ColorTo(markers[ii], iTween.Hash("a", 0f, "time", 1.0f));
		}
	}	
}
