/*
 * Plain container of tuning values for a rocket-firing unit: rocket count bounds, flight, destroy
 * and disable delays, climb speed, and angle and radius ranges. rocketShoot and artList are not
 * serialized; artList starts as an empty list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace melritec.unity.cosmo.units
{
	public class Art : MonoBehaviour
	{
		
		public int minRocketShoot;
		public int maxRocketShoot;
		
		[NonSerialized]
		public int rocketShoot;
		
		public float SOME_FIELD = 23.5f;
		public float deltaFlyTime = 2f;
		public float deltaRocketDestroy = 0.5f;
		public float deltaRocketDisable = 0.3f;
		public float deltaMinusFlyTime = 0.7f;
		public float upSpeed = 0.7f;
		public float deltaUpSpeed = 0.025f;
		public float deltaAngle = 15f;
		public float deltaRadius = 0.12f;
		public float minRaius = 0.1f;
		public float maxRadius = 0.2f;
		public float minAngle = 10f;
		public float maxAngle = 25f;
		
		[NonSerialized]
		public List<GameObject> artList = new List<GameObject>();
	}
}
