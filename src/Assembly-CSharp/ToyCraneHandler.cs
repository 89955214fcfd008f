/*
 * Claw-machine game handler. In Awake it registers as the shared MGMainHandler instance, raises
 * gravity, and collects and counts the children of Toys. When a save exists, it freezes toy
 * physics until Deserialized re-enables it 0.1 s later. The exit trigger counts each toy once and
 * completes the game when none remain. OnDestroy restores the global gravity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ToyCraneHandler : MGMainHandler, IDeserialized
{
	public int toysCount;
	[HideInInspector]
	public List<GameObject> toys = new List<GameObject>();
	
	private List<GameObject> exitToysList = new List<GameObject>();
	private Vector3 defGravity;
	
	protected override void Awake()
	{
		MGMainHandler.instance = this;
		
		defGravity = Physics.gravity;
		// Physics.gravity is global, so the old value is kept for OnDestroy.
		Physics.gravity = new Vector3(0, -100, 0);
		Physics.sleepVelocity = 1.0f;
		
		GameObject.Find("ToyExitTrigger").GetComponent<TriggerController>().OnTriggerEnterEvent += OnToyExit;
		
		Transform parent = GameObject.Find("Toys").transform;
		toysCount = parent.childCount;
		for (int i = 0; i < toysCount; ++i)
		{
			toys.Add(parent.GetChild(i).gameObject);
		}
		
		if (haveSave())
		{
			// Freezes toys so saved positions can be applied without them falling;
			// EnableToysPhysics undoes this.
			foreach (GameObject toy in toys)
			{
				toy.rigidbody.isKinematic = true;
				toy.collider.enabled = false;
				Collider[] cols = toy.GetComponentsInChildren<Collider>() as Collider[];
				foreach (Collider col in cols) col.enabled = false;
			}
		}
		
		LoadPostponeTime = 0.1f;
		
		base.Awake();
	}
	
	private void OnToyExit(GameObject sender, Collider otherCollider)
	{
		GameObject obj = otherCollider.gameObject;
		// A collider with no rigidbody is mapped to its parent toy so that multi-part toys count
		// once.
		if (obj.rigidbody == null)	// if the object is composite
			obj = obj.transform.parent.gameObject;
		
		// The list keeps a second collider of the same toy from decrementing toysCount again.
		if (!exitToysList.Contains(obj))
		{
			exitToysList.Add(obj);
			toysCount--;
			
			if (toysCount == 0)
				OnGameCompleted();
		}
	}

	private void EnableToysPhysics()
	{
		foreach (GameObject toy in toys)
		{
			toy.rigidbody.isKinematic = false;
			toy.collider.enabled = true;
			Collider[] cols = toy.GetComponentsInChildren<Collider>() as Collider[];
			foreach (Collider col in cols) col.enabled = true;
		}
	}
	
	public void Deserialized()	// For MG load system
	{
		Invoke("EnableToysPhysics", 0.1f);
	}
	
	private void OnDestroy()
	{
		Physics.gravity = defGravity;
	}	
}
