/*
 * A tube cell in a grid puzzle. A tap turns it a quarter turn clockwise with iTween, and when the
 * turn ends the handler's StartCarry is called. Carry marks the tube as filled and schedules the
 * same call on each neighbour whose opening faces one of this tube's openings. At every open end
 * with no matching neighbour it spawns a water emitter, then reports to the handler through
 * CheckCarry. baseDirect holds the unrotated openings in Up, Left, Down, Right order, and
 * rotationIndex shifts that index to give the current facing.
 */
using UnityEngine;

public class RotateTubeObject : MonoBehaviour
{
	public enum Direct { Up = 0, Left = 1, Down = 2, Right = 3 }
	
	public const float offsetX = -360f;
	public const float offsetY = -263f;
	public const float scaleX = 86f;
	public const float scaleY = 86f;
	public const int cellCountX = 9;
	public const int cellCountY = 7;
	
	public const string SoundGroup = "Parking";
	public const string RotationSound = "RotateTube";
	
	public const float carryTime = 0.016f;
	public const float carryHighLightTime = 1f;
	
	[DoNotSerializeAttribute]
	public TubesUnderHoodHandler parentHandler;
	[DoNotSerializeAttribute]
	public GameObject carryHighLight;
	[DoNotSerializeAttribute]
	public Material HighlightMaterial;
	
	public int cellX;
	
	public int cellY;
	public int rotationIndex;
	public int startRotationIndex;
	
	public bool canRotate = true;
	public bool canHighlight = true;

	
	public bool[] baseDirect = new bool[4];
	
	private int carryStartDirect;
	/// <summary>
	/// Neighbour offset for each Direct index: Up is (0,+1), Left is (-1,0), Down is (0,-1) and
	/// Right is (+1,0), with y growing upward.
	/// </summary>
	private int[] stepDX = {0, -1, 0 ,1};
	private int[] stepDY = {1, 0, -1, 0};
	
	public bool isCarry;
	public int timeStamp;
	
	private Bounds bounds;

	void Awake ()
	{
	
	}
	
	// Use this for initialization
	void Start ()
	{
		UpdateCellPosition();
		
		DeviceInput devInput = GetComponent<DeviceInput>();
		if (devInput == null)
		{
			devInput = gameObject.AddComponent<DeviceInput>();
		}
		
		devInput.OnUp += OnUpAsButton;
	}
	
	public void Init()
	{
		isCarry = false;
		startRotationIndex = rotationIndex;
	}
	
	private void OnUpAsButton(GameObject sender)
	{
		if (canRotate && !parentHandler.isSolved && !parentHandler.isCompleted)
		{
			StartRotation();
		}
	}
	
	private void StartRotation()
	{
		// Emitters left by earlier leaks are switched off before the tube turns.
		ParticleEmitter[] pe = GetComponentsInChildren<ParticleEmitter>();
		
		foreach(ParticleEmitter p in pe)
		p.emit = false;
		
		iTween.RotateAdd(gameObject, iTween.Hash(
			"z", -90f,
			"easetype", iTween.EaseType.easeInOutSine,
			"time", 0.33f,
			"oncomplete", "EndRotation"
			));
		
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup(SoundGroup, RotationSound);
	}
	
	private void EndRotation()
	{
		// Each tap turns the tube -90° in z, so the index counts clockwise quarter turns and wraps
		// from 3 back to 0.
		rotationIndex++;
		rotationIndex = rotationIndex % 4;
		
		if (rotationIndex < 0)
		rotationIndex += 4;
		
		parentHandler.StartCarry();
	}
	
	public void UpdateCellPosition()
	{
		Vector2 newPos = this.GetComponent<tk2dSpritePositioner>().Position;
		
		// Grid cell to position: cell (2,1) gives x = -360 + 2*86 = -188 and y = -263 + 86 = -177.
		newPos.x = offsetX +  scaleX * cellX;
		newPos.y = offsetY +  scaleY * cellY;
		this.GetComponent<tk2dSpritePositioner>().VerifyCamera();
		this.GetComponent<tk2dSpritePositioner>().Position = newPos;
	}
	
	
	public void SetRotationIndex(int rotation)
	{
		rotation = rotation % 4;
		
		if (rotation < 0)
		rotation += 4;
		
		rotationIndex = rotation;
		
		UpdateRotation();
	}
	
	public void UpdateRotation()
	{
		transform.rotation = Quaternion.Euler(0, 0, rotationIndex * -90);
	}
	
	public void SetStartRotation()
	{
		iTween.Stop(this.gameObject);
		// Animates back to the rotation that Init recorded. rotationIndex changes only in
		// SetStartRotationFinish, once the tween is done.
		iTween.RotateTo(gameObject, iTween.Hash(
			"z", -90f * startRotationIndex,
			"easetype", iTween.EaseType.easeInOutSine,
			"time", 0.33f,
			"oncomplete", "SetStartRotationFinish"
			));
		
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup(SoundGroup, RotationSound);
	}
	
	public void SetStartRotationFinish()
	{
		rotationIndex = startRotationIndex;
		parentHandler.StartCarry();
	}
	
	public bool isCarryByDirect(int direct)
	{
		// Maps a grid direction to a base opening. With rotationIndex 1, asking for Up (0) reads
		// baseDirect[1] (Left), because a Left opening turned 90° clockwise points up.
		return baseDirect[(direct + rotationIndex)%4];
	}
	
	public bool isCarryFromDirect(int direct)
	{
		// Checks the opening that faces back toward the sender, since direct + 2 is the opposite
		// side. For a flow going Right (3), the neighbour tests its own Left side, (3 + 2) % 4 =
		// 1.
		return baseDirect[(direct + rotationIndex + 2)%4];
	}
	
	public void SetCarryByDirect(int direct, bool value)
	{
		baseDirect[(direct + rotationIndex)%4] = value;
	}
	
	public void Carry()
	{
		bool tryCarryNext = false;
		bool isCarryNext;
		
		// The flag is set before the neighbour scan, so a loop of tubes never re-enters a tube
		// that is already filled.
		isCarry = true;
		
		timeStamp = parentHandler.timeStamp;
		
		if (canHighlight)
		{
			if (carryHighLight == null)
			{
				// The highlight is built once and placed one unit toward the camera
				// (Vector3.back). It uses this tube's sprite, starts fully transparent and is
				// faded in below.
				carryHighLight = (GameObject)Instantiate(parentHandler.carryTemplate, this.transform.position + Vector3.back, this.transform.rotation);
				
				tk2dSprite carryHighLightSprite = carryHighLight.GetComponent<tk2dSprite>();
				
				carryHighLight.transform.parent  = this.transform;
				carryHighLight.name = "HighLight";
				carryHighLightSprite.spriteId = carryHighLightSprite.GetSpriteIdByName(this.GetComponent<tk2dSprite>().GetSpriteTextureName());
				carryHighLightSprite.color = new Color(1,1,1,0);
				
				carryHighLight.renderer.sharedMaterial = HighlightMaterial;
			}
			
			iTween.ColorTo(carryHighLight, iTween.Hash(
				"a", 1f,
				"easetype", iTween.EaseType.easeInOutSine,
				"time", carryHighLightTime));
		}
		
		for(int i=0; i<4;i++)
		{
			if (this.isCarryByDirect(i))
			{
				isCarryNext = false;
				if ((cellX + stepDX[i]>=0) && (cellX + stepDX[i]<parentHandler.tubes.GetLength(0)) && (cellY + stepDY[i]>=0) && (cellY + stepDY[i]<parentHandler.tubes.GetLength(1)))
				{
					RotateTubeObject rt = parentHandler.tubes[cellX + stepDX[i], cellY + stepDY[i]];
					
					if ((rt != null) && (rt.isCarryFromDirect(i)))
					{
						isCarryNext = true;

						// The neighbour is flagged at once, so another tube in the same pass will
						// not schedule it twice. The carryTime delay makes the flow spread one
						// tube at a time.
						if (!rt.isCarry)
						{
							rt.isCarry = true;
							rt.Invoke("Carry", carryTime);
						}
					}
				}
				
				// The opening has no connecting neighbour: the cell is off the grid, empty, or the
				// neighbour's facing side is closed. Water leaks here, and tryCarryNext tells the
				// handler so.
				if (!isCarryNext)
				{
					tryCarryNext = true;
					
					GameObject w = (GameObject)Instantiate(parentHandler.waterTemplate, 
						transform.position + Vector3.back*2,
						Quaternion.Euler(0, 0, i*90)
						);
					// Moves the emitter to the edge that faces direction i: cos and sin of
					// (i+1)*90° give (0,1) for Up, (-1,0) for Left, (0,-1) for Down and (1,0) for
					// Right, each scaled by half the sprite size.
					w.transform.position += new Vector3(GetComponent<tk2dSpritePositioner>().UnitySize.x /2 * Mathf.Cos(Mathf.PI/2f * (i + 1)), GetComponent<tk2dSpritePositioner >().UnitySize.y /2 * Mathf.Sin(Mathf.PI/2f * (i + 1)), 0);
					w.transform.parent = this.transform;
					w.GetComponent<ParticleEmitter>().emit = true;
				}
			}
		}
		
		parentHandler.CheckCarry(tryCarryNext);
	}
}
