/*
 * Maps script operations onto the global TriggerManager. Four actions set a named trigger true or
 * false, either for a given level name or by trigger name alone, and two checks compare a
 * trigger's state with an enum value. Level and Trigger are parameters read as Parameters[0] and
 * [1]. State is a value tagged with Shower.ENUM_NAME, and the marker is stripped before
 * comparison.
 */
using System;
using UnityEngine;

internal class StrategyTriggerSystemType : StrategyType 
{
	public StrategyTriggerSystemType(string Name)
		: base(Name)
	{}
	
	protected override void createActiveOperations ()
	{
		ActionShower action = null;
		
		action = ActionShower.CreateActionShower("SetTriggerLevelTrue", new LaunchOperation(SetTriggerLevelTrue));
		// Level comes first and Trigger second; the methods below read them in this order.
		action.AddParam("Level", string.Empty);
		action.AddParam("Trigger", string.Empty);
		ASs.Add(action);
		
		action = ActionShower.CreateActionShower("SetTriggerLevelFalse", new LaunchOperation(SetTriggerLevelFalse));
		action.AddParam("Level", string.Empty);
		action.AddParam("Trigger", string.Empty);
		ASs.Add(action);

		action = ActionShower.CreateActionShower("SetTriggerTrue", new LaunchOperation(SetTriggerTrue));
		action.AddParam("Trigger", string.Empty);
		ASs.Add(action);
		
		action = ActionShower.CreateActionShower("SetTriggerlFalse", new LaunchOperation(SetTriggerFalse));
		action.AddParam("Trigger", string.Empty);
		ASs.Add(action);
		
	}
	
	protected override void createCheckOperations ()
	{
		ConditionShower cODPs = null;
		
		cODPs = ConditionShower.CreateConditionShower("GetTriggerLevelState",
			new CheckOperation(GetLevelTriggerState));
		cODPs.AddParam("Level", string.Empty);
		cODPs.AddParam("Trigger", string.Empty);
		// The default State is the first TriggerState name; GetStrategyTypeEnumValues returns the
		// same list.
		cODPs.AddEnumValues("State", Enum.GetNames(typeof(TriggerManager.TriggerState))[0]);
		CSs.Add(cODPs);
		
		cODPs = ConditionShower.CreateConditionShower("GetTriggerState", new CheckOperation(GetTriggerState));
		CSs.Add(cODPs);
		cODPs.AddParam("Trigger", string.Empty);
		cODPs.AddEnumValues("State", Enum.GetNames(typeof(TriggerManager.TriggerState))[0]);
		
	}

	public bool SetTriggerLevelTrue(MiniGame mg, string[] Parameters)
	{
		// Always reports success; the action itself does not test that the level or trigger
		// exists.
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerTrue(Parameters[0],	
			Parameters[1]);
		return true;
	}

	public bool SetTriggerLevelFalse(MiniGame mg, string[] Parameters)
	{
		GlobalsBridge.Instance.TriggerManager.SetLevelTriggerFalse(Parameters[0],	
			Parameters[1]);
		return true;
	}

	public bool SetTriggerTrue(MiniGame mg, string[] Parameters)
	{
		GlobalsBridge.Instance.TriggerManager.SetTriggerTrue(Parameters[0]);
		return true;
	}

	public bool SetTriggerFalse(MiniGame mg, string[] Parameters)
	{
		GlobalsBridge.Instance.TriggerManager.SetTriggerFalse(Parameters[0]);
		return true;
	}

	public bool GetLevelTriggerState(MiniGame mg, string[] Parameters,
		string[] Values, SIGN_COMPARE Sign)
	{
		try{
			string tTriggerType = Values[0].Replace(Shower.ENUM_NAME, string.Empty);
			TriggerManager.TriggerState state = GlobalsBridge.Instance.TriggerManager.GetLevelTriggerState(Parameters[0],
				Parameters[1]);
			
			// The state is compared by its enum name, so the value must match a TriggerState name
			// once the marker is removed. Any exception, including one from TriggerManager, makes
			// the check false.
			return OperationComparator.CompareFromCondition(state.ToString(), tTriggerType, Sign);
		}
		catch
		{
			return false;
		}
	}

	public bool GetTriggerState(MiniGame mg, string[] Parameters,
		string[] Values, SIGN_COMPARE Sign)
	{
		try{
			string tTriggerType = Values[0].Replace(Shower.ENUM_NAME, string.Empty);
			// Same as GetLevelTriggerState, but looks the trigger up by name only.
			TriggerManager.TriggerState state = GlobalsBridge.Instance.TriggerManager.GetTriggerState(Parameters[0]);

			return OperationComparator.CompareFromCondition(state.ToString(), tTriggerType, Sign);
		}
		catch
		{
			return false;
		}
	}

	public override string[] GetStrategyTypeEnumValues()
	{
		return Enum.GetNames(typeof(TriggerManager.TriggerState));
	}
}
