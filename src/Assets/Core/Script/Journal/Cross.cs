/*
 * Serializable base for journal objects that returns its stored type and, by default, empty
 * bounds.
 */
using UnityEngine;

[System.Serializable]
public class IJournalObject {
	public JournalManager.JournalNote.JOURNAL_OBJECT_TYPE Type;

	public virtual Bounds GetBounds() {
		return new Bounds();
	}

	public virtual JournalManager.JournalNote.JOURNAL_OBJECT_TYPE GetJournalType() {
		return Type;
	}
}
