// Stand-in for the Unity engine: SystemInfo and Handheld of the Android phone the start plays, which has a vibrator.
using System;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static bool supportsVibration { get { return true; } }
	}

	public static class Handheld
	{
		// There is no motor: each vibration is counted and printed, as the store URL is.
		public static int vibrations;

		public static void Vibrate()
		{
			vibrations++;
			Console.WriteLine("[vibrates]");
		}
	}
}
