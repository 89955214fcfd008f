/*
 * Runs a drag-to-aim catapult. On press, the handler is asked for a shell and a copy of the
 * template is placed at the pointer. Dragging moves the catapult sideways, the plate and the shell
 * up and down, and redraws a predicted flight path. Release gives the shell to physics with an
 * impulse, tells the handler, and springs the plate back with the ropes following it. Scene
 * gravity is raised in Start and restored in OnDestroy, and the pointer comes from the tutorial
 * hand whenever the tutorial is active.
 */
using UnityEngine;

public class GSCatapultCollider : MonoBehaviour {
	
	private Camera mCamera;
	private GameObject catapult;
	private GameObject shellTemplate;
	private GameObject shell;
	private GameObject plate;
	private LineRenderer rope1;
	private LineRenderer rope2;
	private GSHandler parentHandler;
	
	/// <summary>
	/// Physics.gravity is global, so the prior value is kept here for OnDestroy to put back.
	/// </summary>
	Vector3 defGravity;
	Vector3 rope1_StartPos = new Vector3(4.76f, -2.42f, -10f);
	Vector3 rope2_StartPos = new Vector3(-4.74f, -3.69f, -10f);
	/// <summary>
	/// Vertical gaps between each rope end and the plate, measured once in Start so the rope ends
	/// keep them as the plate moves.
	/// </summary>
	float rope1_dy;
	float rope2_dy;
	bool isPlateAnimation;
	float plateCurrTime;
	float plateStartTime;
	float plateDeltaTime;
	private TutorialHandHandler tutorialHandler;

	LineRenderer ShellTracer;
	Color ShellTracerColor;
	/// <summary>
	/// Holds predicted trail points; DrawShellTrace writes up to 100 of them, so the array length
	/// must be at least that.
	/// </summary>
	Vector3[] TraceData;
		
	private void Start() {
		
		mCamera = Camera.main;
		catapult = GameObject.Find("Catapult");
		shellTemplate = GameObject.Find("ShellTempalate");
		plate = GameObject.Find("Plate");
		rope1 = GameObject.Find("Rope1").GetComponent<LineRenderer>();
		rope2 = GameObject.Find("Rope2").GetComponent<LineRenderer>();
		rope1_dy = rope1_StartPos.y - plate.transform.localPosition.y;
		rope2_dy = rope2_StartPos.y - plate.transform.localPosition.y;
		parentHandler = GameObject.Find("GSHandler").GetComponent<GSHandler>();
		shellTemplate.GetComponent<GSShell>().parentHandler = parentHandler;
		
		ShellTracer = GameObject.Find("ShellTracer").GetComponent<LineRenderer>();
		ShellTracerColor = ShellTracer.material.GetColor("_TintColor");
		
		this.tutorialHandler = TutorialHandHandler.instance;
		
		TraceData = new Vector3[100];
		
		defGravity = Physics.gravity;
		// Sets gravity to -196 on y; DrawShellTrace reads this same value, so the drawn path
		// matches the real flight.
		Physics.gravity = new Vector3(0, -14.0f * 14, 0);
		
		isPlateAnimation = false;
		
		DeviceInput collider = this.GetComponent<DeviceInput>();
		//If there is no DeviceInput script attached, add one
        if (collider == null)
        {
            collider = this.gameObject.AddComponent<DeviceInput>();
        }

        //Listen for mouse/touch events
        collider.OnDown += this.OnDown;
        collider.OnUpOutside += this.OnUp;
        collider.OnDrag += this.OnDrag;
	}
	
	void OnDown(GameObject sender)
    {
        // ShellLoad returns false once no shells remain, so no shell is made and dragging only
        // moves the catapult and plate.
        if(this.parentHandler.ShellLoad()){
			Vector2 position = this.tutorialHandler.isActive?this.tutorialHandler.handScreenPosition:GlobalsBridge.Instance.InputManager.GetMousePosition(gameObject);
			// The depth passed is the camera-to-catapult distance along z, so the point lands on
			// the catapult's plane.
			Vector3 worldPos = mCamera.ScreenToWorldPoint(new Vector3(position.x, position.y, catapult.transform.position.z - mCamera.transform.position.z));
			
			shell = (GameObject)Instantiate(shellTemplate);
			Vector3 shellPos = shell.transform.position;
			shellPos.x = worldPos.x;
			// Same range as the plate in OnDrag, so a pointer at y -60 puts the shell at -45.
			shellPos.y = Mathf.Clamp(worldPos.y, -45f, -12f);
			shell.transform.position = shellPos;
			
			// Fades the tracer in from its current alpha to 0.5 over one second.
			iTween.ValueTo(this.gameObject, iTween.Hash(
	        "from", ShellTracerColor.a, 
	        "to", 0.5f, 
	        "time", 1f, 
	        "easetype", iTween.EaseType.linear,  
	        "onUpdate", "UpdateTracerAlpha"));
		}
    }
	
	void OnDrag(GameObject sender)
    {
		Vector2 position = this.tutorialHandler.isActive?this.tutorialHandler.handScreenPosition:GlobalsBridge.Instance.InputManager.GetMousePosition(gameObject);
		Vector3 worldPos = mCamera.ScreenToWorldPoint(new Vector3(position.x, position.y, catapult.transform.position.z - mCamera.transform.position.z));
		
		Vector3 newPos = catapult.transform.position;
		newPos.x = worldPos.x;
		catapult.transform.position = newPos;
		
		newPos = plate.transform.position;
		newPos.y = Mathf.Clamp(worldPos.y, -45f, -12f);
		plate.transform.position = newPos;
		
		UpdateRopePosition();
		
		// Null when ShellLoad refused the press or after release, so then only the catapult and
		// ropes follow the pointer.
		if(shell){
			Vector3 shellPos = shell.transform.position;
			shellPos.x = worldPos.x;
			shellPos.y = Mathf.Clamp(worldPos.y, -45f, -12f);
			shell.transform.position = shellPos;
			
			DrawShellTrace();
		}
	}
	
	/// <summary>
	/// Also run every frame by the plate's MoveTo tween after release, which is what keeps the
	/// ropes attached during the spring-back.
	/// </summary>
	void UpdateRopePosition(){		
		Vector3 ropePos;
		//animate plate
		if(isPlateAnimation){
			plateCurrTime = Time.time;
			plateDeltaTime = plateCurrTime - plateStartTime;
			
			// The swing lasts 0.33 s: at t = 0.5, z = -10 + 8 = -2, and at t = 1 it is back to
			// -10.
			float t = plateDeltaTime / 0.33f;
			if(t > 1)
			{
				t = 1;
				isPlateAnimation = false;
			}
			
			ropePos = plate.transform.localPosition;
			ropePos.z = -10.0f + 8.0f *Mathf.Sin(t * Mathf.PI);
			plate.transform.localPosition = ropePos;
		}
		// Only point 1 of each rope is moved; point 0 keeps its place.
		ropePos = rope1_StartPos;
		ropePos.y = plate.transform.localPosition.y + rope1_dy;
		ropePos.z = plate.transform.localPosition.z;
		rope1.SetPosition(1, ropePos);
		
		ropePos = rope2_StartPos;
		ropePos.y = plate.transform.localPosition.y + rope2_dy;
		ropePos.z = plate.transform.localPosition.z;
		rope2.SetPosition(1, ropePos);
	}
	
	void OnUp(GameObject sender)
    {
        if(shell){
			// Until now the shell was placed by hand; enabling its collider and dropping kinematic
			// mode lets physics take over.
			shell.collider.enabled = true;
			shell.rigidbody.isKinematic = false;
			shell.rigidbody.AddForce(GetShellImpulse(), ForceMode.Impulse);
			
			// Cleared so later drags leave the flying shell alone; the next press makes a new one.
			shell = null;
			parentHandler.ShellFired();
			
			plateStartTime = Time.time;
			
			iTween.MoveTo(plate, iTween.Hash(
	            "y", 8f, 
	            "islocal", true, 
	            "easetype", iTween.EaseType.easeOutElastic, 
	            "time", 0.6f, 
	            "onupdate", "UpdateRopePosition", 
	            "onupdatetarget", this.gameObject));
			
			// Stops the tracer fade-in still running on this object before the fade-out starts;
			// the plate tween runs on the plate and continues.
			iTween.Stop(this.gameObject);
			
			iTween.ValueTo(this.gameObject, iTween.Hash(
	        "from", ShellTracerColor.a, 
	        "to", 0f, 
	        "time", 0.5f, 
	        "easetype", iTween.EaseType.linear,  
	        "onUpdate", "UpdateTracerAlpha"));
			
			isPlateAnimation = true;
			
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Pub", "Pub_ShotGarlic");
		}
	}
	
	private void OnDestroy()
	{
		Physics.gravity = defGravity;	
	}
	
	void UpdateTracerAlpha(float value){
		ShellTracerColor.a = value;
		ShellTracer.material.SetColor("_TintColor", ShellTracerColor);

	}
	
	Vector3 GetShellImpulse(){
		// At y = -45, force = 31/35 ≈ 0.886, giving y ≈ 88.6 and z ≈ 94.3; at y = -12 the force is
		// slightly negative, about -5.7 up and 47.1 forward.
		float force = -(shell.transform.position.y + 14 * 1) / 35;
		float x = shell.transform.position.x * 0.5f;
		float y = force * 100f;
		float z = force * 50f + 50f;
		return new Vector3(x,y,z);
	}
	
	void DrawShellTrace(){
		int count = 100;
		float dt = 0.016f;
		float maxDistance = 200f;
		int cutCount = count;
		
		Vector3 pos = shell.transform.position;
		// An impulse changes velocity by impulse / mass, so this is the launch velocity.
		Vector3 speed = GetShellImpulse() / shell.rigidbody.mass;
		Vector3 gravity = Physics.gravity;
		float shellRadius = (shell.GetComponent<SphereCollider>()).radius;
		float dist = 0;
		ShellTracer.SetVertexCount(cutCount);
		
		if(cutCount > 0){
			TraceData[0] = pos;
			ShellTracer.SetPosition(0, pos);
		}
		
		
		// Steps of 0.016 s, velocity updated before position, up to 99 steps (about 1.6 s of
		// flight).
		for (int i = 1; i < count; i++) {
			speed += gravity*dt;
	        pos += speed * dt;
			
			TraceData[i] = pos;
			
			//accumulate travelled distance
			dist += Vector3.Distance(pos, TraceData[i-1]);
			
			bool isSphereOverlap = Physics.CheckSphere(pos, shellRadius); 
			bool isDist = dist >= maxDistance;
			if(isSphereOverlap || isDist){
				// Stops at the first point that overlaps a collider or passes 200 units, and drops
				// the last four points so the line ends before the hit.
				cutCount = Mathf.Max (0, i - 4);
				ShellTracer.SetVertexCount(cutCount);
				break;	
			}
		}
		// The trail's end alpha falls with length: 1/6 at 0, about 0.083 at 100, and 0 from 200
		// on.
		float disAlpha = (Mathf.Clamp01((maxDistance - dist) / maxDistance)) / 6;
		
		ShellTracer.SetVertexCount(cutCount);
		ShellTracer.SetColors(new Color(1,1,1, 0.5f), new Color(1,1,1, disAlpha));
		// Point 0 was set before the loop; with a count of 0 nothing is drawn.
		for (int i = 1; i < cutCount; i++) {
			ShellTracer.SetPosition(i, TraceData[i]);
		}
	}
}
