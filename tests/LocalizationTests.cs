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
			Debug.Output = (text, type) => log.Add(type + ": " + text);
		}

		[Fact]
		public void GetRightNameGivesTheShippedTextFollowingATextRef()
		{
			Assert.Equal("Later", LocalizationStringMounter.GetRightName("G_RateLaterButton"));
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
			Assert.Equal("Georgia28", text.font.name);
			Assert.Empty(EngineHost.Exceptions);
		}

		// a data folder of our own holding the given files (path under Localization/EN, xml body)
		static void Data(params string[] files)
		{
			Resources.RootFolder = Directory.CreateTempSubdirectory("loc-data").FullName;
			for (int i = 0; i < files.Length; i += 2)
			{
				string file = Path.Combine(Resources.RootFolder, "Localization", "EN", files[i], "localization.xml");
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				File.WriteAllText(file, "<Resources>" + files[i + 1] + "</Resources>");
			}
		}

		[Fact]
		public void WithoutDataForTheLanguageTextsAreEmptyAndMountersKeepTheirText()
		{
			Data();
			GameObject label = new GameObject("Label", typeof(tk2dTextMesh));
			label.GetComponent<tk2dTextMesh>().text = "Play";
			label.AddComponent<LocalizationStringMounter>().LocalizationString = "MM_Play";
			EngineHost.Step();

			Assert.Null(GlobalsBridge.Instance.LocalizationManager.CurLocalization);
			Assert.Equal(string.Empty, LocalizationStringMounter.GetRightName("MM_Play"));
			Assert.Equal("Play", label.GetComponent<tk2dTextMesh>().text);
			Assert.Contains(log, l => l.StartsWith("Warning: No localization found"));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void TheFirstLoadedItemOfAnIdWinsAndARefToAMissingIdGivesNoText()
		{
			Data("strings", "<string id='Title' text='Vampires'/><string id='Sub' textRef='Nothing'/>",
				"fonts", "<font id='F' name='Arial'/><style id='Title' font='F' size='20'/>");
			LocalizationManager.Localization loc = GlobalsBridge.Instance.LocalizationManager.CurLocalization;

			Assert.Equal("Vampires", LocalizationStringMounter.GetRightName("Title"));
			Assert.Contains("Warning: Item Title already exists.", log);
			Assert.IsType<LocalizedFont>(loc.GetItem("F"));
			Assert.Null(loc.GetItem<LocalizedStyle>("Title"));
			Assert.Equal(string.Empty, LocalizationStringMounter.GetRightName("Sub"));
			Assert.Null(loc.GetItem(null));
		}
	}
}
