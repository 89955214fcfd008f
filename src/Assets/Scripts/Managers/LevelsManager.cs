using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Level navigation: levels and their ways come from Resources/Levels/levels.xml.
/// A move fades the loading screen in, loads the scene and fades it out, firing the level events on the way.
/// </summary>
public class LevelsManager : GlobalManager
{
	public const string GoBackWay = "#GoBack#";
	public const string DataPath = "Levels/levels";

	public enum LoadingState
	{
		None,
		LevelWillBeLoaded,
		LevelPhysicallyLoading
	}

	[Serializable]
	public class Level
	{
		public enum KilledState_ForEditor
		{
			NotKilled,
			Killed
		}

		public string name = string.Empty;
		public int id;
		// false for levels the game must not resume into (menus, journal, cut scenes)
		public bool resume = true;
		public List<Way> ways = new List<Way>();
		[NonSerialized]
		public KilledState_ForEditor killedState_ForEditor = KilledState_ForEditor.NotKilled;

		public string GetName()
		{
			return name;
		}

		public Way GetWay(string wayName)
		{
			for(int i = 0; i < ways.Count; ++i)
			{
				if(ways[i].name == wayName)
					return ways[i];
			}
			return null;
		}
	}

	[Serializable]
	public class Way
	{
		public string name = string.Empty;
		// target level: levelID (set from levelName as the data loads, or written by the resume path) serves the next move
		// only and is cleared by it; after that, levelName
		public string levelName = string.Empty;
		public int levelID = -1;
	}

	public delegate void OnLevelLoadedDelegate(Level loadedLevel);
	public delegate void OnLevelStartEndingDelegate();

	public static event OnLevelLoadedDelegate OnLevelLoaded;
	public static event OnLevelStartEndingDelegate OnLevelStartEnding;
	public static event OnLevelStartEndingDelegate OnLevelEnding;
	public static event OnLevelStartEndingDelegate OnLevelLoadedAndFadeWasHiden;

	public static LoadingState levelLoadingState = LoadingState.None;

	public float fadingTime = 0.5f;

	[NonSerialized]
	public Level CurLevel;
	[NonSerialized]
	public Level PrevLevel;

	protected List<Level> levels;
	protected List<Way> globalWays;
	protected Level levelToLoad;

	public override bool Init()
	{
		LoadData();
		levelLoadingState = LoadingState.None;
		return base.Init();
	}

	#region Data
	protected void LoadData()
	{
		if(levels != null)
			return;

		levels = new List<Level>();
		globalWays = new List<Way>();

		TextAsset data = Resources.Load(DataPath) as TextAsset;
		if(data == null || string.IsNullOrEmpty(data.text))
		{
			Debug.LogError("LevelsManager: no level data at Resources/" + DataPath);
			return;
		}

		XmlDocument doc = new XmlDocument();
		doc.LoadXml(data.text);
		foreach(XmlNode node in doc.DocumentElement.ChildNodes)
		{
			if(node.Name == "level")
			{
				Level lev = new Level();
				lev.name = node.Attributes["name"].Value;
				lev.id = int.Parse(node.Attributes["id"].Value);
				lev.resume = node.Attributes["resume"] == null || node.Attributes["resume"].Value != "false";
				ReadWays(node, lev.ways);
				levels.Add(lev);
			}
			else if(node.Name == "globalWays")
			{
				ReadWays(node, globalWays);
			}
		}

		// resolve the targets' ids once every level is known
		foreach(Level lev in levels)
			ResolveWays(lev.ways);
		ResolveWays(globalWays);
	}

	void ReadWays(XmlNode parent, List<Way> ways)
	{
		foreach(XmlNode node in parent.ChildNodes)
		{
			if(node.Name != "way")
				continue;
			Way way = new Way();
			way.name = node.Attributes["name"].Value;
			way.levelName = node.Attributes["to"].Value;
			ways.Add(way);
		}
	}

	void ResolveWays(List<Way> ways)
	{
		foreach(Way way in ways)
		{
			Level target = FindLevel(way.levelName);
			if(target != null)
				way.levelID = target.id;
			else
				Debug.LogWarning("LevelsManager: way " + way.name + " leads to unknown level " + way.levelName);
		}
	}

	protected Level FindLevel(string levelName)
	{
		LoadData();
		for(int i = 0; i < levels.Count; ++i)
		{
			if(levels[i].name == levelName)
				return levels[i];
		}
		return null;
	}

	protected Level FindLevel(int levelID)
	{
		LoadData();
		for(int i = 0; i < levels.Count; ++i)
		{
			if(levels[i].id == levelID)
				return levels[i];
		}
		return null;
	}

	protected Level GetTarget(Way way)
	{
		Level target = FindLevel(way.levelID);
		if(target == null)
			target = FindLevel(way.levelName);
		return target;
	}
	#endregion

	#region Public API
	public Level GetLevelForEditor(string levelName)
	{
		return FindLevel(levelName);
	}

	public Way GetWayFromCurrentLevel(string wayName)
	{
		LoadData();
		Way way = null;
		if(CurLevel != null)
			way = CurLevel.GetWay(wayName);
		if(way == null)
		{
			for(int i = 0; i < globalWays.Count; ++i)
			{
				if(globalWays[i].name == wayName)
					return globalWays[i];
			}
		}
		return way;
	}

	public void SyncCurLevel()
	{
		Level lev = FindLevel(Application.loadedLevelName);
		if(lev != null)
			CurLevel = lev;
	}

	public bool GoByWay(string wayName)
	{
		return GoByWay(wayName, 0f);
	}

	public bool GoByWay(string wayName, float delay)
	{
		if(string.IsNullOrEmpty(wayName))
			return false;

		if(wayName == GoBackWay)
			return Move(PrevLevel, delay);

		Way way = GetWayFromCurrentLevel(wayName);
		bool forWindow = IsRequestedByWindow(wayName);
		if(way == null)
		{
			// a window may name the level it shows directly
			if(forWindow && FindLevel(wayName) != null)
				return LoadIntoWindow(FindLevel(wayName));
			Debug.LogWarning("LevelsManager: unknown way " + wayName + (CurLevel != null ? " from " + CurLevel.GetName() : string.Empty));
			return false;
		}

		Level target = GetTarget(way);
		// a level that the resume path wrote on the way serves this move only: the way leads to its data's level again
		way.levelID = -1;
		if(forWindow)
			return LoadIntoWindow(target);
		return Move(target, delay);
	}

	public bool GoTo(string levelName)
	{
		return Move(FindLevel(levelName), 0f);
	}
	#endregion

	#region Moving
	protected bool Move(Level target, float delay)
	{
		if(target == null || levelLoadingState != LoadingState.None)
			return false;

		levelLoadingState = LoadingState.LevelWillBeLoaded;
		levelToLoad = target;
		if(delay > 0f)
			StartCoroutine(StartMoveDelayed(delay));
		else
			StartMove();
		return true;
	}

	IEnumerator StartMoveDelayed(float delay)
	{
		yield return new WaitForSeconds(delay);
		StartMove();
	}

	void StartMove()
	{
		Debug.Log("LevelsManager: OnLevelStartEnding, " + (CurLevel != null ? CurLevel.GetName() : "?") + " -> " + levelToLoad.GetName());
		if(OnLevelStartEnding != null)
			OnLevelStartEnding();

		Loading loading = Loading.Instance;
		loading.OnLoadingWasShown -= OnLoadingWasShown;
		loading.OnLoadingWasShown += OnLoadingWasShown;
		// Loading switches itself off once hidden
		loading.gameObject.SetActive(true);
		loading.showTime = fadingTime;
		loading.Show(levelToLoad);
	}

	void OnLoadingWasShown(Level lev)
	{
		Loading.Instance.OnLoadingWasShown -= OnLoadingWasShown;

		Debug.Log("LevelsManager: OnLevelEnding (loading screen shown)");
		if(OnLevelEnding != null)
			OnLevelEnding();

		levelLoadingState = LoadingState.LevelPhysicallyLoading;
		StartCoroutine(LoadLevel(levelToLoad));
	}

	IEnumerator LoadLevel(Level target)
	{
		Loading loading = Loading.Instance;
		loading.LoadingProgress = 0;

		// the level being loaded is current once its scene's scripts wake
		PrevLevel = CurLevel;
		CurLevel = target;
		AsyncOperation operation = Application.LoadLevelAsync(target.GetName());
		while(operation != null && !operation.isDone)
		{
			loading.LoadingProgress = (int)(operation.progress * 100f);
			yield return null;
		}
		loading.LoadingProgress = 100;

		levelToLoad = null;
		levelLoadingState = LoadingState.None;
		SaveCurLevelID();

		loading.OnLoadingWasHidden -= OnLoadingWasHidden;
		loading.OnLoadingWasHidden += OnLoadingWasHidden;

		Debug.Log("LevelsManager: OnLevelLoaded, " + CurLevel.GetName());
		if(OnLevelLoaded != null)
			OnLevelLoaded(CurLevel);

		loading.Hide();
	}

	void OnLoadingWasHidden()
	{
		Loading.Instance.OnLoadingWasHidden -= OnLoadingWasHidden;

		Debug.Log("LevelsManager: OnLevelLoadedAndFadeWasHiden (loading screen hidden)");
		if(OnLevelLoadedAndFadeWasHiden != null)
			OnLevelLoadedAndFadeWasHiden();
	}

	void SaveCurLevelID()
	{
		if(!CurLevel.resume)
			return;

		// the players manager that exists, if any (its getter would create one)
		PlayersManager pm = FindObjectOfType(typeof(PlayersManager)) as PlayersManager;
		if(pm != null && pm.Players.CurrentPlayer != null && pm.Players.CurrentPlayer.save != null)
			pm.Players.CurrentPlayer.save.curLevelID = CurLevel.id;
	}
	#endregion

	#region Windows
	// Window.Load asks for its way before it marks itself as waiting, so the scene comes a frame later;
	// its WindowAttacher then hands the scene's root to the window.
	bool IsRequestedByWindow(string wayName)
	{
		foreach(UnityEngine.Object obj in FindObjectsOfType(typeof(Window)))
		{
			Window wnd = obj as Window;
			if(wnd != null && wnd.wayToLoad == wayName && !wnd.preloaded)
				return true;
		}
		return false;
	}

	bool LoadIntoWindow(Level target)
	{
		if(target == null)
			return false;
		StartCoroutine(LoadAdditive(target));
		return true;
	}

	IEnumerator LoadAdditive(Level target)
	{
		yield return null;
		Application.LoadLevelAdditive(target.GetName());
	}
	#endregion
}
