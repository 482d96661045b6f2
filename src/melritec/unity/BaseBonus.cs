using UnityEngine;

namespace melritec.unity
{
	// Base class of various map bonuses
	public partial class BaseBonus : MonoBehaviour {
		public BonusInfoType BonusType;
		public BaseSpawnController Spawn;

		// do we hawe destroyed by hand
		protected bool m_WasDestroyed = false;

		// Bonus position on the grid
		private Point MapPosition_;
		public Point MapPosition {
			get {
				return MapPosition_;
			}
			set {
				MapPosition_ = value;
			}
		}

		// Do any action on taking this bonus 
		public void PickupAnim() {
			animation.CrossFade("Pickup_pickup");
			Destruct();
			// Destruct runs at once, but the object lives until the pickup clip ends so the
			// animation can play.
			Destroy(gameObject, animation["Pickup_pickup"].length);
		}

		// Manage explicit object destruction
		private void OnDestroy() {
			// Skips Destruct when the flag shows it already ran, so cleanup is not repeated.
			if (!m_WasDestroyed) {
				Destruct();
			}
		}
	}
}
