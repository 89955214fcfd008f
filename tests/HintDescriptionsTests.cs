using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// The hint on the shipped descriptions (Resources/Hint/Descriptions): the game booted, a location with the scene objects its steps name.
	public class HintDescriptionsTests : BootedGameTest
	{
		// a location's scene holding these objects (a path: parent/child)
		internal static System.Action Holding(params string[] objects)
		{
			return () =>
			{
				foreach (string path in objects)
				{
					string[] names = path.Split('/');
					GameObject parent = names.Length > 1 ? GameObject.Find(names[0]) ?? new GameObject(names[0]) : null;
					Child(parent, names[names.Length - 1], typeof(BoxCollider));
				}
			};
		}

		static HintManager.HintResult Hint() { return GlobalsBridge.Instance.HintManager.FindObjectToShow(); }

		static string Hinted()
		{
			GameObject hinted = Hint().hintedObjects?.FirstOrDefault(o => o != null);
			return hinted != null ? hinted.name : null;
		}

		[Fact]
		public void InThePrisonTheHintFollowsTheStepsAndOnceAllAreDoneLeadsThroughTheTunnelToTheVault()
		{
			GoTo("Prison", Holding("Door", "HO_Pliers", "Grates/GrateClose"));
			Assert.Equal("Door", Hinted());
			Triggers.SetLevelTriggerTrue("Prison", "ZackDialog");
			Assert.Equal("HO_Pliers", Hinted());
			Triggers.SetTriggerTrue("Prison_HO_PliersPicked");
			Assert.Equal("GrateClose", Hinted());

			Triggers.SetLevelTriggerTrue("Prison", "GrateOpen");
			Assert.Equal("Vault", Hint().locationName);
			Assert.Equal("Game/Vault/MG_Puzzle", Save.hintCurrentAimPath);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void AStepInAnotherLocationIsTheSavedAimAndTheRestartedPlayerIsHintedAtItThere()
		{
			Triggers.SetLevelTriggerTrue("JessHouse", "BushesOpened");
			Triggers.SetLevelTriggerTrue("JessHouse", "AmuletOpened");
			GoTo("JessHouse", Holding("Lawrence", "Bushes", "Amulet", "VampireLock"));
			// Lawrence waits for the street phone's call, which needs Lawrence's number by the phone first
			HintManager.HintResult hint = Hint();
			Assert.Equal("CenterStreet", hint.locationName);
			Assert.DoesNotContain(hint.hintedObjects, o => o != null);
			Assert.Equal("Game/CenterStreet/PhoneNumberWasAttached", Save.hintCurrentAimPath);

			Restart();
			GoTo("CenterStreet", Holding("Oldman", "Phone"));
			// without the saved aim the first open step of the street would be the old man's
			Assert.Equal("Phone", Hinted());
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
