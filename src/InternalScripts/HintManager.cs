/*
 * Loads hint trees from JSON text assets, one LocationDescription per location under a shared
 * root, and picks what the hint should point at. FindObjectToShow first drops the remembered aim
 * once it is accessible and completed, then searches the current location, and if nothing turns up
 * it walks depth-first across locations linked by TransferState nodes. Needs that cross locations
 * are routed by listing transfer paths with FindWays. The chosen aim is mirrored into the current
 * player's save as a node path and location name, so Load can restore it. Init must run before any
 * search, since it fills the root.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml.Serialization;
using Serialization;

public class HintManager
{
	/// <summary>
	/// Load only returns true, so after the first Init, later calls return early without clearing
	/// or reloading the root.
	/// </summary>
	protected bool initialized = false;

	/// <summary>
	/// Parent of the loaded locations; Save casts each direct child to LocationDescription, and
	/// GetCurrentLocation matches the children by level name.
	/// </summary>
	protected GameState mainRoot = new GameState();
	public GameState MainRoot	{		get		{			return mainRoot;		}	}

	/// <summary>
	/// Folder under Resources that Load scans and CreateLocationDescription writes into.
	/// </summary>
	public static String storagePath = "Hint/Descriptions";
	/// <summary>
	/// Name of the location node that stands for the inventory: current-location searches skip it
	/// and routing does not target it.
	/// </summary>
	public static String specialInventoryLocation = "Inventory";

	protected InternalHintResult currentAim = new InternalHintResult(null, String.Empty);
	/// <summary>
	/// Setting the aim also writes its node path and location name into the current player's save,
	/// with an empty path when there is no node. UpdateHintToCurrentPlayer assigns the field
	/// directly, so restoring does not write back.
	/// </summary>
	protected InternalHintResult CurrentAim	{		get		{			return currentAim;		}		set		{			currentAim = value;			if(currentAim.hintedNode != null)				GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.hintCurrentAimPath = currentAim.hintedNode.GetFullPath();			else				GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.hintCurrentAimPath = string.Empty;						GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.hintCurrentAimLocation = currentAim.locationName;		}	}

	/// <summary>
	/// Base of StateNode: id and nodeList are marked DoNotSerialize while position is written with
	/// the node, and the virtual hooks do nothing here.
	/// </summary>
	public class EditorItem
	{
		[DoNotSerialize]
		public int	id;
		public Rect	position = new Rect(10f,10f, 1f,1f);

		[DoNotSerialize]
		protected List<String> nodeList = new List<String>();

		/// <summary>
		/// Returns the stored list itself and ignores sender, so a caller that changes it changes
		/// this item's list.
		/// </summary>
		public virtual List<String> GetNodeList(EditorItem sender)
		{
			return	nodeList;
		}

		public virtual void Update(EditorItem sender){}
		public virtual void DrawItem()	{}
	}

	public bool Init()
	{
		if(initialized)
			return	true;

		MainRoot.Childs.Clear();
		initialized = Load();
		return	initialized;
	}

	/// <summary>
	/// Parses every text asset under storagePath, and assets that deserialize to null are skipped.
	/// It then drops the array and unloads unused assets. The saved aim is restored only when a
	/// current player with a save exists.
	/// </summary>
	protected bool Load()
	{
		UnityEngine.Object[] objs = Resources.LoadAll(HintManager.storagePath, typeof(TextAsset));
		for(int i = 0; i < objs.Length; i++)
		{
			LoadDescription(objs[i] as TextAsset);
		}

		objs	= null;
		Resources.UnloadUnusedAssets();

		if(GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null && GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save != null)
		{
			UpdateHintToCurrentPlayer();
		}
		return	true;
	}

	/// <summary>
	/// Setting Parent appends the location to the root's child list.
	/// </summary>
	public bool LoadDescription(TextAsset data)
	{
		LocationDescription loc	= LocationDescription.Load(data);
		if(loc != null)
		{
			loc.Parent	= MainRoot;
			return	true;
		}
		return	false;
	}


	/// <summary>
	/// Resolves the saved path from the root. A path that no longer resolves leaves an aim with a
	/// null node but keeps the saved location name.
	/// </summary>
	public void UpdateHintToCurrentPlayer()
	{
		String currentPath = GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.hintCurrentAimPath;
		if(!String.IsNullOrEmpty(currentPath))
		{
			currentAim = new InternalHintResult(
				MainRoot.FindNode(currentPath),
				GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.hintCurrentAimLocation);
		}
		else
		{
			currentAim	= InternalHintResult.Empty;
		}
	}

	/// <summary>
	/// Returns String.Empty without writing when MainRoot.FindNode resolves locationName. Otherwise
	/// it writes a new JSON description under Application.dataPath, attaches it to the root and
	/// returns its asset path: Forest gives Assets/Resources/Hint/Descriptions/Forest.txt. The
	/// stored path is relative to Resources, so LocationDescription.Save rewrites the same file.
	/// </summary>
	public String CreateLocationDescription(String locationName)
	{
		if(MainRoot.FindNode(locationName) != null)
			return	String.Empty;

		String saveFilePath = Application.dataPath + "/Resources/" + storagePath + "/" + locationName + ".txt";

		LocationDescription desc = new LocationDescription(locationName, storagePath + "/" + locationName + ".txt");
		FileStream fileStream = File.Open(saveFilePath, FileMode.Create, FileAccess.Write);
		if(fileStream != null)
		{
			Serialization.UnitySerializer.JSONSerialize(desc, fileStream);
			fileStream.Close();

			desc.Parent = MainRoot;

			return	"Assets/Resources/" + storagePath + "/" + locationName + ".txt";
		}

		return	String.Empty;
	}

	public void Save()
	{
		for(int i = 0; i < MainRoot.Childs.Count; i++)
		{
			(MainRoot.Childs[i] as LocationDescription).Save();
		}
	}

	/// <summary>
	/// Direct root child named after the current level, or null when that level has no description.
	/// </summary>
	public StateNode GetCurrentLocation()
	{
		String locName = GlobalsBridge.Instance.LevelsManager.CurLevel.GetName();
		return	MainRoot.FindChild(locName);
	}

	/// <summary>
	/// When there is no aim or the aim lies in another location, a hit in the current location is
	/// returned without becoming the aim. Failing that, an aim in another location is still
	/// returned. Only an empty aim triggers the full search, and its result is stored as the new
	/// aim.
	/// </summary>
	public HintResult FindObjectToShow()
	{
		if(GetCurrentLocation() == null)
			return	HintResult.Empty;

		if(CurrentAim.hintedNode != null)
		{
			if(CurrentAim.hintedNode.IsAccessible())
			{
				if(CurrentAim.hintedNode.IsCompleted())
				{
					CurrentAim	= InternalHintResult.Empty;
				}
			}
		}

		if(CurrentAim.hintedNode == null || (CurrentAim.hintedNode != null && !CurrentAim.hintedNode.IsNodeInCurrentLocation()))
		{
			StateNode curLocation = GetCurrentLocation();
			InternalHintResult newCurrentAim = FindObjectOnCurrentLocation(curLocation);
			if(newCurrentAim.hintedNode != null)
			{
				return	new HintResult(newCurrentAim.hintedNode.GetObjectForCurrentState(), newCurrentAim.locationName);
			}
		}

		if(CurrentAim.hintedNode == null)
		{
			CurrentAim	= FindObjectToShowFullSearch();
		}

		if(CurrentAim.hintedNode != null)
		{
			return	new HintResult(CurrentAim.hintedNode.GetObjectForCurrentState(), CurrentAim.locationName);
		}

		return	HintResult.Empty;
	}

	/// <summary>
	/// Depth-first over locations from the current one, and the first ProcessNode hit wins.
	/// Transfers whose target was already visited or that are not accessible are dropped. The rest
	/// are pushed in reverse, so the first transfer in tree order is explored first. The result is
	/// empty once the stack runs out.
	/// </summary>
	protected InternalHintResult FindObjectToShowFullSearch()
	{
		StateNode source = GetCurrentLocation();
		List<StateNode> travel = new List<StateNode>();

		Stack<StateNode> stack = new Stack<StateNode>();
		stack.Push(source);

		List<StateNode> lookedTransfers = new List<StateNode>();

		while(stack.Count > 0)
		{
			source = stack.Pop();

			if(source != null)
			{
				InternalHintResult res = ProcessNode(source);
				if(res.hintedNode != null)
					return	res;
			}

			travel.Add(source);

			lookedTransfers.Clear();
			FindTransfers(source, ref lookedTransfers);

			int i = 0;
			while(i < lookedTransfers.Count)
			{
				if(travel.Contains(MainRoot.FindChild( (lookedTransfers[i] as TransferState).LocationName)) || !lookedTransfers[i].IsAccessible())
				{
					lookedTransfers.RemoveAt(i);
				}
				else
					i++;
			}

			for(i = lookedTransfers.Count-1; i >= 0; i--)
			{
				StateNode loc = MainRoot.FindChild( (lookedTransfers[i] as TransferState).LocationName);
				if(loc != null)
					stack.Push(loc);
			}
		}

		return	new InternalHintResult(null, String.Empty);
	}

	/// <summary>
	/// A node that is ready on its own is preferred. Only when none exists does the partial pass
	/// look for a node whose completed references have scene objects.
	/// </summary>
	private InternalHintResult FindObjectOnCurrentLocation(StateNode curLocation)
	{
		if(curLocation != null && curLocation.Name != specialInventoryLocation)
		{
			InternalHintResult haveObject = FindClearObjectOnCurrentLocationRec(curLocation);
			if(haveObject.hintedNode == null)
				return	FindPartialObjectOnCurrentLocationRec(curLocation);

			return	haveObject;
		}

		return	new InternalHintResult(null, String.Empty);
	}

	/// <summary>
	/// An accessible, uncompleted node is returned only if none of its references is uncompleted,
	/// and its children are not visited in either case. Completed nodes pass through to their
	/// children in order, and inaccessible nodes prune their whole subtree.
	/// </summary>
	private InternalHintResult FindClearObjectOnCurrentLocationRec(StateNode node)
	{
		if(node == null)
			return	InternalHintResult.Empty;

		if(node.IsAccessible())
		{
			if(!node.IsCompleted())
			{
				StateNode reference = FindUncompletedReference(node);

				if(reference == null)
					return	new InternalHintResult(node, MainRoot.GetLocation(node).Name);
			}
			else
			{
				for(int i = 0; i < node.Childs.Count; i++)
				{
					InternalHintResult res = FindClearObjectOnCurrentLocationRec(node.Childs[i]);
					if(res.hintedNode != null)
						return	res;
				}
			}
		}

		return	InternalHintResult.Empty;
	}

	/// <summary>
	/// Same walk as the clear pass, but an uncompleted node qualifies when one of its completed
	/// references yields a non-null scene object. With AllReferencesRequired, a node with any
	/// missing or uncompleted reference gets null and is skipped. A node without references never
	/// qualifies.
	/// </summary>
	private InternalHintResult FindPartialObjectOnCurrentLocationRec(StateNode node)
	{
		if(node == null)
			return	InternalHintResult.Empty;

		if(node.IsAccessible())
		{
			if(!node.IsCompleted())
			{
				List<StateNode>	references = FindAllCompletedReferences(node);
				if(references != null)
				{
					for(int i = 0; i < references.Count; i++)
					{
						GameObject[] objs = references[i].GetObjectForCurrentState();
						if(objs != null)
						{
							for(int j = 0; j < objs.Length; j++)
							{
								if(objs[j] != null)
								{
									return	new InternalHintResult(node, MainRoot.GetLocation(node).Name);
								}
							}
						}
					}
				}
			}
			else
			{
				for(int i = 0; i < node.Childs.Count; i++)
				{
					InternalHintResult res = FindPartialObjectOnCurrentLocationRec(node.Childs[i]);
					if(res.hintedNode != null)
						return	res;
				}
			}
		}

		return	InternalHintResult.Empty;
	}

	/// <summary>
	/// Takes the first ready node from the node's own ProcessNode walk. If that node waits on an
	/// uncompleted reference, the hint is routed toward the reference. If routing gives nothing,
	/// the clear and partial passes run over this node's location.
	/// </summary>
	private InternalHintResult ProcessNode(StateNode node)
	{
		if(node == null)
			return	InternalHintResult.Empty;

		StateNode nodeResult = node.ProcessNode();
		if(nodeResult != null)
		{
			StateNode reference = FindUncompletedReference(nodeResult);
			if(reference != null)
			{
				InternalHintResult res = ProcessUncompletedReference(nodeResult, reference);

				if(res.hintedNode != null)
					return	res;

				return	FindObjectOnCurrentLocation(MainRoot.GetLocation(node));
			}
			else
			{
				return	new InternalHintResult(nodeResult, MainRoot.GetLocation(node).Name);
			}
		}

		return	InternalHintResult.Empty;
	}

	/// <summary>
	/// Reference paths that do not resolve from the root are ignored.
	/// </summary>
	private StateNode FindUncompletedReference(StateNode node)
	{
		for(int i = 0; i < node.References.Count; i++)
		{
			StateNode refState = MainRoot.FindNode(node.References[i]);
			if(refState != null)
			{
				if(!refState.IsCompleted())
				{
					return	refState;
				}
			}
		}

		return	null;
	}

	/// <summary>
	/// Without AllReferencesRequired it returns the first completed reference. With the flag it
	/// returns the first listed reference only when every listed path resolves and is completed, so
	/// 3 references with 2 completed give null.
	/// </summary>
	private StateNode FindCompletedReference(StateNode node)
	{
		int completedCount = 0;

		for(int i = 0; i < node.References.Count; i++)
		{
			StateNode refState = MainRoot.FindNode(node.References[i]);
			if(refState != null)
			{
				if(refState.IsCompleted())
				{
					if(node.AllReferencesRequired)
					{
						completedCount++;
					}
					else
					{
						return	refState;
					}
				}
			}
		}

		if(node.AllReferencesRequired && completedCount == node.References.Count && node.References.Count > 0)
		{
			return	MainRoot.FindNode(node.References[0]);
		}

		return	null;
	}

	/// <summary>
	/// With AllReferencesRequired, 2 references with 1 completed give null; without the flag they
	/// give a list of one.
	/// </summary>
	private List<StateNode> FindAllCompletedReferences(StateNode node)
	{
		List<StateNode> refs = new List<StateNode>();

		for(int i = 0; i < node.References.Count; i++)
		{
			StateNode refState = MainRoot.FindNode(node.References[i]);
			if(refState != null)
			{
				if(refState.IsCompleted())
				{
					refs.Add(refState);
				}
			}
		}

		if(node.AllReferencesRequired && refs.Count != node.References.Count)
		{
			return	null;
		}

		return	refs;
	}

	/// <summary>
	/// Routes a hint for depSource, which is blocked by an uncompleted reference. If the reference
	/// is in another, non-inventory location that is not the current one, transfer paths are listed
	/// from the source location, or from the current location when the source is in the inventory.
	/// The shortest path is taken. If it has an inaccessible transfer, an accessible path replaces
	/// it. If no accessible path exists, the first inaccessible transfer on the shortest path
	/// becomes the target.
	/// </summary>
	private InternalHintResult ProcessUncompletedReference(StateNode depSource, StateNode reference)
	{
		StateNode locSource = MainRoot.GetLocation(depSource);
		StateNode locDependent = MainRoot.GetLocation(reference);

		StateNode result = reference;
		InternalHintResult inventoryResult = InternalHintResult.Empty;

		if(locSource != locDependent && locDependent.Name != specialInventoryLocation)
		{
			if(locSource.Name == specialInventoryLocation)
				locSource = GetCurrentLocation() as LocationDescription;

			if(locSource == null)
				return	inventoryResult;

			if(locDependent != GetCurrentLocation())
			{
				List<List<StateNode>> ways = new List<List<StateNode>>();
				ways.Add(new List<StateNode>());

				List<List<StateNode>> history = new List<List<StateNode>>();
				history.Add(new List<StateNode>());

				int maxWayID = 0;

				FindWays(locSource, locDependent, ref history, ref ways, ref maxWayID, 0);

				// FindWays leaves dead-end paths empty, and they are removed here.
				int i = 0;
				while(i < ways.Count)
				{
					if(ways[i].Count == 0)
						ways.RemoveAt(i);
					else
						i++;
				}

				int minIndex = int.MaxValue;
				int bestWayID = -1;

				for(i = 0; i < ways.Count; i++)
				{
					if(ways[i].Count < minIndex)
					{
						minIndex = ways[i].Count;
						bestWayID = i;
					}
				}

				if(bestWayID == -1)
					return	inventoryResult;

				if(ways[bestWayID].Count > 0)
				{
					bool isAccessible = true;
					for(i = 0; i < ways[bestWayID].Count; i++)
					{
						if(!ways[bestWayID][i].IsAccessible())
						{
							isAccessible = false;
							break;
						}
					}

					if(!isAccessible)
					{
						// The loop keeps overwriting, so the last accessible path in list order
						// wins, not the shortest.
						int accessibleWayID = -1;
						for(i = 0; i < ways.Count; i++)
						{
							if(IsWayAccessible(ways[i]))
								accessibleWayID = i;
						}

						if(accessibleWayID != -1)
						{
							bestWayID = accessibleWayID;
							isAccessible = true;
						}
					}

					if(!isAccessible)
					{
						for(i = 0; i < ways[bestWayID].Count; i++)
						{
							if(!ways[bestWayID][i].IsAccessible())
							{
								result = ways[bestWayID][i];
								break;
							}
						}
					}
				}
			}
		}

		// Layer 3 is the top node inside a location: for R/Forest/Door/Lock it is R/Forest/Door.
		// The target is hinted directly only when it shares that node with depSource and is
		// accessible. Otherwise that ancestor of the target is searched.
		StateNode resultParent = result.GetParent(3); //Get Layer 3 node

		if(depSource.GetParent(3) == resultParent && result.IsAccessible())
		{
			return	new InternalHintResult(result, locDependent.Name);
		}
		else if(resultParent != null)
		{
			if(resultParent != null)
				inventoryResult = ProcessNode(resultParent);
		}
		return	inventoryResult;
	}

	private bool IsWayAccessible(List<StateNode> way)
	{
		for(int i = 0; i < way.Count; i++)
		{
			if(!way[i].IsAccessible())
				return	false;
		}
		return	true;
	}

	/// <summary>
	/// ways[k] holds the transfers taken on path k, and history[k] holds the locations already left
	/// on it. Both lists grow together, so maxWayID stays equal to the last index. Each transfer
	/// after the first forks a copy of the current path before that path is extended by the first
	/// transfer. A path that reaches no transfer into destination, or has no transfers left, is
	/// cleared.
	/// </summary>
	private void FindWays(StateNode source, StateNode destination, ref List<List<StateNode>> history, ref List<List<StateNode>> ways, ref int maxWayID, int currentWay)
	{
		if(source == destination)
			return;

		List<StateNode> transfers = new List<StateNode>();
		FindTransfers(source, ref transfers);

		if(transfers.Count > 0)
		{
			int i = 0;
			while(i < transfers.Count)
			{
				if(history[currentWay].Contains(MainRoot.FindChild((transfers[i] as TransferState).LocationName)))
					transfers.RemoveAt(i);
				else
					i++;
			}

			if(transfers.Count == 0)
			{
				history[currentWay].Clear();
				ways[currentWay].Clear();
				return;
			}

			for(i = 1; i < transfers.Count; i++)
			{
				List<StateNode> nextHistory = new List<StateNode>();
				nextHistory.AddRange(ways[currentWay]);
				nextHistory.Add(transfers[i]);
				ways.Add(nextHistory);

				List<StateNode> nextTransfers = new List<StateNode>();
				nextTransfers.AddRange(history[currentWay]);
				nextTransfers.Add(source);
				history.Add(nextTransfers);
				maxWayID++;

				FindWays(MainRoot.FindChild((transfers[i] as TransferState).LocationName), destination, ref history, ref ways, ref maxWayID, maxWayID);
			}

			StateNode nextState = MainRoot.FindChild((transfers[0] as TransferState).LocationName);
			history[currentWay].Add(source);
			ways[currentWay].Add(transfers[0]);

			FindWays(nextState, destination, ref history, ref ways, ref maxWayID, currentWay);
		}

		bool wayFound = false;
		for(int i = 0; i < ways[currentWay].Count; i++)
		{
			if((ways[currentWay][i] as TransferState).LocationName == destination.Name)
			{
				wayFound = true;
				break;
			}
		}
		if(!wayFound)
		{
			history[currentWay].Clear();
			ways[currentWay].Clear();
		}
	}

	/// <summary>
	/// Includes node itself and every nested descendant that is a TransferState, in depth-first
	/// child order.
	/// </summary>
	private void FindTransfers(StateNode node, ref List<StateNode> transfers)
	{
		if(node == null)
			return;

		if(node is TransferState)
		{
			transfers.Add(node);
		}

		for(int i = 0; i < node.Childs.Count; i++)
		{
			FindTransfers(node.Childs[i], ref transfers);
		}
	}

	public struct HintResult
	{
		public static HintResult	Empty	{			get			{				return	new HintResult(null, String.Empty);			}		}

		public	GameObject[]	hintedObjects;
		public	String			locationName;
		public	HintResult(GameObject[] objs, String location)
		{
			hintedObjects	= objs;
			locationName	= location;
		}
	}

	/// <summary>
	/// A null hintedNode means there is no hint.
	/// </summary>
	protected struct InternalHintResult
	{
		public static InternalHintResult	Empty	{			get		{				return	new InternalHintResult(null, String.Empty);			}		}

		public	StateNode	hintedNode;
		public	String		locationName;
		public	InternalHintResult(StateNode node, String location)
		{
			hintedNode		= node;
			locationName	= location;
		}
	}
}
