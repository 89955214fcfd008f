/*
 * Keeps a static instance and forwards level-way requests to the levels manager. OnCompleteTarget
 * raises OnParalaxFinish, and the update callbacks copy a value into the attached camera's field
 * of view or orthographic size.
 */
using UnityEngine;

public class Paralax : MonoBehaviour
{
	public static Paralax Instance = null; 
    public delegate void OnParalaxFinishDelegate ();
    public event OnParalaxFinishDelegate OnParalaxFinish;

	public string WayName = string.Empty;
	
    void Awake()
    {
        Instance = this;
    }

    public void GoByWay(string goByWay)
    {
        GlobalsBridge.Instance.LevelsManager.GoByWay(goByWay);
    }

    void OnCompleteTarget()
    {
        if (OnParalaxFinish != null)
            OnParalaxFinish();
    }

    void OnCameraFOVUpdate(float value)
    {
        camera.fieldOfView = value;
    }    

    void OnCameraOrtoSizeUpdate(float value)
    {
       camera.orthographicSize = value;
    }
	
}
