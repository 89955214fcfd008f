/*
 * A snap point. Trigger enter and exit keep a list of nearby objects. Each LateUpdate, an
 * unsnapped object within snapStartDistance is pulled to the centre, flagged and given a sound. A
 * snapped object is held at the centre until it is pulled more than snapFinishDistance away; it is
 * then released on that radius and unflagged. The flag is mirrored to the object's MoveObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class SnapObject : MonoBehaviour
{
	private class TargetInfo
	{
		public GameObject gameObject;
		public MoveObject moveObject;
		
		public bool isSnaped;
		public Vector3 deltaPos = Vector3.zero;
		
		public TargetInfo(GameObject gameObject)
		{
			this.gameObject = gameObject;
			moveObject = gameObject.GetComponent<MoveObject>();
		}
	}
	
	private Vector3 centerPos;
	
	private List<TargetInfo> targetsList = new List<TargetInfo>();
	
	public string SoundGroup = "Vault";
	public string SoundName = "stoneFix";
	
	/// <summary>
	/// The gap between 4 and 5 keeps small movements near the edge from toggling the snap on and
	/// off.
	/// </summary>
	private float snapStartDistance = 4;
	private float snapFinishDistance = 5;
	
	void Start ()
	{
		centerPos = transform.position;
	}
	
	private void OnTriggerEnter(Collider collision)
	{
		// Each enter adds a new entry, and each exit removes the first matching one.
		targetsList.Add(new TargetInfo(collision.gameObject));
    }
    
    private void OnTriggerExit(Collider collision)
	{
		GameObject targ = collision.gameObject;
		for (int i = 0; i < targetsList.Count; i++)
		{
			if (targetsList[i].gameObject == targ)
			{
				targetsList.RemoveAt(i);
				break;
			}
		}
    }
	
	/// <summary>
	/// LateUpdate runs after every Update, so positions set here override those set during Update
	/// this frame.
	/// </summary>
	void LateUpdate()
	{
		foreach(TargetInfo targ in targetsList)
		{
			// Copying the target's z means only x and y distance counts, and snapping keeps the
			// target's depth.
			centerPos.z = targ.gameObject.transform.position.z;
			
			if (targ.isSnaped)
			{
				if (targ.gameObject.transform.position != centerPos)
				{
					Vector3 deltaPos = targ.gameObject.transform.position - centerPos;
					
					targ.deltaPos = deltaPos;
					
					if (targ.deltaPos.magnitude <= snapFinishDistance)
					{
						targ.gameObject.transform.position = centerPos;
					}
					else
					{
						// An object pulled to 6.2 units along x is placed at exactly 5 units along
						// x and released.
						deltaPos = deltaPos.normalized * snapFinishDistance;
						
						targ.isSnaped = false;
						
						targ.gameObject.transform.position = centerPos + deltaPos;
						
						if (targ.moveObject != null) targ.moveObject.isSnaped = targ.isSnaped;
					}
				}
			}
			else
			{
				if ((targ.gameObject.transform.position - centerPos).magnitude <= snapStartDistance)
				{
					targ.deltaPos = Vector3.zero;
					targ.isSnaped = true;
					
					targ.gameObject.transform.position = centerPos;
					
					if (targ.moveObject != null) targ.moveObject.isSnaped = targ.isSnaped;
					
					if ((SoundGroup != string.Empty) && (SoundName != string.Empty))
						GlobalsBridge.Instance.AudioManager.PlaySoundInGroup(SoundGroup, SoundName);
				}
			}
		}
	}
}
