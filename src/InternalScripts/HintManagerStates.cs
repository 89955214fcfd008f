/*
 * Defines the hint tree node and the location root that is read from and written to JSON. Each
 * StateNode holds a name, child nodes, reference paths to other nodes and a flag saying whether
 * all references are needed. Parent links are not serialized, and Deserialized rebuilds them after
 * LocationDescription.Load. Paths are slash-joined names from the root, which FindNode, GetParent
 * and FindChild resolve. The base IsAccessible and IsCompleted return true, so subclasses decide
 * where ProcessNode stops.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml.Serialization;
using Serialization;

#region HintStates
public class StateNode : HintManager.EditorItem, IDeserialized
{
	public enum	NodeReadyStatus
	{
		Ready,
		NeedDependencie,
		NotAccessible
	}

	/// <summary>
	/// Not serialized; set through Parent or rebuilt by Deserialized.
	/// </summary>
	protected StateNode				parent;
	[SerializeThis]
	protected bool					allReferencesRequired			= false;
	[SerializeThis]
	protected String				name							= String.Empty;
	[SerializeThis]
	protected List<StateNode>		childs							= new List<StateNode>();
	protected String				typeName						= String.Empty;
	/// <summary>
	/// Full paths of other nodes, resolved from the root with FindNode.
	/// </summary>
	[SerializeThis]
	protected List<String>			references						= new List<String>();

	public bool AllReferencesRequired	{		get		{			return	allReferencesRequired;		}		set		{			allReferencesRequired = value;		}	}
	
	public StateNode()	{	}
	public StateNode(String nodeName)		{			name = nodeName;		}
	
	[DoNotSerialize]
	public String				TypeName		{		get		{			return	typeName;		}	}

	/// <summary>
	/// Reparenting removes the node from the old parent's list and appends it to the new one.
	/// </summary>
	[DoNotSerialize]
	public StateNode			Parent			{		get		{			return	parent;			}		set		{			if(parent != null) parent.Childs.Remove(this); parent = value; parent.Childs.Add(this);			}	}
	[DoNotSerialize]
	public String				Name			{		get		{			return	name;				}		set		{			name = value;		}	}
	[DoNotSerialize]
	public List<StateNode>		Childs			{		get		{			return	childs;				}	}
	[DoNotSerialize]
	public List<String>			References		{		get		{			return	references;			}	}


	/// <summary>
	/// Joins names from the topmost ancestor down, so root R, location Forest and node Door give
	/// R/Forest/Door.
	/// </summary>
	public String	GetFullPath()
	{
		String path = this.name;
		StateNode temp = this.parent;
		while(temp != null)
		{
			path = temp.Name + "/" + path;
			temp = temp.parent;
		}
		return	path;
	}

	public StateNode GetRoot()
	{
		StateNode	curNode		= this.parent;
		while(curNode.parent != null)
		{
			curNode = curNode.parent; 
		}
		return	curNode;
	}

	/// <summary>
	/// Keeps the first stage path segments and resolves them from the root: for R/Forest/Door/Lock,
	/// stage 2 gives R/Forest and stage 3 gives R/Forest/Door. A stage past the path length yields
	/// the node itself.
	/// </summary>
	public StateNode GetParent(int stage)
	{
		String	fullPath		= GetFullPath();

		String[] parts			= fullPath.Split('/');
		
		String		partPath	= String.Empty;
		for(int i = 0; i < stage; i++)
		{
			if(i >= parts.Length)
				continue;

			partPath += parts[i] + '/'; 
		}
		if(partPath.Length > 0 && partPath.EndsWith("/"))
		{
			partPath			= partPath.Remove(partPath.Length-1);
		}

		return		GetRoot().FindNode(partPath);
	}

	/// <summary>
	/// The path must start with this node's full path. The remainder after the separator is
	/// followed one child name at a time. A path equal to this node's own returns this, and a
	/// failed lookup logs in play mode and returns null.
	/// </summary>
	public StateNode FindNode(String path)
	{		
		String fullPath = GetFullPath();
		if(path.StartsWith(fullPath))
		{
			if(fullPath.Length < path.Length)
			{
				String relativPath = path.Remove(0, fullPath.Length+1);
				String[] childPath = relativPath.Split('/');
				
				StateNode	curNode = null;
				if(childPath.Length > 0)
				{
					curNode = FindChild(childPath[0]);
					for(int i = 1; i < childPath.Length && curNode != null; i++)
					{
						curNode = curNode.FindChild(childPath[i]);
					}
				}

				if(curNode == null && Application.isPlaying)
				{
					Debug.Log("Cant find node " + path);
				}

				return	curNode;
			}
			else
			{
				return	this;
			}
		}
		if(Application.isPlaying)
		{
			Debug.Log("Cant find node " + path);
		}
		return	null;
	}

	/// <summary>
	/// Only direct children are checked, and the first exact name match wins.
	/// </summary>
	public StateNode FindChild(String childName)
	{
		for(int i = 0; i < childs.Count; i++)
		{
			if(childs[i].Name == childName)
			{
				return	childs[i];
			}
		}

		return	null;
	}

	public void Destroy()
	{
		if(Parent != null)
		{
			Parent.Childs.Remove(this);
		}
	}

	/// <summary>
	/// Stage 2 of the path is the location node, which is compared by name with the current level.
	/// </summary>
	public bool IsNodeInCurrentLocation()
	{
		String		loc			= GlobalsBridge.Instance.LevelsManager.CurLevel.GetName();
		StateNode	locNode		= GetParent(2); //down level
		return	loc == locNode.Name;
	}

	public virtual bool IsAccessible()
	{
		return	true;
	}

	public virtual bool IsCompleted()
	{
		return	true;
	}

	/// <summary>
	/// Returns the first accessible, uncompleted node in depth-first order. Completed nodes pass
	/// the search to their children, and inaccessible nodes prune their subtree.
	/// </summary>
	public virtual StateNode ProcessNode()
	{
		if(IsAccessible())
		{
			if(!IsCompleted())
			{
				return	this;
			}
			else
			{				
				StateNode	result	= null;
				for(int i = 0; i < Childs.Count; i++)
				{
					result = Childs[i].ProcessNode();
					if(result != null)
						return	result;
				}
			}
		}

		return	null;
	}

	/// <summary>
	/// A single null entry, which callers that look for non-null objects treat as nothing to show.
	/// </summary>
	public virtual GameObject[] GetObjectForCurrentState()
	{
		return	new GameObject[1]{null};
	}
	
	public virtual void Deserialized()
	{
		for(int i = 0; i < childs.Count; i++)
		{
			childs[i].parent = this;
			childs[i].Deserialized();
		}
	}
}

public class LocationDescription : StateNode
{
	/// <summary>
	/// Relative to the Resources folder; Save writes to Application.dataPath/Resources/path.
	/// </summary>
	[SerializeThis]
	protected String				path						= String.Empty;
	public LocationDescription()
	{	}

	public LocationDescription(String locationName, String filePath)  : base(locationName)
	{
		path	= filePath;
	}

	[DoNotSerialize]
	public String	Path	{		get		{			return	path; }	}

	/// <summary>
	/// Returns null when the JSON does not deserialize; otherwise Deserialized restores the parent
	/// links.
	/// </summary>
	public static LocationDescription	Load(TextAsset data)
	{
		MemoryStream source = new MemoryStream(data.bytes);
		LocationDescription obj = UnitySerializer.JSONDeserialize<LocationDescription>(source);
		source.Close();

		if(obj != null)
			obj.Deserialized ();

		return	obj;
	}

	/// <summary>
	/// FileMode.Create truncates an existing file, so the whole description is rewritten.
	/// </summary>
	public bool Save()
	{
		String saveFilePath = Application.dataPath + "/Resources/" + path;
		FileStream fileStream = File.Open(saveFilePath, FileMode.Create, FileAccess.Write);
		if(fileStream != null)
		{
			UnitySerializer.JSONSerialize(this, fileStream);
			fileStream.Close();

			return	true;
		}

		return	false;
	}
}
#endregion
