/*
 * A node that leads to another location, where the trigger decides access rather than completion.
 */
using System;
using UnityEngine;
using Serialization;

public class TransferState : TriggeredState
{
	[SerializeThis]
	protected String				locationName				= String.Empty;

	public TransferState() : base("NewTransfer")
	{
		Trigger = String.Empty;

		typeName = "TransferState";
	}

	[DoNotSerialize]
	public String LocationName	{		get		{	return	locationName;	}	set	{	locationName = value;		}	}


	/// <summary>
	/// Uses the trigger check from TriggeredState, so an empty trigger means accessible.
	/// </summary>
	public override bool IsAccessible()
	{
		return	base.IsCompleted();
	}
	
	/// <summary>
	/// Counted completed, so ProcessNode descends past it into its children.
	/// </summary>
	public override bool IsCompleted()
	{
		return	true;
	}
	
}
