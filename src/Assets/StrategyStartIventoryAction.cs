/*
 * Exposes inventory-panel operations to the strategy system: five actions that activate, use,
 * deactivate or hide the panel's current object, and three checks on which object is active and
 * its count. Every operation goes through the InventoryPanel.Instance singleton and returns false
 * when it is null, so a script run without the panel gets a failed result rather than an
 * exception. The MiniGame argument is not read by any of them.
 */
using UnityEngine;


public class StrategyVampiresInventoryType : StrategyType 
{
	public StrategyVampiresInventoryType(string Name)
		: base(Name)
	{}
	
	protected override void createActiveOperations ()
	{
		ActionShower action = null;
		
		action = ActionShower.CreateActionShower("ActivateObject", new LaunchOperation(ActivateObject));
		action.AddParam("ObjectName", string.Empty);
		ASs.Add(action);

		action = ActionShower.CreateActionShower("UseActiveObject", new LaunchOperation(UseActiveObject));
		ASs.Add(action);

		action = ActionShower.CreateActionShower("DisactivateObject", new LaunchOperation(DisactivateObject));
		ASs.Add(action);
		
		action = ActionShower.CreateActionShower("UseActiveObjectCount", new LaunchOperation(UseActiveObjectCount));
		action.AddParam("Count", "1");
		ASs.Add(action);

		action = ActionShower.CreateActionShower("HideActiveObject", new LaunchOperation(HideActiveObject));
		ASs.Add(action);
	}
	
	protected override void createCheckOperations ()
	{
		ConditionShower cODPs = null;

		cODPs = ConditionShower.CreateConditionShower("GetActiveObject", new CheckOperation(GetActiveObject));
		cODPs.AddValues("ObjectName", string.Empty);
		CSs.Add(cODPs);

		cODPs = ConditionShower.CreateConditionShower("GetActiveObjectCount", new CheckOperation(GetActiveObjectCount));
		cODPs.AddValues("ObjectCount", string.Empty);
		CSs.Add(cODPs);

		cODPs = ConditionShower.CreateConditionShower("GetNoneActiveObject", new CheckOperation(GetNoneActiveObject));
		CSs.Add(cODPs);
	}

	public bool ActivateObject(MiniGame mg, string[] Parameters)
	{
		if(InventoryPanel.Instance != null)
		{
			// Succeeds only when the panel returns an object for the name in Parameters[0].
			return InventoryPanel.Instance.ActivateAllObjectFromPanel(Parameters[0]) != null;
		}
		
		return false;
	}

	public bool UseActiveObject(MiniGame mg, string[] Parameters)
	{
		if(InventoryPanel.Instance != null)
		{
			InventoryPanel.Instance.UseCurrentObject();
			return true;
		}
		
		return false;
	}
	
	public bool UseActiveObjectCount(MiniGame mg, string[] Parameters)
	{
		if(InventoryPanel.Instance != null)
		{
			// The count comes from the action's Count parameter, default "1"; int.Parse throws on
			// an empty or non-numeric value.
			InventoryPanel.Instance.UseCurrentObject(int.Parse(Parameters[0]));
			return true;
		}
		
		return false;
	}

	public bool DisactivateObject(MiniGame mg, string[] Parameters)
	{
		if(InventoryPanel.Instance != null)
		{
			InventoryPanel.Instance.DisActivateCurrentObject();
			return true;
		}
		
		return false;
	}

	public bool HideActiveObject(MiniGame mg, string[] Parameters)
	{
		if(InventoryPanel.Instance != null)
		{
			InventoryPanel.Instance.HideCurrentObject();
			return true;
		}
		
		return false;
	}

	public bool GetActiveObject(MiniGame mg, string[] Parameters,
		string[] Values, SIGN_COMPARE Sign)
	{
		if(InventoryPanel.Instance != null && InventoryPanel.Instance.ActiveObject != null)
		{
			return OperationComparator.CompareFromCondition
			(InventoryPanel.Instance.ActiveObject.name, Values[0], Sign);
		}
		else if(InventoryPanel.Instance != null && InventoryPanel.Instance.ActiveObject == null)
		{
			// With nothing active, an empty expected name or a NOTEQUAL test counts as a match;
			// for example NOTEQUAL "Key" passes because no object is named Key.
			if(string.IsNullOrEmpty(Values[0]) || Sign == SIGN_COMPARE.NOTEQUAL)
				return true;
		}
		
		return false;
	}

	public bool GetActiveObjectCount(MiniGame mg, string[] Parameters,
		string[] Values, SIGN_COMPARE Sign)
	{
		
		if(InventoryPanel.Instance != null && InventoryPanel.Instance.ActiveObject != null)
		{
			// An empty value is compared as 0 but then passes only under NOTEQUAL. So with an
			// object active, an empty EQUAL test is always false, while an empty NOTEQUAL test
			// passes when count is not 0. Example: count 3, value "3", EQUAL gives true.
			return OperationComparator.CompareFromCondition
				(InventoryPanel.Instance.ActiveObject.count, string.IsNullOrEmpty(Values[0]) ? 0 : int.Parse(Values[0]), Sign)
				&& (!string.IsNullOrEmpty(Values[0]) || Sign == SIGN_COMPARE.NOTEQUAL);
		}
		else if(InventoryPanel.Instance != null && InventoryPanel.Instance.ActiveObject == null)
		{
			if(string.IsNullOrEmpty(Values[0]) || Sign == SIGN_COMPARE.NOTEQUAL)
				return true;
		}
		
		return false;
	}

	public bool GetNoneActiveObject(MiniGame mg, string[] Parameters,
		string[] Values, SIGN_COMPARE Sign)
	{
		// Ignores Values and Sign; true only when the panel exists and has no active object.
		if(InventoryPanel.Instance != null && InventoryPanel.Instance.ActiveObject == null)
		{
			return true;
		}
		
		return false;
	}
}
