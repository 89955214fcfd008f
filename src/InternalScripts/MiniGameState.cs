/*
 * A triggered state with only its own default name and type name.
 */
using UnityEngine;

public class MiniGameState : TriggeredState
{
	public MiniGameState() : base("NewMiniGameState")
	{
		typeName = "MiniGameState";
	}
}
