using UnityEngine;

namespace melritec.unity.cosmo
{
	// Building of a battle map: its destruction, which also brings down an energy station's shield
	public class Building : BaseBuilding
	{
		// Set once the building went down
		private bool m_Down;

		// A building that went down before its Start (restored as destroyed) gets no health bar
		protected override void InitHealthBar()
		{
			// m_Down can already be set when OnDeath(false) runs before Start during a restore.
			if (!m_Down) base.InitHealthBar();
		}

		// Damage from a mine or a restore lands after the current fly time
		public override void TakeDamage(int damage)
		{
			// The damage is applied with a delay of BaseUnit.flyTime.
			TakeDamage(damage, BaseUnit.flyTime);
		}

		public override void OnDeath()
		{
			OnDeath(true);
		}

		// Destroyed: off the map, no health bar, an energy station's shield down;
		// it explodes with effects, or just goes (restoring a save)
		public void OnDeath(bool withEffects)
		{
			// A second call does nothing, so the effects, HUD changes and base.OnDeath run only
			// once.
			if (m_Down) return;
			m_Down = true;

			MapManager.Instance.RemoveObject(this);
			// healthBar is null when InitHealthBar was skipped.
			if (healthBar != null)
			{
				healthBar.SetActive(false);
				healthBar = null;
			}

			// The prison of a hostage: the player's locked unit is free, its icon back in the HUD
			if (isHostage)
				foreach (Unit u in SceneManager.Instance.factions[(int)Faction.User].Units)
					if (u.LockUnit)
					{
						u.LockUnit = false;
						// SaveCurrentGameState writes "lockUnit" only when this is non-zero, so a
						// freed hostage is not restored as locked.
						SceneManager.Instance.lockUnit = 0;
						UIController.Instance.UnitIsLocked(UIController.Instance.GetLastIcon(), u);
						if (achivements.Achivement.Instance != null) achivements.Achivement.Instance.hostageMake = 1;
					}

			EnergyStation station = GetComponent<EnergyStation>();
			if (station != null)
			{
				// Drop a pending ShieldOn call so the shield does not come back after going off.
				station.CancelInvoke("ShieldOn");
				station.ShieldOff();
			}

			if (withEffects)
			{
				GameObject effect = EffectDemage.Instance.explosionEffects[Random.Range(0, EffectDemage.Instance.explosionEffects.Length)];
				// Center the blast on Model, else on Model_, else on the object's own position.
				Vector3 center = Model != null ? Model.bounds.center : Model_ != null ? Model_.bounds.center : transform.position;
				GameObject explosion = Instantiate(effect, center, Quaternion.identity) as GameObject;
				Destroy(explosion, explosion.GetComponent<ParticleSystem>().duration);
				Effects.Instance.PlayUnitEffect(Effects.Instance.DestroyUnit, Random.Range(0, Effects.Instance.DestroyUnit.Count));
			}
			// The object stays in the scene; only its renderers are hidden.
			foreach (Renderer r in GetComponentsInChildren<Renderer>())
			{
				r.enabled = false;
			}

			base.OnDeath();
		}
	}
}
