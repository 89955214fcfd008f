/*
 * Stores named heroes and named dialogs, which are ordered lists of replicas, and looks them up by
 * name. It also holds the dialog being shown and a window name queued for removal. A hero's prefab
 * is loaded from Resources lazily, the first time GetHero finds that hero. FinishDialog fires the
 * finish event once and then drops all its subscribers.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class DialogsManager : GlobalManager
{
	public delegate void OnDialogFinishedDelegate();
	public event OnDialogFinishedDelegate OnDialogFinished;
	
	[Serializable]
	public class Hero
	{
		public string Name = string.Empty;
		/// <summary>
		/// Only the resource path is saved; Load fills in the prefab reference.
		/// </summary>
		[NonSerialized]
		public GameObject	visualRepresentation;
		public string visualRepresentationPath = string.Empty;
		public bool MainHero = false;
		[NonSerialized]
		public bool foldoutOpened = false;
		
		public Hero() {}
		public Hero(string name, GameObject visual, bool main)
		{
			Name = name;
			visualRepresentation = visual;
			MainHero = main;
		}
		
		public void Load()
		{
			visualRepresentation = (GameObject) Resources.Load(visualRepresentationPath, typeof(GameObject));
		}
	}
	public List<Hero> Heroes = new List<Hero>();
	
	[Serializable]
	public class Replica
	{
		public float Delay = 0;
		public string SpeakingHero = string.Empty;
		/// <summary>
		/// Used as the localization key when Localized is set, and shown as is otherwise or when no
		/// matching entry exists.
		/// </summary>
		public string Text = string.Empty;
		
		public bool Localized = true;
		
		public bool Sounded = true;
		
		public string SoundGroup = string.Empty;
		public string SoundName = string.Empty;
		
		public Replica() {}
		public Replica(string speaker, string text, float delay)
		{
			SpeakingHero = speaker;
			Text = text;
			Delay = delay;
		}
		
		public string LocalizedText
		{
			get
			{
				// Falls back to the raw Text when localization is off, none is loaded, the key is
				// missing or the entry is not a LocalizedString.
				if (Localized && GlobalsBridge.Instance.LocalizationManager.CurLocalization != null && GlobalsBridge.Instance.LocalizationManager.CurLocalization.ContainsKey(Text))
				{
					LocalizedString str = GlobalsBridge.Instance.LocalizationManager.CurLocalization.GetItem(Text) as LocalizedString;
					if (str != null)
						return str.text;
				}
				return Text;
			}
		}
		
		public float GetReplicaShowTime()
		{
			string txt = LocalizedText;
			
			// Example: "Come with me" splits into 3 pieces, giving 1.95 seconds. Repeated
			// separators yield empty pieces, which are counted too. A single piece uses Delay × 3
			// instead.
			string[] words = txt.Split(new char[]{' ', '\t', '\n'});
			if (words.Length > 1)
				return words.Length*0.65f;
			return Delay*3;
		}
	}
	[Serializable]
	public class Dialog
	{
		public string Name = string.Empty;
		public List<Replica> Replicas = new List<Replica>();
		
		public Dialog() {}
		public Dialog(string name)
		{
			Name = name;
		}
		
		/// <summary>
		/// Returns each distinct speaker name once, in order of first appearance.
		/// </summary>
		public string[] GetParticipants()
		{
			List<string> names = new List<string>();
			for (int index = 0; index < Replicas.Count; index++)
			{
				if (!names.Contains(Replicas[index].SpeakingHero))
					names.Add(Replicas[index].SpeakingHero);
			}
			return names.ToArray();
		}
	}
	public List<Dialog> Dialogs = new List<Dialog>();
	
	/// <summary>
	/// CurrentDialog and WindowToRemove are runtime-only and are not saved with the other fields.
	/// </summary>
	[NonSerialized]
	public Dialog CurrentDialog = null;
	
	[NonSerialized]
	public string WindowToRemove = string.Empty;
	
	public override bool Init ()
	{
		initialized = true;
		return true;
	}
	
	public string[] GetHeroesNames()
	{
		string[] names = new string[Heroes.Count];
		for (int index = 0; index < Heroes.Count; index++)
			names[index] = Heroes[index].Name;
		return names;
	}
	
	public string[] GetDialogsNames()
	{
		string[] names = new string[Dialogs.Count];
		for (int index = 0; index < Dialogs.Count; index++)
			names[index] = Dialogs[index].Name;
		return names;
	}
	
	public Hero GetHero(string hname)
	{
		for (int index = 0; index < Heroes.Count; index++)
		{
			if (Heroes[index].Name == hname)
			{
				// The prefab is loaded on the first lookup and reused afterwards; an unknown name
				// gives null.
				if (Heroes[index].visualRepresentation == null)
					Heroes[index].Load();
				return Heroes[index];
			}
		}
		return null;
	}
	
	public Dialog GetDialog(string dname)
	{
		for (int index = 0; index < Dialogs.Count; index++)
		{
			if (Dialogs[index].Name == dname)
				return Dialogs[index];
		}
		return null;
	}
	
	public void FinishDialog()
	{
		// Subscribers are cleared after the call, so each one runs for a single dialog and must
		// subscribe again for the next.
		if (OnDialogFinished != null)
		{
			OnDialogFinished();
			OnDialogFinished = null;
		}
	}
	
	public void ClearFinishEvents()
	{
		OnDialogFinished = null;
	}
}
