/*
 * Controller for the seal-disk puzzle. On Awake it registers itself on every child SealDisk. Once
 * every disk reports its target position, or when the game is already solved, it completes the
 * game. It then turns the bolts and plays their iTween events. Auto-solve animates disks 0 and 1,
 * with their linked disks, to whole-turn angles and runs the check afterward.
 */
using UnityEngine;

public class SealHandler : MGMainHandler
{
	public bool isGameCompleted;
	
	private SealDisk[] sealDisks;
	private GameObject bolts;
	
	protected override void Awake()
	{
		base.Awake();
		
		bolts = GameObject.Find("DiskFrame/Bolts");
		
		sealDisks = GetComponentsInChildren<SealDisk>();
		
		foreach (SealDisk disk in sealDisks)
		{
			disk.ParentHandler = this;
		}
	}
	
	public void OnTargetCheck()
	{
		if (!isGameCompleted)
		{
			isGameCompleted = true;

			// When isSolved is set, the disk check is skipped and completion is forced.
			if (!isSolved)
			{
				foreach (SealDisk disk in sealDisks)
				{
					if (!disk.isTargetPosition)
					{
						isGameCompleted = false;
						break;
					}
				}
			}
			
			if (isGameCompleted)
			{
				OnGameCompleted();
				
				ShowFinishEffect();
			}
		}
	}
	
	private void ShowFinishEffect()
	{
		iTween.RotateBy(bolts, iTween.Hash(
			"z", 2,
			"time", 3f,
			"easetype", iTween.EaseType.easeInOutCubic,
			"oncomplete", "OpenBolts",
			"oncompletetarget", gameObject
			));
	}
	
	private void OpenBolts()
	{
		iTweenEvent[] Events = bolts.GetComponentsInChildren<iTweenEvent>();
		
		foreach (iTweenEvent Event in Events)
		{
			Event.Play();
		}
	}
	
	protected override void SolveGameProcess()
	{
		// The second disk waits 2 s, the length of the first tween. The check at 4 s comes after
		// both disks finish.
		SolveDisk(0, 2, 0);
		SolveDisk(1, 2, 2);
		
		Invoke("OnTargetCheck", 4f);
	}
	
	private void SolveDisk(int diskIndex, float time, float delay)
	{
		float diskRotation = sealDisks[diskIndex].Rotation;
		float parentDiskRotation = sealDisks[diskIndex].RelativeDisk.Rotation;
		
		// Searches whole turns near the current angle, trying +i and -i turns in turn, for one
		// where the linked disk also lands within 1° of a whole turn. Example: multiplier 0.5 and
		// rotation 700 give a base of 720, and 720 * 0.5 = 360 fits, so the disk turns +20. If
		// nothing fits within 10 turns, the disk stays as it is.
		for (int i = 0; i < 10; i++)
			for (int index = -1; index <= 1; index += 2)
			{
				float finishDiskRotation = Mathf.RoundToInt(diskRotation / 360) * 360 + (i * index) * 360;
				
				float RelativeDiskRotation =  finishDiskRotation * sealDisks[diskIndex].RelativeMultipler;
				
				float deltaRelativeDiskRotation = RelativeDiskRotation - Mathf.RoundToInt(RelativeDiskRotation / 360) * 360;
				
				if (Mathf.Abs(deltaRelativeDiskRotation) < 1)
				{
					iTween.RotateAdd(sealDisks[diskIndex].gameObject, iTween.Hash(
						"z", finishDiskRotation - diskRotation,
						"time", time,
						"delay", delay, 
						"easetype", iTween.EaseType.easeInOutQuad,
						"onstart", "PlayRotationSound"));
				
					iTween.RotateAdd(sealDisks[diskIndex].RelativeDisk.gameObject, iTween.Hash(
						"z", RelativeDiskRotation - parentDiskRotation,
						"time", time,
						"delay", delay, 
						"easetype", iTween.EaseType.easeInOutQuad));
					
					return;
				}
			}
	}
}
