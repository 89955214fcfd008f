/*
 * Rocks the object to 5 degrees about z over 6 seconds, back and forth without end.
 */
using UnityEngine;

public class MainMenuBoat : MonoBehaviour {
	// Use this for initialization
	void Start () {
		iTween.RotateTo(gameObject, iTween.Hash ("z", 5, "time", 6f, "easetype", iTween.EaseType.linear ,"looptype", iTween.LoopType.pingPong));
	}
}
