/*
 * Pipe-rotation puzzle handler. Start places the RotateTubeObjects under Grid into a 9×7 array by
 * cell, can randomise their rotations, and begins a flow pass after one second. StartCarry resets
 * the counters and starts flow at startTube, and tubes report through CheckCarry. CheckComplete
 * polls every 0.032 s until the carry count stops changing, completes the game if no hole was
 * reported, and fades the highlights of unreached tubes.
 */
using System;
using UnityEngine;

public class TubesUnderHoodHandler : MGMainHandler
 { 
	public const int cellCountX = 9;
	public const int cellCountY = 7;
	
	public bool randomRotaionAtStart;
	public RotateTubeObject startTube;
	public RotateTubeObject endTube;
	public RotateTubeObject[] tubesList;
	public RotateTubeObject[,] tubes;
	
	public GameObject carryTemplate;
	public GameObject waterTemplate;

	public Material HighlightMaterial;
	public Material HighlightMaterial2x;
	
	public int timeStamp;
	
	private float CheckCompleteTime = 0.032f;	
	private int carryCount;
	private int holeCount;
	private int prevCarryCount;

	
	void Start()
	{
		carryCount = 0;
		holeCount = 0;
		tubes = new RotateTubeObject[cellCountX, cellCountY];
		carryTemplate = GameObject.Find("CarryTemplate");
		waterTemplate = GameObject.Find("WaterTemplate");
		tubesList = GameObject.Find("Grid").GetComponentsInChildren<RotateTubeObject>();
		
		foreach (RotateTubeObject tube in tubesList)
		{
			// Each tube's cellX and cellY must lie within 9×7; a repeated cell overwrites the
			// earlier tube.
			tubes[ tube.cellX, tube.cellY ] = tube;
			
			tube.parentHandler = this;
			
			tube.HighlightMaterial = (Platformer.CurRetinaType=="2x")?HighlightMaterial2x:HighlightMaterial;
			
			// Skipped while a saved level loads, so restored rotations are kept.
			if (randomRotaionAtStart && 
				tube.canRotate == true && 
				isLevelLoading == false)
			{
				tube.Init();
				// Integer Range excludes 4, giving rotation index 0 to 3.
				tube.SetRotationIndex( UnityEngine.Random.Range(0, 4) );
			}
		}
		
		Invoke("StartCarry", 1.0f);
	}
	
	public void StartCarry()
	{
		carryCount = 0;
		prevCarryCount = 0;
		holeCount = 0;
		
		timeStamp++;
		
		foreach (RotateTubeObject tube in tubesList)
		{
			tube.isCarry = false;
			tube.CancelInvoke("Carry");
			
			// Stops the previous pass's particle emitters and removes them after 0.5 s.
			ParticleEmitter[] emitters = tube.GetComponentsInChildren<ParticleEmitter>();
			foreach (ParticleEmitter emitter in emitters)
			{
				emitter.emit = false;
				Destroy(emitter, 0.5f);
			}
		}
		
		// Keeps only one CheckComplete polling chain running.
		CancelInvoke("CheckComplete");
		
		startTube.Carry();
		
		Invoke("CheckComplete", CheckCompleteTime);
	}
	
	public void CheckCarry(bool haveHole)
	{
		carryCount++;
		
		if (haveHole)
			holeCount++;
	}
	
	private void CheckComplete()
	{
		// The flow is settled once a poll sees no new carries; for example, counts of 5, 12 and 12
		// finish at the third poll.
		if (carryCount == prevCarryCount)
		{
			if (holeCount == 0)
			{
				OnGameCompleted();
			}
			
			HideOldHighlight();
		}
		else
		{
			prevCarryCount = carryCount;
			Invoke("CheckComplete", CheckCompleteTime);
		}
	}
	
	private void HideOldHighlight()
	{
		foreach (RotateTubeObject tube in tubesList)
		{
			if (!tube.isCarry && tube.carryHighLight != null)
			{
				iTween.ColorTo(tube.carryHighLight, iTween.Hash("a", 0.0f, 
				"easetype", iTween.EaseType.easeInOutSine, "time", 1.0f));
			}	
		}
	}
	
	protected override void SolveGameProcess()
	{
		float delay = 0.0f;
		// Resets the bottom row first (y from 6 down to 0), left to right, each tube 0.0625 s
		// after the last, so 10 tubes take 0.5625 s.
		for (int i = cellCountY - 1; i >= 0; --i )
		{
			for (int j = 0; j < cellCountX; ++j)
			{
				RotateTubeObject tube = tubes[j, i];
				if (tube != null)
				{
					tube.Invoke("SetStartRotation", delay);
					delay += 0.0625f;
				}
			}
		}
	}
}
