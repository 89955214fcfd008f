using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Stack of the objects that answer the device's back button (Escape); the newest live one acts.
/// </summary>
public class BackButtonController
{
	protected static BackButtonController instance = null;

	protected List<MonoBehaviour> nodes = new List<MonoBehaviour>();

	public static BackButtonController Instance
	{
		get
		{
			if(instance == null)
				instance = new BackButtonController();
			return instance;
		}
	}

	public void AddNode(MonoBehaviour node)
	{
		if(node == null || nodes.Contains(node))
			return;
		nodes.Add(node);
	}

	public void RemoveNode(MonoBehaviour node)
	{
		nodes.Remove(node);
	}

	public void BackButtonPressed()
	{
		// a move is already under way
		if(LevelsManager.levelLoadingState != LevelsManager.LoadingState.None)
			return;

		nodes.RemoveAll(n => n == null);
		if(nodes.Count == 0)
			return;

		MonoBehaviour node = nodes[nodes.Count - 1];

		if(node is ISimulateBackButton)
		{
			((ISimulateBackButton)node).SimulateBackButton();
		}
		else if(node is XpromoDemo)
		{
			((XpromoDemo)node).Minimize();
		}
		else if(node is JournalAndMapManager)
		{
			StrategyVampiresJournalAndMapType.CloseJournalAndMapSubstrate();
		}
		else if(node is HiddenObjectGame)
		{
			GoBack(((HiddenObjectGame)node).GoByWay);
		}
		else if(node is MGLevel)
		{
			GoBack(string.Empty);
		}
		else if(node is Splash)
		{
			Splash splash = (Splash)node;
			splash.CancelInvoke("Hide");
			RemoveNode(splash);
			splash.Hide();
		}
	}

	/// <summary>
	/// Takes the back button's way: the given one, else the scene's LevelBackward pass object's destination level,
	/// else the current level's way out ("LEVEL_To_..."), else the previous level.
	/// </summary>
	protected void GoBack(string way)
	{
		LevelsManager lm = GlobalsBridge.Instance.LevelsManager;
		if(!string.IsNullOrEmpty(way) && lm.GoByWay(way))
			return;

		foreach(Object obj in Object.FindObjectsOfType(typeof(ObjectPassType)))
		{
			ObjectPassType pass = obj as ObjectPassType;
			if(pass != null && pass.Type == ObjectPassType.PassType.LevelBackward && !string.IsNullOrEmpty(pass.Destination) && lm.GoTo(pass.Destination))
				return;
		}

		if(lm.CurLevel != null)
		{
			string prefix = lm.CurLevel.GetName() + "_To_";
			foreach(LevelsManager.Way levelWay in lm.CurLevel.ways)
			{
				if(levelWay.name.StartsWith(prefix) && lm.GoByWay(levelWay.name))
					return;
			}
		}

		lm.GoByWay(LevelsManager.GoBackWay);
	}
}
