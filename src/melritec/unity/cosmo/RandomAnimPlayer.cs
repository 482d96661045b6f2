using UnityEngine;
using System.Collections.Generic;

namespace melritec.unity.cosmo
{
	// Plays a random clip of this object's Animation now and then (the flag's idle moves);
	// FlagManager switches it off while a unit carries a damaged flag
	public class RandomAnimPlayer : MonoBehaviour
	{
		// Pause between two clips, in seconds
		public float minPause = 2f;
		public float maxPause = 6f;

		private float m_Wait;

		private void Update()
		{
			m_Wait -= Time.deltaTime;
			// m_Wait starts at 0, so the first clip plays on the first frame.
			if (m_Wait > 0f) return;

			List<AnimationState> states = new List<AnimationState>();
			foreach (AnimationState state in animation)
			{
				states.Add(state);
			}
			// Needs at least one clip; with none the list is empty and indexing throws.
			AnimationState next = states[Random.Range(0, states.Count)];
			animation.CrossFade(next.name);
			m_Wait = next.length + Random.Range(minPause, maxPause);
		}
	}
}
