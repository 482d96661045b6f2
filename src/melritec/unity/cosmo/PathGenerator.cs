using System;
using UnityEngine;
using melritec.unity.cosmo.units;
using Random = UnityEngine.Random;

namespace melritec.unity.cosmo
{
	// Flight of one artillery rocket (on the Arta rocket prefab): an arc from where it was fired
	// to near the target, in game time; then OnEndMove
	public class PathGenerator : MonoBehaviour
	{
		public event Action OnEndMove;

		private Vector3 m_From;
		private Vector3 m_To;
		private Vector3 m_Up;
		private float m_Height;
		private float m_Time;
		private float m_Elapsed;

		private void Start()
		{
			Art art = Unit.shootingUnit.art;
			m_From = transform.position;
			// Rockets of a salvo land within deltaRadius of the target, their arcs leaning up to deltaAngle aside
			m_To = BaseUnit.targetPos + Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * Vector3.forward * art.deltaRadius;
			m_Up = Quaternion.AngleAxis(Random.Range(-art.deltaAngle, art.deltaAngle), m_To - m_From) * Vector3.up;
			// Top of a shell going up at upSpeed, slowed by deltaUpSpeed each step
			m_Height = art.upSpeed * art.upSpeed / (2f * art.deltaUpSpeed);
			// It leaves later than the shot starts, so it lands in the shot's fly time
			m_Time = BaseUnit.flyTime - art.deltaMinusFlyTime;
		}

		private void Update()
		{
			m_Elapsed += Time.deltaTime;
			// Past m_Time t stays 1, so the rocket ends exactly on m_To; with m_Time zero or below
			// it lands on the first frame and never divides.
			float t = m_Elapsed >= m_Time ? 1f : m_Elapsed / m_Time;
			// The lift 4·h·t·(1−t) is 0 at both ends and h at t = 0.5 (0.75·h at t = 0.25).
			Vector3 pos = Vector3.Lerp(m_From, m_To, t) + m_Up * (4f * m_Height * t * (1f - t));
			// LookRotation needs a nonzero direction; a frame without movement keeps the old
			// facing.
			if (pos != transform.position)
			{
				transform.rotation = Quaternion.LookRotation(pos - transform.position);
			}
			transform.position = pos;

			if (t >= 1f)
			{
				// Disabled first, so OnEndMove fires only once.
				enabled = false;
				if (OnEndMove != null)
				{
					OnEndMove();
				}
			}
		}
	}
}
