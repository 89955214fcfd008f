/*
 * Checks text lookups through LocalizationStringMounter against the shipped localization data, and
 * what happens when no data is found. The constructor routes Debug.Output into a list as "type:
 * text" lines, so tests can assert on logged errors and warnings. The tests cover a static lookup
 * by id, a mounter component filling its text mesh on the first step, and a language with no data.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// Texts of the game from the shipped localization data.
	public class LocalizationTests : EngineTest
	{
		readonly List<string> log = new List<string>();

		public LocalizationTests()
		{
			GamePrefabs.Register();
			GlobalsBridge.Instance = null;
			// Errors and warnings appear in the log as, for example, "Error: Not found:
			// G_NoSuchString".
			Debug.Output = (text, type) => log.Add(type + ": " + text);
		}

		[Fact]
		public void GetRightNameGivesTheShippedTextFollowingATextRef()
		{
			Assert.Equal("Later", LocalizationStringMounter.GetRightName("G_RateLaterButton"));
			// The shipped entry follows a text reference to reach the final text.
			Assert.Equal("Saw", LocalizationStringMounter.GetRightName("I_SawUncompleted"));
			Assert.DoesNotContain(log, l => l.StartsWith("Error"));
		}

		[Fact]
		public void GetRightNameOfAnUnknownIdGivesAnEmptyTextAndLogsNotFound()
		{
			Assert.Equal(string.Empty, LocalizationStringMounter.GetRightName("G_NoSuchString"));
			Assert.Contains("Error: Not found: G_NoSuchString", log);
		}

		[Fact]
		public void AStringMounterPutsTheLocalizedTextInItsStylesFontOnItsTextMesh()
		{
			GameObject label = new GameObject("RateButtonLabel", typeof(tk2dTextMesh));
			label.AddComponent<LocalizationStringMounter>().LocalizationString = "G_RateRateButton";
			EngineHost.Step();

			tk2dTextMesh text = label.GetComponent<tk2dTextMesh>();
			Assert.Equal("Rate", text.text);
			// The font comes from the string's style, not from the text mesh's own setting.
			Assert.Equal("Georgia28", text.font.name);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void WithoutDataForTheLanguageTextsAreEmptyAndMountersKeepTheirText()
		{
			// Pointing resources at a fresh empty temporary folder leaves no localization data at
			// all.
			Resources.RootFolder = Directory.CreateTempSubdirectory("loc-data").FullName;	// no data for the language
			GameObject label = new GameObject("Label", typeof(tk2dTextMesh));
			label.GetComponent<tk2dTextMesh>().text = "Play";
			label.AddComponent<LocalizationStringMounter>().LocalizationString = "MM_Play";
			EngineHost.Step();

			Assert.Null(GlobalsBridge.Instance.LocalizationManager.CurLocalization);
			Assert.Equal(string.Empty, LocalizationStringMounter.GetRightName("MM_Play"));
			// With no localization, the mounter leaves the text that was already on the mesh.
			Assert.Equal("Play", label.GetComponent<tk2dTextMesh>().text);
			Assert.Contains(log, l => l.StartsWith("Warning: No localization found"));
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
