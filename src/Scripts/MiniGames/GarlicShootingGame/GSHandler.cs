/*
 * Keeps count of targets and shells, shows both on labels, and decides whether the round is won or
 * lost. The catapult calls ShellLoad on press and ShellFired on release, and targets report hits
 * through OnTarget. The names of hit targets are stored so Deserialized can remove them again when
 * a saved state is loaded.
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
	
	public List<string> destroyedTargets = new List<string>();
	
	void Start() {
		// Every child of this object counts as a target.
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
            // Each stored name must still match a child, since the result is used at once.
            GameObject target = transform.FindChild(name).gameObject;
				
			ParticleSystem particleSystem = target.GetComponentInChildren<ParticleSystem>();
			if(particleSystem!=null)
				particleSystem.gameObject.SetActive(false);
			
            DestroyImmediate(target);
			targetCount--;
        }
		UpdateLabels();
		ShellFired(); // a last shell still in flight when the game was left
	}
	
	public bool ShellLoad() {
		if (TutorialHandHandler.instance.isActive)
			return true;
		if(shellCount == 0)
			return false;
		// Shells are spent on press, so a tutorial press costs nothing.
		shellCount--;
		UpdateLabels();
		
		return true;
	}
	
	// the last shell is let go: the game is lost if targets remain once it has flown
	public void ShellFired() {
		// The one-second delay lets the last shell land a hit before the loss check runs.
		if(shellCount <= 0)
			Invoke("OnLastShellFlown", 1f);
	}
	
	private void OnLastShellFlown() {
		if(targetCount > 0) {
			OnGameFailed();	
		}
	}
	
	public void OnTarget(GameObject target) {
		targetCount--;
		UpdateLabels();
		
		destroyedTargets.Add(target.name);
		
		if(targetCount == 0) {
			OnGameCompleted();
			// With 5 targets, the trigger is set only if at least 15 shells remain.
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
