// Stand-in for the Unity engine: Application (level loading through Player, platform, quit, URLs, data folder).
using System;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		WindowsPlayer = 2,
		IPhonePlayer = 8,
		Android = 11
	}

	public static class Application
	{
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static int loadedLevel { get; internal set; } = -1;
		public static string loadedLevelName { get; internal set; } = "";
		public static bool isPlaying { get { return true; } }
		public static string persistentDataPath { get { return PlayerPrefs.DataFolder(); } }

		public static void LoadLevel(string name)
		{
			Player.LoadScene(name);
		}

		public static void LoadLevel(int index)
		{
			Player.LoadScene(Player.SceneName(index));
		}

		public static void Quit()
		{
			Player.quit = true;
		}

		public static void OpenURL(string url)
		{
			// Only prints the URL; Unity opens it.
			Console.WriteLine("[would open URL] " + url);
		}
	}
}
