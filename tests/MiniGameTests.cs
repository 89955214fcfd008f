using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// The scripting of scene objects: MiniGame actions run strategy operations when their conditions hold.
	public class MiniGameTests : EngineTest
	{
		public MiniGameTests()
		{
			GlobalsBridge.Instance = null;
			GamePrefabs.Register();
		}

		static Action Act(string strategy, string operation, params string[] parameters)
		{
			Action action = new Action();
			action.helper = new ActionHelper(strategy, operation) { paramValues = parameters };
			return action;
		}

		// a TriggerSystem check: the trigger is in the TrueState
		static Condition TriggerIs(string trigger)
		{
			Condition condition = new Condition();
			condition.helper = new ConditionHelper("TriggerSystem", "GetTriggerState")
				{ paramValues = new[] { trigger }, valueValues = new[] { "TrueState" + Shower.ENUM_NAME } };
			return condition;
		}

		static Action When(Action action, params object[] conditionsAndSigns)
		{
			foreach (object o in conditionsAndSigns)
			{
				if (o is Condition)
					action.Conditions.Add((Condition)o);
				else
					action.ConditionSigns.Add((SIGN_LOGIC)o);
			}
			return action;
		}

		static MiniGame Scene(string mix, params Action[] actions)
		{
			MiniGame mg = new GameObject("Door").AddComponent<MiniGame>();
			mg.MixName = mix;
			mg.myMix = null;
			mg.Init();
			mg.Actions = new List<Action>(actions);
			return mg;
		}

		[Fact]
		public void GoByWayRunsOnlyWhenTheTriggerHolds()
		{
			MiniGame door = Scene("VampiresMix", When(Act("LevelSystem", "GoByWay", "QuestBasis"), TriggerIs("DoorOpen")));
			door.CheckGame();
			EngineHost.RunSeconds(2f);
			Assert.NotEqual("QuestBasis", Application.loadedLevelName);

			Triggers.SetTriggerTrue("DoorOpen");
			door.CheckGame();
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "QuestBasis", 5f));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void AFinishedMiniGameRunsItsExitActions()
		{
			Application.LoadLevel("Vault_MG_Puzzle");
			EngineHost.Step();
			Condition completed = new Condition();
			completed.helper = new ConditionHelper("StrategyMGType", "OnGameCompleted");
			MiniGame mg = Scene("HOGameMix", When(Act("TriggerSystem", "SetTriggerTrue", "VaultOpened"), completed));
			MGMainHandler handler = mg.gameObject.AddComponent<MGMainHandler>();
			// the level's MGLevel: the interface in its mini-game state, whose hint the handler resets and charges
			MiniGameLevel();
			EngineHost.RunFrames(2);
			handler.OnGameCompleted(0.5f);
			Assert.NotEqual(TriggerManager.TriggerState.TrueState, Triggers.GetTriggerState("VaultOpened"));
			Assert.True(EngineHost.RunUntil(() => Triggers.GetTriggerState("VaultOpened") == TriggerManager.TriggerState.TrueState, 2f));
			Assert.Empty(EngineHost.Exceptions);
			AHint.globalHintDelegate = null; // the handler's static subscription outlives the scene

		}

		[Theory]
		[InlineData(true, false, SIGN_LOGIC.AND, false)]
		[InlineData(true, true, SIGN_LOGIC.AND, true)]
		[InlineData(false, true, SIGN_LOGIC.OR, true)]
		[InlineData(false, false, SIGN_LOGIC.OR, false)]
		public void ConditionsFoldWithTheirSigns(bool a, bool b, SIGN_LOGIC sign, bool performed)
		{
			if (a) Triggers.SetTriggerTrue("A");
			if (b) Triggers.SetTriggerTrue("B");
			Scene("VampiresMix", When(Act("TriggerSystem", "SetTriggerTrue", "Done"), TriggerIs("A"), sign, TriggerIs("B"))).CheckGame();
			Assert.Equal(performed, Triggers.GetTriggerState("Done") == TriggerManager.TriggerState.TrueState);
		}

		[Fact]
		public void FoldingGoesLeftToRight()
		{
			// (A OR B) AND C: with A and B true, C false, nothing runs; the other grouping would run it
			Triggers.SetTriggerTrue("A");
			Triggers.SetTriggerTrue("B");
			Scene("VampiresMix", When(Act("TriggerSystem", "SetTriggerTrue", "Done"),
				TriggerIs("A"), SIGN_LOGIC.OR, TriggerIs("B"), SIGN_LOGIC.AND, TriggerIs("C"))).CheckGame();
			Assert.NotEqual(TriggerManager.TriggerState.TrueState, Triggers.GetTriggerState("Done"));
		}

		[Fact]
		public void AnUnknownStrategyIsLoggedAndTheOthersStillRun()
		{
			List<string> errors = new List<string>();
			Application.RegisterLogCallback((text, stack, type) => { if (type == LogType.Error) errors.Add(text); });
			Scene("BaseMix",
				Act("TriggerSystem", "SetTriggerTrue", "NotInBaseMix"),
				Act("NoSuchStrategy", "Run"),
				Act("AudioSystem", "NoSuchOperation"),
				Act("LevelSystem", "GoByWay", "QuestBasis")).CheckGame();
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "QuestBasis", 5f));
			Assert.Equal(TriggerManager.TriggerState.UnAssigned, Triggers.GetTriggerState("NotInBaseMix"));
			Assert.Equal(2, errors.FindAll(e => e.Contains("TriggerSystem") || e.Contains("NoSuchStrategy")).Count);
		}

		[Theory]
		[InlineData("10", "9", SIGN_COMPARE.GREATER, true)]
		[InlineData("10", "9.5", SIGN_COMPARE.LESS, false)]
		[InlineData("b10", "b9", SIGN_COMPARE.GREATER, false)]
		[InlineData("b", "a", SIGN_COMPARE.GREATEROREQUAL, true)]
		[InlineData("1.0", "1", SIGN_COMPARE.EQUAL, false)]
		[InlineData("1.0", "1", SIGN_COMPARE.LESSOREQUAL, true)]
		[InlineData("x", "X", SIGN_COMPARE.NOTEQUAL, true)]
		public void ComparatorOrdersNumbersByValueAndTextOrdinally(string value, string condition, SIGN_COMPARE sign, bool result)
		{
			Assert.Equal(result, OperationComparator.CompareFromCondition(value, condition, sign));
		}
	}
}
