using UnityEngine;

public class Rotate : MonoBehaviour
{


    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Quaternion.Euler takes degrees and Time.time counts seconds, so this turns one degree
        // per second about z.
        transform.localRotation = Quaternion.Euler(0, 0, Time.time);
	}
}
