/*
 * A disk turned by dragging. While the pointer is held, the disk turns by the change in the
 * pointer's angle around its centre. On release the angle snaps to a multiple of DeltaAngle, and
 * an optional RelativeDisk follows at Rotation * RelativeMultipler. When both disks read within 1°
 * of zero they lock against input, and the parent SealHandler checks for completion.
 */
using System;
using UnityEngine;

public class SealDisk : MonoBehaviour
{
	[HideInInspector]
	public SealHandler ParentHandler;
	
	[DoNotSerializeAttribute]
	public SealDisk RelativeDisk;
 
	public float DeltaAngle = 10;
	public bool isTargetPosition = false;
	
	public float Rotation;
	
	public bool isRandomRotationAtStart = true;
	
	[DoNotSerializeAttribute]
	public float RelativeMultipler = 1;
	
	public string SoundGroup = string.Empty;
	public string DiskRotateSound = string.Empty;
	public string UnlockSound = string.Empty;
	
	private Vector3 prevMousePos;
	private float prevMouseRot;

	private Vector3 deltaMouseObjectPos;
	private Camera mCamera;

	private bool wasSoundPlayed = false;
	
	
	void Start()
	{
		mCamera = Camera.main;
		
		if (isRandomRotationAtStart)
		{
			// The random start reaches up to six full turns. Rotation is kept unwrapped, above
			// 360, because the linked disk multiplies it.
			Rotation = UnityEngine.Random.Range(0f, 360f * 6);

			transform.rotation = Quaternion.Euler(0, 0, Rotation);
			
			if (RelativeDisk != null)
			{
				RelativeDisk.Rotation = Rotation * RelativeMultipler;
				RelativeDisk.transform.rotation = Quaternion.Euler(0, 0, RelativeDisk.Rotation);
			}
		}
		
		DeviceInput devInput = GetComponent<DeviceInput>();
		if (devInput == null)
		{
			devInput = gameObject.AddComponent<DeviceInput>();
		}
		
		devInput.OnDown += OnDown;
		devInput.OnUpOutside += OnUp;
		devInput.OnDrag += OnDrag;
	}
	
	private void OnDown(GameObject sender)
	{
		if ((!ParentHandler.isGameCompleted) && (!ParentHandler.isSolved) && (!isTargetPosition))
		{
			Vector2 mousePos = GlobalsBridge.Instance.InputManager.GetMousePosition(this.gameObject);
		
			// The depth is the camera-to-disk distance, so the screen point is projected onto the
			// disk's plane.
			prevMousePos = mCamera.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, transform.position.z - mCamera.transform.position.z));
		
			deltaMouseObjectPos = prevMousePos - transform.position;
			prevMouseRot = Mathf.Atan2(deltaMouseObjectPos.y, deltaMouseObjectPos.x)*Mathf.Rad2Deg;
		}
	}
	
	private void OnDrag(GameObject sender)
	{
		if ((!ParentHandler.isGameCompleted) && (!ParentHandler.isSolved) && (!isTargetPosition))
		{
			Vector2 mousePos = GlobalsBridge.Instance.InputManager.GetMousePosition(this.gameObject);
		
			Vector3 curMousePos = mCamera.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, transform.position.z - mCamera.transform.position.z));
		
			if (curMousePos != prevMousePos)
			{			
				deltaMouseObjectPos = curMousePos - transform.position;
		
				float curMouseRot = Mathf.Atan2(deltaMouseObjectPos.y, deltaMouseObjectPos.x)*Mathf.Rad2Deg;
				float deltaMouseRot = curMouseRot - prevMouseRot;
			
				// Keeps the step inside ±180° so crossing the atan2 seam does not spin the disk.
				// Going from 170° to -170° gives a raw -340, which becomes +20.
				if (deltaMouseRot > 180) deltaMouseRot -= 360;
				if (deltaMouseRot < -180) deltaMouseRot += 360;
				
				Rotation += deltaMouseRot;
				
				transform.rotation = Quaternion.Euler(0, 0, Rotation);
				
				SetRelativeDiskRotation();
						
				// The rotate sound plays once per drag. Release resets wasSoundPlayed.
				if ((Mathf.Abs(curMouseRot - prevMouseRot) > 0.5f) && (!wasSoundPlayed))
					if ((SoundGroup != string.Empty) && (DiskRotateSound != string.Empty))
						PlayRotationSound();
				
				prevMouseRot = curMouseRot;
			}
		}
	}
	
	private void OnUp(GameObject sender)
	{
		if ((!ParentHandler.isGameCompleted) && (!ParentHandler.isSolved) && (!isTargetPosition))
		{
			
			// Snap example with DeltaAngle 10: a Rotation of 734.6 becomes 730.
			Rotation = Mathf.Round(Rotation / DeltaAngle) * DeltaAngle;
			
			transform.rotation = Quaternion.Euler(0, 0, Rotation);
			
			wasSoundPlayed = false;
			
			SetRelativeDiskRotation();
		
			OnTargetCheck();
		}
	}
	
	private void OnTargetCheck()
	{
		float rotateValue;
		
		rotateValue = transform.eulerAngles.z;
		
		// eulerAngles.z lies in [0,360), so within 1° of zero on either side counts. Both disks
		// must pass, and the linked disk gets the same flag, which stops input on both.
		isTargetPosition = (rotateValue > 359) || (rotateValue < 1);
		
		if (RelativeDisk != null)
		{
			rotateValue = RelativeDisk.transform.eulerAngles.z;
			
			isTargetPosition &= (rotateValue > 359) || (rotateValue < 1);
			
			RelativeDisk.isTargetPosition = isTargetPosition;
		}
		
		if (isTargetPosition)
		{
			ParentHandler.OnTargetCheck();
		}
	}
	
	private void SetRelativeDiskRotation()
	{
		if (RelativeDisk != null)
		{
			RelativeDisk.Rotation = Rotation * RelativeMultipler;
			RelativeDisk.transform.rotation = Quaternion.Euler(0, 0, RelativeDisk.Rotation);
		}
	}
	
	public void PlayRotationSound()
	{
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup(SoundGroup, DiskRotateSound);
		wasSoundPlayed = true;
	}

}
