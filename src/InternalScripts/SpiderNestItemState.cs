/*
 * An inventory item state for nests with a fixed trigger and item name. It also counts as complete
 * in one level, or once enough nests are held.
 */
using UnityEngine;

public class SpiderNestItemState : InventoryItemState
{
	public SpiderNestItemState() : base("NewSpiderNestItem")
	{
		Trigger		= "SpiderNests_Installed";
		ItemName	= "SpiderNest";
	}

	/// <summary>
	/// Used only when the trigger is unset. In the level named DarkForest1 it counts as complete.
	/// Elsewhere it compares the held count with the needed count, so 2 of 3 is still uncompleted.
	/// </summary>
	public override bool IsCompleted()
	{
		bool res = base.IsCompleted();
		if(!res)
		{
			if(GlobalsBridge.Instance.LevelsManager.CurLevel.GetName() == "DarkForest1")
			{
				return	true;
			}
			else
			{
				InventoryPanel.InternalInventoryInfo inventoryInfo = InventoryPanel.Instance.GetInventoryInfo("SpiderNest");
				if(inventoryInfo != null)
				{
					return inventoryInfo.count >= inventoryInfo.info.neededCount; 
				}
			}
		}
		return	res;
	}

	/// <summary>
	/// While uncompleted, it points at an uncollected item from LocationHint, or returns one null
	/// entry.
	/// </summary>
	public override GameObject[] GetObjectForCurrentState()
	{
		if(!IsCompleted())
		{
			GameObject itemObj = LocationHint.FindUncollectedItem();
			if(itemObj == null)
				return	new GameObject[1]{null};
			else
				return	new GameObject[1]{ itemObj };
		}
		
		return	base.GetObjectForCurrentState();
	}
}
