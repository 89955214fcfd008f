/*
 * Drives the tutorial through script actions and conditions. Progress lives in the current
 * player's save (isTutorialActive and tutorialCurPhase). Each phase is mirrored by a
 * TriggerManager trigger named "Tutorial_Phase_" plus the phase name: it is set true when the
 * phase is shown and false when the phase is completed. The instance methods are registered as
 * named actions and conditions, and most of them call static versions so other code can drive the
 * tutorial without a strategy instance.
 */
using UnityEngine;
using System;

public class StrategyVampiresTutorial : StrategyType
{
	public StrategyVampiresTutorial (string Name) : base (Name)
	{
	}

	/// <summary>
	/// Named aliases for particular TutorialMessage.Phases values.
	/// </summary>
	public static class Phases { public const TutorialMessage.Phases JOURNAL_FILLING = TutorialMessage.Phases.Journal, SELECTING_PERK = TutorialMessage.Phases.MapButton; }
	public static class Phase { public const TutorialMessage.Phases JournalCheck = TutorialMessage.Phases.JournalButton; }

    /// <summary>
    /// Each ActionShower registers an action name that scripts call, bound to the method that runs
    /// it.
    /// </summary>
    protected override void createActiveOperations() 
	{
        ActionShower InnerAS = null;

        InnerAS = ActionShower.CreateActionShower("EnableTutorial", 
			new LaunchOperation(this.EnableTutorial));
        ASs.Add(InnerAS);

        InnerAS = ActionShower.CreateActionShower("DisableTutorial", 
			new LaunchOperation(this.DisableTutorial));
        ASs.Add(InnerAS);

        InnerAS = ActionShower.CreateActionShower("CompleteCurrentPhase", 
			new LaunchOperation(this.CompleteCurrentPhase));
        ASs.Add(InnerAS);

        InnerAS = ActionShower.CreateActionShower("ShowNextPhase", 
			new LaunchOperation(this.ShowNextPhase));
        ASs.Add(InnerAS);

        InnerAS = ActionShower.CreateActionShower("ShowPrevPhase", 
			new LaunchOperation(this.ShowPrevPhase));
        ASs.Add(InnerAS);

        InnerAS = ActionShower.CreateActionShower("ShowPhase", 
			new LaunchOperation(this.ShowPhase));
        // ShowPhase takes one enum parameter whose default is the first name in
        // TutorialMessage.Phases.
        InnerAS.AddEnumParam("Phase:", Enum.GetNames(typeof(TutorialMessage.Phases))[0]);
        ASs.Add(InnerAS);
    }
    protected override void createCheckOperations() 
	{
        ConditionShower InnerCS = null;

        InnerCS = ConditionShower.CreateConditionShower("GetCurrentPhase", 
			new CheckOperation(GetCurrrentPhase));
        // The condition compares the current phase against a chosen enum value.
        InnerCS.AddEnumValues("Phase", Enum.GetNames(typeof(TutorialMessage.Phases))[0]);
        CSs.Add(InnerCS);
	}

    public bool EnableTutorial(MiniGame mg, string[] Parameters)
    {
		// With no current player nothing changes, but the action still reports success.
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null)
		{
        	GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.isTutorialActive = true;
        }
        return true;
    }
    
    public bool DisableTutorial(MiniGame mg, string[] Parameters)
    {
        StrategyVampiresTutorial.DisableTutorial();
        return true;
    }
    
    public static void DisableTutorial()
    {
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null)
		{
        	GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.isTutorialActive = false;
        }
    }
    
    public bool CompleteCurrentPhase(MiniGame mg, string[] Parameters)
    {
        return StrategyVampiresTutorial.CompleteCurrentPhase();
    }
    
    public static bool CompleteCurrentPhase()
    {
        if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null)
        {
            // Completing a phase only sets its trigger false and does not change tutorialCurPhase.
            // For phase Journal this sets "Tutorial_Phase_Journal" to false.
            GlobalsBridge.Instance.TriggerManager.SetTriggerFalse("Tutorial_Phase_" +
                GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.tutorialCurPhase.ToString());
            return true;
        }
        
        return false;
    }

    public bool ShowNextPhase(MiniGame mg, string[] Parameters)
    {
        return StrategyVampiresTutorial.ShowNextPhase();
    }
    
    public static bool ShowNextPhase()
    {
        if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null)
        {
            // Moves to the next enum value by adding one; a value that is not a defined member
            // turns into digits in the trigger name. The trigger of the phase being left is not
            // changed.
            GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.tutorialCurPhase++;
            GlobalsBridge.Instance.TriggerManager.SetTriggerTrue("Tutorial_Phase_" +
                GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.tutorialCurPhase.ToString());
            return true;
        }
        
        return false;
    }
    
    public bool ShowPrevPhase(MiniGame mg, string[] Parameters)
    {
        return StrategyVampiresTutorial.ShowPrevPhase();
    }
    
    public static bool ShowPrevPhase()
    {
        // The phase is never decremented below 0.
        if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null &&
            GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.tutorialCurPhase > 0)
        {
            GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.tutorialCurPhase--;
            GlobalsBridge.Instance.TriggerManager.SetTriggerTrue("Tutorial_Phase_" +
                GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.tutorialCurPhase.ToString());
            return true;
        }
        
        return false;
    }
    
    public bool GetCurrrentPhase(MiniGame mg, string[] Parameters, string[] Values, SIGN_COMPARE Sign)
    {
        try
        {
            // The Shower.ENUM_NAME marker is stripped from the value, and the current phase name
            // is compared with it using Sign. Any exception, such as a missing player, a null save
            // or an empty Values array, yields false.
            string CurrentPhase = Values[0].Replace(Shower.ENUM_NAME, String.Empty);
            return OperationComparator.CompareFromCondition(
				GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.tutorialCurPhase.ToString(),
				CurrentPhase, Sign);
        }
        catch
        {
            return false;
        }
    }
    
    public static bool IsTutorialActive()
    {
        if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null &&
            GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save != null)
        {
            // Unlike the other helpers, this also checks that the save exists.
            return GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.isTutorialActive;
        }
        else
        {
            return false;
        }
    }
    
    public static TutorialMessage.Phases GetCurrentPhase()
    {
        if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null)
        {
            // Returns None when there is no current player.
            return GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.tutorialCurPhase;
        }
        else
        {
            return TutorialMessage.Phases.None;
        }
    }
    
    public static bool IsPhaseCompleted(TutorialMessage.Phases phase)
    {
        // A phase counts as completed only when its trigger is in FalseState; any other state
        // counts as not completed.
        return GlobalsBridge.Instance.TriggerManager.GetTriggerState("Tutorial_Phase_" + phase.ToString()) == TriggerManager.TriggerState.FalseState;
    }
    
    public bool ShowPhase(MiniGame mg, string[] Parameters)
    {
        // The parameter, stripped of its marker, must be a defined name of the enum; otherwise
        // nothing changes and the action returns false.
        if (Enum.IsDefined(typeof(TutorialMessage.Phases), Parameters[0].Replace(Shower.ENUM_NAME, String.Empty)))
        {
			ShowPhase((TutorialMessage.Phases)(int)Enum.Parse(typeof(TutorialMessage.Phases), 
                                                                   Parameters[0].Replace(Shower.ENUM_NAME, String.Empty)));
            return true;
        }
        else
            return false;
    }
    
    public static void ShowPhase(TutorialMessage.Phases phase)
    {
        // The old phase is completed first, so its trigger ends up false and the new phase's
        // trigger true. Passing the current phase leaves its trigger true, because it is set true
        // last.
        StrategyVampiresTutorial.CompleteCurrentPhase();
		if (GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer != null)
		{
	        GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.tutorialCurPhase = phase;
	        GlobalsBridge.Instance.TriggerManager.SetTriggerTrue("Tutorial_Phase_" + 
	                GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.tutorialCurPhase.ToString());
		}
    }
	
	/// <summary>
	/// Supplies the enum names that this strategy's parameters can take.
	/// </summary>
	public override string[] GetStrategyTypeEnumValues() { return Enum.GetNames(typeof(TutorialMessage.Phases)); }
}
