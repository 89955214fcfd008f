using System;
using UnityEngine;

public class GameState : StateNode
{
	public GameState() : base("Game")
	{
	}
	
	/// <summary>
	/// Gets the location that given node belongs to
	/// </summary>
	/// <param name="node">
	/// A <see cref="StateNode"/> to be checked
	/// </param>
	/// <returns>
	/// A <see cref="StateNode"/> of the location, or null
	/// </returns>
	public StateNode GetLocation(StateNode node)
	{
		string path = node.GetFullPath();
		string[] splittedPath = path.Split(new char[]{'/'});
		// "Game/Forest/Key" gives the child "Forest"; the root itself ("Game") or a path under
		// another root gives null.
		if(splittedPath.Length >= 2 && splittedPath[0] == this.Name)
            return FindChild(splittedPath[1]);
        return null;
	}
}
