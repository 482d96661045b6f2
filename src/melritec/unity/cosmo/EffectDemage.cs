using UnityEngine;

namespace melritec.unity.cosmo
{
	// Hit and explosion effect prefabs of a battle (one object in the scene)
	public class EffectDemage : MonoBehaviour
	{
		public static EffectDemage Instance;

		// Hit effects by shooter: 0 scout/gun turret, 1 heavy, 2 range/laser turret, 3 fighter, 4 artillery
		public static GameObject[] hitEffects;

		// Hit effect prefabs set on the object, in the order of hitEffects
		public GameObject[] hitEffectPrefabs;
		// Explosions of a destroyed unit or building (each has a ParticleSystem), one picked at random
		public GameObject[] explosionEffects;

		private void Awake()
		{
			Instance = this;
			// hitEffects refers to the same array as hitEffectPrefabs, not a copy.
			hitEffects = hitEffectPrefabs;
		}
	}
}
