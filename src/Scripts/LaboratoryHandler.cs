/*
 * Runs a lab puzzle in which a stick, a spoon, a pan and two bottles are dragged onto targets, and
 * two switches turn fire and water on and off. OnTarget, the switch handlers and the bottle's
 * trigger event set the progress flags and start iTween fades. They then use Invoke to schedule
 * "…Finished" callbacks timed to the animation lengths, and those callbacks enable the colliders
 * of the objects usable next. Deserialized replays the saved flags in LateLoad with isLevelLoading
 * set, so the switch handlers apply the stored state instead of toggling it. SolveGameProcess
 * chains the remaining steps through delayed calls, and SheduleHintObject re-arms a hint timer in
 * one game mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LaboratoryHandler : MoveObjectHandler, IDeserialized
{
	/// <summary>
	/// Progress flags, set as steps complete and read back in LateLoad to rebuild the scene after
	/// deserialization.
	/// </summary>
	public bool isFireEnabled;
	public bool isWaterEnabled;
	public bool wasHerbariumSticked;
	public bool wasHerbariumOnPan;
	public bool wasHerbariumFried;
	public bool isHerbariumFrying;
	public bool isBottle1WithWater;
	public bool isBottle1WithDrugs;
	public bool isBottle1Fried;
	public bool isDrugsReady;

	/// <summary>
	/// Scene objects, looked up by hierarchy path in Start; a missing path leaves the field null
	/// and later calls on it fail.
	/// </summary>
	private GameObject Herbarium1, Herbarium2, Stick, Spoon, Pan, PanDrugs, Bottle1, Bottle1Drugs, Bottle1DrugsDust, Bottle1Water, 
	Bottle1Fill, Bottle2, Bottle2Fill, Pipe, FireSwitchSprite1, FireSwitchSprite2, WaterSwitchSprite1, WaterSwitchSprite2, FireSwitch, WaterSwitch;
	private ParticleSystem Fire, Water, Bottle1Bubbles;
	private GameObject WaterSprite;
	private Collider WaterCollider;
	private SoundObject FireLoop, WaterLoop;
	/// <summary>
	/// Opaque and fully transparent colours, used to snap sprite alpha directly while restoring a
	/// saved state, where no fades are played.
	/// </summary>
	private Color white = Color.white, transparetn = new Color(1,1,1,0);
	
	/// <summary>
	/// DragTargetPosition2 is the pan-drugs position and becomes the spoon's second target.
	/// Bottle1TargetPosition1 is under the water stream. Bottle1TargetPosition2 keeps the bottle's
	/// own target, which is restored once it holds water and drugs.
	/// </summary>
	private Vector2 DragTargetPosition2, Bottle1TargetPosition1, Bottle1TargetPosition2;
	//Hints
	private GameObject HintObject;
	/// <summary>
	/// Seconds of no progress before hint particles play; every step restarts this wait.
	/// </summary>
	private float hintObjectWaitTime = 10f;

	protected override void Start()
	{
		Debug.Log("LaboratoryHandler::Start");
		MoveObject[] moveObjectList = GetComponentsInChildren<MoveObject>();
		Herbarium1 = GameObject.Find("_MG_Handler/Herbarium1");
		Herbarium2 = GameObject.Find("_MG_Handler/Herbarium2");
		Stick = GameObject.Find("_MG_Handler/Stick");
		Spoon = GameObject.Find("_MG_Handler/Spoon");
		Pan = GameObject.Find("_MG_Handler/Pan");
		PanDrugs = GameObject.Find("_MG_Handler/Pan/Drugs");
		Bottle1 = GameObject.Find("_MG_Handler/Bottle1");
		Bottle1Drugs = GameObject.Find("_MG_Handler/Bottle1/Drugs");
		Bottle1DrugsDust = GameObject.Find("_MG_Handler/Bottle1/DrugsDust");
		Bottle1Water = GameObject.Find("_MG_Handler/Bottle1/Water");
		Bottle1Fill = GameObject.Find("_MG_Handler/Bottle1/Fill");
		Bottle1Bubbles = GameObject.Find("_MG_Handler/Bottle1/Bubbles").GetComponent<ParticleSystem>();
		Bottle2 = GameObject.Find("_MG_Handler/Bottle2");
		Bottle2Fill = GameObject.Find("_MG_Handler/Bottle2/Fill");
		Pipe = GameObject.Find("_MG_Handler/Pipe");
		FireSwitchSprite1 = GameObject.Find("_MG_Handler/Switch1/Sprite1");
		FireSwitchSprite2 = GameObject.Find("_MG_Handler/Switch1/Sprite2");
		WaterSwitchSprite1 = GameObject.Find("_MG_Handler/Switch2/Sprite1");
		WaterSwitchSprite2 = GameObject.Find("_MG_Handler/Switch2/Sprite2");
		FireSwitch = GameObject.Find("_MG_Handler/Switch1");
		WaterSwitch = GameObject.Find("_MG_Handler/Switch2");
		Fire = GameObject.Find("Fire").GetComponent<ParticleSystem>();
		Water = GameObject.Find("Water").GetComponent<ParticleSystem>();
		WaterSprite = GameObject.Find("WaterSprite");
		WaterCollider = GameObject.Find("WaterCollider").collider;
		DragTargetPosition2 = PanDrugs.transform.position;
		// Every draggable starts locked, with its current z stored as TargetZ; only Stick, the
		// first step, is unlocked below.
		foreach(MoveObject moveObjectRef in moveObjectList) 
		{
			moveObjectRef.collider.enabled = false;
			moveObjectRef.TargetZ = moveObjectRef.transform.position.z;
		}
		Stick.collider.enabled = true;
		// The water collider follows the stored water flag, so a bottle entering it fills only
		// while water runs.
		WaterCollider.enabled = isWaterEnabled;
		
		SheduleHintObject();
		StartCoroutine(LateInit());
	}
	
	private IEnumerator LateInit()
	{
		// Waits for the end of the first frame before reading Bottle1's MoveObject target and the
		// water sprite position.
		yield return new WaitForEndOfFrame();
		Debug.Log("LaboratoryHandler::LateInit");
		Bottle1TargetPosition1 = WaterSprite.transform.position;
		// Bottle1's own target is saved, then the bottle is retargeted at the water stream with
		// ignoreTargetPosition set; Bottle1ReadyGoToDrugFactoryCheck later undoes both.
		Bottle1TargetPosition2 = Bottle1.GetComponent<MoveObject>().TargetPosition;
		Bottle1.GetComponent<MoveObject>().TargetPosition = Bottle1TargetPosition1;
		Bottle1.GetComponent<MoveObject>().ignoreTargetPosition = true;
		Bottle1.GetComponentInChildren<TriggerController>().OnTriggerEnterEvent += OnButtle1TriggerEnterEvent;
	}
	
	public void Deserialized()
	{
		Debug.Log("LaboratoryHandler::Deserialized");
		StartCoroutine(LateLoad());
	}
	
	private IEnumerator LateLoad()
	{
		yield return new WaitForEndOfFrame();
		Debug.Log("LaboratoryHandler::LateLoad");
		// With isLevelLoading true, the two switch handlers skip their toggle and early returns
		// and just apply the saved isFireEnabled and isWaterEnabled.
		isLevelLoading = true;
		MoveObject[] moveObjectList = GetComponentsInChildren<MoveObject>();
		foreach(MoveObject moveObjectRef in moveObjectList) 
		{
			moveObjectRef.collider.enabled = false;
			moveObjectRef.TargetZ = moveObjectRef.transform.position.z;
		}
		OnFireSwitchClicked();
		OnWaterSwitchClicked();
		Stick.collider.enabled = true;
		// Each completed step snaps its sprites to the end state and calls the same callback the
		// live animation would, in step order, so the colliders end up as they were after the last
		// saved step.
		if (wasHerbariumSticked)
		{
			Herbarium1.GetComponent<tk2dSprite>().color = transparetn;
			Herbarium2.GetComponent<tk2dSprite>().color = white;
			HerbariumStickingFinihed();
		}
		if (wasHerbariumOnPan)
		{
			Herbarium2.GetComponent<tk2dSprite>().color = transparetn;
			PanDrugs.GetComponent<tk2dSprite>().color = white;
			HerbariumPutToPanFinished();
		}
		if (wasHerbariumFried)
		{
			// The same red the frying tween fades to.
			PanDrugs.GetComponent<tk2dSprite>().color = new Color(.8f,.1f,.1f);
			HerbariumFryingFinished();
		}
		if (isBottle1WithDrugs)
		{
			PanDrugs.GetComponent<tk2dSprite>().color = transparetn;
			Bottle1DrugsDust.GetComponent<tk2dSprite>().color = white;
			HerbariumPutToBottleFinished();
		}
		if (isBottle1WithWater)
		{
			Bottle1Water.GetComponent<tk2dSprite>().color = white;
			Bottle1FillWithWaterFinish();
		}
		// With both ingredients present, the dry dust is replaced by the dissolved-drugs sprite.
		if (isBottle1WithDrugs && isBottle1WithWater)
		{
			Bottle1DrugsDust.GetComponent<tk2dSprite>().color = transparetn;
			Bottle1Drugs.GetComponent<tk2dSprite>().color = white;
		}
		if (isBottle1Fried)
		{
			Bottle1Fill.GetComponent<tk2dSprite>().color = white;
			Pipe.GetComponent<tk2dSprite>().color = white;
			Buttle1Fry();
		}
		if (isDrugsReady)
		{
			Bottle2.collider.enabled = true;
			Bottle2.GetComponent<MoveObject>().MoveToTargetPosition();
			Bottle1.collider.enabled = true;
			Bottle1.GetComponent<MoveObject>().MoveToTargetPosition();
			DrugReadyFinish();
		}
		isLevelLoading = false;
	}
	
	/// <summary>
	/// Called when a MoveObject reaches its target; the switch on the GameObject name picks the
	/// puzzle step.
	/// </summary>
	public override void OnTarget(MoveObject sender)
	{
		switch(sender.name)
		{
		case "Stick":
			wasHerbariumSticked = true;
			sender.collider.enabled = false;
			sender.animation.Play();
			float stickAnimLength = sender.animation.clip.length;
			// Herbarium1 fades out over the last 75% of the stick clip while Herbarium2 fades in
			// over all of it; with a 2 s clip, the fade-out runs from 0.5 s to 2 s.
			iTween.ColorTo(Herbarium1, iTween.Hash("a",0f, "time", stickAnimLength*.75, "delay", stickAnimLength*.25));
			iTween.ColorTo(Herbarium2, iTween.Hash("a",1f, "time", stickAnimLength));
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Laboratory", "Pounder");
			Invoke("HerbariumStickingFinihed", stickAnimLength);
			break;
		case "Spoon":
			// The spoon is used twice: first to move the herb onto the pan, and again, once
			// HerbariumFryingFinished has retargeted it, to move the fried herb from the pan into
			// Bottle1.
			if (!wasHerbariumOnPan)
			{
				wasHerbariumOnPan = true;
				sender.collider.enabled = false;
				sender.GetComponent<MoveObject>().TargetPosition = CMHelper.returnPixelsFromUnitsInDepth(Camera.main, -33.29221f, -37.02925f, 20);
				sender.animation.Play();
				float spoonAnimLength = sender.animation.clip.length;
				iTween.ColorTo(Herbarium2, iTween.Hash("a",0f, "time", spoonAnimLength));
				iTween.ColorTo(PanDrugs, iTween.Hash("a",1f, "time", spoonAnimLength));
				Invoke("HerbariumPutToPanFinished", spoonAnimLength);
				// Three powder sounds, one second apart, during the spoon animation.
				Invoke("PlaySpoonSound", .35f);
				Invoke("PlaySpoonSound", 1.35f);
				Invoke("PlaySpoonSound", 2.35f);
			}
			else
			{
				isBottle1WithDrugs = true;
				sender.collider.enabled = false;
				sender.animation.Play("HerbariumPutToBottle");
				float spoonAnimLength2 = sender.animation["HerbariumPutToBottle"].length;
				iTween.ColorTo(PanDrugs, iTween.Hash("a",0f, "time", spoonAnimLength2));
				Bottle1.collider.enabled = false;
				// If the bottle already holds water, the drugs appear dissolved; otherwise they
				// appear as dry dust, which FillBottle1WithWater later swaps.
				if (isBottle1WithWater)
				{
					iTween.ColorTo(Bottle1Drugs, iTween.Hash("a",1f, "time", spoonAnimLength2));
				}
				else
				{
					iTween.ColorTo(Bottle1DrugsDust, iTween.Hash("a",1f, "time", spoonAnimLength2));
				}
				Invoke("HerbariumPutToBottleFinished", spoonAnimLength2);
				Invoke("PlaySpoonSound", 1);
				Invoke("PlaySpoonSound", 3);
				Invoke("PlaySpoonSound", 4.83f);
			}
			break;
		case "Pan":
			HerbariumFryingCheck();
			break;
		case "Bottle2":
			DrugFactoryStartCheck();
			break;
		case "Bottle1":
			// Distillation needs water, drugs and fire all present when the bottle lands;
			// otherwise OnFireSwitchClicked can start it later.
			if (isBottle1WithWater && isBottle1WithDrugs && isFireEnabled)
			{
				Buttle1Fry();
			}
			break;
		}
		SheduleHintObject();
	}
	
	public void OnFireSwitchClicked()
	{
		// Outside loading, the fire is locked once the bottle is fried or the drugs are ready.
		if (!isLevelLoading)
		{
			if (isDrugsReady) return;
			if (isBottle1Fried) return;
			isFireEnabled = !isFireEnabled;
		}
		float switchTime = .25f;
		if (isFireEnabled)
		{
			Fire.Play();
			// Crossfades the switch sprites: the outgoing one starts fading at 0.0625 s and lasts
			// 0.1875 s, while the incoming one takes the full 0.25 s.
			iTween.ColorTo(FireSwitchSprite1, iTween.Hash("a",0f, "time", switchTime*.75, "delay", switchTime*.25));
			iTween.ColorTo(FireSwitchSprite2, iTween.Hash("a",1f, "time", switchTime));
			FireLoop = GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Laboratory", "GazLoop") as SoundObject;
			// Turning fire on can start pan frying or distillation if those objects already sit on
			// their targets.
			HerbariumFryingCheck();
			DrugFactoryStartCheck();
		}
		else
		{
			Fire.Stop();
			iTween.ColorTo(FireSwitchSprite2, iTween.Hash("a",0f, "time", switchTime*.75, "delay", switchTime*.25));
			iTween.ColorTo(FireSwitchSprite1, iTween.Hash("a",1f, "time", switchTime));
			if (FireLoop != null)
			{
				FireLoop.Stop();
			}
			Bottle1ReadyGoToDrugFactoryCheck();
		}
		// Covers a bottle that was placed before the fire was lit.
		if (isBottle1WithWater && isBottle1WithDrugs && isFireEnabled && Bottle1.GetComponent<MoveObject>().isTargetPosition)
		{
			Buttle1Fry();
		}
		
		SheduleHintObject();
	}
	
	public void OnWaterSwitchClicked()
	{
		if (!isLevelLoading)
		{
			// Outside loading, the water switch is locked once the bottle is filled.
			if (isBottle1WithWater) return;
			isWaterEnabled = !isWaterEnabled;
		}
		float switchTime = .25f;
		if (isWaterEnabled)
		{
			Water.Play();
			WaterCollider.enabled = true;
			iTween.ColorTo(WaterSwitchSprite1, iTween.Hash("a",0f, "time", switchTime*.75, "delay", switchTime*.25));
			iTween.ColorTo(WaterSwitchSprite2, iTween.Hash("a",1f, "time", switchTime));
			iTween.ColorTo(WaterSprite, iTween.Hash("a",.43f, "time", .4, "delay", .2f));
			WaterLoop = GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Laboratory", "WaterLoop") as SoundObject;
			// If the bottle already sits under the stream (within 0.001 units), filling starts
			// now, since no new trigger entry will occur.
			if (Vector2.Distance(Bottle1.transform.position, Bottle1TargetPosition1) <= .001f)
			{
				FillBottle1WithWater();
			}
		}
		else
		{
			Water.Stop();
			WaterCollider.enabled = false;
			iTween.ColorTo(WaterSwitchSprite2, iTween.Hash("a",0f, "time", switchTime*.75, "delay", switchTime*.25));
			iTween.ColorTo(WaterSwitchSprite1, iTween.Hash("a",1f, "time", switchTime));
			iTween.ColorTo(WaterSprite, iTween.Hash("a",0f, "time", 0.4));
			if (WaterLoop != null)
			{
				WaterLoop.Stop();
			}
		}
		
		SheduleHintObject();
	}
	
	/// <summary>
	/// Turns water on only when it is off; it never turns water off.
	/// </summary>
	public void OnWaterSwitchEnable()
	{
		if (!isWaterEnabled)
		{
			OnWaterSwitchClicked();
		}
	}
	
	private void OnButtle1TriggerEnterEvent(GameObject sender, Collider otherCollider)
	{
		Debug.Log("OnButtle1TriggerEnterEvent: otherCollider.name=" + otherCollider.name);
		if (otherCollider.name == "WaterCollider")
		{
			FillBottle1WithWater();
		}
	}
	
	private void FillBottle1WithWater()
	{
		// Guards against filling twice, since both the trigger path and the switch path lead here.
		if (!isBottle1WithWater)
		{
			float fillTime = 1f;
			iTween.ColorTo(Bottle1Water, iTween.Hash("a",1f, "time", fillTime));
			if (isBottle1WithDrugs)
			{
				iTween.ColorTo(Bottle1DrugsDust, iTween.Hash("a",0f, "time", fillTime));
				iTween.ColorTo(Bottle1Drugs, iTween.Hash("a",1f, "time", fillTime));
			}
			if (isBottle1WithWater && isBottle1WithDrugs)
			{
				iTween.ColorTo(Bottle1Fill, iTween.Hash("a",.333f, "time", 1f));
				Bottle1ReadyGoToDrugFactoryCheck();
			}
			// After the one-second fade, Bottle1FillWithWaterFinish marks the bottle full and
			// shuts the water.
			Invoke("Bottle1FillWithWaterFinish", fillTime);
			SheduleHintObject();
		}
	}
	
	private void PlaySpoonSound()
	{
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Laboratory", "Powder");
	}
	
	/// <summary>
	/// Ends the stick step: the stick returns and locks, and the spoon unlocks.
	/// </summary>
	private void HerbariumStickingFinihed()
	{
		Stick.GetComponent<MoveObject>().MoveToStartPosition();
		Stick.collider.enabled = false;
		Spoon.collider.enabled = true;
	}
	
	private void HerbariumPutToPanFinished()
	{
		Spoon.GetComponent<MoveObject>().MoveToStartPosition();
		Spoon.collider.enabled = false;
		Pan.collider.enabled = true;
	}
	
	/// <summary>
	/// Frying starts only with the pan on its target and fire on, so it is checked both on the pan
	/// drop and when the fire is switched on.
	/// </summary>
	private void HerbariumFryingCheck()
	{
		if (Pan.GetComponent<MoveObject>().isTargetPosition && isFireEnabled)
		{
			float fryAnimLength = 3;
			isHerbariumFrying = true;
			wasHerbariumFried = true;
			Pan.collider.enabled = false;
			iTween.ColorTo(PanDrugs, iTween.Hash("color", new Color(.8f,.1f,.1f), "time", fryAnimLength));
			Invoke("HerbariumFryingFinished", fryAnimLength);
		}
	}
	
	private void HerbariumFryingFinished()
	{
		isHerbariumFrying = false;
		Pan.GetComponent<MoveObject>().MoveToStartPosition();
		Pan.collider.enabled = false;
		Bottle1.collider.enabled = true;
		Bottle2.collider.enabled = true;
		Spoon.collider.enabled = true;
		// The spoon's next drop lands on the pan drugs, and because wasHerbariumOnPan is now set,
		// OnTarget takes the pan-to-bottle branch.
		Spoon.GetComponent<MoveObject>().TargetPosition = DragTargetPosition2;
	}
	
	private void HerbariumPutToBottleFinished()
	{
		Spoon.collider.enabled = false;
		Bottle1.collider.enabled = true;
		Spoon.GetComponent<MoveObject>().MoveToStartPosition();
		Bottle1ReadyToBurnCheck();
	}
	
	private void Bottle1FillWithWaterFinish()
	{
		// In play, this sets the flag true so OnWaterSwitchClicked flips it off and stops the
		// water; while loading, it sets false, which the handler applies directly.
		// isBottle1WithWater is set only afterwards, because the handler returns early once it is
		// true.
		isWaterEnabled = !isLevelLoading;
		OnWaterSwitchClicked();
		isBottle1WithWater = true;
		Bottle1.GetComponent<MoveObject>().MoveToStartPosition();
		// Without drugs, the bottle stays locked until HerbariumPutToBottleFinished unlocks it.
		if (!isBottle1WithDrugs)
		{
			Bottle1.collider.enabled = false;
		}
		Bottle1.GetComponent<MoveObject>().TargetPosition = Bottle1TargetPosition2;
		Bottle1ReadyToBurnCheck();
	}
	
	/// <summary>
	/// With water and drugs in, the fill sprite is raised to a third of its alpha and the bottle is
	/// sent towards the distillation target.
	/// </summary>
	private void Bottle1ReadyToBurnCheck()
	{
		if (isBottle1WithWater && isBottle1WithDrugs)
		{
			iTween.ColorTo(Bottle1Fill, iTween.Hash("a",.333f, "time", 1f));
			Bottle1ReadyGoToDrugFactoryCheck();
		}
	}
	
	private void Bottle1ReadyGoToDrugFactoryCheck()
	{
		if (isBottle1WithWater && isBottle1WithDrugs)
		{
			// Restores normal target snapping and the bottle's own target, replacing the
			// water-stream target set in LateInit.
			Bottle1.GetComponent<MoveObject>().ignoreTargetPosition = false;
			Bottle1.GetComponent<MoveObject>().TargetPosition = Bottle1TargetPosition2;
		}
	}
	
	/// <summary>
	/// Fills Bottle1Fill over 5 s and shows the pipe over 1 s, then checks whether Bottle2 is ready
	/// to receive.
	/// </summary>
	private void Buttle1Fry()
	{
		isBottle1Fried = true;
		float fry1Time = 5;
		float fry2Time = 1;
		iTween.ColorTo(Bottle1Fill, iTween.Hash("a",1f, "time", fry1Time));
		iTween.ColorTo(Pipe, iTween.Hash("a",1f, "time", fry2Time));
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Laboratory", "Discilation");
		Bottle1Bubbles.Play();
		DrugFactoryStartCheck();
	}
	
	private void DrugFactoryStartCheck()
	{
		float fry1Time = 5;
		float fry2Time = 1;
		// With both bottles placed and fire on, Bottle2Fill fades in from 1 s to 5 s and DrugReady
		// fires at 5 s; CancelInvoke keeps only one pending DrugReady.
		if (Bottle1.GetComponent<MoveObject>().isTargetPosition && Bottle2.GetComponent<MoveObject>().isTargetPosition && isFireEnabled)
		{
			iTween.ColorTo(Bottle2Fill, iTween.Hash("a",1f, "time", fry1Time-fry2Time, "delay", fry2Time));
			CancelInvoke("DrugReady");
			Invoke("DrugReady", fry1Time);
		}
		else if (Bottle1.GetComponent<MoveObject>().isTargetPosition && isFireEnabled)
		{
			Bottle1.GetComponent<MoveObject>().MoveToTargetPosition();
		}
	}
	
	private void DrugReady()
	{
		Bottle1Bubbles.Stop();
		// The fire flag is cleared, then the handler runs with isLevelLoading true, so it applies
		// the off state (particles, sound, sprites) without toggling it back.
		isFireEnabled = false;
		isLevelLoading = true;
		OnFireSwitchClicked();
		isLevelLoading = false;
		isDrugsReady = true;
		// includechildren false keeps Bottle2Fill out of this tween, so it is faded by its own
		// call.
		iTween.ColorTo(Bottle2, iTween.Hash("a", 0f, "time", 0.5f, "delay", 1.5f, "includechildren", false));
		iTween.ColorTo(Bottle2Fill, iTween.Hash("a", 0f, "time", 0.5f, "delay", 1.5f ));	
		DrugReadyFinish();
	}
	
	private void DrugReadyFinish()
	{
		OnGameCompleted();
	}
	
	/// <summary>
	/// Builds a timeline from the steps still open, each adding its own delay. With only the stick
	/// done: spoon at 0 s, fire at 3 s, pan at 3.5 s, spoon again at 7.5 s, and so on.
	/// </summary>
	protected override void SolveGameProcess()
	{
		isSolved = true;
		float delay = 0;
		// Locks both switches so player clicks cannot disturb the scheduled sequence.
		GameObject.Find("_MG_Handler/Switch1").collider.enabled = false;
		GameObject.Find("_MG_Handler/Switch2").collider.enabled = false;
		if (!wasHerbariumSticked)
		{
			Stick.GetComponent<MoveObject>().Invoke("MoveToTargetPosition", delay);
			delay += 3;
		}
		if (!wasHerbariumOnPan)
		{
			Spoon.collider.enabled = true;
			Spoon.GetComponent<MoveObject>().Invoke("MoveToTargetPosition", delay);
			delay += 3;
		}
		if (!wasHerbariumFried)
		{
			if (!isFireEnabled)
			{
				Invoke("OnFireSwitchClicked", delay);
				delay += 0.5f;
			}
			Pan.collider.enabled = true;
			Pan.GetComponent<MoveObject>().Invoke("MoveToTargetPosition", delay);
			delay += 4;
		}
		if (!isBottle1WithDrugs)
		{
			Spoon.collider.enabled = true;
			Spoon.GetComponent<MoveObject>().Invoke("MoveToTargetPosition", delay);
			delay += 6;
		}
		if (!isBottle1WithWater)
		{
			if (!isWaterEnabled)
			{
				Invoke("OnWaterSwitchClicked", delay);
				delay += 0.5f;
			}
			// The bottle is moved by tween to the stream rather than dropped, so filling starts
			// through its WaterCollider trigger.
			iTween.MoveTo(Bottle1, iTween.Hash("position", WaterSprite.transform.position, "time", 1f, "delay", delay));
			delay += 2;
		}
		if (!isDrugsReady)
		{
			Bottle1.collider.enabled = true;
			Bottle1.GetComponent<MoveObject>().Invoke("MoveToTargetPosition", delay);
			delay += 1;
			Bottle2.collider.enabled = true;
			Bottle2.GetComponent<MoveObject>().Invoke("MoveToTargetPosition", delay);
			delay += 1;
			if (!isFireEnabled)
			{
				Invoke("OnFireSwitchClicked", delay);
				delay += 0.5f;
			}
		}
	}
	//Hints
	private void SheduleHintObject()
	{
		// Hints are scheduled only in GameModeBigZoomed; in other modes this does nothing.
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.gameModeType == GameModeType.GameModeBigZoomed)
		{
			GetHintObject();
			CancelInvoke("ShowHintObject");
			Invoke("ShowHintObject", hintObjectWaitTime);
		}
	}
	
	/// <summary>
	/// Picks the object for the first unfinished step, in step order. Where a step needs fire or
	/// water, it picks the switch if that is off; it picks null once the bottle is fried.
	/// </summary>
	private void GetHintObject()
	{
		if (!wasHerbariumSticked)
		{
			HintObject = Stick;
		}
		else if (!wasHerbariumOnPan)
		{
			HintObject = Spoon;
		}
		else if (!wasHerbariumFried)
		{
			if (isFireEnabled)
			{
				HintObject = Pan;
			}
			else
			{
				HintObject = FireSwitch;
			}
		}
		else if (!isBottle1WithDrugs)
		{
			HintObject = Spoon;
		}
		else if (!isBottle1WithWater)
		{
			if (isWaterEnabled)
			{
				HintObject = Bottle1;
			}
			else
			{
				HintObject = WaterSwitch;
			}
		}
		else if (!Bottle2.GetComponent<MoveObject>().isTargetPosition)
		{
			HintObject = Bottle2;
		}
		else if (!isBottle1Fried) 
		{
			if (isFireEnabled)
			{
				HintObject = Bottle1;
			}
			else
			{
				HintObject = FireSwitch;
			}
		}
		else
		{
			HintObject = null;
		}
	}
	
	private void ShowHintObject()
	{
		if (HintObject != null)
		{
			// Expects a child named HintParticles on the hint object; rescheduling makes the hint
			// repeat every interval until the step changes.
			ParticleSystem particle = HintObject.transform.FindChild("HintParticles").GetComponent<ParticleSystem>();
			particle.Play();
			SheduleHintObject();
		}
	}
}
