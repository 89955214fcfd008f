/*
 * A triggered state that is accessible when it has no activation trigger, or when the trigger
 * manager reports that trigger as currently true.
 */
using UnityEngine;

public class HiddenObjectState : TriggeredState
{
	[SerializeThis]
	protected string activationTrigger = string.Empty;
	
	public HiddenObjectState() : base("NewHiddenObjectState")
	{
		typeName = "HiddenObjectState";
	}
	
	public HiddenObjectState(string objectName) : base(objectName)
	{
		typeName = "HiddenObjectState";
	}
	
	[DoNotSerialize]
	public string ActivationTrigger
	{
		get {return activationTrigger;}
		set {activationTrigger = value;}
	}
			
	public override bool IsAccessible()
	{
		// An empty trigger name means the object is always accessible; any trigger state other
		// than TrueState makes it inaccessible.
		if(ActivationTrigger == string.Empty || GlobalsBridge.Instance.TriggerManager.GetTriggerState(ActivationTrigger) == TriggerManager.TriggerState.TrueState)
			return true;
		return false;
	}
}
