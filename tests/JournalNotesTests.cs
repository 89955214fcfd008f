using UnityEngine;
using Xunit;
using static Tests.Scenes;

namespace Tests
{
	/// The journal's shipped notes (the JournalManager prefab): the game booted, in a location, with the interface's journal count.
	public class JournalNotesTests : BootedGameTest
	{
		[Fact]
		public void AStoryStepsTriggerAddsItsNoteToTheJournalsCountAndEveryNoteHasItsText()
		{
			Triggers.SetTriggerTrue("Tutorial_Was_Choosed");
			GoTo("Prison", HintDescriptionsTests.Holding("Door"));
			Panel();
			JournalNumericInInventoryPanel count = JournalButton.instance.Bubble.GetComponent<JournalNumericInInventoryPanel>();
			EngineHost.Step();

			// the step the Prison's door sets, named as the level script names it
			Triggers.SetLevelTriggerTrue("Prison", "ZackDialog");
			// The same 3.5 s wait as the journal count test lets the bubble update.
			EngineHost.RunSeconds(3.5f);
			Assert.Equal("1", count.numericText.text);
			// Every shipped note, not only the one just added, must have a non-empty first text.
			Assert.All(GlobalsBridge.Instance.JournalManager.Notes, note => Assert.NotEqual(string.Empty, note.Content[0].Text.Text));
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
