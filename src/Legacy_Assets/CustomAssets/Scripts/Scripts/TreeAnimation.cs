/*
 * Plays the bog tree-felling sequence and restores it from level triggers. StartAnimation marks
 * TreeFalling, plays SawAction then Idle and disables the control collider. It schedules the saw
 * sound at 2 s, leaves at 6 s, camera-shaking splashes at 8.25 s and 9 s, and TreeFallen at the
 * clip's length. On Start, a set TreeFalling also marks TreeFallen, so an interrupted fall resumes
 * directly in Idle.
 */
using UnityEngine;

public class TreeAnimation : MonoBehaviour {
	public GameObject tree;
	public ParticleSystem leaves;
	public MovieClipBehaviour splashes;
	public MovieClipBehaviour splashes2;
	public Collider control;

	void Awake()
	{
		// Keeps the tree still until Start or StartAnimation picks a clip.
		tree.animation.playAutomatically = false;
	}

	void Start()
	{
		if (GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("Bog", "TreeFalling") == TriggerManager.TriggerState.TrueState) {
						SetTrigger();
				}
		if(GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState("Bog", "TreeFallen") == TriggerManager.TriggerState.TrueState)
		{
			tree.animation.Play("Idle");
		}
	}

	void StartAnimation()
	{
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("Bog", "TreeFalling");
		if (CameraZoomer.CanMakeZoomOut())
		CameraZoomer.instance.ZoomOut();
		tree.animation.Play("SawAction");
		tree.animation.PlayQueued("Idle");
		Invoke("WorkSawSound", 2.0f);
		Invoke("ShowLeaves", 6.0f);
		Invoke("StartSplashes", 6.0f + 2.25f);
		Invoke("StartSplashes2", 6.0f + 3.0f);
		Invoke("SetTrigger", tree.animation.GetClip("SawAction").length);
		control.enabled = false;
	}

	void WorkSawSound()
	{
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Bog", "WorkSaw");
	}

	void ShowLeaves()
	{
		leaves.Play();
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Bog", "WoodDrop");
	}

	void StartSplashes()
	{
		iTween.ShakePosition(Camera.main.gameObject, new Vector3(2.5f, 2.5f, 0.0f), 1.0f);
		splashes.gameObject.SetActive(true);
		splashes.movieClip.play();
	}

	void StartSplashes2()
	{
		iTween.ShakePosition(Camera.main.gameObject, new Vector3(2.5f, 2.5f, 0.0f), 1.0f);
		splashes2.gameObject.SetActive(true);
		splashes2.movieClip.play();
	}

	void SetTrigger()
	{
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue("Bog", "TreeFallen");
	}
}
