/*
 * Support unit that restores health and ammo to adjacent units of its own faction. Ending a move,
 * ending a flight and starting a round all call restoreNearestUnits, which passes every unit one
 * cell away to RestoreUnit. Two lists limit this to one heal and one resupply per unit per round,
 * and StartNextRound empties them. A flight that ends with buildingOnWay set raises wait, which
 * blocks restoring until a later flight ends without it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace melritec.unity.cosmo
{
	public class HealUnit : Unit
	{
		private UnitAnimationManager aniMgr;
        public static int SupportDemage;
         
		public int addHP = 10;

		public GameObject sphere;
		public float sphereTime;

		private List<BaseUnit> healedUnits = new List<BaseUnit>();
		private List<BaseUnit> ammoRestoredUnits = new List<BaseUnit>();
		private bool wait;

		protected void Awake(){
			base.Awake();
			// Stores addHP in slot 5 of originalParams after the base setup has run.
			originalParams[5] = addHP;
		}
		
		protected override void OnEndFly(){
			base.OnEndFly();
			if(buildingOnWay){
                wait = true;
                return;
			}
            wait = false;
			restoreNearestUnits();
		}

		public void RestoreUnit(BaseUnit unit)
		{
			if ( unit.FactionId == FactionId )
			{
				if ( (unit.CurHealth < unit.health && !healedUnits.Contains(unit)) || (unit.CurAmmo < unit.ammo && !ammoRestoredUnits.Contains(unit)) )
				{
					if (unit.CurHealth < unit.health && !healedUnits.Contains(unit))
					{
                        // Statistics and the popup use the missing amount capped at addHP: health
                        // 50, CurHealth 45 and addHP 10 give 5, though AddHP is still passed 10.
                        StatisticsManager.HealthHealed(this, unit, Mathf.Min(addHP, unit.health - unit.CurHealth));
                        unit.ShowPopUpText("+" + Mathf.Min(unit.health - unit.CurHealth, addHP), new Color(0, 230, 0, 1f));
						unit.AddHP(addHP);
						healedUnits.Add(unit);
						aniMgr = base.GetComponent<UnitAnimationManager>();
						aniMgr.Shoot();
					}

					if (unit.CurAmmo < unit.ammo && !ammoRestoredUnits.Contains(unit))
					{
                        StatisticsManager.AmmoRestored(this, unit, unit.ammo - unit.CurAmmo);
						unit.RestoreAmmo();
						ammoRestoredUnits.Add(unit);
						aniMgr = base.GetComponent<UnitAnimationManager>();
						aniMgr.Shoot();
					}
					StartCoroutine(sphereDestroy(sphereTime));
				}
           	}
		}
		
		private IEnumerator sphereDestroy(float time)
		{
           GameObject healSphere = (GameObject)Instantiate(
				sphere,
				transform.position,
				Quaternion.identity
			);
           Effects.Instance.PlayHealSound(Effects.Instance.Support, 0);
			    // Integer Range(0,50) returns 0 to 49, so the extra sound plays for 31 to 49, 19
			    // times in 50.
			    int chance = UnityEngine.Random.Range(0,50);
			    if(chance > 30){
				     Effects.Instance.PlayHealRandomSound();
			    }
            
			yield return new WaitForSeconds(time);
			Destroy(healSphere);
			
		}
         
		public void restoreNearestUnits()
		{
		  
			Point[] neighPoints = MapManager.Instance.GetCellNeighborsIndexes(MapPosition, 1);
           
			foreach (Point p in neighPoints)
			{
                    BaseObject o = MapManager.Instance.GetObjectByCellIndex(p);
					if(o!=null && o.objType  == ObjectType.Unit){
					if  (wait == false ) { RestoreUnit((Unit)o);}    
					}
           		  
			}
		}
		
		protected override void OnMoveEnd()
		{
			restoreNearestUnits();
		}
		
		
		public override void StartNextRound()
		{
			// A dead unit keeps its lists and restores nothing.
			if (CurHealth <= 0)
			{
				return;
			}
			
			healedUnits.Clear();
			ammoRestoredUnits.Clear();
			restoreNearestUnits();
		}
	}
}
