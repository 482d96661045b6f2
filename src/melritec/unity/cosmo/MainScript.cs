using UnityEngine;
namespace melritec.unity.cosmo
{
    public class MainScript : MonoBehaviour
    {
        public GameObject settingsPrefab;
        public GameObject prefabsLibraryPrefab;
		public GameObject AchivePrefab;

         public void Awake()
        {
            Utils.InitLog();

            Log.message("MainScript::Awake");

            Utils.createSingleton("GameSettingsGO", settingsPrefab);
            Utils.createSingleton("PrefabsLibraryGO", prefabsLibraryPrefab);
            Utils.createSingleton("AchivePrefab", PrefabsLibrary.Instance.AchivePrefab);
			Utils.createSingleton("Versions", PrefabsLibrary.Instance.Versions);

            
        }

        public  void Start()
        {
			
#if UNITY_EDITOR
            Log.show();
#endif
			
            if(Music.Instance!=null) {
				Music.Instance.Stop();
			}

            Screen.sleepTimeout = SleepTimeout.NeverSleep;


        }

    }
}
