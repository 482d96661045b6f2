/*
 * Flight and timing values for a heavy unit's shot; the MeleeTank shoot branch keeps its muzzle
 * for timeBeforeDestroyMuzzle.
 */
using UnityEngine;

namespace melritec.unity.cosmo.units
{
	public class Heavy : MonoBehaviour
	{
		public GameObject heavyShoot;
		public float deltaFlyTime = 1.5f;
		public float upSpeed = 0.3f;
		public float deltaupSpeed = 0.0012f;
		public float timeOfSecondPart = 0.5f;
		
		public float downShootSpeed = 1.5f;
		public float timeBeforeDestroyMuzzle = 0.5f;
		
		public float deltaRocketDestroy = 2f;
		public float deltaSecondPartDestroy = 1.45f;
	}
}
