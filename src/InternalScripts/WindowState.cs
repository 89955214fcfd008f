/*
 * A node for a window in the scene. While the window is hidden, the hint points at the object that
 * opens it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Serialization;

public class WindowState : StateNode
{
	[SerializeThis]
	protected String				windowSourceObjectName		= String.Empty;

	public WindowState() : base("NewWindowState")
	{
		typeName = "WindowState";
	}
	[DoNotSerialize]
	public String WindowSourceObjectName	
	{
		get
		{
			return	windowSourceObjectName;
		}

		// Strips one leading slash, so /Chest is stored as Chest.
		set
		{
			if(value.StartsWith("/"))
				windowSourceObjectName = value.Remove(0, 1);
			else
				windowSourceObjectName = value;
		}
	}
	
	public override bool IsCompleted()
	{
		return	true;
	}
	
	/// <summary>
	/// Finds the window by this node's Name. It returns null when the object or its Window is
	/// missing or the window is visible, which makes ObjectState fall back to its own lookup.
	/// </summary>
	public override GameObject[] GetObjectForCurrentState()
	{
		GameObject windowObj = GameObject.Find(this.Name);
		if(windowObj != null)
		{
			Window window = Extensions.Window(windowObj);
			if(window != null && !window.visible)
			{
				return	new GameObject[1]{GameObject.Find(WindowSourceObjectName)};
			}
		}
		return	null;
	}
}
