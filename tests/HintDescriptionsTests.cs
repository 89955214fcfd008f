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
					// Paths with the same parent share it. A single name gets no parent.
					GameObject parent = names.Length > 1 ? GameObject.Find(names[0]) ?? new GameObject(names[0]) : null;
					// Only the last name is created, so "a/b/c" puts c directly under a.
					Child(parent, names[names.Length - 1], typeof(BoxCollider));
				}
			};
		}

		static HintManager.HintResult Hint() { return GlobalsBridge.Instance.HintManager.FindObjectToShow(); }

		static string Hinted()
		{
			// Null when nothing is hinted or every hinted object is null.
			GameObject hinted = Hint().hintedObjects?.FirstOrDefault(o => o != null);
			return hinted != null ? hinted.name : null;
		}

		// a location's scripting with its scene camera and the passage forward to DESTINATION
		static System.Action Location(string destination)
		{
			return () =>
			{
				SceneCamera();
				LocationScripting();
				GameObject way = Child(null, "To" + destination, typeof(BoxCollider));
				way.transform.position = new Vector3(3f, 0f, 0f);
				ObjectPassType pass = way.AddComponent<ObjectPassType>();
				pass.Type = ObjectPassType.PassType.LevelForward;
				pass.Destination = destination;
			};
		}

		// the icon of the passage's tip
		static GameObject Tip(string passage) { return GameObject.Find(passage).GetComponentInChildren<ObjectPassTypeBlocker>().ACursor; }

		[Fact]
		public void InThePrisonTheHintFollowsTheStepsAndOnceAllAreDoneLeadsThroughTheTunnelToTheVault()
		{
			// come from the Tunnel: the interface is kept from the level before
			GoTo("Tunnel", Location("Vault"));
			// The combined delegates run in order, so the scene objects exist before the location
			// scripting.
			GoTo("Prison", Holding("Door", "HO_Pliers", "Grates/GrateClose") + Location("Tunnel"));
			Assert.Equal("Door", Hinted());
			Triggers.SetLevelTriggerTrue("Prison", "ZackDialog");
			Assert.Equal("HO_Pliers", Hinted());
			Triggers.SetTriggerTrue("Prison_HO_PliersPicked");
			Assert.Equal("GrateClose", Hinted());

			Triggers.SetLevelTriggerTrue("Prison", "GrateOpen");
			// With every Prison step done, the aim moves to the Vault and is saved.
			Assert.Equal("Vault", Hint().locationName);
			Assert.Equal("Game/Vault/MG_Puzzle", Save.hintCurrentAimPath);

			// the interface's hint tapped shows the way to the Tunnel; the passage taken at once, the hint's first tap there
			// shows the way on
			Camera interfaceCamera = GameInterfaceManager.Instance.mainInterfaceCamera;
			LocationHint hint = Assert.IsType<LocationHint>(AHint.instance);
			// Waits up to 300 seconds for the hint to finish its current process.
			Assert.True(EngineHost.RunUntil(() => !hint.IsProcess, 300f));
			Click(interfaceCamera, hint.gameObject);
			Assert.NotNull(Tip("ToTunnel"));
			GoTo("Tunnel", Location("Vault"));
			// Arriving shows no tip until the hint is tapped again.
			Assert.Null(Tip("ToVault"));
			Click(interfaceCamera, hint.gameObject);
			Assert.NotNull(Tip("ToVault"));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void AStepInAnotherLocationIsTheSavedAimAndTheRestartedPlayerIsHintedAtItThere()
		{
			// Both are set before entering, so those steps are already done.
			Triggers.SetLevelTriggerTrue("JessHouse", "BushesOpened");
			Triggers.SetLevelTriggerTrue("JessHouse", "AmuletOpened");
			GoTo("JessHouse", Holding("Lawrence", "Bushes", "Amulet", "VampireLock"));
			// Lawrence waits for the street phone's call, which needs Lawrence's number by the phone first
			HintManager.HintResult hint = Hint();
			Assert.Equal("CenterStreet", hint.locationName);
			// The aim lies elsewhere, so no object here is hinted.
			Assert.DoesNotContain(hint.hintedObjects, o => o != null);
			Assert.Equal("Game/CenterStreet/PhoneNumberWasAttached", Save.hintCurrentAimPath);

			// The saved aim outlasts the restart.
			Restart();
			GoTo("CenterStreet", Holding("Oldman", "Phone"));
			// without the saved aim the first open step of the street would be the old man's
			Assert.Equal("Phone", Hinted());
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
