/*
 * Hides this object and shows the real pin in its place.
 */
using UnityEngine;

public class Pin : MonoBehaviour {
	public GameObject realPin;
	
	private void SwapPins()
	{
		gameObject.SetActive(false);
		realPin.SetActive(true);
	}
}
