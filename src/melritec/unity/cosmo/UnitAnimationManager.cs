/*
 * Plays a unit's legacy Animation clips, sounds and muzzle and engine particle effects for the
 * movement, attack, hit, death and powerup calls it overrides. Start caches the Unit and its type.
 * Update then counts time for user-faction units and, after a random wait, plays an active idle
 * unless a move or shot has disarmed it. Shoot hands timing to the ShootEffect coroutine, which
 * branches by unit type, spawns and later destroys muzzle objects, triggers the unit's bullet
 * effect and finally re-arms the idle timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.cosmo
{
	public class UnitAnimationManager : BaseUnitAnimationManager 
	{
		/// <summary>
		/// Muzzle prefab; when null, Shoot skips ShootEffect and re-arms active idle at once.
		/// </summary>
		public GameObject shootExp;
		public GameObject firePos;
		/// <summary>
		/// Divides the shoot clip length to get the delay before the muzzle appears; e.g. a 1.2 s
		/// clip with shootFrame 4 waits 0.3 s.
		/// </summary>
		public float shootFrame;

		/// <summary>
		/// Integer Random.Range excludes the max, so the defaults 10 and 15 give a wait of 10 to 14
		/// seconds.
		/// </summary>
		public int TimeBetweenActiveMin = 10;
		public int TimeBetweenActiveMax = 15;
		float defaultBlendTime = 0.3f;
		private Unit unit;
		private UnitClassType unitType;
		/// <summary>
		/// Latest muzzle instance from ShootEffect; Update keeps it on firePos for range tanks
		/// until it is destroyed.
		/// </summary>
		private GameObject shootExpl;
		/// <summary>
		/// Move and Shoot clear this flag until EndMoving or the end of the shot re-arms it; Hit
		/// clears it and re-arms it at once.
		/// </summary>
		bool m_CanCallActiveIdle = true;
		float m_Time;
		float m_RndWait;

		void Start () 
		{
			m_RndWait = UnityEngine.Random.Range(TimeBetweenActiveMin,TimeBetweenActiveMax);
			
			if (m_RndWait <= 0)
			{	Debug.LogError("m_RndWait is 0 in "+name);	}
			
			unit = GetComponent<Unit>();
			unitType = GetComponent<Unit>().unitType;
		}

		void Update() 
		{
			if (unitType == UnitClassType.RangeTank && shootExpl != null)
			{
				shootExpl.transform.position = firePos.transform.position;
			}
			// The wait is rerolled and the timer zeroed whenever it elapses, even when the idle is
			// suppressed.
			if (unit.factionId == Faction.User) 
			{
				m_Time += Time.deltaTime;
				if (m_Time >= m_RndWait)
				{
					m_RndWait = UnityEngine.Random.Range(TimeBetweenActiveMin,TimeBetweenActiveMax);
					m_Time = 0;
					
					if (m_CanCallActiveIdle && unit.CaptureFlag == null)
					{	ActiveIdle();	}
				}
			}
			
		}
		
		public override void Move()
		{
			m_CanCallActiveIdle = false;
			
			if (unitType == UnitClassType.Airplane) 
			{
				int count = unit.airplane.engines.Length == 5 ? 3 : 2; // main engines first, as Airplane.Start
				// With five engines, indices 0 to 2 get the main values and 3 to 4 the small ones;
				// otherwise 0 to 1 and 2 to 3.
				ScoutEngine(unit.airplane.TimeMove, unit.airplane.SpeedMove, unit.airplane.SizeMove, 0, count);
				ScoutEngine(unit.airplane.TimeSmallMove, unit.airplane.SpeedSmallMove, unit.airplane.SizeSmallMove, count, count + 2);
			}
			
			if (GetSoundMoveType() >= 0) Effects.Instance.PlaySound(Effects.Instance.MoveUnit, GetSoundMoveType()); // no move sound for -1
			
			if (unitType == UnitClassType.Support)
			{
				int rand = UnityEngine.Random.Range(0,50);
				// Range(0,50) yields 0 to 49, so 31 to 49 play a heal sound: 19 chances in 50.
				if (rand>30)
				{
					Effects.Instance.PlayHealRandomSound();
				}
			}
			
			animation.CrossFade("move", defaultBlendTime, PlayMode.StopAll);
		}

		public override void EndMoving ()
		{
			if (unitType == UnitClassType.Airplane) 
			{
				int count = unit.airplane.engines.Length == 5 ? 3 : 2;
				ScoutEngine(unit.airplane.TimeStop, unit.airplane.SpeedStop, unit.airplane.SizeStop, 0, count);
				ScoutEngine(unit.airplane.TimeSmallStop, unit.airplane.SpeedSmallStop, unit.airplane.SizeSmallStop, count, count + 2);
			}
			
			animation.CrossFade("passive_idle", defaultBlendTime, PlayMode.StopAll);
			ResetActiveIdle();
		}
		
		public override void Shoot()
		{
			m_CanCallActiveIdle = false;
			
			// Range tanks and laser turrets play their shoot clip from ShootEffect once the muzzle
			// spawns, so without a muzzle prefab they show no shoot animation.
			if (unitType != UnitClassType.RangeTank && unitType != UnitClassType.LaserTuret)
			{
				animation.CrossFade("shoot", defaultBlendTime, PlayMode.StopAll);
				animation.CrossFadeQueued("passive_idle", defaultBlendTime);
			}

			if (shootExp != null)
			{
				StartCoroutine(ShootEffect());
			}
			else ResetActiveIdle(); // ShootEffect resets it when it ends
		}
		
		public override void Hit()
		{
			m_CanCallActiveIdle = false;
			
			// The hit clip starts 0.5 s in, and the idle timer restarts from this hit.
			animation["hit"].time = 0.5f;
			animation.CrossFade("hit", defaultBlendTime, PlayMode.StopAll);			
			animation.CrossFadeQueued("passive_idle", defaultBlendTime);
			ResetActiveIdle();
		}

		public override void Death()
		{
			// Index 0 or 1; the explosion spawns at the model bounds centre.
			int i = UnityEngine.Random.Range(0,2);
			GameObject effect = EffectDemage.Instance.explosionEffects[i];
			
			Bounds bounds = unit.Model.bounds;
			GameObject explosion = Instantiate(effect, bounds.center, Quaternion.identity) as GameObject;
			
			Effects.Instance.PlayUnitEffect(Effects.Instance.DestroyUnit, UnityEngine.Random.Range(0,2));
			
			Destroy(explosion, explosion.GetComponent<ParticleSystem>().duration);
		}
		
		public override void GotPowerup()
		{
			animation.CrossFade("got_powerup", defaultBlendTime, PlayMode.StopAll);
			animation.CrossFadeQueued("passive_idle", defaultBlendTime);
		}
		
		void ScoutEngine(float time, float speed, float size, int start, int end)
		{
			for (int i = start; i < end; i++)
			{
				unit.airplane.engines[i].startLifetime = time;
				unit.airplane.engines[i].startSpeed = speed;
				unit.airplane.engines[i].startSize = size;
			}
		}
		
		int GetSoundMoveType()
		{
			if (unit.MoveType == UnitMoveType.Ground)
			{
				if (unit.unitType==UnitClassType.Transport || unit.unitType==UnitClassType.MeleeTank)
				{	return 1;	}
				if (unit.unitType==UnitClassType.Fighter)
				{	return 2;	}
				if (unit.unitType==UnitClassType.Arta)
				{	return 3;	}
				return -1;
			}
			
			if (unit.MoveType == UnitMoveType.Fly)
			{	return 0;	}
			
			return -1;
		}
		
		public override void ActiveIdle()
		{
			if (animation["active_idle"] != null)
			{		
				animation.CrossFade("active_idle", defaultBlendTime, PlayMode.StopAll);
			}
			
			animation.CrossFadeQueued("passive_idle", defaultBlendTime);	
		}
		
		public override void ResetActiveIdle()
		{
			m_CanCallActiveIdle = true;
			m_Time = 0;
		}
		
		public override IEnumerator ShootEffect()
		{
			yield return new WaitForSeconds(animation["shoot"].length / shootFrame);
			// The position is copied once, so muzzles stay where firePos was at this moment,
			// except range tank muzzles moved by Update.
			Vector3 explPos = new Vector3(firePos.transform.position.x, firePos.transform.position.y, firePos.transform.position.z);
			if (unitType == UnitClassType.Airplane || unitType == UnitClassType.GunTuret)
			{
				List<GameObject> shootExplScout = new List<GameObject>();

				shootExplScout.Add((GameObject) Instantiate(shootExp, explPos, transform.rotation));

				unit.BulletEffect();
				Effects.Instance.PlaySound(Effects.Instance.Airplane, unit.level);

				// One muzzle, then bulletCount more, each followed by bulletShootTime; defaults 6
				// and 0.2 s give 7 instances over 1.4 s, all destroyed together after the last
				// wait.
				yield return new WaitForSeconds(unit.airplane.bulletShootTime);

				for (int i = 0; i < unit.airplane.bulletCount; i++)
				{
					shootExplScout.Add((GameObject) Instantiate(shootExp, explPos, transform.rotation));
					yield return new WaitForSeconds(unit.airplane.bulletShootTime);
				}

				for (int i = 0; i < shootExplScout.Count; i++)
				{
					Destroy(shootExplScout[i]);
				}
				shootExplScout.Clear();
			}
			else if (unitType == UnitClassType.Fighter)
			{
				// Defaults: the muzzle appears at 0.4 s, the path is destroyed at 0.5 s and the
				// muzzle at 1.0 s after this point.
				unit.fighter.fighterPath = (GameObject)Instantiate(unit.fighter.fighterL, explPos, transform.rotation);
				
				yield return new WaitForSeconds(unit.fighter.timeBeforeShoot);
				shootExpl = (GameObject) Instantiate(shootExp, explPos, transform.rotation);

				Effects.Instance.PlaySound(Effects.Instance.Fighter, unit.level);
				unit.BulletEffect();

				yield return new WaitForSeconds(unit.fighter.timeAfterShootDestroyPath);
				Destroy(unit.fighter.fighterPath);

				yield return new WaitForSeconds(unit.fighter.timeAfterShootDestroyMuzzle);
				Destroy(shootExpl);
			}
			else if (unitType == UnitClassType.RangeTank || unitType == UnitClassType.LaserTuret)
			{
				// Defaults: the bullet effect comes 0.5 s after the muzzle appears, and the muzzle
				// is destroyed 2.5 s after it.
				shootExpl = (GameObject) Instantiate(shootExp, explPos, transform.rotation);
				
				animation.CrossFade("shoot", defaultBlendTime);
				animation.CrossFadeQueued("passive_idle", defaultBlendTime);
				
				Effects.Instance.PlaySound(Effects.Instance.Range, unit.level);
				
				yield return new WaitForSeconds(unit.range.timeBeforeShoot);
				
				unit.BulletEffect();
				
				yield return new WaitForSeconds(unit.range.timeBeforeDestroyMuzzle);
				
				Destroy(shootExpl);
			}
			else if (unitType == UnitClassType.MeleeTank)
			{
				shootExpl = (GameObject) Instantiate(shootExp, explPos, transform.rotation);

				shootExpl.transform.eulerAngles = new Vector3(45, shootExpl.transform.eulerAngles.y, 90);

				unit.BulletEffect();

				Effects.Instance.PlaySound(Effects.Instance.Heavy, unit.level);

				yield return new WaitForSeconds(unit.heavy.timeBeforeDestroyMuzzle);
				Destroy(shootExpl);
			}
			else
			{
				// Any other type: sound variant 0 at spawn, variant 2 after 0.3 s, muzzle removed
				// 0.5 s after spawn.
				Effects.Instance.PlaySound(Effects.Instance.Art, 0);
				
				shootExpl = (GameObject) Instantiate(shootExp, explPos, transform.rotation);
				unit.BulletEffect();
				
				yield return new WaitForSeconds(0.3f);
				
				Effects.Instance.PlaySound(Effects.Instance.Art, 2);
				
				yield return new WaitForSeconds(0.2f);
				Destroy(shootExpl);
			}
			// Re-arms the timed active idle only after the whole branch has run, so no idle
			// interrupts a shot.
			ResetActiveIdle();
		}
	}
}
