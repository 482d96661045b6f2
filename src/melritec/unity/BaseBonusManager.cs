/*
 * Keeps a static bonus counter and a singleton set in Awake, and picks random map cells for
 * bonuses, retrying until the map manager reports neither an obstacle nor a busy cell.
 */
using UnityEngine;

namespace melritec.unity
{
	public class BaseBonusManager : MonoBehaviour
	{
		// Bonuses counter
		public static int BonusObjCount = 0;

		public static BaseBonusManager BaseInstance;
		
		// Awake
		protected virtual void Awake()
		{
			// Save me as singleton instance
			BaseInstance = this;
		}
		
		// Generate random bonus position
		protected Point GeneratePosition()
		{
			Point map = BaseMapManager.BaseInstance.MapSize();

			Point pos;
			do {
				// The integer Random.Range excludes its upper bound, so a 10x8 map yields X from 0
				// to 9 and Y from 0 to 7.
				pos = new Point( Random.Range( 0, map.X ), Random.Range( 0, map.Y ) );
			} while ( BaseMapManager.BaseInstance.CheckObstacle( pos ) || BaseMapManager.BaseInstance.GetMiscBusy( pos ) );

			return pos;
		}
	}
}
