// Stand-in for the Unity engine: SystemInfo and Handheld of a device without a vibrator.
namespace UnityEngine
{
	public static class SystemInfo
	{
		public static bool supportsVibration { get { return false; } }
	}

	public static class Handheld
	{
		// There is nothing to vibrate.
		public static void Vibrate()
		{
		}
	}
}
