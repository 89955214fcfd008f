/*
 * An object state that is completed when its named trigger reaches TrueState in the trigger
 * manager.
 */
using System;
using UnityEngine;
using Serialization;

public class TriggeredState : ObjectState
{
	[SerializeThis]
	protected String				trigger						= "TriggerName";

	public TriggeredState() {}

	public TriggeredState(String objectName)	: base(objectName)	{}

	public TriggeredState(String objectName, String triggerName)	: base(objectName)
	{
		trigger = triggerName;
	}

	[DoNotSerialize]
	public String Trigger	{		get		{	return	trigger;	}	set	{	trigger = value;	}	}

	/// <summary>
	/// An empty trigger name counts as completed, and any state other than TrueState counts as not
	/// completed.
	/// </summary>
	public override bool IsCompleted()
	{
		if(trigger != String.Empty)
		{
			if(GlobalsBridge.Instance.TriggerManager.GetTriggerState(trigger) == TriggerManager.TriggerState.TrueState)
			{
				return	true;
			}
			else
			{
				return	false;
			}
		}

		return	true;
	}
}
