// Stand-in for Unity's UnityEngine.Handheld: nothing shakes.
using System;

namespace UnityEngine
{
	public class Handheld
	{
		public static void Vibrate()
		{
		}
	}
}
