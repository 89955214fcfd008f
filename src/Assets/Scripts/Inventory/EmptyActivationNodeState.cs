/*
 * A hidden-object state whose constructor fixes both its base-constructor string and typeName.
 */
using UnityEngine;

public class EmptyActivationNodeState : HiddenObjectState
{
	public EmptyActivationNodeState():base("NewEmptyNode")
	{
		// Assigned after the base constructor has run.
		typeName = "EmptyActivationNodeState";
	}
}
