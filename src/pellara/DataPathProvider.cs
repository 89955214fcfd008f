/*
 * Chooses a directory for saved data from a publisher value. Most cases append a subfolder to
 * Unity's persistent data path. Two cases build a path under the user's documents or
 * application-data folder. Any value without a case falls back to the plain persistent path.
 */
using System;
using System.IO;
using UnityEngine;

public class DataPathProvider
{
	public enum PublisherType
	{
		None,
		MacAppStore,
		PellaRaGames,
		PellaRaGamesSurvey,
		G5,
		IxviRen,
		Zallelio,
		Elmelia,
		ValdeFen,
		BigFishGames,
	}
	
	public static string CreateDataPath(PublisherType publisher)
	{
		string[] splits = Application.persistentDataPath.Split('/');
		// Joins the last two '/'-separated segments, e.g. "/x/P/Q" gives "/P/Q". This runs on
		// every call, so the persistent path must contain at least one '/'.
		string gamePath = "/"+splits[splits.Length-2]+"/"+splits[splits.Length-1];
		switch (publisher)
		{
		case PublisherType.G5:
			return Application.persistentDataPath + "/G5";
		case PublisherType.IxviRen:
			return Application.persistentDataPath + "/ixviRen";
		case PublisherType.Zallelio:
			return Application.persistentDataPath + "/Zallelio";
		case PublisherType.Elmelia:
			return Application.persistentDataPath + "/Elmelia";
		case PublisherType.ValdeFen:
			return Application.persistentDataPath + "/ValdeFen";
		case PublisherType.PellaRaGames:
			string dataDir = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
			// On macOS platforms the Documents part is replaced, so the data goes under
			// Library/Preferences instead.
			if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXDashboardPlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXWebPlayer)
				dataDir = dataDir.Replace(""+Path.DirectorySeparatorChar+"Documents", "/Library/Preferences");
			return dataDir + gamePath;
		case PublisherType.PellaRaGamesSurvey:
			return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + gamePath + "_SURVEY";
		}
		// Any publisher value not handled above ends here.
		return Application.persistentDataPath;
	}
}
