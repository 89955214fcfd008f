/*
 * Drives camera moves between scene points. Each action names a way on the Paralax singleton,
 * calls StartMove to shut down the current scene's interaction, then animates the Paralax object.
 * RunParalaxFromCamera plays the object's iTweenEvent. The two zoom actions tween rotation or
 * position, together with field of view or orthographic size, over Time seconds. ZoomOut hands off
 * to CameraZoomer, and no checks are registered.
 */
using UnityEngine;

internal class StrategyVampiresParalaxType : StrategyType 
{
	public StrategyVampiresParalaxType(string Name)
		: base(Name)
	{}
	
	protected override void createActiveOperations ()
	{
		ActionShower action;
		
		action = ActionShower.CreateActionShower("RunParalaxFromCamera", new LaunchOperation(RunParalaxFromCamera));
		action.AddParam("WayName", "None");
		ASs.Add(action);
		
		// Parameter order matters: RunPerspectiveCameraZoom reads WayName, CameraFOV, CameraRotX,
		// CameraRotY and Time as Parameters[0] to [4], so new parameters belong after these.
		action = ActionShower.CreateActionShower("RunPerspectiveCameraZoom", new LaunchOperation(RunPerspectiveCameraZoom));
		action.AddParam("WayName", "None");
		action.AddParam("CameraFOV", "30");
		action.AddParam("CameraRotX", "0");
		action.AddParam("CameraRotY", "0");
		action.AddParam("Time", "3");
		ASs.Add(action);
		
		action = ActionShower.CreateActionShower("RunOrthographicCameraZoom", new LaunchOperation(RunOrtoCameraZoom));
		action.AddParam("WayName", "None");
		action.AddParam("CameraSize", "66");
		action.AddParam("CameraPosX", "0");
		action.AddParam("CameraPosY", "0");
		action.AddParam("Time", "3");
		ASs.Add(action);
		
		action = ActionShower.CreateActionShower("ZoomOut", new LaunchOperation(ZoomOut));
		ASs.Add(action);
	}
	
	protected override void createCheckOperations ()
	{}
	
	/// <summary>
	/// Prepares the scene for leaving along the named way. It stops the pass-type hint, lets every
	/// ObjectPassTypeBlocker react to the level ending, and switches off scene colliders so nothing
	/// can be clicked during the move.
	/// </summary>
	public static void StartMove(string GoByWay)
	{
        if (PassTipInventoryInterface.Instance != null)
        {
            PassTipInventoryInterface.Instance.StopHintOfPassType();
        }

		ObjectPassTypeBlocker[] oPass = (ObjectPassTypeBlocker[])GameObject.FindObjectsOfType(typeof(ObjectPassTypeBlocker));
		for(int i=0; i<oPass.Length; i++)
			oPass[i].OnLevelStartEnding();
		
		Collider[] cs = (Collider[])GameObject.FindObjectsOfType(typeof(Collider));
		for(int i=0; i<cs.Length; i++)
		{
			// Colliders under a root carrying a Window component stay on, and so do those with z
			// below -10. For example, a collider at z -5 is disabled while one at z -20 is kept.
			if((cs[i].gameObject.transform.root != null && cs[i].gameObject.transform.root.GetComponent<Window>() == null) ||
				cs[i].gameObject.transform.root == null)
			{
				if(cs[i].gameObject.transform.position.z >= -10)
					cs[i].enabled = false;
			}
		}
		
		GlobalsBridge.Instance.InteractiveParticlesManager.StopSceneSystem(true);
		
		// The zoomer is optional; when present it is disabled for the move.
		if(CameraZoomer.instance != null)
			CameraZoomer.instance.IsEnabled = false;
		
		Paralax.Instance.GoByWay(GoByWay);
	}
	
	public bool RunParalaxFromCamera(MiniGame mg, string[] Parameters)
	{
		return RunParalaxFromCamera(Parameters[0]);
	}
	
	public static bool RunParalaxFromCamera(string wayName)
	{
		Paralax.Instance.WayName = wayName;
		StartMove(Paralax.Instance.WayName);
		
		GameObject go = Paralax.Instance.gameObject;
		go.GetComponent<iTweenEvent>().Play();
		
		return true;
	}
	
	public bool RunPerspectiveCameraZoom(MiniGame mg, string[] Parameters)
	{
		string goByWayName = Parameters[0];
		
		Paralax.Instance.WayName = goByWayName;
		StartMove(Paralax.Instance.WayName);
		
		GameObject go = Paralax.Instance.gameObject;
		// float.Parse throws on a non-numeric parameter. With the default Time of 3, the rotation
		// and field-of-view tweens both run for three seconds with the same easing, so they finish
		// together.
		float camFOV = float.Parse(Parameters[1]);
		float rotX = float.Parse(Parameters[2]);
		float rotY = float.Parse(Parameters[3]);
		float time = float.Parse(Parameters[4]);
		
		iTween.RotateTo(go,iTween.Hash("x",rotX,"y",rotY,"time",time,
		                               "easetype", iTween.EaseType.easeInOutCubic));
		// ValueTo starts from the camera's current field of view. It sends OnCameraFOVUpdate each
		// frame and OnCompleteTarget at the end to the Paralax object.
		iTween.ValueTo(go,iTween.Hash("from", go.camera.fieldOfView, "to", camFOV, "time", time,
		                               "easetype", iTween.EaseType.easeInOutCubic,
		                               "onupdate", "OnCameraFOVUpdate",
		                               "oncomplete", "OnCompleteTarget"));
		return true;
	}
	
	public bool RunOrtoCameraZoom(MiniGame mg, string[] Parameters)
	{
		string goByWayName = Parameters[0];
		
		Paralax.Instance.WayName = goByWayName;
		StartMove(Paralax.Instance.WayName);
		
		GameObject go = Paralax.Instance.gameObject;
		float camSize = float.Parse(Parameters[1]);
		float camPosX = float.Parse(Parameters[2]);
		float camPosY = float.Parse(Parameters[3]);
		float time = float.Parse(Parameters[4]);
		
		iTween.MoveTo(go,iTween.Hash("x",camPosX,"y",camPosY,"time",time,
		                             "easetype", iTween.EaseType.easeInOutCubic));
		// Same pattern for orthographic cameras: the position tween moves x and y only, and the
		// size tween reports through OnCameraOrtoSizeUpdate.
		iTween.ValueTo(go,iTween.Hash("from", go.camera.orthographicSize, "to", camSize, "time", time,
		                              "easetype", iTween.EaseType.easeInOutCubic,
		                              "onupdate", "OnCameraOrtoSizeUpdate",
		                              "oncomplete", "OnCompleteTarget"));
		return true;
	}
	
	public bool ZoomOut(MiniGame mg, string[] Parameters)
	{
		if(CameraZoomer.instance != null)
		{
			CameraZoomer.instance.ZoomOut();
			return true;
		}
		
		return false;
	}
}
