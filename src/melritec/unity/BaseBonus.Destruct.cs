using UnityEngine;

namespace melritec.unity
{
	// The other half of BaseBonus
	public partial class BaseBonus
	{
		// The bonus leaves the map (picked up or destroyed): forget it everywhere.
		// Callers destroy the object (PickupAnim after its animation, or it is already being destroyed).
		public void Destruct()
		{
			m_WasDestroyed = true;
			cosmo.BonusManager.BonusObjects.Remove(this as cosmo.Bonus);
			// BonusObjCount mirrors the list size, so it is refreshed right after the removal.
			BaseBonusManager.BonusObjCount = cosmo.BonusManager.BonusObjects.Count;
			// The cell is cleared only while it still shows a bonus, so any other misc type set
			// there is kept.
			if (BaseMapManager.BaseInstance != null && MapPosition != Point.Unspecified
				&& BaseMapManager.BaseInstance.GetMiscType(MapPosition) == MiscType.Bonus)
				BaseMapManager.BaseInstance.SetMiscBusy(MapPosition, MiscType.None);
			// its spawn controller counts rounds to the next one
			if (Spawn != null && Spawn.ControlledBonus == this)
				Spawn.ControlledBonus = null;
		}
	}
}
