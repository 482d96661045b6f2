using UnityEngine;

namespace melritec.unity.cosmo
{
	// Build version settings, set on the PrefabsLibrary.Versions prefab; one instance lives through every scene.
	// The test (demo) version opens only the first MissionsOpen missions and shows the Buy button (a link to the store).
	public class Versions : MonoBehaviour
	{
		public static Versions Instance;

		// Store page of the full game.
		public static string appMarketURL = "market://details?id=com.melritec.cosmobattles";

		public bool TestVesrion = true;
		public int MissionsOpen = 20;

		private void Awake()
		{
			// Instance points at the copy whose Awake ran last, and DontDestroyOnLoad keeps it
			// alive across scene loads.
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}
}
