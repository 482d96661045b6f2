using UnityEngine;

namespace melritec.unity.cosmo
{
	// Loads scenes for the menus and battles; one instance lives through every scene (made from StartScene.LevelLoaderPrefab).
	// A loading screen would go here; this one loads the scene directly.
	public class LevelLoader : MonoBehaviour
	{
		public static LevelLoader Instance;

		private void Awake()
		{
			// Each Awake overwrites Instance, so the newest copy wins; an older copy kept by
			// DontDestroyOnLoad stays alive.
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}

		public void LoadLevel(string scene)
		{
			Application.LoadLevel(scene);
		}
	}
}
