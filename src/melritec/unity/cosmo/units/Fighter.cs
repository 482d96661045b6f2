/*
 * Timing and prefab settings for a fighter's shot; fighterPath holds the runtime copy of fighterL.
 */
using UnityEngine;
using System;


namespace melritec.unity.cosmo.units
{
	public class Fighter : MonoBehaviour
	{
		public float deltaFlyTime;
		public GameObject fighterL;
		
		[NonSerialized]
		public GameObject fighterPath;
		public float timeBeforeShoot = 0.4f;
		public float timeAfterShootDestroyPath = 0.1f;
		public float timeAfterShootDestroyMuzzle = 0.5f;
		public float deltaRocketDestroy = 0.4f;
	}
}
