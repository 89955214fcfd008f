/*
 * Frees five stone fingers in a fixed order: a touch on the expected finger frees it and advances
 * the sequence, and freeing all five completes the game. A wrong touch frees that finger too, but
 * 0.4 s later every freed finger bends back and the sequence restarts. Deserialized shows freed
 * fingers on their final frame.
 */
using UnityEngine;

public class KnightHandler : MGMainHandler, IDeserialized {

	private const float swapAnimationTime = 0.5f;

	private GameObject[] fingers;
	public bool[] isFingerFree;
	/// <summary>
	/// Zero-based finger indices in the required order, so Finger2 is touched first and Finger4
	/// last.
	/// </summary>
	private int[] sequence = {1,4,0,2,3};
	public int seqIndex;
	
	void Start () {
		fingers = new GameObject[5];
		isFingerFree = new bool[5];
		seqIndex = 0;
		for (int i = 0; i < 5; i++) {			
			fingers[i] = GameObject.Find("Finger" + (i+1));
			fingers[i].GetComponent<TouchController>().OnTouchUp += OnFingerTouch;			
			isFingerFree[i] = false;
		}
	}

	public void Deserialized()
	{
		for (int i = 0; i < 5; i++) {
			if (isFingerFree[i]) {
				fingers[i].GetComponent<tk2dAnimatedSprite>().SetFrame(3);
			}
		}
	}
	
	private void OnFingerTouch(GameObject sender) {
		int i = IndexFinder.FindIndex(fingers, sender);
		// Touches on fingers that are already free are ignored, as are touches after all five are
		// done.
		if (!isFingerFree[i]) {
			if (seqIndex < sequence.Length) {
				if (sequence[seqIndex] == i) {
					isFingerFree[i] = true; 
					seqIndex += 1;
					// Completion is raised before the last finger's sound and animation start.
					if (seqIndex == sequence.Length) {
						OnGameCompleted();
					}
					GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Corridor", "OpenFinger");
					fingers[i].GetComponent<tk2dAnimatedSprite>().Play("Finger"+(i+1)+"_free");
				} else {
					isFingerFree[i] = true;
					GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Corridor", "OpenFinger");
					fingers[i].GetComponent<tk2dAnimatedSprite>().Play("Finger"+(i+1)+"_free");
					Invoke("BendAllFingers", 0.4f);  		
				}				
			}
		}
	}
	
	private void BendAllFingers() {
		// Resets progress so the next correct touch has to start the sequence again from its first
		// finger.
		seqIndex = 0;
		for (int i = 0; i < 5; i++) {
			if (isFingerFree[i]) {
				isFingerFree[i] = false; 
				fingers[i].GetComponent<tk2dAnimatedSprite>().Play("Finger"+(i+1)+"_bend");
			}
		}
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Corridor", "CloseFinger");
	}
}
