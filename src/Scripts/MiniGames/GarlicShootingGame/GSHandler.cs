/*
 * Keeps score for the shooting game. The target count is taken from this object's children.
 * GSShell reports each hit here, which lowers the count and records the target's name. Each shell
 * load lowers the shell count. Both counts are shown on labels. After loading, Deserialized
 * replays the recorded names to remove targets that were already destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class GSHandler : MGMainHandler, IDeserialized
{
	public int targetCount;
	public int shellCount;
	private int startTargetCount;
	private tk2dTextMesh gartlicLabel;
	private tk2dTextMesh shellLabel;
	
	/// <summary>
	/// Deserialized looks targets up by name with FindChild, so child names must be distinct.
	/// </summary>
	public List<string> destroyedTargets = new List<string>();
	
	void Start() {
		targetCount = this.transform.childCount;
		startTargetCount = targetCount;
		gartlicLabel = GameObject.Find("GartlicLabel").GetComponent<tk2dTextMesh>();
		shellLabel = GameObject.Find("ShellLabel").GetComponent<tk2dTextMesh>();
		
		gartlicLabel.text = "x" + targetCount;
		gartlicLabel.Commit();
		
		shellLabel.text = "x" + shellCount;
		shellLabel.Commit();
	}
	
	public void Deserialized(){
		foreach (string name in destroyedTargets){
            GameObject target = transform.FindChild(name).gameObject;
				
			// The child particle object is deactivated before its target is destroyed.
			ParticleSystem particleSystem = target.GetComponentInChildren<ParticleSystem>();
			if(particleSystem!=null)
				particleSystem.gameObject.SetActive(false);
			
            DestroyImmediate(target);
			targetCount--;
        }
		UpdateLabels();
	}
	
	public bool ShellLoad() {
		// Tutorial shots are free and leave the count unchanged.
		if (TutorialHandHandler.instance.isActive)
			return true;
		if(shellCount == 0)
			return false;
		shellCount--;
		UpdateLabels();
		
		// Failure is raised when the last shell is loaded, while that shell is still on the plate.
		if(shellCount <= 0 && targetCount > 0) {
			OnGameFailed();	
		}
		
		return true;
	}
	
	public void OnTarget(GameObject target) {
		targetCount--;
		UpdateLabels();
		
		destroyedTargets.Add(target.name);
		
		if(targetCount == 0) {
			OnGameCompleted();
			// The trigger needs at least 20 minus the starting target count shells left. For
			// example, with 8 targets, 12 or more shells must remain.
			if(shellCount >= 20 - startTargetCount)
				GlobalsBridge.Instance.TriggerManager.SetTrigger("MGGartlicShotWithoutMiss", true);
		}
	}
	
	private void UpdateLabels() {
		shellLabel.text = "x" + shellCount;
		shellLabel.Commit();
		
		gartlicLabel.text = "x" + targetCount;
		gartlicLabel.Commit();
	}
}
