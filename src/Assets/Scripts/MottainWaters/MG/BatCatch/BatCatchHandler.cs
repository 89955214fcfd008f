/*
 * Runs a crossbow minigame in which each release of input fires a net shell at flying bats. Caught
 * bats count toward a goal, and every shot spends a net as ammo. Start loads both counts from the
 * current player's save, wires the input events and starts a bat spawn loop that keeps
 * rescheduling itself. OnOver and OnDown aim the crossbow at the pointer, or at the tutorial
 * hand's screen position while the tutorial is active, and OnUp fires through CrossbowShoot.
 * BatCatchShell instances report hits through OnBatCatched and park caught shells in
 * shellsToDestroy, and this class empties that queue when the tutorial ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BatCatchHandler : MGMainHandler 
{
	/// <summary>
	/// Goal for caught bats: reaching it completes the game. It is also the denominator in the
	/// "caught/goal" label.
	/// </summary>
	private int NeedBatCount = 10;
	
	private GameObject batTemplate;
	private GameObject shellTemplate;
	private GameObject crossbow;
	
	private tk2dTextMesh netsLabel;
	private tk2dTextMesh batsLabel;
	
	private Vector3 prevMousePos;
	
	private TutorialHandHandler tutorialHandler;
	
	private float crbRotX;
	private bool isShooting;
	private bool isFinished;
	private float shootAnimLength;
	
	private int batsCount;
	private int netsCount;
	
	/// <summary>
	/// FIFO of shells still holding a caught bat. BatCatchShell fills it and keeps it at three
	/// entries at most, and OnTutorialFinished empties it.
	/// </summary>
	[HideInInspector]
	public Queue<BatCatchShell> shellsToDestroy = new Queue<BatCatchShell>();
	
	
	// Use this for initialization
	void Start () {
		isShooting = false;
		
		netsCount = GetAmmo();
		batsCount = GetBatCount();
		
		batTemplate = GameObject.Find("BatTemplate");
		
		crossbow = GameObject.Find("Crossbow");
		// Cached so CrossbowShoot can block the next shot until the shot animation has played
		// through.
		shootAnimLength = crossbow.GetComponentInChildren<Animation>()["CrossbowShot"].length;
		
		shellTemplate = GameObject.Find("Crossbow_Shell");
		// Set on the template so every shell cloned from it already points back to this handler.
		shellTemplate.GetComponent<BatCatchShell>().parentHandler = this;
		
		netsLabel = GameObject.Find("GUI/NetsLabel").GetComponent<tk2dTextMesh>();
		batsLabel = GameObject.Find("GUI/BatsLabel").GetComponent<tk2dTextMesh>();
		
		tutorialHandler = TutorialHandHandler.instance;
		tutorialHandler.OnTutorialFinished += this.OnTutorialFinished;
		
		netsLabel.text = netsCount.ToString();
		netsLabel.Commit();
		
		batsLabel.text = batsCount.ToString() + "/" + NeedBatCount.ToString();
		batsLabel.Commit();
		
		// Called once here. From then on RespawnBat schedules itself again every 0.5–2 s.
		RespawnBat();
		
		
		// INPUT
		var input = GetComponent<DeviceInput>();
		
		if (input == null)
		{
			input = gameObject.AddComponent<DeviceInput>();
		}
		
		input.OnDown += OnDown;
		input.OnUpOutside += OnUp;
		input.OnOver += OnOver;
	}
	
	private int GetBatCount()
	{
		// With no current player, the getters return 0 and the setters do nothing, so progress is
		// not saved.
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null)
		{
			return GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.MGBatCatcherBatCount;
		}	
		return 0;
	}
	
	private void SetBatCount(int count)
	{
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null)
		{ 
			GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.MGBatCatcherBatCount = count;
		}
	}
	
	private int GetAmmo()
	{
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null)
		{
			return GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.MGBatCatcherAmmoCount;
		}	
		return 0;
	}
	
	private void SetAmmo(int count)
	{
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null)
		{
			GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.MGBatCatcherAmmoCount = count;
		}
	}
	
	private void OnOver(GameObject sender)
	{
		// The z distance from camera to crossbow gives ScreenToWorldPoint the crossbow's depth.
		// For a world point at x 4, y 2, the crossbow moves to x 4 with yaw 12° and pitch -20 - 10
		// = -30°.
		var pos = tutorialHandler.isActive? tutorialHandler.handScreenPosition : GlobalsBridge.Instance.InputManager.GetMousePosition(gameObject);
		var oldPos = Camera.main.ScreenToWorldPoint(new Vector3(pos.x, pos.y, crossbow.transform.position.z - Camera.main.transform.position.z));
		
		Vector3 v = crossbow.transform.position;
		v.x = oldPos.x;
		crossbow.transform.position = v;
		
		crossbow.transform.rotation = Quaternion.Euler(-20f - 5f * oldPos.y, oldPos.x * 3f, 0f);
	}
	
	private void OnDown(GameObject sender)
	{
		
		var pos = tutorialHandler.isActive? tutorialHandler.handScreenPosition : GlobalsBridge.Instance.InputManager.GetMousePosition(gameObject);
		var worldPos =  Camera.main.ScreenToWorldPoint(new Vector3(pos.x, pos.y, crossbow.transform.position.z - Camera.main.transform.position.z));
		
		// Tweens over 0.1 s to the same x and yaw that OnOver would set, but leaves pitch
		// unchanged.
		iTween.MoveTo(crossbow, iTween.Hash("x", worldPos.x, "time", 0.1f, "easetype", iTween.EaseType.easeInOutSine));
		
		iTween.RotateTo(crossbow, iTween.Hash("y", worldPos.x * 3f, "time", 0.1f, "easetype", iTween.EaseType.easeInOutSine));

	}
	
	private void OnUp(GameObject sender)
	{
		
		CrossbowShoot();
	}
	
	private void CrossbowShoot()
	{
		var pos = tutorialHandler.isActive? tutorialHandler.handScreenPosition : GlobalsBridge.Instance.InputManager.GetMousePosition(gameObject);
		var ray = Camera.main.ScreenPointToRay(new Vector3(pos.x, pos.y, 0f));
		
		// isShooting is cleared by CrossbowReady after shootAnimLength, and isFinished is set once
		// the goal is reached.
		if (!isShooting && !isFinished)
		{
			// While the tutorial is active, shots are free and fire even with zero nets.
			if (netsCount > 0 || tutorialHandler.isActive)
			{
				crbRotX = Mathf.Clamp(crbRotX, -45, -6);
		
				var shell = ((GameObject)Instantiate(shellTemplate)).GetComponent<BatCatchShell>(); 
				shell.Shot(crossbow, ray);
				crossbow.GetComponentInChildren<Animation>().Play("CrossbowShot");
				Invoke("CrossbowReady", shootAnimLength);
				Invoke("LoadAmmoSound", 0.1f);
				isShooting = true;
				
				if (!tutorialHandler.isActive)
				{
					netsCount--;
					
					SetAmmo(netsCount);
					netsLabel.text = netsCount.ToString();
					netsLabel.Commit();
					
					
				}
				
				GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Bog", "Shoot");	

				// Firing the last net short of the goal waits 1 s before checking for failure, so
				// a shell still in flight can score.
				if (netsCount == 0 && batsCount < NeedBatCount && !tutorialHandler.isActive)
				{
					Invoke("GameOverCheck", 1f);
				}
			}
		}
	}
	
	/// <summary>
	/// The catch sound always plays. Bats are counted only outside the tutorial and before the game
	/// has finished.
	/// </summary>
	public void OnBatCatched()
	{
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Bog", "BatCatched");	
		
		if (!tutorialHandler.isActive && !isFinished)
		{
			batsCount++;
			
			SetBatCount(batsCount);
			batsLabel.text = batsCount.ToString() + "/" + NeedBatCount.ToString();
			batsLabel.Commit();
			
			if (batsCount >= NeedBatCount)
			{
				OnGameCompleted();
				isFinished = true;
			}
		}
	}
		
	private void GameOverCheck()
	{
		// Checked again because a catch during the delay may have reached the goal. On failure the
		// save is reset to 20 nets and 0 bats.
		if (netsCount == 0 && batsCount < NeedBatCount)
		{
			OnGameFailed();
			GlobalsBridge.Instance.WindowsManager.ShowWindow(GameObject.Find("GameFailedWindow").GetComponent<Window>(), null);
			
			SetAmmo(20);
			SetBatCount(0);
		}

	}
	
	public override void OnGameCompleted()
	{
		// The trigger is set only when exactly 10 nets remain at completion.
		if (netsCount == 10)
		{
			GlobalsBridge.Instance.TriggerManager.SetTrigger("MGBatsCatchedWithoutMiss", true);
		}
		
		SetBatCount(NeedBatCount);
		
		base.OnGameCompleted();
	}
	
	private void LoadAmmoSound()
	{
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Bog", "LoadAmmo");	
		
	}
	
	private void CrossbowReady()
	{
		isShooting = false;
		crossbow.GetComponentInChildren<Animation>().Stop();	
	}
	
	
	/// <summary>
	/// Builds a 5-point path from a random far start (z 80) to a random near end (z 10), evenly
	/// spaced and then jittered. For start (0,15,80) and end (0,-3,10), delta is (0,-4.5,-17.5), so
	/// point 2 before jitter is (0,6,45). The z jitter of -3 to -2.1 pulls each later point closer.
	/// Speed 3–3.5 drives the wing animation, and times 12 it gives the path speed of 36–42
	/// units/s.
	/// </summary>
	private void RespawnBat()
	{
		
		int pointsCount = 5; //num of control points on bats path
	    Vector3[] path = new Vector3[pointsCount]; 
		
		Vector3 startPos = new Vector3(UnityEngine.Random.Range(-45f, 45f), 15f, 80f);
		Vector3 endPos = new Vector3(UnityEngine.Random.Range(-12f, 12f), -3f, 10f);
		
		Vector3 delta = (endPos - startPos)/(pointsCount-1);
		
		float deltaRange = 1.5f;
		float deltaRangeHeight = 6f;
		float offsetRange = 3f;
		
		float speed = UnityEngine.Random.Range(3, 3.5f); 
		float speedPerSecond = speed * 12f;
		
		path[0] = startPos;
		// The start point is jittered by ±6 on both x and y.
		path[0].y += UnityEngine.Random.Range(-deltaRangeHeight, deltaRangeHeight);
		path[0].x += UnityEngine.Random.Range(-deltaRangeHeight, deltaRangeHeight);
		for(int i = 1; i < pointsCount; i++)
			{
				path[i] = startPos + delta * i;
				path[i].x += UnityEngine.Random.Range(-deltaRange, deltaRange);
				path[i].y += UnityEngine.Random.Range(-deltaRangeHeight, deltaRangeHeight);
				path[i].z += UnityEngine.Random.Range(-offsetRange, -offsetRange*0.7f);
			}
		
		var batObject = (GameObject)Instantiate(batTemplate);	
		var animation = batObject.GetComponent<Animation>();
		
		batObject.transform.position = path[0];
		
		SetAnimationSpeed(animation, speed);
		animation.wrapMode = WrapMode.Loop;
		animation.Play();
		iTween.MoveTo(batObject, iTween.Hash("path", path, "orienttopath", true, "easetype", iTween.EaseType.linear, "speed", speedPerSecond,
										"oncomplete", "OnBatFlyOut", "oncompletetarget", gameObject, "oncompleteparams", batObject));
		
	
		Invoke("RespawnBat", UnityEngine.Random.Range(0.5f, 2f));	
	}
	
	/// <summary>
	/// iTween calls this when a bat finishes its path uncaught. A caught bat has its tween stopped
	/// by the shell, so it never gets here.
	/// </summary>
	void OnBatFlyOut(UnityEngine.Object param)
	{
		GameObject bat = (GameObject)param;
		
		Destroy(bat);
	}
	
	protected override void OnTutorialFinished()
	{
		// Destroys every parked shell together with its bat.
		while (shellsToDestroy.Count  > 0)
		{
			shellsToDestroy.Dequeue().DestroyFinish();
		}
	}
	
	private void SetAnimationSpeed(Animation animation, float speed)
	{
		foreach (AnimationState state in animation)
		{
			// Scales every clip's playback by the same factor.
			state.normalizedSpeed = speed;
		}
	}
}
