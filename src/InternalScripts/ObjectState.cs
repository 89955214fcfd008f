/*
 * A hint node bound to a scene object by path. It can instead take its objects from a window node
 * named by WindowPath.
 */
using System;
using UnityEngine;
using Serialization;

public class ObjectState : StateNode
{
	[SerializeThis]
	protected bool				insideWindow		= false;
	[SerializeThis]
	protected String			sceneObjectPath		= String.Empty;
	[SerializeThis]
	protected String			windowPath			= String.Empty;

	public	ObjectState()	{	}
	public	ObjectState(String objectName)	: base(objectName)	{	}

	/// <summary>
	/// Both getter and setter add a missing leading slash, so Level/Door becomes /Level/Door, which
	/// GameObject.Find treats as a path from the scene root. The getter also rewrites the stored
	/// field.
	/// </summary>
	[DoNotSerialize]
	public String SceneObjectPath	
	{
		get
		{
			if(!String.IsNullOrEmpty(sceneObjectPath) && !sceneObjectPath.StartsWith ("/"))
				sceneObjectPath = "/" + sceneObjectPath;

			return	sceneObjectPath;
		}

		set
		{
			if(String.IsNullOrEmpty(value) || value.StartsWith("/"))
				sceneObjectPath = value;
			else
				sceneObjectPath = "/" + value;
		}
	}

	[DoNotSerialize]
	public bool InsideWindow	{		get	{	return	insideWindow;	}	set	{	insideWindow = value;	}	}
	[DoNotSerialize]
	public String WindowPath	{		get	{	return	windowPath;		}	set	{	windowPath = value;		}	}

	/// <summary>
	/// Resolves WindowPath from the tree root and returns that node's objects. It returns null when
	/// the path or the objects are missing, so callers fall back to the scene lookup.
	/// </summary>
	protected GameObject[] GetObjectsFromWindow()
	{
		StateNode root = GetRoot();
		if(root != null)
		{
			StateNode windowState = root.FindNode(WindowPath);
			if(windowState != null)
			{
				GameObject[] objects = windowState.GetObjectForCurrentState();
				if(objects != null)
					return	objects;
			}
		}
		return	null;
	}

	/// <summary>
	/// Outside the current location, the result is a single null entry.
	/// </summary>
	public override GameObject[] GetObjectForCurrentState()
	{
		if(InsideWindow)
		{
			GameObject[] objects = GetObjectsFromWindow();
			if(objects != null)
				return	objects;
		}

		if(IsNodeInCurrentLocation())
		{
			GameObject obj = GameObject.Find(this.SceneObjectPath);
			return	new GameObject[1]{obj};
		}
		return	new GameObject[1]{null};
	}
}
