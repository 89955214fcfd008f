/*
 * An inventory item state whose hint points at the item's panel entry once its trigger is set.
 */
using System;
using UnityEngine;
using Serialization;

public class InventoryItemState : TriggeredState
{
	[SerializeThis]
	protected String itemName			= String.Empty;

	public InventoryItemState() : base("NewInventoryItem")
	{
		typeName = "InventoryItemState";
	}

	public InventoryItemState(String nodeName) : base(nodeName)
	{
		typeName = "InventoryItemState";
	}

	[DoNotSerialize]
	public String ItemName	{		get	{	return	itemName;	}	set	{	itemName = value;	}	}


	/// <summary>
	/// Once completed, returns the slider's substrate item named ItemName, or one null entry if it
	/// is absent. Before that it uses the scene object lookup from ObjectState.
	/// </summary>
	public override GameObject[] GetObjectForCurrentState()
	{
		if(IsCompleted())
		{
			InventoryFromPanelObject item = InventoryPanel.Instance.Slider.GetSubstrateItem(ItemName);
			if(item != null)
				return	new GameObject[1]{ item.gameObject };
			else
				return	new GameObject[1]{ null };
		}

		return	base.GetObjectForCurrentState();
	}

}
