/*
 * Holds an airplane's engine particle settings for moving and stopped states plus the burst timing
 * the shoot coroutine reads. Start collects the particle systems under engine, treats the first
 * three (with exactly five) or first two as main engines and the next two as small ones, and
 * applies the stop values.
 */
using UnityEngine;
using System;


namespace melritec.unity.cosmo.units
{
	public class Airplane : MonoBehaviour
	{
		public GameObject engine;
		public float TimeMove;
		public float SpeedMove;
		public float SizeMove;
		public float TimeSmallMove;
		public float SpeedSmallMove;
		public float SizeSmallMove;
		
		public float TimeStop;
		public float SpeedStop;
		public float SizeStop;
		public float TimeSmallStop;
		public float SpeedSmallStop;
		public float SizeSmallStop;
		
		[NonSerialized]
		public ParticleSystem[] engines;
		public float deltaFlyTime = 0.35f;
		public int bulletCount = 6;
		public float bulletShootTime = 0.2f;
		
		void Start() 
		{			
			engines = engine.GetComponentsInChildren<ParticleSystem>();
			int count = 2;
			if (engines.Length == 5)
			{	count = 3;	}
			for (int i = 0; i < count; i++)
			{
				engines[i].startLifetime = TimeStop;
				engines[i].startSpeed = SpeedStop;
				engines[i].startSize = SizeStop;
			}
			for (int i = count; i < count + 2; i++)
			{
				engines[i].startLifetime = TimeSmallStop;
				engines[i].startSpeed = SpeedSmallStop;
				engines[i].startSize = SizeSmallStop;
			}
		}
	}
}
