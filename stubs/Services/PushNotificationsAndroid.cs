// Stand-in for the Pushwoosh Android push plug-in: keeps the tags the game sets; sends nothing.
using System;
using System.Collections.Generic;

public static class PushNotificationsAndroid
{
	// Host side: the tags set so far, the latest value per tag.
	public static readonly Dictionary<string, string> Tags = new Dictionary<string, string>();

	public static void SetStringTag(string tagName, string tagValue)
	{
		Tags[tagName] = tagValue;
	}
}
