/*
 * Runs a battle minigame. Holding the fire controller charges fireball damage, releasing it throws
 * a fireball, and dragging pans the camera sideways. Update applies held-direction movement with
 * acceleration and braking, counts down the cooldown after each throw, and grows the charge while
 * the button is held. Fireballs that hit the damage receiver lower health, which the progress bar
 * shows, and the game fails at zero. Deserialized refreshes the bar from the restored health
 * value.
 */
using UnityEngine;

public class BattleHandler : MGMainHandler, IDeserialized 
{
	private float MinDamage = 2f;
	private float MaxDamage = 10f;
	/// <summary>
	/// After a throw the charge resets to 2 and grows 1.5 per second, so a full charge of 10 takes
	/// about 5.3 s.
	/// </summary>
	private float DamageGrowSpeed = 1.5f;
	
	/// <summary>
	/// Minimum seconds between throws. Charge does not grow until this has passed.
	/// </summary>
	private float AttackRestFinishTime = 0.5f;
	
	private Camera mCamera;
	
	private GameObject playerArm;
	private GameObject FireballTemplate;
	
	private ParticleSystem accumulateParticles;
	private ParticleSystem accumulateShine;
	
	/// <summary>
	/// Camera x range shared by movement, dragging and MoveToNewPosition.
	/// </summary>
	private float MaxCameraX = 33;
	private float MinCameraX = -33;
	
	private bool isDamageAccumulating;
	
	private ProgressBar healthBar;
	
	private SoundObject accumulateSound;
	
	private TutorialHandHandler tutorialHandler;
	
	public bool isTodAlive = true;
	
	public float health = 100;
	
	private float Damage;
	private float AttackRestTime;
	
	private float posX;
	private float speedX;
	private float directX;
	/// <summary>
	/// At 120 units/s², the camera reaches top speed in 0.5 s and brakes from top speed to a stop
	/// in 0.5 s.
	/// </summary>
	private float MaxSpeed = 60;
	private float accelerate = 120;
	private bool isMoving;
	
	private DeviceInput fireControllerInput;
	
	private Vector2 prevMousePos;
	private Vector2 currMousePos;
	
	// Use this for initialization
	void Start () 
	{
		mCamera = Camera.main;
		playerArm = GameObject.Find("TodsArm");
		
		FireballTemplate = GameObject.Find("FireBall");
		
		accumulateParticles = GameObject.Find("AccumulateBall").GetComponent<ParticleSystem>();
		accumulateShine = accumulateParticles.transform.FindChild("Shine").GetComponent<ParticleSystem>();
		
		fireControllerInput = GameObject.Find("FireController").GetComponent<DeviceInput>();
		fireControllerInput.OnDown += OnDown;
		fireControllerInput.OnUp += OnUp;
		fireControllerInput.OnDrag += OnDrag;
		
		GameObject.Find("TodsViewCamera/DamageReciver").GetComponent<TriggerController>().OnCollisionEnterEvent += OnCollisionEnterEvent;
		
		healthBar = GameObject.Find("TodHealthBar").GetComponent<ProgressBar>();
		
		tutorialHandler = TutorialHandHandler.instance;
	}
	
	public void Deserialized()
	{
		healthBar.Vaule = (int)health;
	}
	
	protected void Update()
	{	
		if (isMoving)
		{
			speedX += directX * accelerate * Time.deltaTime;
			speedX = Mathf.Clamp(speedX, -MaxSpeed, MaxSpeed);
		}
		else if (speedX != 0)
		{
			// Braking works on the magnitude and then restores the sign, so speed stops at zero
			// instead of reversing.
			float normalSpeed = Mathf.Abs(speedX);
			
			normalSpeed -= accelerate* Time.deltaTime;
			normalSpeed = Mathf.Max(normalSpeed, 0);
			
			speedX = Mathf.Sign(speedX)* normalSpeed;
		}

		if (speedX != 0)
		{
			posX += speedX * Time.deltaTime;
			posX = Mathf.Clamp(posX, MinCameraX, MaxCameraX);
			
			// Speed is zeroed at an edge so movement does not keep pressing against the clamp.
			if (posX == MinCameraX || posX == MaxCameraX)
			{
				speedX = 0;
			}
			
			var newPos = mCamera.transform.position;
			newPos.x = posX;
			
			mCamera.transform.position = newPos;
		}
		
		
		if (AttackRestTime < AttackRestFinishTime)
		{
			AttackRestTime += Time.deltaTime;
		}
		else
		{
		
			if (isDamageAccumulating && Damage < MaxDamage)
			{
		
				Damage += DamageGrowSpeed * Time.deltaTime;
				
				if (Damage > MaxDamage)
				{
					Damage = MaxDamage;
				}
				
				// The shine's alpha follows the charge; for example, a charge of 5 gives alpha
				// 0.5.
				accumulateShine.startColor = new Color(1, 1, 1, Damage/MaxDamage);
			
				if (!accumulateParticles.isPlaying)
					accumulateParticles.Play(true);
			}
		}
	}
	
	
	private void OnDown(GameObject sender)
	{
		currMousePos = GlobalsBridge.Instance.InputManager.GetMousePosition(fireControllerInput.gameObject);
		prevMousePos = currMousePos;
		
		TodAccumulateFire();
	}
	
	private void OnUp(GameObject sender)
	{
		TodLaunchFire();
	}
	
	private void OnDrag(GameObject sender)
	{
		currMousePos = GlobalsBridge.Instance.InputManager.GetMousePosition(fireControllerInput.gameObject);
		var mouseOffset = currMousePos - prevMousePos;
		
		var pos = mCamera.transform.position;
		// A drag across the full screen width pans the whole 66-unit range, so a quarter-width
		// drag moves the camera 16.5 units.
		pos.x += mouseOffset.x/Screen.width* MaxCameraX * 2f;
		
		pos.x = Mathf.Clamp(pos.x, MinCameraX, MaxCameraX);
		
		mCamera.transform.position = pos;
		
		prevMousePos = currMousePos;
	}
	
	private void OnCollisionEnterEvent(GameObject sender, Collision collision)
	{
		foreach (ContactPoint contact in collision.contacts)
		{
			// Damage is applied once per matching contact point, so one collision can apply it
			// more than once.
			if (contact.otherCollider.name == "FireBall(Clone)")
			{
				ReceiveDamage(contact.otherCollider.GetComponent<FireBall>().Damage);
			}
		}
	}
	
	private void MoveToNewPosition()
	{
		var mousePos = tutorialHandler.isActive? tutorialHandler.handScreenPosition : GlobalsBridge.Instance.InputManager.GetMousePosition(gameObject);
		
		// Maps screen x from 0 to width onto -33 to 33; the screen centre gives 0.
		iTween.MoveTo(mCamera.gameObject, iTween.Hash("x", (mousePos.x / Screen.width * 2 - 1) * MaxCameraX, "time", 0.1f, "easetype", iTween.EaseType.linear)); 
	}
	
	private void TodAccumulateFire()
	{
		isDamageAccumulating = true;
		playerArm.GetComponent<tk2dAnimatedSprite>().Play("TodsArm_ThrowFireBallStart");
		accumulateSound = GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("ZackRoom", "Charging");
	}
	
	private void TodLaunchFire()
	{
		// A release during the cooldown throws nothing, but the charge, the accumulate flag and
		// the charging sound are still reset.
		if (AttackRestTime >= AttackRestFinishTime)
		{		
			StartAttack();
			
			AttackRestTime = 0;
			playerArm.GetComponent<tk2dAnimatedSprite>().Play("TodsArm_ThrowFireBallFinish");
			accumulateParticles.Stop(true);
		}
		
		isDamageAccumulating = false;
		Damage = MinDamage;
		
		if (accumulateSound != null)
		{
			accumulateSound.Stop();
		}
	}
	
	private void ReceiveDamage(float damage)
	{
		// During the tutorial no health is lost, though the damage sound still plays. Once health
		// is at zero or below, further hits skip the reduction.
		if (!tutorialHandler.isActive)
		{
			if (health > 0)
			{
				health -= damage;
				healthBar.Vaule = (int)health;
				Handheld.Vibrate();
				iTween.ShakePosition(Camera.main.gameObject, iTween.Hash("amount", new Vector3(1f, 1f, 0), "time", 0.333f));
			}
			if (health <= 0)
			{
				OnGameFailed();
				isTodAlive = false;
			}
		}
		
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("ZackRoom", "Damaged");
	}
	
	private void StartAttack()
	{
		var firePoint = playerArm.transform.FindChild("FireStartPoint").position;
		// Spawns 2 units forward of the arm's fire point, launches it with an instant velocity of
		// (0,15,40), and removes it after 6 s.
		var fireBall = (GameObject)Instantiate(FireballTemplate, firePoint + Vector3.forward * 2, Quaternion.identity);
		
		fireBall.GetComponent<FireBall>().Damage = Damage;
		
		fireBall.GetComponent<ParticleSystem>().Play();
		fireBall.rigidbody.AddForce(0, 15, 40, ForceMode.VelocityChange);
		
		DestroyObject(fireBall, 6);
		
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("ZackRoom", "Shot");
	}
	
	private void MoveTodLeft_Start(GameObject sender)
	{
		isMoving = true;
		directX = -1;
	}
	
	private void MoveTodLeft_End(GameObject sender)
	{
		isMoving = false;
	}
	
	private void MoveTodRight_Start(GameObject sender)
	{
		isMoving = true;
		directX = 1;
	}
	
	private void MoveTodRight_End(GameObject sender)
	{
		isMoving = false;
	}
}
