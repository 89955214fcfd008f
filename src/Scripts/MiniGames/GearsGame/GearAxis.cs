/*
 * Holds an axis's linked gear and two flags, with no behaviour of its own.
 */
using UnityEngine;

public class GearAxis : MonoBehaviour {
	public GearObject RelativeGear;
	
	public bool IsClosed;
	public bool AutoAlign = true;
	
	void Start() {

	}
}
