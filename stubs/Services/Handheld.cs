// Stand-in for Unity's UnityEngine.Handheld: vibration is counted, nothing shakes.
using System;

namespace UnityEngine
{
	public class Handheld
	{
		// Host side: how many times the device was asked to vibrate.
		public static int EngineVibrations { get; private set; }

		public static void Vibrate()
		{
			EngineVibrations++;
		}
	}
}
