/*
 * Registers hidden-object mini-game operations with the strategy base class: one action that
 * passes the inventory item on from the hidden-object window, and two checks on the objects left
 * on the desk. The create methods bind each name to a delegate and add it to ASs or CSs. When
 * called, the delegates read the MiniGame's HiddenObjectGame component.
 */
using System;
using UnityEngine;

internal class StrategyHOGameType : StrategyType  
{
	public StrategyHOGameType(string Name)
		: base(Name)
	{}
	
	protected override void createActiveOperations ()
	{
		ActionShower action;
		
		action = ActionShower.CreateActionShower("RemoveInventoryFromHOWindow", 
			new LaunchOperation(RemoveInventoryFromHOWindow));
		ASs.Add(action);
	}
	
	protected override void createCheckOperations ()
	{
		ConditionShower cODPs = ConditionShower.CreateConditionShower("NumberOfObjects", new CheckOperation(ObjectsCount));
		cODPs.AddValues("Number", "0");
		CSs.Add(cODPs);
		
		cODPs = ConditionShower.CreateConditionShower("GetTargetObject", new CheckOperation(GetTargetObject));
		cODPs.AddValues("TargetName", string.Empty);
		CSs.Add(cODPs);
	}
	
	public bool RemoveInventoryFromHOWindow(MiniGame mg, string[] Parameters)
	{
		return RemoveInventoryFromHOWindow(mg.gameObject);
	}
	
	/// <summary>
	/// Climbs to the root of wnd's hierarchy and processes the first InventoryToPanelObject under
	/// it. The isProcess test and disabling the component keep it from being processed twice. False
	/// means none was found or it was already running.
	/// </summary>
	public static bool RemoveInventoryFromHOWindow(GameObject wnd)
	{
		GameObject hoWindow = wnd.transform.root.gameObject;
		if(hoWindow)
		{
			InventoryToPanelObject indicator = hoWindow.transform.GetComponentInChildren<InventoryToPanelObject>();
			if(indicator != null && indicator.isProcess == false)
			{
				indicator.Process();
				indicator.enabled = false;
				return true;
			}
		}
		return false;
	}
	
	void runGoBack()
	{
		MiniGame mg = GameObject.Find("PassControlToBack").GetComponent<MiniGame> ();
		
		foreach(Action act in mg.Actions)
		{
			if(act.helper.strategyOperation == "GoByWay")
			{
				GlobalsBridge.Instance.LevelsManager.GoByWay(act.helper.paramValues[0]);
				break;
			}
		}
	}
	
	public bool ObjectsCount(MiniGame mg, string[] Parameters,
		string[] Values, SIGN_COMPARE Sign)
	{
		HiddenObjectGame hog = mg.GetComponent<HiddenObjectGame>();
		
		// Sign is ignored here: the check passes only when the desk count equals the value, so the
		// default "0" means no objects remain on the desk.
		return hog.GetCurrentObjectsCountFromDesk() == Values[0].TryGetInt();
	}
	
	public bool GetTargetObject(MiniGame mg, string[] Parameters,
		string[] Values, SIGN_COMPARE Sign)
	{
		HiddenObjectGame hog = mg.GetComponent<HiddenObjectGame>();
		
		// Passing needs both a matching target name and an empty desk, and each true result also
		// plays the hoCompleted sound.
		if(OperationComparator.CompareFromCondition(hog.GetTargetObjectName(), Values[0],Sign) &&
			hog.GetCurrentObjectsCountFromDesk() == 0)
		{
			GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Sounds", "hoCompleted");
			return true;
		}
		else
		{
			return false;
		}
	}
}
