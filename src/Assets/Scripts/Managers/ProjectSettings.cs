using UnityEngine;

/// <summary>
/// The project's settings that Unity keeps beside the scripts and applies when the player starts: the user layers the
/// code asks for by name (TagManager) and the layer collision matrix (DynamicsManager).
/// </summary>
public static class ProjectSettings
{
	/// The gear engine's gears and rack (GearEngineHandler.CheckGearsAlign looks for gears on it).
	public const int MGPhysics2Layer = 9;

	public static void Apply()
	{
		LayerMask.SetLayerName(MGPhysics2Layer, "MGPhysics2");
		// the gears lie over their axes and the scene's background on the Default layer: they do not collide with them
		Physics.IgnoreLayerCollision(MGPhysics2Layer, 0);
	}
}
