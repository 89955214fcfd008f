// Stand-in for the Apsalar analytics SDK: keeps the events the game sends, in order; sends nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Apsalar : MonoBehaviour
{
	// Host side: every event sent so far, oldest first.
	public static readonly List<string> SentEvents = new List<string>();

	public static void SendEvent(string eventName)
	{
		SentEvents.Add(eventName);
	}
}
