/*
 * Gives every animation state of each child Animation its own random speed between 0.5 and 1.5, so
 * the bats move out of step.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainBatAnimation : MonoBehaviour {

	private List<UnityEngine.Animation> bats = new List<UnityEngine.Animation>();

	// Use this for initialization
	void Start () {
		Animation[] anims = gameObject.transform.GetComponentsInChildren<Animation>();
		foreach (var anim in anims)
		{
			bats.Add(anim);
		}
		
		foreach(UnityEngine.Animation item in bats)
		{
			foreach (AnimationState item2 in item)
			{
				item2.speed = Randomizer.GetRandValue (0.5f, 1.5f);
			}
		}
	}
}
