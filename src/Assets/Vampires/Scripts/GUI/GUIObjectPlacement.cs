/*
 * At Start, parents the object to the first scene camera and sets its local z to half that
 * camera's far clip distance.
 */
using UnityEngine;


public class GUIObjectPlacement : MonoBehaviour
{
	void Start()
	{
		transform.parent = GlobalsBridge.Instance.WindowsManager.sceneCameras[0].transform;
		transform.localPosition = new Vector3 (transform.localPosition.x, transform.localPosition.y , GlobalsBridge.Instance.WindowsManager.sceneCameras[0].farClipPlane / 2f);
	}
}
