using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// The story's data: the journal manager with its notes.
/// </summary>
public static partial class GamePrefabs
{
	static partial void RegisterStory()
	{
		EngineHost.RegisterPrefab("Globals/JournalManager", JournalManagerPrefab);
	}

	// the journal: one note a board for each story step of the hint descriptions (Resources/Hint/Descriptions), in the
	// order of the levels, shown once the trigger that step sets is true; its text is the string J_<location>_<step>
	static GameObject JournalManagerPrefab()
	{
		GameObject go = new GameObject("JournalManager");
		JournalManager journal = go.AddComponent<JournalManager>();
		List<LocationDescription> locations = new List<LocationDescription>();
		foreach (TextAsset data in Resources.LoadAll(HintManager.storagePath, typeof(TextAsset)))
			locations.Add(LocationDescription.Load(data));
		XmlDocument levels = new XmlDocument();
		levels.LoadXml(((TextAsset)Resources.Load(LevelsManager.DataPath, typeof(TextAsset))).text);
		Func<LocationDescription, int> id = l => int.Parse(levels.SelectSingleNode("//level[@name='" + l.Name + "']/@id").Value);
		locations.Sort((a, b) => id(a).CompareTo(id(b)));
		foreach (LocationDescription location in locations)
		{
			foreach (StateNode step in location.Childs)
			{
				TriggeredState triggered = step as TriggeredState;
				if (triggered == null || step is TransferState)
					continue;
				JournalManager.JournalNote note = new JournalManager.JournalNote(location.Name + "_" + step.Name);
				// the trigger manager keeps its keys lower-cased, and the journal compares notes against them
				note.Trigger = triggered.Trigger.ToLower();
				note.UseTrigger = true;
				note.EndMarker = JournalManager.JournalNote.JOURNAL_NOTE_MARKER.NEW_PAGE;
				TextJournalObject text = new TextJournalObject();
				text.Localized = true;
				text.LocalizsedParameter = "J_" + note.Name;
				note.AddItem(text);
				journal.AddItem(note);
			}
		}
		return go;
	}
}
