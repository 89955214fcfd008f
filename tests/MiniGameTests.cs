/*
 * Tests MiniGame scripting. Each Action's ActionHelper names a strategy, an operation and string
 * parameters, and each Condition's ConditionHelper is built the same way. Conditions and
 * SIGN_LOGIC signs are attached to the actions, which are handed to a MiniGame on a new
 * GameObject. Each test then calls CheckGame or a handler callback and advances the engine host
 * until a level load or trigger state shows up. Most tests also check that no exception was
 * recorded.
 */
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
			// Clears the static GlobalsBridge instance before registering prefabs, so each test
			// starts from a null instance.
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

		/// <summary>
		/// Sorts the mixed arguments by type, keeping their order in two lists: (A, AND, B) gives
		/// Conditions [A, B] and ConditionSigns [AND]. Anything that is not a Condition is cast to
		/// SIGN_LOGIC, so any other argument throws an InvalidCastException.
		/// </summary>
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

		/// <summary>
		/// Init runs with MixName set and myMix null, and Actions is assigned only afterwards, so
		/// the given actions replace whatever list Init left.
		/// </summary>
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
		public void GoByWayRunsOnlyWhenTheTriggersHold()
		{
			// With only DoorOpen true, the AND of both triggers fails, and two seconds of running
			// must leave the level unchanged.
			MiniGame door = Scene("VampiresMix", When(Act("LevelSystem", "GoByWay", "QuestBasis"), TriggerIs("DoorOpen"), SIGN_LOGIC.AND, TriggerIs("LightOn")));
			Triggers.SetTriggerTrue("DoorOpen");
			door.CheckGame();
			EngineHost.RunSeconds(2f);
			Assert.NotEqual("QuestBasis", Application.loadedLevelName);

			Triggers.SetTriggerTrue("LightOn");
			door.CheckGame();
			// The second CheckGame sees both triggers true, and the load is polled for up to five
			// seconds.
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "QuestBasis", 5f));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void AFinishedMiniGameRunsItsExitActions()
		{
			InLevel("Vault_MG_Puzzle");
			Condition completed = new Condition();
			completed.helper = new ConditionHelper("StrategyMGType", "OnGameCompleted");
			MiniGame mg = Scene("HOGameMix", When(Act("TriggerSystem", "SetTriggerTrue", "VaultOpened"), completed));
			MGMainHandler handler = mg.gameObject.AddComponent<MGMainHandler>();
			// the level's MGLevel: the interface in its mini-game state, whose hint the handler resets and charges
			MiniGameLevel();
			EngineHost.RunFrames(2);
			// The handler is completed directly, and the trigger is still not TrueState right
			// after the call, so the exit action takes effect only as the engine runs on.
			handler.OnGameCompleted(0.5f);
			Assert.NotEqual(TriggerManager.TriggerState.TrueState, Triggers.GetTriggerState("VaultOpened"));
			Assert.True(EngineHost.RunUntil(() => Triggers.GetTriggerState("VaultOpened") == TriggerManager.TriggerState.TrueState, 2f));
			Assert.Empty(EngineHost.Exceptions);
			AHint.globalHintDelegate = null; // the handler's static subscription outlives the scene

		}

		[Fact]
		public void AnUnknownStrategyIsLoggedAndTheOthersStillRun()
		{
			List<string> errors = new List<string>();
			Application.RegisterLogCallback((text, stack, type) => { if (type == LogType.Error) errors.Add(text); });
			// Four actions run in order: a trigger SetTriggerTrue on BaseMix, an unknown strategy,
			// an unknown AudioSystem operation and a level change. The test expects the level
			// still to load and the trigger to stay UnAssigned.
			Scene("BaseMix",
				Act("TriggerSystem", "SetTriggerTrue", "NotInBaseMix"),
				Act("NoSuchStrategy", "Run"),
				Act("AudioSystem", "NoSuchOperation"),
				Act("LevelSystem", "GoByWay", "QuestBasis")).CheckGame();
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "QuestBasis", 5f));
			Assert.Equal(TriggerManager.TriggerState.UnAssigned, Triggers.GetTriggerState("NotInBaseMix"));
			// Exactly two logged errors name TriggerSystem or NoSuchStrategy; the unknown
			// AudioSystem operation is not counted by this filter.
			Assert.Equal(2, errors.FindAll(e => e.Contains("TriggerSystem") || e.Contains("NoSuchStrategy")).Count);
		}
	}
}
