/*
 * Shot timing: the range branch waits timeBeforeShoot, then timeBeforeDestroyMuzzle more.
 */
using UnityEngine;
using System;

namespace melritec.unity.cosmo.units
{
	public class Range : MonoBehaviour
	{
		
		public float deltaFlyTime = 1f;
		public float deltaRocketDestroy = 1f;
		public float timeBeforeShoot = 0.5f;
		public float timeBeforeDestroyMuzzle = 2f;
	}
}
