/*
 * Centers MoveObject horizontally between LeftObject's right edge and the right edge of the camera
 * view, then removes this component.
 */
using UnityEngine;

public class MainMenuButtonsControllerMoverFromResolution : MonoBehaviour {
	public GameObject MoveObject;
	public GameObject LeftObject;
	public Camera MyCamera;

	// Use this for initialization
	void Start () {
		if(MoveObject != null && MyCamera != null)
		{
			// The half-width of the camera view, which is its right edge when the camera sits at x
			// = 0. For example, size 5 and aspect 1.6 give 8, and a right edge at 2 gives a center
			// x of 5.
			Vector2 CO = new Vector2(MyCamera.orthographicSize * MyCamera.aspect, MyCamera.orthographicSize);
			Vector2 newCenter = (CO + new Vector2(LeftObject.gameObject.renderer.bounds.max.x, 0.0f))*0.5f;
			MoveObject.transform.position = new Vector3(newCenter.x, MoveObject.transform.position.y, MoveObject.transform.position.z);
		}

		Destroy(this);
	}
}
