/*
 * At start, puts the parent rigidbody's center of mass at this object's local position.
 */
using UnityEngine;

public class CenterOfMassModifer : MonoBehaviour
{
	void Start()
	{
		transform.parent.rigidbody.centerOfMass = transform.localPosition;
	}
}
