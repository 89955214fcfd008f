/*
 * Holds a graph of named locations, Destinations with their ToDestinations links, and finds routes
 * between them. CreateAllPaths looks up both ends by name and runs a depth-first search that
 * collects every route not blocked by triggers and visiting no stop twice, then sorts the routes
 * by length. ShortPath and LongPath pick the first or the last route. FindPassWay matches these
 * routes against the level-transition objects in the current scene to choose the pass toward the
 * next stop, and ShowWay hints that pass. RecreateAllReferences rebinds each link to the
 * Destinations entry of the same name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LocatorManager:GlobalManager
{
	#region Destinations
	[SerializeField] public List<LocatorDestination> Destinations = new List<LocatorDestination>();
	#endregion
	
	#region Initizlize
	public LocatorManager ()
	{
	}

    //
    // Initialize
    //
    public override bool Init ()
    {
        // Links are rebound first, so a route search after Init works on entries taken from
        // Destinations.
        RecreateAllReferences();
        return base.Init();
    }
	#endregion
	
	#region ShortWay
	public List<List<LocatorDestination>> CreateAllPaths (string From, string To)
	{
		LocatorDestination ldFrom = null;
		LocatorDestination ldTo = null;
		
		// The whole list is scanned, so if two entries share a name the last one is used for that
		// end.
		foreach (LocatorDestination ld in Destinations) 
		{
			if (ld.Name == From)
				ldFrom = ld;
			
			if (ld.Name == To)
				ldTo = ld;
		} 
		
		if (ldFrom == null)
			Debug.LogWarning(From + " destination is not exist");
		
		if (ldTo == null)
			Debug.LogWarning(To + " destination is not exist");
		
		if (ldFrom != null && ldTo != null)  
		{
			// Before initialization, links may still point at objects outside the list, so they
			// are rebound before searching.
			if (!Initialized)
				RecreateAllReferences();
			
			List<List<LocatorDestination>> lld = new List<List<LocatorDestination>>();
			CreatePath(ref lld, ldFrom, ldTo);

			// Routes are ordered by number of stops, so index 0 is a shortest route. List.Sort is
			// not stable, so routes of equal length may come in any order.
			SortPath(ref lld);

            return lld;
		}
		
		// Null means at least one name was not found; an empty list means no route connects them.
		return null;
	}

	//
	// For simple pass ways
	//
    public List<LocatorDestination> ShortPath (string From, string To)
    {
        List<List<LocatorDestination>> paths = CreateAllPaths(From, To);

        // The route returned comes from a fresh search with the same arguments; its index 0 is a
        // route with the fewest stops.
        if ((paths != null) && (paths.Count > 0))
            return CreateAllPaths(From, To)[0];

        return null;
    }

    /// <summary>
    /// Returns a route with the most stops, which is last after sorting.
    /// </summary>
    public List<LocatorDestination> LongPath(string From, string To)
    {
		List<List<LocatorDestination>> paths = CreateAllPaths(From, To);
		
        if ((paths != null) && (paths.Count > 0))
			return paths[paths.Count - 1];
		
		return null;
    }
	#endregion
	
	#region CreatePath
	// Pass palce into locator or just return null
	//
	public ObjectPassType FindPassWay(string To)
    {
		// No pass is needed when the player is already in the target level.
		string levelName = GlobalsBridge.Instance.LevelsManager.CurLevel.GetName();
		
		if (levelName == To)
			return null;
			
        ObjectPassType[] passWays = (ObjectPassType[])FindObjectsOfType(typeof(ObjectPassType));
		List<ObjectPassType> tPasses = new List<ObjectPassType>();
		
		//---------------------------------------
		if (passWays.Length > 0)
		{		
			for (int i = 0; i < passWays.Length; i++) 
			{
				ObjectPassType pw = passWays[i];
				
				// Only passes with a non-empty destination name and a level-change or FakeTransfer
				// type are candidates.
				if (pw.Destination.Length > 0)
				{
					if ((pw.Type == ObjectPassType.PassType.LevelBackward) || 
					    (pw.Type == ObjectPassType.PassType.LevelForward) || 
					    (pw.Type == ObjectPassType.PassType.LevelLeft) || 
					    (pw.Type == ObjectPassType.PassType.LevelRight) ||
					    (pw.Type == ObjectPassType.PassType.FakeTransfer))
					    	{
					    		tPasses.Add(passWays[i]);
					    	}	 
				}
			}
		}		
		//---------------------------------------
		if (tPasses.Count > 0)
		{
			List<List<LocatorDestination>> shortWays = CreateAllPaths(levelName, To);
			
			if (shortWays != null)
			{
				List<List<LocatorDestination>> verifyWays = new List<List<LocatorDestination>>();
				
				for (int i = 0; i < shortWays.Count; i++)
				{
					List<LocatorDestination> tShortWay = shortWays[i];
					bool inPath = false;
				
					for (int j = 0; j < tShortWay.Count; j++) 
					{
						if (inPath) 
							break;
					}
					
					if (!inPath)
					{
						verifyWays.Add(tShortWay);
					}	
				}
				
				SortPath(ref verifyWays);
				
				// Routes are checked shortest first. The first route whose second stop, the next
				// location after the current level, equals a candidate's Destination returns that
				// pass. Index 1 exists because the current level differs from To, so every route
				// has at least two stops. For example, the route Street, Park, Church with a pass
				// whose Destination is Park returns that pass.
				for (int i = 0; i < verifyWays.Count; i++) 
				{
					List<LocatorDestination> tShortWay = verifyWays[i];
					
					for (int j = 0; j < tPasses.Count; j++) 
					{
						if (tShortWay[1].Name == tPasses[j].Destination)
						{
							return tPasses[j];
						}
					}
				}				
				
				for (int k = 0; k < tPasses.Count; k++) 
				{
					for (int j = 0; j < verifyWays.Count; j++) 
					{
						List<LocatorDestination> tShortWay = verifyWays[j];
						
						if (tShortWay[1].Name == tPasses[k].Destination)
						{
							return tPasses[k];
						}
					}
				}
			}
			
			return null;
		}
			
		return null;
	}
	
	private bool IsSame(ref List<LocatorDestination> tShortWay, ref string currentName) 
	{
		foreach (LocatorDestination item in tShortWay) 
		{
			if (item.Name == currentName)
				return true;
		}
		
		return false;		
	}


    //
    // Show Way Object
    //
    public GameObject ShowWay(string To)
    {
        // A FakeTransfer pass is returned as its GameObject instead of being hinted. Any other
        // pass starts the inventory pass hint, and the method returns null.
        ObjectPassType curPassType = FindPassWay(To);

		if (curPassType != null)
        {
			if (curPassType.Type == ObjectPassType.PassType.FakeTransfer)
				return curPassType.gameObject;
			
			PassTipInventoryInterface.Instance.RunHintOfPassType(new ObjectPassType[1] {curPassType}, true);
        }
        else 
			Debug.Log("Pass way for " + To + " have not found!");

        return null;
    }
	#endregion
	
	#region SearchPath
	/// <summary>
	/// Both ends must match a Destinations entry by == before the search starts; otherwise a
	/// warning is logged and ldPath is left unchanged.
	/// </summary>
	public void CreatePath (ref List<List<LocatorDestination>> ldPath, LocatorDestination From, LocatorDestination To)
    {
        bool isExist = false;
        foreach (LocatorDestination fd in Destinations)
            if (fd == From)
            {
                isExist = true;
                break;
            }			               

        if (!isExist)
        {
			Debug.LogWarning(From.Name + "is not exist!");
            return;
        } 

        bool isExistTo = false;
        foreach (LocatorDestination fd in Destinations)
            if (fd == To)
            {
                isExistTo = true;
                break;
            }

        if (!isExistTo)
        {
			Debug.LogWarning(To.Name + "is not exist!");
			return;
        }

        CreateNewWay(ref ldPath, null, From, To);      
    }

    /// <summary>
    /// Depth-first search. lDD holds the route so far, without From, and reaching To adds the
    /// finished list to lldd. A link is skipped when it leads back to From, leads to a stop already
    /// on the route, or the route already holds To. During play it is also skipped when a listed
    /// trigger is not true.
    /// </summary>
    private void CreateNewWay(ref List<List<LocatorDestination>> lldd, List<LocatorDestination> lDD, LocatorDestination From, LocatorDestination To)
    {
		if (lDD == null)
            lDD = new List<LocatorDestination>();			

        if (From.Name == To.Name)
        {			
            lDD.Add(From);
            lldd.Add(lDD);

            // Reassigning the local only drops its reference; lldd keeps the finished list.
            lDD = new List<LocatorDestination>();
        }
        else
        {
			foreach (ToDestination fromDest in From.ToDestinations)
            {
					bool flag = true;
					
					if (Application.isPlaying)
					{
						// Every listed trigger must be TrueState for the link to be usable, and
						// the first one that isn't blocks it. Outside play mode these triggers are
						// not checked.
						foreach (string trigger in fromDest.ProhibitionTriggers) 
						{
							flag = GlobalsBridge.Instance.TriggerManager.GetTriggerState(trigger) == TriggerManager.TriggerState.TrueState;
							if (!flag)
								break;
						}
					}
						
                    if (!((fromDest.Destination.Name == From.Name) || (verifyContatins(lDD, fromDest.Destination)) || (verifyContatins(lDD, To))))
                    {				
						if (flag)
						{			
	                        // From is added, the route is copied for the recursive call, and then
	                        // From is removed, so every sibling link starts from the same prefix.
	                        // With links A to B to C and To C, the calls carry [], then [A], then
	                        // [A, B], and C is appended, giving [A, B, C].
	                        lDD.Add(From);
	
	                        List<LocatorDestination> ltempLDD = new List<LocatorDestination>(lDD);
	                        CreateNewWay(ref lldd, ltempLDD, fromDest.Destination, To);
	
	                        lDD.Remove(From);
						}
                    }
            }

        }
    }

    /// <summary>
    /// Compares stops by Name, not by reference.
    /// </summary>
    private bool verifyContatins(List<LocatorDestination> lld, LocatorDestination name)
    {
        foreach (LocatorDestination ld in lld)
            if (ld.Name == name.Name)
                return true;		

        return false;
    }

    private void SortPath (ref List<List<LocatorDestination>> sortPaths)
    {
        sortPaths.Sort((ld1, ld2) =>
        {
            return (ld1.Count.CompareTo(ld2.Count));
        });

    }
	
	/// <summary>
	/// Replaces each link's Destination with the Destinations entry of the same name; a name with
	/// no entry leaves the link null and logs a warning.
	/// </summary>
	public void RecreateAllReferences() 
	{
		foreach (LocatorDestination d in Destinations) 
		{
			for (int i = 0; i < d.ToDestinations.Count; i++) 
			{
				d.ToDestinations[i].Destination = FindDestination(d.ToDestinations[i].Destination.Name);
			}
		}
	}
	
	private LocatorDestination FindDestination(string name) 
	{
		foreach (LocatorDestination d in Destinations) 
		{
			if (d.Name == name)
				return d;
		}
		
		string message = "Destination with name: " + name.ToString() + " is not exist!";
		Debug.LogWarning(message);
		
		return null;
	}	
	#endregion
}
