/*
 * An interactive scene object whose hint shows the object together with objects from its completed
 * references.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InteractiveObjectState : TriggeredState
{
	public InteractiveObjectState()	: base("NewInteractiveObjectState")
	{	
		typeName = "InteractiveObjectState";	
	}
	
	/// <summary>
	/// A window object takes precedence. Otherwise the result is null when the location isn't
	/// current or the object isn't found. Else it gathers distinct non-null objects from completed
	/// references, resolved from the root, and appends the object last.
	/// </summary>
	public override GameObject[] GetObjectForCurrentState()
	{
		List<GameObject>	result	= new List<GameObject>();

		if(InsideWindow)
		{
			GameObject[] objects = GetObjectsFromWindow();
			if(objects != null)
				return	objects;
		}

		GameObject	obj	= null;
		if(IsNodeInCurrentLocation())
		{
			obj = GameObject.Find(this.SceneObjectPath);
			if(obj == null)
				return	null;
		}
		else
		{
			return	null;
		}

		GameObject[] ugo = null;
		StateNode root = GetRoot();
		for(int i = 0; i < References.Count; i++)
		{
			StateNode refState = root.FindNode(References[i]);
			if(refState != null)
			{
				if(refState.IsCompleted())
				{
					ugo = refState.GetObjectForCurrentState();
					if(ugo != null)
					{
						for(int j = 0; j < ugo.Length; j++)
						{
							if(ugo[j] != null)
							{
								if(!result.Contains(ugo[j]))
									result.Add(ugo[j]);
							}
						}
					}
				}
			}
		}

		if(!result.Contains(obj))
			result.Add(obj);
		return	result.ToArray();
	}
}
