/*
 * Tracks a set of SwitchObject stones until all are switched. LateInit waits for the end of the
 * first frame, takes totalCount from this object's child count and deactivates those children. It
 * then gathers and Inits the SwitchObjects under startObjectsParent as the pool of unswitched
 * stones. Each OnTarget removes the sender from the pool and either completes the game or
 * schedules a new hint. In single-player mode a random pool stone plays its HintParticles five
 * seconds later, and the hint repeats every five seconds until it is rescheduled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PictureStonesHandler : MGMainHandler, IDeserialized
{
	[HideInInspector]
	public int onTargetCount;
	
	public int totalCount;
	
	private List<SwitchObject> startObjects = new List<SwitchObject>();
	public GameObject startObjectsParent;
	
	public Camera BackCamera;
	public Camera FrontCamera;
	
	float hintObjectWaitTime = 5f;
	SwitchObject HintObject;
	
	void Start ()
	{
		// The first hint is picked after one second.
		Invoke("SheduleHintObject", 1);
		
		StartCoroutine(LateInit());
	}

	IEnumerator LateInit()
	{
		yield return new WaitForEndOfFrame();
		
		// Completion compares arrivals with this object's direct child count, not with the pool
		// size.
		totalCount = transform.childCount;
		
		for (int ii = 0; ii < transform.childCount; ii++)
		{
			GameObject childObj = transform.GetChild(ii).gameObject;
			childObj.gameObject.SetActive(false);
		}
		
		if (startObjectsParent != null)
		{
			startObjects = new List<SwitchObject>(startObjectsParent.GetComponentsInChildren<SwitchObject>());
			
			foreach (SwitchObject o in startObjects)
			{
		        o.Init();
			}
		}
	}
	
	#region Deserialize
	
	public void Deserialized()
	{
		if (startObjects != null)
		{
			// Iterating backwards keeps RemoveAt from skipping the entry that shifts into a
			// removed slot.
			for (int ii = startObjects.Count - 1; ii >= 0; ii--)
			{
				if (startObjects[ii].isSwitched)
				{
					startObjects.RemoveAt(ii);
				}
			}
		}
	}
	
	#endregion
	
		
	// -------------------------------------------
	// PictureStone event handlers
	// -------------------------------------------
	
	public void OnTarget(SwitchObject sender)
	{
		onTargetCount++;
		startObjects.Remove(sender);
		
        if (onTargetCount == totalCount)
		{
			OnGameCompleted();
		}
		else
		{
			SheduleHintObject();
		}
	}
	
	// -------------------------------------------
	// Solve game
	// -------------------------------------------
	
	protected override void SolveGameProcess()
	{		
		// Switches every unswitched SwitchObject in the scene, 0.5 s apart.
		SwitchObject[] objs = FindObjectsOfType(typeof(SwitchObject)) as SwitchObject[];
		float curDelay = 0;
		
		foreach (SwitchObject o in objs)
		{
			if (!o.isSwitched)
			{
				o.Invoke("Switch", curDelay); 
				curDelay += 0.5f;
			}
		}
	}
	
	#region hint
	
	void SheduleHintObject()
	{
		SheduleHintObject(false);
	}
	
	void SheduleHintObject(bool repeat)
	{
		// Hints exist only in GameModeType.Single; a repeat keeps the current stone, and
		// CancelInvoke keeps a single hint pending.
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.gameModeType == GameModeType.Single)
		{
			if (!repeat)
			{
				GetHintObject();
			}
			
			CancelInvoke("ShowHintObject");
			Invoke("ShowHintObject", hintObjectWaitTime);
		}
	}
	
	void GetHintObject()
	{
		if (startObjects.Count > 0)
		{
			HintObject = startObjects[Random.Range(0, startObjects.Count)];
		}
		else
		{
			HintObject = null;
		}
	}
	
	void ShowHintObject()
	{
		if (HintObject != null)
		{
			// Each hinted stone needs a child named HintParticles with a ParticleSystem.
			ParticleSystem particles = HintObject.transform.FindChild("HintParticles").GetComponent<ParticleSystem>();
			particles.Play();
			
			SheduleHintObject(true);
		}
	}
	
	#endregion
}
