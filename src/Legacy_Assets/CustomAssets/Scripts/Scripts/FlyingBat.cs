/*
 * Replays the bat's Flying and Scale iTween events at random 1–20 second intervals, restoring the
 * start position and unit scale after each flight.
 */
using UnityEngine;

public class FlyingBat : MonoBehaviour {
		private Vector3 pos;

	// Use this for initialization
	void Start () {
			pos = transform.position;
			Invoke("StartFlying", Random.Range(1.0f, 20.0f));
	}

	void StartFlying () {
		iTweenEvent.GetEvent(gameObject, "Flying").Play();
		transform.localScale = Vector3.one;
		iTweenEvent.GetEvent(gameObject, "Scale").Play();
	}
	void OnComplete() {
		Invoke("StartFlying", Random.Range(1.0f, 20.0f));
		transform.position = pos;
		transform.localScale = Vector3.one;
	}
}
