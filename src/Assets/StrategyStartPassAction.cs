/*
 * Opens, closes and pages the journal-and-map screen, and answers where the player stands on the
 * map. Opening writes JournalAndMapManager.CurrentType before the level manager loads the screen,
 * which picks whether it starts as journal or map. Paging moves
 * JournalAndMapManager.instance.CurrentTurn and redraws through JournalManager. The map checks
 * look for the current level among a Cross's child locations in CrossManager.
 */
using System;
using UnityEngine;

public class StrategyVampiresJournalAndMapType : StrategyType 
{
	public StrategyVampiresJournalAndMapType(string Name)
		: base(Name)
	{}
	
	protected override void createActiveOperations ()
	{
		ActionShower action;
		
		action = ActionShower.CreateActionShower("ShowJournalAndMapSubstrateWindow", new LaunchOperation(ShowJournalAndMapSubstrate));
		ASs.Add(action);
		
		action = ActionShower.CreateActionShower("ShowJournal", new LaunchOperation(ShowJournal));
		ASs.Add(action);
		
		action = ActionShower.CreateActionShower("ShowMap", new LaunchOperation(ShowMap));
		ASs.Add(action);
		
		action = ActionShower.CreateActionShower("CloseJournalAndMapSubstrate", 
			new LaunchOperation(CloseJournalAndMapSubstrate));
		ASs.Add(action);

		action = ActionShower.CreateActionShower("Journal_NextPage",
			new LaunchOperation(Journal_NextPage));
		ASs.Add(action);

		action = ActionShower.CreateActionShower("Journal_PrevPage",
			new LaunchOperation(Journal_PrevPage));
		ASs.Add(action);
	}
	
	protected override void createCheckOperations ()
	{
		// Both map checks take the cross name as a parameter, not a value, so they read
		// Parameters[0] and ignore Values and Sign.
		ConditionShower cODPs = ConditionShower.CreateConditionShower("Map_IsHere", new CheckOperation(Map_IsHere));
		cODPs.AddParam("Name", string.Empty);
		CSs.Add(cODPs);

		cODPs = ConditionShower.CreateConditionShower("Map_IsNotHere", new CheckOperation(Map_IsNotHere));
		cODPs.AddParam("Name", string.Empty);
		CSs.Add(cODPs);

		cODPs = ConditionShower.CreateConditionShower("Journal_IsNextPage", new CheckOperation(Journal_IsNextPage));
		CSs.Add(cODPs);

		cODPs = ConditionShower.CreateConditionShower("Journal_IsPrevPage", new CheckOperation(Journal_IsPrevPage));
		CSs.Add(cODPs);
	}
	
	public bool ShowJournalAndMapSubstrate(MiniGame mg, string[] Parameters)
	{
		return ShowJournalAndMapSubstrate();
	}
	public static bool ShowJournalAndMapSubstrate()
	{		
		// The screen opens as the journal, with the saved page reset to 0, when no type was chosen
		// yet or the tutorial is in one of the journal or map-button phases.
		if(JournalAndMapManager.CurrentType==JournalAndMapManager.TypeOfCurrentJournalOrMap.NONE
		|| (StrategyVampiresTutorial.IsTutorialActive() &&
		   (StrategyVampiresTutorial.GetCurrentPhase()==TutorialMessage.Phases.JournalButton
		|| StrategyVampiresTutorial.GetCurrentPhase()==TutorialMessage.Phases.Journal
		|| StrategyVampiresTutorial.GetCurrentPhase()==TutorialMessage.Phases.JournalPageSwipe
		|| StrategyVampiresTutorial.GetCurrentPhase()==TutorialMessage.Phases.MapButton
		|| StrategyVampiresTutorial.GetCurrentPhase()==TutorialMessage.Phases.MapButtonInJournal)))
		{
			JournalAndMapManager.CurrentType=JournalAndMapManager.TypeOfCurrentJournalOrMap.JOURNAL;
			GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.JournalCurrentTurn = 0;
		}
		// This test runs after the first. So in the GoToTomb tutorial phase with type NONE, the
		// first branch resets the page and sets JOURNAL, then this one turns it into MAP.
		if(JournalAndMapManager.CurrentType==JournalAndMapManager.TypeOfCurrentJournalOrMap.MAP
		|| (StrategyVampiresTutorial.IsTutorialActive() &&
		    StrategyVampiresTutorial.GetCurrentPhase()==TutorialMessage.Phases.GoToTomb))
		{
			JournalAndMapManager.CurrentType = JournalAndMapManager.TypeOfCurrentJournalOrMap.MAP;
		}
		// The load happens whichever type was chosen.
		GlobalsBridge.Instance.LevelsManager.GoByWay("LoadJournalAndMap");
		return true;
	}

	public bool ShowJournal(MiniGame mg, string[] Parameters)
	{
		JournalAndMapManager.instance.SetJournalState();
		return true;
	}
	public bool ShowMap(MiniGame mg, string[] Parameters)
	{
		JournalAndMapManager.instance.SetMapState();
		return true;
	}
	public bool CloseJournalAndMapSubstrate(MiniGame mg, string[] Parameters)
	{
		return CloseJournalAndMapSubstrate();
	}
	public static bool CloseJournalAndMapSubstrate()
	{
		JournalManager journal = GlobalsBridge.Instance.JournalManager;
		// The journal's filled text is released before leaving through the #GoBack# way.
		journal.JourFiller.ReleaseFillingText();
		GlobalsBridge.Instance.LevelsManager.GoByWay("#GoBack#");
		return true;
	}

	public bool Journal_NextPage(MiniGame mg, string[] Parameters)
	{
		JournalManager journal = GlobalsBridge.Instance.JournalManager;
		// The old spread is hidden before CurrentTurn changes because HideTurn and ShowTurn take
		// the turn index; both are passed 0.2f. No bound is tested here; Journal_IsNextPage
		// expresses the upper limit.
		journal.HideTurn((JournalAndMapManager.instance.CurrentTurn),0.2f);
		JournalAndMapManager.instance.CurrentTurn++;
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Sounds", "JournalTurnPage");
		journal.ShowTurn((JournalAndMapManager.instance.CurrentTurn),0.2f);
		return true;
	}

	public bool Journal_PrevPage(MiniGame mg, string[] Parameters)
	{
		JournalManager journal = GlobalsBridge.Instance.JournalManager;
		journal.HideTurn((JournalAndMapManager.instance.CurrentTurn),0.2f);
		// Mirror of Journal_NextPage; Journal_IsPrevPage expresses the lower bound of 0.
		JournalAndMapManager.instance.CurrentTurn--;
		GlobalsBridge.Instance.AudioManager.PlaySoundInGroup("Sounds", "JournalTurnPage");
		journal.ShowTurn((JournalAndMapManager.instance.CurrentTurn),0.2f);
		return true;
	}

	public bool Map_IsHere(MiniGame mg, string[] Parameters,
		string[] Values, SIGN_COMPARE Sign)
	{
		// An unknown cross name logs a warning and fails the check. A known one passes when the
		// current level's name equals one of its child location names, compared case-sensitively.
		if(CrossManager.instance.crosses.ContainsKey(Parameters[0]))
		{
			Cross tCross = CrossManager.instance.crosses[Parameters[0]];
			string currLevel = GlobalsBridge.Instance.LevelsManager.CurLevel.GetName();

			foreach(string tName in tCross.childLocationName)
			{
				if(tName.Equals(currLevel))
					return true;
			}
		}
		else
		{
			Debug.LogWarning("Key is not valid "+Parameters[0]);
		}
		return false;
	}

	public bool Map_IsNotHere(MiniGame mg, string[] Parameters,
		string[] Values, SIGN_COMPARE Sign)
	{
		if(CrossManager.instance.crosses.ContainsKey(Parameters[0]))
		{
			Cross tCross = CrossManager.instance.crosses[Parameters[0]];
			string currLevel = GlobalsBridge.Instance.LevelsManager.CurLevel.GetName();

			foreach(string tName in tCross.childLocationName)
			{
				if(tName.Equals(currLevel))
					return false;
			}
		}
		else
		{
			Debug.LogWarning("Key is not valid "+Parameters[0]);
		}
		// Not an exact inverse of Map_IsHere: an unknown cross name also returns true here.
		return true;
	}

	public bool Journal_IsNextPage(MiniGame mg, string[] Parameters,
	                               string[] Values, SIGN_COMPARE Sign)
	{
		// Two pages make one turn, rounded up. Example: 5 true pages give (int)(2.5+0.5)=3 turns,
		// so a next turn exists while CurrentTurn+1 < 3, that is for turns 0 and 1. 4 pages give
		// (int)(2+0.5)=2 turns.
		return (JournalAndMapManager.instance.CurrentTurn+1) < ((int)((float)JournalAndMapManager.instance.TruePages.Count/2f+0.5f));
	}
	public bool Journal_IsPrevPage(MiniGame mg, string[] Parameters,
	                               string[] Values, SIGN_COMPARE Sign)
	{
		return JournalAndMapManager.instance.CurrentTurn > 0;
	}
}
