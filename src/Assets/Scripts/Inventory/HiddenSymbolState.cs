/*
 * An inventory item state that is accessible once it is completed, or while the inventory holds a
 * "Monocle" item. It chooses its scene objects by the "AllHiddenSymbolsAquired" trigger, by its
 * own completion and by whether Prism mode is active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HiddenSymbolState : InventoryItemState
{
    public HiddenSymbolState() : base("NewHiddenSymbol")
	{
	}
	
	public override bool IsAccessible()
	{
		if(IsCompleted())
			return true;
		return InventoryPanel.Instance.GetInventoryInfo("Monocle") != null;
	}
	
	public override GameObject[] GetObjectForCurrentState()
	{
		// Until that trigger is true, the results are as follows. A completed item shows its
		// normal objects. Prism mode shows those objects with null entries removed. Otherwise, if
		// the node is in the current location, only the Monocle substrate object is shown. In any
		// other case the result is an empty array.
		if(GlobalsBridge.Instance.TriggerManager.GetTriggerState("AllHiddenSymbolsAquired") != TriggerManager.TriggerState.TrueState)
		{
			List<GameObject> newRes = new List<GameObject>();
			GameObject[] res = base.GetObjectForCurrentState();
			if(IsCompleted())
				return res;
			else if(Prism.PrismActive)
			{
				if(res != null)
				{
					for(int i = 0; i < res.Length; i ++)
					{
						if(res[i] != null)
							newRes.Add(res[i]);
					}
				}
			}
			else if(IsNodeInCurrentLocation())
				newRes.Add(InventoryPanel.Instance.Slider.GetSubstrateItem("Monocle").gameObject);
			return newRes.ToArray();
		}
		
		return base.GetObjectForCurrentState();
	}
	
	public override void Deserialized ()
	{
		base.Deserialized ();
		// The Monocle path is inserted at the front only when it is absent, so deserialising more
		// than once never adds a duplicate.
		if(!References.Contains("Game/Inventory/Monocle"))
			References.Insert(0, "Game/Inventory/Monocle");
	}
}
