/*
 * Keeps one faction's units and buildings and registers each with MapManager. AddUnit instantiates
 * a unit prefab at a cell's world position, with a height that depends on whether it flies. It
 * puts the unit under shadow control and plays a spawn effect unless the unit is created dead. It
 * then hands the unit to SetupUnit, which lists it, makes the user faction's first unit its
 * captain and applies captain and AI difficulty bonuses. Dead units stay in the lists; the count
 * and query properties filter them on each access.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

using melritec.unity.NGUI.UI;
using melritec.unity.NGUI.UI.Components;
using melritec.unity.NGUI.Internal;
using melritec.unity.NGUI.Tweening;
using melritec.unity.NGUI.Common;

namespace melritec.unity.cosmo
{
    /// <summary>
    /// Менеджер осуществляющий управление юнитами и зданиями группировки
    /// </summary>
    [Serializable]
    public class FactionManager : BaseFactionManager
    {
        private List<Unit> factionUnits = new List<Unit>();
        public List<Unit> Units {
            get { return factionUnits; }
        }
        /// <summary>
        /// Declared with new, so it hides the base property: a caller holding a BaseFactionManager
        /// reference gets the base version. True when any living unit has ammo left.
        /// </summary>
        public new bool IsAnybodyGotAmmo { get { return factionUnits.Exists(u => !u.IsDead && u.CurAmmo > 0); } }
        
        private List<BaseBuilding> factionBuildings = new List<BaseBuilding>();
        public List<BaseBuilding> Buildings {
            get { return factionBuildings; }
        }

        /// <summary>
        /// Walks the whole list on each read, since dead units are never removed from it.
        /// </summary>
        public int AliveUnitsCount {
            get {
                int count = 0;
                foreach( Unit unit in factionUnits ) {
                    if( !unit.IsDead ) {
                        count++;
                    }
                }
                return count;
            }
        }

        public int AliveBuildingsCount {
            get {
                int count = 0;
                // The foreach casts every BaseBuilding in the list to Building, so the list may
                // only hold Building objects.
                foreach( Building building in factionBuildings ) {
                    if( !building.IsDead ) {
                        count++;
                    }
                }
                return count;
            }
        }


        public void SetupUnit( Unit unit, Point mapPosition ) {
            // регистрируем юнита в менеджере карты
            MapManager.Instance.AddObject( unit, mapPosition );

            factionUnits.Add( unit );

            // The first unit added to the user faction becomes captain and is stored in
            // InputManager.unitCaptan. SetupColorBlink runs on its children and grandchildren, two
            // levels deep only.
            if( this.FactionId == Faction.User && factionUnits.Count == 1 ) {
                unit.isCaptain = true;
                InputManager.unitCaptan = unit;
                for (int i = 0; i < unit.transform.childCount; i++) {
                    Transform t = unit.transform.GetChild(i);
                    SetupColorBlink(t);
                    for (int j = 0; j < t.childCount; j++) {
                        SetupColorBlink(t.GetChild(j).transform);
                    }
                }
            }

            // Checked after the assignment above, so it covers both the new captain and any unit
            // that already had isCaptain set.
            if( unit.isCaptain ) {
                unit.AddParamBonuses( PrefabsLibrary.Instance.GetCapitanAndBaseBonuses( unit ) );
            }
            // AI units get a percentage bonus for the current mission difficulty. ApplyBonuses
            // runs once, after all bonuses are added.
            if( this.FactionId == Faction.AI ) {
                unit.AddPercentParamBonuses( PrefabsLibrary.Instance.GetDifficultyAIPercentBonus( MissionsInfo.CurMissionDifficulty ) );
            }
            unit.ApplyBonuses( true );
        }

        /// <summary>
        /// Регистрирует здание
        /// </summary>
        /// <param name="building"> здание</param>
        /// <param name="mapPosition">позиция на карте</param>
        public void SetupBuilding( Building building, Point mapPosition ) {
            // регистрируем здание в менеджере карты
            MapManager.Instance.AddObject( building, mapPosition );
            // добавляем здание в список зданий, контролируемых менеджером
            factionBuildings.Add( building );
        }

        /// <summary>
        /// Создает юнита, регистрирует его
        /// </summary>
        /// <param name="mapPosition">позиция на карте</param>
        /// <param name="prefab">префаб юнита, должен являться наследником класса Unit</param>
        /// <returns>ссылка на созданного юнита</returns>
        public Unit AddUnit( Point mapPosition, GameObject prefab, bool isDead = false ) {
            // Flying prefabs get a different spawn height from GetPositionByCellIndex.
            bool isFly = prefab.GetComponent<Unit>().MoveType == UnitMoveType.Fly;
            // создаем объект
            GameObject unitObject = UnityEngine.Object.Instantiate( prefab, MapManager.Instance.GetPositionByCellIndex( mapPosition, isFly ), Quaternion.identity ) as GameObject;
            // получаем ссылку на юнита
            Unit unit = unitObject.GetComponent<Unit>();
            Shadow.Instance.AddUnitToShadowControl( unit );

            // Units created as dead skip the spawn effect and the respawn effect.
            if (!isDead) {
                GameObject obj = UnityEngine.Object.Instantiate( UnitSpawnAnim, unitObject.transform.position, UnitSpawnAnim.transform.rotation ) as GameObject;
                //обьект эффекта всплытия юнита на карте
                obj.animation["pickup_001"].speed = 1f / AnimationSpeed;
                obj.transform.localScale *= 1.30f;
                ParticleSystem ps = obj.GetComponent<ParticleSystem>();
            	// The effect object lives for the emission duration plus one particle lifetime,
            	// e.g. 2 + 1 = 3 seconds, so particles emitted last can finish.
            	UnityEngine.Object.Destroy( obj, ps.duration + ps.startLifetime );
                unit.RespawnEffect();
            }

            // The map and list registration and the bonuses come after the instance and its
            // effects exist.
            SetupUnit( unit, mapPosition );
            
            return unit;
        }

        /// <summary>
        /// Создает юнита, регистрирует его
        /// </summary>
        /// <param name="x">координата x</param>
        /// <param name="y">координата y</param>
        /// <param name="prefab">префаб юнита, должен являться наследником класса Unit</param>
        /// <returns>ссылка на созданного юнита</returns>		
        public Unit AddUnit( int x, int y, GameObject prefab ) {
            // isDead takes its default of false, so the spawn effect plays.
            return AddUnit( new Point( x, y ), prefab );
        }
        
        public List<Unit> MustSurviveUnits {
            get {
                // Builds a new list on each read and does not filter out dead units.
                return factionUnits.FindAll( unit => unit.IsMustSurvive );
            }
        }

    }

}
