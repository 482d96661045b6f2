using UnityEngine;

namespace melritec.unity.cosmo
{
	/**
	 * 地面: map size in cells (x = columns i, y = rows j). Sits on "Ground", which the scene creates
	 * before the map, so Instance is set when MapManager.Awake reads it.
	 */
	public class GroundManager : MonoBehaviour
	{
		/// <summary>
		/// Awake assigns this, so if a scene holds two grounds, the last one to wake wins.
		/// </summary>
		public static GroundManager Instance;

		public Vector2 mapSize;

		void Awake()
		{
			Instance = this;
		}
	}
}
