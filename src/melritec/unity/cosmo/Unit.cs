/*
 * Runs one combat unit of a turn-based grid game: its shots, counter-shots, movement, bonus
 * pickups and death. A shot starts in getShooting, which aims at the target, works out flyTime,
 * applies damage and may chain a counter-shot through mthShootEnd. Animation events then call
 * BulletEffect to spawn the projectiles, and Update or FixedUpdate move them. Movement walks
 * movePath backwards from its last entry to index 0, and flying units are lifted over buildings
 * with iTween. Bonuses change stats at once or through the faction's OnEndTurn events. The static
 * shootingUnit lets the target's hit and death code see which unit attacked it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using melritec.unity.iTweens;

using melritec.unity;
using melritec.unity.NGUI.UI;
using melritec.unity.cosmo.units;
using melritec.unity.cosmo.achivements;

namespace melritec.unity.cosmo
{
    public class Unit : BaseUnit
    {
        /// <summary>
        /// Chooses which class component Start fetches and which branch every shooting, effect,
        /// delay and movement method takes.
        /// </summary>
        public UnitClassType unitType;
        /// <summary>
        /// Set in Awake to a child whose name contains "plane". UnitFly tweens it together with the
        /// unit while the unit is lifted over a building.
        /// </summary>
        [HideInInspector]
        public GameObject UnitShadow;
        /// <summary>
        /// Second-stage object that HeavyShoot spawns for MeleeTank shots. FixedUpdate eases it
        /// toward targetPos until HeavyShoot destroys it.
        /// </summary>
        private GameObject heavySphere;
        /// <summary>
        /// Vertical offset added to a MeleeTank projectile on each physics step. getShooting sets
        /// it to heavy.upSpeed and FixedUpdate lowers it by heavy.deltaupSpeed each step, so the
        /// projectile climbs, peaks and then drops.
        /// </summary>
        private float upHeavyShoot =0;

        /// <summary>
        /// Building components collected in Start from goEnergyStations. Update releases LockUnit
        /// once all of them are dead. Stays null when the unit has no stations.
        /// </summary>
        private List<Building> unitEnergyStations;

        private static GUITexture captainMarker;

        /// <summary>
        /// Ground-level point (y = 0) that UnitFly moves the shadow to, so the shadow stays on the
        /// floor while the unit rises or lands.
        /// </summary>
        private Vector3 shadowPosition;

        #region Static fields

        /// <summary>
        /// Set by getShooting to the unit that is firing. On the target's side, ShowHitEffect and
        /// DestroyTarget read it to pick the hit effect and the achievement counters, so it holds
        /// the attacker of the most recent shot.
        /// </summary>
        public static Unit shootingUnit;

        #endregion

        /// <summary>
        /// Records bonuses that are either pending or applied. Each entry is removed by the handler
        /// that undoes its stat change.
        /// </summary>
        public List<isActiveBonus> isBonusPicked;
        /// <summary>
        /// The last bonus icon spawned over this unit. It is faded out before a new icon takes its
        /// place.
        /// </summary>
        private GameObject pickedBonusIcon;

        public BonusParam[] AvaliableBonuses;

        // animation
        UnitAnimationManager aniMgr;

        #region Delegates

        /// <summary>
        /// Start fetches only the parameter component that matches unitType; the others stay null.
        /// Any code that reads airplane, range, fighter, heavy or art must therefore sit behind the
        /// matching unitType check.
        /// </summary>
        [System.NonSerialized]
        public Airplane airplane;
        [System.NonSerialized]
        public Range range;
        [System.NonSerialized]
        public Fighter fighter;
        [System.NonSerialized]
        public Heavy heavy;
        [System.NonSerialized]
        public Art art;


        #endregion

        #region Overrode Unity functions


        protected override void Awake() 
        {
            base.Awake();

            // Every child is checked and each match overwrites the previous one, so with several
            // "plane" children the last one is used.
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).name.Contains("plane"))
                {
                    UnitShadow = transform.GetChild(i).gameObject;
                }
            }

            // The 3 is only the starting capacity; the list grows as more bonuses are added.
            isBonusPicked = new List<isActiveBonus>(3);
        }

        protected override void Start()
        {
            base.Start();

            // init unit animation
            aniMgr = GetComponent<UnitAnimationManager>();
            // A missing UnitAnimationManager is only logged. The shooting, hit, move and death
            // code all call aniMgr directly, so the component must be on the unit.
            if (aniMgr == null)
            {
                Log.error("[Unit] UnitAnimationManager is not added on unit: {0}", name);
            }

            // A null entry, or one without a Building component, is logged and skipped, so one bad
            // entry does not stop the rest from being collected.
            if (goEnergyStations != null && goEnergyStations.Length > 0)
            {
                unitEnergyStations = new List<Building>();
                foreach (GameObject go in goEnergyStations)
                {
                    if (go == null)
                    {
                        Log.error("No energystation specified for unit with ForceField: {0}", this.gameObject.ToString());
                        continue;
                    }

                    Building b = go.GetComponent<Building>();
                    if (b == null)
                    {
                        Log.error("No 'Building' component on energystation: {0}", go.ToString());
                        continue;
                    }

                    unitEnergyStations.Add(b);
                }
            }

            // Airplane and GunTuret share the Airplane parameters, and RangeTank and LaserTuret
            // share the Range parameters. The shooting code checks these same pairs.
            if (unitType == UnitClassType.Airplane || unitType == UnitClassType.GunTuret)
            {
                airplane = GetComponent<Airplane>();
            }
            if (unitType == UnitClassType.RangeTank || unitType == UnitClassType.LaserTuret)
            {
                range = GetComponent<Range>();
            }
            if (unitType == UnitClassType.Fighter)
            {
                fighter = GetComponent<Fighter>();
            }
            if (unitType == UnitClassType.MeleeTank)
            {
                heavy = GetComponent<Heavy>();
            }
            if (unitType == UnitClassType.Arta)
            {
                art = GetComponent<Art>();
            }

            block = false;

            updateHealth();

            UpdateHealthBarPos();
            // Each back-shot kill reports one kill to Achivement, if an Achivement instance
            // exists.
            OnBackSootKill += delegate
            {
                if (Achivement.Instance != null)
                {
                    Achivement.Instance.killedUnitsBackShoot = 1;
                }
                Debug.Log("3");
            };
        }


        protected override void Update() 
        {
            base.Update();
            // TrueForAll returns true on an empty list. If every station entry was skipped in
            // Start, the lock is released on the first Update.
            if (LockUnit && unitEnergyStations != null && unitEnergyStations.TrueForAll(b => b.IsDead)) LockUnit = false; // its stations are down

            // if the rocket exist - it will fly
            if (shooted != null)
            {
                // Arta rockets are moved by their own PathGenerator, set up in BulletEffect. This
                // early return leaves them alone and also skips the rest of Update.
                if (unitType ==UnitClassType.Arta)
                {
                    return;
                }
                // Lerp with the factor rockSpeed * deltaTime covers a fixed fraction of the
                // remaining gap each frame. The projectile slows as it closes in and never lands
                // exactly, so it relies on the timed Destroy set in BulletEffect. MeleeTank
                // projectiles are moved in FixedUpdate instead.
                if(unitType != UnitClassType.MeleeTank && unitType != UnitClassType.Fighter)
                {
                    shooted.transform.position = Vector3.Lerp(shooted.transform.position, targetPos, rockSpeed * Time.deltaTime);
                }
                else if (unitType == UnitClassType.Fighter)
                {
                    shooted.transform.position = Vector3.Lerp(shooted.transform.position, targetPos, rockSpeed * Time.deltaTime);
                    // Fighter projectiles are removed early once they come within 0.03 units of
                    // the target. A timed Destroy from BulletEffect is also pending for them.
                    if (Vector3.Distance(shooted.transform.position, targetPos) <= 0.03f)
                    {
                        Destroy(shooted);
                    }
                }
               
            }
            // The Fighter path object follows targetPos at twice the projectile's rate.
            if (unitType == UnitClassType.Fighter)
            {
                if (fighter.fighterPath != null)
                {
                    fighter.fighterPath.transform.position = Vector3.Lerp(fighter.fighterPath.transform.position, targetPos, rockSpeed * 2 * Time.deltaTime);
                }
            }   
        }

        void FixedUpdate()
        {
            // The arc is applied per physics step. For example, with upSpeed 0.3 and deltaupSpeed
            // 0.05, the added heights are 0.3, 0.25, 0.2 and so on. Once the offset turns negative
            // the projectile sinks, while Lerp keeps pulling it toward targetPos.
            if (shooted != null && unitType == UnitClassType.MeleeTank)
            {
                shooted.transform.position = Vector3.Lerp(shooted.transform.position, targetPos, rockSpeed * Time.deltaTime);
                shooted.transform.position = new Vector3(shooted.transform.position.x, shooted.transform.position.y + upHeavyShoot, shooted.transform.position.z);
                upHeavyShoot -= heavy.deltaupSpeed;
                if (heavySphere != null)
                {
                    heavySphere.transform.position = Vector3.Lerp(heavySphere.transform.position, targetPos, heavy.downShootSpeed * Time.deltaTime);
                }
            }
        }

        /// <summary>
        /// Shows the possible demage.
        /// </summary>
        public override void ShowPossibleDmg()
        {
            // With no ammo, no shots left, a Support unit or an AI unit, any previews already
            // shown are removed instead of being drawn.
            if (CurAmmo <= 0 || shootRadiusLeft == 0 || unitType == UnitClassType.Support
                || factionId == Faction.AI)
            {
                ClearPossibleDmg();
                return;
            }
            // factions[1] is the side that OnDeath removes enemy units from. Every unit and
            // building there shows how much of its current health this unit's present damage would
            // take.
            for (int i = 0; i < SceneManager.Instance.factions[1].Units.Count; i++)
            {
                Unit card = SceneManager.Instance.factions[1].Units[i];
                card.healthController.ShowPossibleDemage(damage, card.CurHealth);
            }
            for (int i = 0; i < SceneManager.Instance.factions[1].Buildings.Count; i++)
            {
                BaseBuilding card = SceneManager.Instance.factions[1].Buildings[i];
                card.HealthBarCntr.ShowPossibleDemage(damage, card.CurHealth);
            }
        }

        /// <summary>
        /// Initiate unit shoot
        /// </summary>
        /// <param name="target">target object</param>
        /// <param name="shootEnd">shoot end handler function</param>
        public override void Shoot(BaseObject target, EndOfTaskDelegate shootEnd, bool cameraFocus = false)
        {
            // Transports never shoot. The base Shoot is skipped, so shootEnd is not called for
            // them.
            if (unitType == UnitClassType.Transport)
            {
                return;
            }

            base.Shoot(target, shootEnd, cameraFocus);
        }

        protected override IEnumerator getShooting()
        {
            shootTarget = null;

            // wait for idle to finish
            if (animation.IsPlaying("active_idle"))
            {
                // Waits out the rest of the current active_idle cycle (length minus elapsed time),
                // so the shot animation does not cut into the idle loop.
                yield return new WaitForSeconds(animation["active_idle"].length - (animation["active_idle"].time));
            }

            // Both fields are set before damage is applied, so the target's hit and death code
            // already sees this unit as the attacker.
            shootingUnit = this;
            shootObj = this;

            // calculate the rocket position
            targetPos = new Vector3(shootTarget_.gameObject.transform.position.x, shootTarget_.gameObject.transform.position.y, shootTarget_.gameObject.transform.position.z);
            // Aims 0.7 units above the target's pivot rather than at its base.
            targetPos = new Vector3(targetPos.x, targetPos.y + 0.7f, targetPos.z);
            // calculate the rocket flight time
            flyTime = Vector3.Distance(aniMgr.firePos.transform.position, targetPos) / rockSpeed;
            if (unitType == UnitClassType.RangeTank || unitType == UnitClassType.LaserTuret)
            {
                flyTime += range.deltaFlyTime;
            }
            if (unitType == UnitClassType.Airplane || unitType == UnitClassType.GunTuret)
            {
                flyTime += airplane.deltaFlyTime;
            }
            if (unitType == UnitClassType.Fighter)
            {
                flyTime += fighter.deltaFlyTime;
                // Keeps very close Fighter shots from ending too quickly. A total of 0.3 s becomes
                // 1.0 s.
                if (flyTime < 0.5f)
                {
                    flyTime += 0.7f;
                }
            }
            if (unitType == UnitClassType.MeleeTank)
            {
                // Resets the MeleeTank arc, which FixedUpdate then spends step by step.
                upHeavyShoot = heavy.upSpeed;
                flyTime += heavy.deltaFlyTime;
            }
            if (unitType == UnitClassType.Arta)
            {
                // Arta extra time depends on distance: over 12 adds 1.0, over 5 up to 12 adds 1.6,
                // and under 5 adds 1.9. At exactly 5 none of the branches runs, and the value left
                // from the previous shot is used.
                if (Vector3.Distance(aniMgr.firePos.transform.position, targetPos) > 12)
                {
                    art.deltaFlyTime = 1.0f;
                }
                else if (Vector3.Distance(aniMgr.firePos.transform.position, targetPos) > 5)
                {
                    art.deltaFlyTime = 1.6f;
                }
                else if (Vector3.Distance(aniMgr.firePos.transform.position, targetPos) < 5)
                {
                    art.deltaFlyTime = 1.9f;
                }
                flyTime += art.deltaFlyTime;
                // The arc angle and radius are randomised for every Arta shot within the
                // component's min and max limits.
                art.deltaAngle = Random.Range(art.minAngle, art.maxAngle);
                art.deltaRadius = Random.Range(art.minRaius, art.maxRadius);
            }
            // start the shooting animation
            aniMgr.Shoot();
           
            // Clamp damage to objects health to properly increment statistics
            int inflictedDmg = 0;
            Unit u = shootTarget_ as Unit;
            Building b = shootTarget_ as Building;
            if (u != null)
            {
                // Statistics record the unit's full damage, capped at the victim's health. Damage
                // 30 against 12 HP records 12. The halving and random spread below do not affect
                // this figure.
                StatisticsManager.DamageGiven(this, u, Mathf.Min(damage, u.CurHealth));
            }
            else if (b != null)
            {
                StatisticsManager.DamageGiven(this, b, Mathf.Min(damage, b.CurHealth));
            }


            // if the target is a building - it takes demage only
            if (b != null)
            {
                // Buildings take full damage after flyTime. Halving, random spread and
                // counter-shots all skip them.
                b.TakeDamage(damage, flyTime);
                inflictedDmg = damage;
            }
            else
            {
                Unit shoot_trg = u;
                inflictedDmg = damage;
                // A normal shot deals half damage when this unit's wasShootFirst is set. A
                // counter-shot deals full damage against an attacker whose wasShootFirst is set,
                // clearing that flag; otherwise it is also halved. Halving truncates, so 25
                // becomes 12.
                if (!isBackShoot)
                {
                    if (wasShootFirst)
                    {
                        inflictedDmg = (int)(damage * 0.5f);
                    }
                    else
                    {
                        inflictedDmg = damage;
                    }
                }
                else
                {
                    // If unit is BackShooting lower damage, otherwise restore it
                    if (shoot_trg.wasShootFirst)
                    {
                        inflictedDmg = damage;
                        shoot_trg.wasShootFirst = false;
                    }
                    else
                    {
                        inflictedDmg = (int)(damage * 0.5f);
                    }
                }

                // Subtract a random bound
                int sub = (int)(inflictedDmg * 0.1f);
                inflictedDmg += Random.Range(-sub, sub);

                // Backshoot kill vfx fixer - pass the waiting time to target unit
                if (isBackShoot)
                {
                    // When a counter-shot will kill, the victim's destruction is delayed by this
                    // unit's shot-animation time. OnDeath passes m_AdditiolalWait as the destroy
                    // delay for enemy units.
                    if (shoot_trg.CurHealth <= inflictedDmg)
                    {
                        shoot_trg.m_AdditiolalWait = GetDelayAnimation();
                    }
                }

                shoot_trg.TakeDamage(inflictedDmg);

                // Only normal shots can trigger a counter-shot. The target is flagged for the
                // counter, and one backShootLeft is spent: this unit's own if it fired first,
                // otherwise the target's.
                if (!isBackShoot && shoot_trg.CanBackShoot(this))
                {
                    shoot_trg.isBackShoot = true;
                    if (wasShootFirst)
                    {
                        --backShootLeft;
                    }
                    else
                    {
                        --shoot_trg.backShootLeft;
                    }

                    // The target fires back only if it survives and has ammo. The caller's end
                    // handler is copied and replaced by one that makes the target shoot back,
                    // passing the copy on. The caller's completion therefore runs only after the
                    // counter-shot finishes.
                    if (inflictedDmg < shoot_trg.CurHealth && shoot_trg.CurAmmo > 0)
                    {
                        EndOfTaskDelegate cpy = (mthShootEnd != null) ? (EndOfTaskDelegate)mthShootEnd.Clone() : null;
                        mthShootEnd = null;
                        mthShootEnd = delegate(BaseUnit a, TaskType d)
                        {
                            shoot_trg.Shoot(this, cpy);
                        };
                    }
                    else if (wasShootFirst)
                    {
                        wasShootFirst = false;
                    }
                }

            }
            // Resets the flag so that this unit's next shot is treated as a normal shot.
            if (isBackShoot)
            {
                isBackShoot = false;
            }
            // add demage to the int value
            HealUnit.SupportDemage = inflictedDmg;
            if (u != null && u.CurHealth <= inflictedDmg)
            {
                StatisticsManager.UnitKilled(this, u);
            }
            else if (b != null && b.CurHealth <= inflictedDmg)
            {
                StatisticsManager.BuildingKilled(this, b);
                if (!IsEnemy && Achivement.Instance != null) Achivement.Instance.building = 1;
            }
            if (b != null)
            {
                Debug.Log(b.gameObject.name + " " + b.CurHealth + " " + inflictedDmg);
            }

            // wait in the game state till the rocket reach the target
            yield return new WaitForSeconds(GetDelayAnimation());


            // The target reference is cleared before the end handler runs, because that handler
            // may start the target's counter-shot.
            shootTarget_ = null;

            // call shoot end function
            if (mthShootEnd != null)
            {
                // The handler is cleared after it runs, so a chained counter-shot handler is used
                // only once.
                mthShootEnd.Invoke(this,TaskType.Shoot);
                mthShootEnd = null;
            }

            // decrease ammo
            if (curAmmo > 0)
            {
                // Player units always spend ammo. Enemy units spend ammo only on Normal difficulty
                // or lower, but every shot is still counted in the statistics.
                if(!IsEnemy || MissionsInfo.CurMissionDifficulty <= MissionDifficulty.Normal)
                    curAmmo--;
                StatisticsManager.AmmoShot(this);
                if (!IsEnemy)
                {
                    UIController.Instance.UpdateAmmo(this);
                }
            }
            if (EndShootTutorial != null)
            {
                // Tutorial callback that runs once: it is cleared right after being invoked.
                EndShootTutorial();
                EndShootTutorial = null;
            }
            if (EndShoot != null)
            {
                EndShoot(this);
            }
            // OnShootEnd lets nearby healers restore this unit. shooted is cleared last because
            // the projectile update code checks it.
            OnShootEnd();
            shooted = null;
        }

        #endregion

        #region BackShooting control

        /// <summary>
        /// Determines if counterattack can be performed
        /// </summary>
        /// <param name="target">unit attacking as counterattack</param>
        /// <returns></returns>
        public bool CanBackShoot(Unit target)
        {
            // The parameter is the unit that attacked, which would be shot back at. A null
            // attacker can never be answered.
            if (target == null)
            {
                return false;
            }
            // Artillery cannot return fire at an adjacent or same-cell attacker (distance 1 or
            // less).
            if (unitType == UnitClassType.Arta && MapManager.Instance.CellsDistance(MapPosition, target.MapPosition) <= 1)
            {
                return false;
            }
            // All three conditions are needed: counter-shots left, the attacker within
            // CurShootRadius cells, and line of sight for this unit's ShootType.
            return (backShootLeft > 0) &&
                (MapManager.Instance.CellsDistance(target.MapPosition, MapPosition) <= CurShootRadius) &&
                MapManager.Instance.CheckLOS(target.MapPosition, MapPosition, ShootType);
        }

        #endregion
        // calculate the rocket flight time
        public override float GetDelayAnimation()
        {
            // Starts from the shoot clip's length and adds time by unit class. For example, a 1.0
            // s clip gives 3.2 s for a MeleeTank, 2.0 s for a RangeTank and 1.4 s for an Airplane.
            // GunTuret, LaserTuret and other classes get the clip length only.
            float total = animation["shoot"].length;
            if (unitType == UnitClassType.Arta)
            {
                ParticleSystem _ps = null;
                // For Arta, the first child of the rocket prefab that has a ParticleSystem
                // provides the extra time: its duration plus its start lifetime.
                for (int i = 0; i < rocket.transform.childCount; i++)
                {
                    _ps = rocket.transform.GetChild(i).GetComponent<ParticleSystem>();
                    if (_ps != null)
                    {
                        break;
                    }
                }
                if (_ps == null)
                {
                    Debug.LogWarning("particle system not found");
                }
                else
                {
                    total += _ps.duration + _ps.startLifetime;
                }
            }
            else if (unitType == UnitClassType.Fighter)
            {
                // For Fighter, the ParticleSystem must be on the rocket prefab's root.
                ParticleSystem _ps = rocket.GetComponent<ParticleSystem>();
                total += _ps.duration + 0.2f;
            }
            else if (unitType == UnitClassType.MeleeTank)
            {
                total += 2.2f;
            }
            else if (unitType == UnitClassType.RangeTank)
            {
                total += 1;
            }
            else if (unitType == UnitClassType.Airplane)
            {
                total += 0.4f;
            }
            return total;
        }

        #region Shooting effects

        #region Rocket shooting effects

        // Called while the selected animation frame fired
        // Initiate the rocket effect
        public void BulletEffect()
        {
            // Airplanes and gun turrets fire a timed burst of short-lived bullets. A MeleeTank
            // fires one projectile, and its second stage follows after heavy.timeOfSecondPart.
            if ((unitType == UnitClassType.Airplane || unitType == UnitClassType.GunTuret))
            {
                StartCoroutine(ScoutShoot(airplane.bulletCount, airplane.bulletShootTime));
            }
            else if (unitType == UnitClassType.MeleeTank)
            {
                shooted = Instantiate(rocket, aniMgr.firePos.transform.position, transform.rotation) as GameObject;
                StartCoroutine(HeavyShoot(shooted, heavy.timeOfSecondPart));
            }
            else if (unitType == UnitClassType.Arta)
            {
                // Arta fires a random number of rockets between art's min and max. Each rocket is
                // stored in art.artList.
                art.rocketShoot = Random.Range(art.minRocketShoot, art.maxRocketShoot);
                for (int i = 0; i < art.rocketShoot; i++)
                {
                    shooted = Instantiate(rocket, aniMgr.firePos.transform.position, transform.rotation) as GameObject;
                    art.artList.Add(shooted);

                    // Captures the rocket created in this loop pass, because shooted is
                    // overwritten by the next pass before OnEndMove fires.
                    GameObject newSooted = shooted;

                    PathGenerator generator = shooted.GetComponent<PathGenerator>();
                    // When its path ends, each rocket hides its path renderer and every child
                    // without a particle system. It is then destroyed once its particle effect has
                    // finished playing.
                    generator.OnEndMove += () =>
                    {
                        generator.enabled = false;
                        generator.renderer.enabled = false;
                        ParticleSystem _ps = null;
                        for (int j = 0; j < newSooted.transform.childCount; j++)
                        {
                            if (newSooted.transform.GetChild(j).GetComponent<ParticleSystem>() == null)
                            {
                                newSooted.transform.GetChild(j).renderer.enabled = false;
                            }
                            else _ps = newSooted.transform.GetChild(j).GetComponent<ParticleSystem>();
                        }
                        Destroy(newSooted, _ps.duration + _ps.startLifetime);
                    };
                }
            }
            else if (unitType == UnitClassType.Fighter)
            {
                shooted = Instantiate(rocket, aniMgr.firePos.transform.position, transform.rotation) as GameObject;
                // The Fighter projectile is removed 0.2 s before its calculated flight time ends.
                Destroy(shooted, flyTime - 0.2f);
            }
            else
            {
                shooted = Instantiate(rocket, aniMgr.firePos.transform.position, transform.rotation) as GameObject;
                // Other unit classes keep the projectile for exactly the shoot clip's length.
                Destroy(shooted, animation["shoot"].length);
            }
        }

        // Called while the rocket fly animation finished
        // Initiate the hit animation
        private void ShowHitEffect()
        {
            // Runs on the target. The attacker's class comes from the static shootingUnit, and
            // nothing is shown if no attacker is set.
            if (shootingUnit == null)
            {
                return;
            }
            // The hit effect is placed 1.25 units above the target's pivot.
            Vector3 pos = new Vector3(transform.position.x, transform.position.y + 1.25f, transform.position.z);
            if (shootingUnit.unitType == UnitClassType.Airplane || shootingUnit.unitType == UnitClassType.GunTuret)
            {
                // Scout-type hits flash five times, 0.25 s apart, which takes 1.25 s in total.
                StartCoroutine(ScoutHitEffect(5, 0.25f, pos));
            }
            else if (shootingUnit.unitType == UnitClassType.MeleeTank)
            {
                // hitEffects indices 1 to 4 belong to MeleeTank, Range/Laser, Fighter and Arta;
                // index 0 is used by the scout burst. Only the Arta hit also plays a boom sound.
                hitEf = Instantiate(EffectDemage.hitEffects[1], pos, Quaternion.identity) as GameObject;
            }
            else if (shootingUnit.unitType == UnitClassType.RangeTank || shootingUnit.unitType == UnitClassType.LaserTuret)
            {
                hitEf = Instantiate(EffectDemage.hitEffects[2], pos, Quaternion.identity) as GameObject;
            }
            else if (shootingUnit.unitType == UnitClassType.Fighter)
            {
                hitEf = Instantiate(EffectDemage.hitEffects[3], pos, Quaternion.identity) as GameObject;

            }
            else if (shootingUnit.unitType == UnitClassType.Arta)
            {
                hitEf = Instantiate(EffectDemage.hitEffects[4], pos, Quaternion.identity) as GameObject;
                Effects.Instance.PlaySound(Effects.Instance.Art, (int)Effects.spEffArta.Boom);
            }

            Destroy(hitEf, 2f);
        }

        #endregion

        #region Additional effects

        protected override void OnShootEnd()
        {
            // Any HealUnit in this unit's own faction list within one cell restores this unit. If
            // this unit is itself a HealUnit, its distance is 0, so it can restore itself.
            List<Unit> units = SceneManager.Instance.factions[(int) factionId].Units;
            foreach (Unit u in units)
            {
                HealUnit hu = u as HealUnit;
                if (hu != null && !hu.IsDead && MapManager.Instance.CellsDistance(hu.MapPosition, MapPosition) <= 1)
                {
                    hu.RestoreUnit(this);
                }
            }
        }

        public override void ShowPopUpText(string text, Color color)
        {
            // Text pops up 2.5 units above the unit, turned to face the main camera, with its
            // colour set on the first child's UILabel.
            Vector3 pos = transform.position;
            pos.y += 2.5f;
            GameObject go = Instantiate(PrefabsLibrary.Instance.HitAnimationPrefab, pos, Camera.mainCamera.transform.rotation) as GameObject;
            go.transform.GetChild(0).GetComponent<UILabel>().color = color;
            go.GetComponent<HitAnimationText>().SetObject(pos, text);
        }

        /// <summary>
        /// After waitTime, the second stage appears at the projectile's current position. Both are
        /// destroyed after heavy.deltaSecondPartDestroy; the field shooted is destroyed, not the
        /// parameter.
        /// </summary>
        private IEnumerator HeavyShoot(GameObject shootSphere, float waitTime)
        {
            yield return new WaitForSeconds(waitTime);

            heavySphere = Instantiate(heavy.heavyShoot, shootSphere.transform.position, Quaternion.identity) as GameObject;

            yield return new WaitForSeconds(heavy.deltaSecondPartDestroy);

            Destroy(heavySphere);
            Destroy(shooted);
        }

        /// <summary>
        /// Each bullet exists for waitTime before the next one spawns. Three bullets at 0.1 s take
        /// 0.3 s. AI shots vibrate the device because the player's side is being hit.
        /// </summary>
        private IEnumerator ScoutShoot(int count, float waitTime)
        {
            for (int i = 0; i < count; i++)
            {
                shooted = Instantiate(rocket, aniMgr.firePos.transform.position, transform.rotation) as GameObject;
                yield return new WaitForSeconds(waitTime);
                Destroy(shooted);
                if (factionId == Faction.AI)
                {
                    OptionsWindows.TryVibrate();
                }
            }
        }

        private IEnumerator ScoutHitEffect(int count, float waitTime, Vector3 pos)
        {
            for (int i = 0; i < count; i++)
            {
                hitEf = Instantiate(EffectDemage.hitEffects[0], pos, Quaternion.identity) as GameObject;
                yield return new WaitForSeconds(waitTime);
                Destroy(hitEf);
            }
        }

        /// <summary>
        /// Runs on the hit unit after flyTime. The popup is capped at the remaining health, so 30
        /// damage against 12 HP shows "-12", but the full amount is subtracted. Health can
        /// therefore drop below zero, and any value of 0 or less destroys the unit.
        /// </summary>
        protected override IEnumerator WaitFlyTime(int dmg)
        {
            yield return new WaitForSeconds(flyTime);
            ShowPopUpText("-" + Mathf.Min(dmg, CurHealth), Color.red);

            curHealth -= dmg;
            ShowHitEffect();

            // animate - hit
            aniMgr.Hit();

            if (curHealth <= 0)
            {
                DestroyTarget();
            }
            else if (factionId == Faction.User)
            {
                OptionsWindows.TryVibrate();
            }

            updateHealth();

            // Clears block once the hit has been resolved.
            block = false;
        }

        protected override void DestroyTarget()
        {
            // count achivement
            if (factionId == Faction.AI)
            {
                if (Achivement.Instance != null) Achivement.Instance.killedUnits = 1;
                if (shootingUnit != null && Achivement.Instance != null)
                {
                    if (shootingUnit.unitType == UnitClassType.Fighter)
                    {
                        Achivement.Instance.killedUnitsFighter = 1;
                    }
                    if (shootingUnit.unitType == UnitClassType.Arta)
                    {
                        Achivement.Instance.killedUnitsArt = 1;
                    }
                    if (shootingUnit.isCaptain)
                    {
                        Achivement.Instance.killedUnitsCaptain = 1;
                    }
                }
                GameSettings.Instance.AddMoney(Mission.Instance.moneyForKilledEnemy);

                UIInfoBar.Instance.RefreshMoney();
                if (Achivement.Instance != null)
                {
                    Achivement.Instance.earnedMoney = Mission.Instance.moneyForKilledEnemy;
                }
            }

            if (factionId == Faction.User)
            {
                OptionsWindows.TryVibrate();
            }
            // Plays the death animation before OnDeath deactivates or removes the unit.
            aniMgr.Death();
            OnDeath();
        }

        private IEnumerator DestroyRocket()
        {
            // Waits flyTime plus a class-specific delay and then destroys shooted. For Arta, the
            // rockets are first hidden and the boom is played, and after a second wait the rockets
            // are removed and artList is cleared.
            if (unitType == UnitClassType.RangeTank)
            {
                yield return new WaitForSeconds(flyTime + range.deltaRocketDestroy);
            }
            else if (unitType == UnitClassType.Fighter)
            {
                yield return new WaitForSeconds(flyTime + fighter.deltaRocketDestroy);
            }
            else if (unitType == UnitClassType.MeleeTank)
            {
                yield return new WaitForSeconds(flyTime + heavy.deltaRocketDestroy);
            }
            else if (unitType == UnitClassType.Arta)
            {
                yield return new WaitForSeconds(flyTime + art.deltaRocketDisable);
                for (int i = 0; i < art.artList.Count; i++)
                {
                    art.artList[i].gameObject.renderer.enabled = false;
                    for (int j = 0; j < art.artList[i].gameObject.transform.childCount; j++)
                    {
                        art.artList[i].gameObject.transform.GetChild(j).gameObject.renderer.enabled = false;
                    }
                }
                Effects.Instance.StopPlaying();
                Effects.Instance.PlaySound(Effects.Instance.Art, (int)Effects.spEffArta.Boom);
                Debug.Log(Effects.Instance.Art[(int)Effects.spEffArta.Boom].name);

                yield return new WaitForSeconds(flyTime + art.deltaRocketDestroy);
                for (int i = 0; i < art.artList.Count - 1; i++)
                {
                    Destroy(art.artList[i].gameObject);
                }

                art.artList.Clear();
            }
            else
            {
                yield return new WaitForSeconds(flyTime);
            }
            Destroy(shooted);
        }

        #endregion
        #endregion

        #region Moving functionality

        /// <summary>
        /// Initiate unit moving
        /// </summary>
        /// <param name="path">way points array</param>
        /// <param name="moveEnd">Move end handler function</param>
        public override void Move(Vector3[] path, EndOfTaskDelegate moveEnd = null)
        {
            // Turrets never move. A path needs at least two points: the start and one step.
            if (unitType == UnitClassType.GunTuret || unitType == UnitClassType.LaserTuret)
            {
                return;
            }
            if (path.Length < 2)
            {
                return;
            }

            Shadow.Instance.enabled = true;
            InputManager.Instance.EnableMovingInput = false;

            // The path is walked backwards: movePath[Length-1] is the start cell and movePath[0]
            // the destination. movePathStep starts at the first cell after the start and counts
            // down to 0. prevMoveDist is set to 1000 so the first real distance is always smaller.
            prevMoveDist = 1000;
            movePath = path;
            movePathStep = movePath.Length - 2;
            mthMoveEnd = moveEnd;

            if (factionId == Faction.AI)
            {
                MoveCameraToUnit();
            }

            // A RangeTank's move animation is started in updateMoving instead, only once it has
            // finished turning and begins moving forward.
            if (unitType != UnitClassType.RangeTank)
            {
                aniMgr.Move();
            }
        }

        protected override void updateMoving()
        {
            // Movement pauses while the camera is moving.
            if (BaseCameraManager.isMoving)
            {
                return;
            }

            // Ground units head from the previous waypoint to the current one. Flying units always
            // head along the straight line from the start to the destination.
            Vector3 targetDirection = movePath[movePathStep] - movePath[movePathStep + 1];
            if (MoveType == UnitMoveType.Fly)
            {
                targetDirection = movePath[0] - movePath[movePath.Length - 1];
            }
            Vector3 targetDirNormal = targetDirection.normalized;

            // rotatate toward next way point
            moveDirection = Vector3.RotateTowards(new Vector3(moveDirection.x, 0, moveDirection.z), targetDirNormal, maxRadiansDelta * Mathf.Deg2Rad, maxMagnitudeDelta);

            float currentAngle = Vector3.Angle(moveDirection, targetDirNormal);

            // The unit only turns until it faces within noMoveRotationMinAngle of the heading.
            // After that it moves forward.
            if (currentAngle < noMoveRotationMinAngle)
            {
                // Move forward
                float delta = Time.deltaTime * moveSpeed;
                
                float dist = 0;
                if (MoveType != UnitMoveType.Fly)
                {
                    dist = Vector3.Distance(transform.position, movePath[movePathStep]);
                }
                else
                {
                    // For flyers, each step's target distance is the remaining horizontal distance
                    // shared over the remaining steps. With 6 units left and movePathStep 2, the
                    // step distance is 2. Step counting, bonus checks and move-point costs
                    // therefore still happen once per cell.
                    dist = Vector3.Distance(transform.position, new Vector3(movePath[0].x, transform.position.y, movePath[0].z)) / (movePathStep + 1);
                }

                // to check building on way;
                if (MoveType == UnitMoveType.Fly && !buildingOnWay && !hitOnce)
                {
                    hitOnce = true;
                    // distance - distance to spawn point
                    float distance = Vector3.Distance(movePath[movePath.Length - 1], movePath[0]);

                    wayBuildingHeight = BuildingOnTheWayHeight(targetDirNormal, distance);
                    if (wayBuildingHeight > 0)
                    {
                        Shadow.Instance.enabled = false;
                        shadowPosition = new Vector3(UnitShadow.transform.position.x, 0f, UnitShadow.transform.position.z);
                        UnitFly(new Vector3(transform.position.x, transform.position.y + wayBuildingHeight, transform.position.z));
                        buildingOnWay = true;
                        unitFlyOver = true;

                    }
                }
                // Forward motion waits until the lift tween ends, because OnEndFly resets
                // wayBuildingHeight to 0.
                if (wayBuildingHeight > 0 && buildingOnWay)
                {
                    return;
                }


                if (unitType == UnitClassType.RangeTank)
                {
                    aniMgr.Move();
                }
                // A waypoint counts as reached when it is closer than this frame's step, or when
                // the distance has started to grow again after overshooting.
                if (dist < delta || prevMoveDist < dist)
                {
                    // Ok, we have reached next way point
                    if (MoveType != UnitMoveType.Fly)
                    {
                        transform.position = movePath[movePathStep];
                    }
                    else
                    {
                        // Flyers snap into place only at the final step. If they were lifted,
                        // UnitFly lowers them to the destination, and OnEndFly then finishes the
                        // move. hitOnce is reset so that the next move checks for buildings again.
                        if (movePathStep <= 0)
                        {
                            if (buildingOnWay)
                            {
                                buildingOnWay = false;
                                shadowPosition = new Vector3(movePath[0].x, 0f, movePath[0].z);
                                UnitFly(movePath[0]);
                            }
                            else
                            {
                                transform.position = movePath[0];
                            }
                            hitOnce = false;

                            StartCoroutine(TimeUpdateHealthBarPos(0.2f));

                        }
                    }

                    // Looks for a bonus at the cell just reached.
                    int bonusNum = isBonus();
                    if (bonusNum >= 0)
                    {
                        try
                        {
                            Vector3 pPos = transform.position;
                            pPos.y += 2.5f;
                            if (CaptureFlag != null && CaptureFlag.GetComponent<FlagManager>().isDamaged)
                            {
                                // Raises the icon a further 1.5 units when the carried flag is
                                // damaged.
                                pPos.y += 1.5f;
                            }

                            // if a previous icon exist, destroy it
                            if (pickedBonusIcon != null)
                            {
                                pickedBonusIcon.GetComponent<BonusInfo>().Fadeout();
                            }

                            // A MeleeTank picking up a Sniper bonus gets Nitro instead. This
                            // rewrites the bonus object's own HideBonus value.
                            if (unitType == UnitClassType.MeleeTank && BonusManager.BonusObjects[bonusNum].HideBonus == BonusInfoParam.Sniper)
                            {
                                BonusManager.BonusObjects[bonusNum].HideBonus = BonusInfoParam.Nitro;
                            }

                            // get bonus effect
                            pickedBonusIcon = Instantiate(BonusManager.GetObjectHasType(BonusManager.BonusObjects[bonusNum].HideBonus), pPos, Quaternion.identity) as GameObject;
                            GetBonusEffect(BonusManager.BonusObjects[bonusNum].HideBonus);
                            // The Suicide icon is not parented to the unit. DestroyTarget
                            // deactivates the unit, which would also hide any child icon.
                            if (BonusManager.BonusObjects[bonusNum].HideBonus != BonusInfoParam.Suicide)
                            {
                                pickedBonusIcon.transform.parent = transform;
                            }

                            // play bonus picked animation
                            BonusManager.BonusObjects[bonusNum].PickupAnim();

                            if (factionId == Faction.User)
                            {
                                Effects.Instance.PlayGameEffect(Effects.Instance.bonusPickUp);

                                // count achivement
                                Achivement.Instance.collectBonus = 1;
                                ShowPopUpText(pickedBonusIcon.GetComponent<BonusInfo>().Type.ToString(), Color.green);
                            }

                        }
                        catch (System.ArgumentException ex)
                        {
                            Debug.LogError("Effect Object not found. Destroy main object" + '\n' + ex.ToString());
                            Destroy(BonusManager.BonusObjects[bonusNum].gameObject);
                        }
                    }

                    // Each cell reached costs one move point. prevMoveDist is reset so that
                    // overshoot detection starts fresh for the next segment.
                    moveRadiusLeft--;

                    prevMoveDist = 1000f;

                    movePathStep--;
                    if (movePathStep < 0)
                    {
                        // We have reached target point
                        EndUnitMove();
                    }
                }
                else
                {
                    // Moves toward the waypoint and remembers the distance, so that the next frame
                    // can spot an overshoot.
                    transform.position += targetDirNormal * delta;
                    prevMoveDist = dist;
                }
            }

            // LookRotation needs a direction that is not zero, so a vanishing direction is logged
            // along with the values that led to it.
            if (moveDirection.magnitude < 0.0001f)
            {
                Log.warning("Unit::updateMoving moveDirection=({0}, {1}, {2}) targetDirection=({3}, {4}, {5}) currentAngle={6} dist={7}", moveDirection.x, moveDirection.y, moveDirection.z, targetDirection.x, targetDirection.y, targetDirection.z, currentAngle, targetDirection.magnitude);
            }

            transform.rotation = Quaternion.LookRotation(moveDirection);

            UpdateHealthBarPos();
        }

        private void UnitFly(Vector3 target)
        {
            // Tweens the unit for 1 second and calls OnEndFly when it finishes. The shadow slides
            // to shadowPosition over the same time.
            iTween.MoveTo(this.gameObject, iTween.Hash("position", target, "time", 1
                                                            , "oncomplete", "OnEndFly"));
            iTween.MoveTo(UnitShadow, shadowPosition, 1.0f);
        }
        protected virtual void OnEndFly()
        {
            // Resetting the height lets updateMoving move forward again. When this tween was the
            // landing (buildingOnWay already false), the move-end callback and the tile activation
            // run here, because EndUnitMove skips them while unitFlyOver is set.
            wayBuildingHeight = 0;
            if (!buildingOnWay)
            {
                if (mthMoveEnd != null)
                {
                    mthMoveEndCall();
                    unitFlyOver = false;
                    Mission.Instance.ActivateTileInCell(MapPosition, this);
                }
            } 
        }

        #endregion

        #region Bonus effect

        protected void GetBonusEffect(BonusInfoParam type)
        {
            // Bonus arrays are indexed by UnitInfoParams. AddBonusEffect reads index 1 as damage,
            // index 2 as shoot radius, index 3 as move radius and index 5 as Support heal amount.
            switch (type)
            {
                case BonusInfoParam.Heal:
                    curHealth = health;
                    updateHealth();
                    break;
                case BonusInfoParam.Reload:
                    // Reload refreshes the damage previews only when ammo was empty, since
                    // ShowPossibleDmg draws nothing at 0 ammo.
                    if (CurAmmo == 0)
                    {
                        RestoreAmmo();
                        ShowPossibleDmg();
                    }
                    else
                    {
                        RestoreAmmo();
                    }
                    break;
                case BonusInfoParam.Nitro:
                    AddBonusOnlyOnNextRound(new int[] { 0, 0, 0, 1, 0, 0 });
                    break;
                case BonusInfoParam.Sniper:
                    if (unitType == UnitClassType.Support)
                    {
                        return;
                    }
                    AddBonusOnlyOnNextRound(new int[] { 0, 0, 1, 0, 0, 0 });
                    break;
                case BonusInfoParam.DoubleDamage:
                    if (unitType == UnitClassType.Support)
                    {
                        return;
                    }
                    // Adds the current damage, which doubles it from now on. The bonus is undone
                    // when the next shot finishes, because the undo is appended to mthShootEnd.
                    // The amount is fixed at the damage value at the moment of pickup.
                    int[] bonus_DoubleDamage = { 0, damage, 0, 0, 0, 0 };
                    AddPickedBonuses(bonus_DoubleDamage);
                    AddBonusEffect(bonus_DoubleDamage);
                    ShowPossibleDmg();
                    isActiveBonus isact1 = new isActiveBonus(true, bonus_DoubleDamage, true);
                    isBonusPicked.Add(isact1);
                    mthShootEnd += delegate
                    {
                        RemoveBonusEffect(bonus_DoubleDamage);
                        isBonusPicked.Remove(isact1);
                    };
                    break;
                case BonusInfoParam.Explosion:
                    // Explosion acts only on the first other faction. If that faction has no
                    // living unit that is not a captain, nothing happens. Otherwise units are
                    // drawn at random until a valid one turns up; the Exists check guarantees the
                    // loop ends.
                    foreach (FactionManager faction in SceneManager.Instance.factions)
                    {
                        if (faction.FactionId != factionId)
                        {
                            if (!faction.Units.Exists(u => !u.isCaptain && !u.IsDead))
                            {
                                break;
                            }
                            var numRandom = 0;
                            do
                            {
                                numRandom = Random.Range(0, faction.Units.Count);
                            }
                            while (faction.Units[numRandom].isCaptain || faction.Units[numRandom].IsDead);

                            // For a player pickup, the camera shows the victim before it is
                            // destroyed. For an AI pickup, the victim is destroyed at once.
                            if (factionId == Faction.User)
                            {
                                StartCoroutine(MoveCameraToUnitEndDestroy(faction.Units[numRandom]));
                            }
                            else
                            {
                                faction.Units[numRandom].DestroyTarget();
                                StatisticsManager.UnitLost(faction.FactionId);
                            }
                            break;
                        }
                    }
                    break;
                case BonusInfoParam.Damage:
                    // Damage kills the unit when it is below half health or at exactly 1 HP.
                    // Otherwise the unit loses half its health, rounded down in the amount
                    // removed: 7 HP becomes 7 - 3 = 4.
                    if (CurHealth < health / 2 || CurHealth == 1)
                    {
                        InputManager.Instance.SelectUnit(null);
                        StatisticsManager.UnitLost(factionId);
                        DestroyTarget();
                    }
                    else
                    {
                        curHealth = curHealth - (curHealth / 2);
                        updateHealth();
                        if (factionId == Faction.User)
                        {
                            OptionsWindows.TryVibrate();
                        }
                    }
                    break;
                case BonusInfoParam.Armageddon:
                    BonusManager.Instance.Armageddon();
                    // Armageddon hits every living unit that is not a captain, on all sides, with
                    // the same kill-or-halve rule. Here the halving rounds the result down: 7 HP
                    // becomes 3.
                    foreach (FactionManager faction in SceneManager.Instance.factions)
                    {
                        for (int i = 0; i < faction.Units.Count; i++)
                        {
                            if (!faction.Units[i].isCaptain && !faction.Units[i].IsDead)
                            {
                                if (faction.Units[i].CurHealth < faction.Units[i].health / 2 || faction.Units[i].CurHealth == 1)
                                {
                                    if (InputManager.Instance.GetSelectedUnit() != null && InputManager.Instance.GetSelectedUnit() == faction.Units[i])
                                    {
                                        InputManager.Instance.SelectUnit(null);
                                    }
                                    faction.Units[i].DestroyTarget();

                                    // Steps back one index because OnDeath removes an enemy unit
                                    // from factions[1].Units, which shifts the next unit into this
                                    // slot.
                                    i--;

                                    StatisticsManager.UnitLost(faction.FactionId);
                                }
                                else
                                {
                                    faction.Units[i].curHealth /= 2;
                                    faction.Units[i].updateHealth();
                                }
                            }
                        }
                    }
                    break;
                case BonusInfoParam.Haste:
                    // Haste gives every unit of this unit's faction one extra move point on the
                    // next turn.
                    foreach (FactionManager faction in SceneManager.Instance.factions)
                    {
                        if (faction.FactionId == factionId)
                        {
                            foreach (Unit unit in faction.Units)
                            {
                                unit.AddBonusOnlyOnNextRound(new int[] { 0, 0, 0, 1, 0, 0 });
                            }
                            break;
                        }
                    }
                    break;
                case BonusInfoParam.Recharge:
                    foreach (Unit unit in SceneManager.Instance.factions[(int)factionId].Units)
                    {
                        unit.RestoreAmmo();
                    }
                    break;
                case BonusInfoParam.Repair:
                    foreach (Unit unit in SceneManager.Instance.factions[(int)factionId].Units)
                    {
                        unit.curHealth = unit.health;
                        unit.updateHealth();
                    }
                    break;
                case BonusInfoParam.Suicide:
                    InputManager.Instance.SelectUnit(null);
                    DestroyTarget();
                    StatisticsManager.UnitLost(factionId);
                    break;
                case BonusInfoParam.Disarm:
                    // Disarm removes one ammo from each opposing unit that still has any, and
                    // updates the player's ammo cards.
                    foreach (FactionManager faction in SceneManager.Instance.factions)
                    {
                        if (faction.FactionId != factionId)
                        {
                            foreach (Unit unit in faction.Units)
                            {
                                if (unit.CurAmmo != 0)
                                {
                                    unit.curAmmo--;
                                    if (faction.FactionId == Faction.User)
                                    {
                                        UIController.Instance.UpdateAmmo(unit);
                                    }
                                }
                            }
                        }
                    }
                    break;
                case BonusInfoParam.Power:
                    // Power gives a Support unit +1 move and +10 heal. Any other unit gets +10
                    // damage, +1 range and +1 move. Both last for the next turn.
                    if (unitType == UnitClassType.Support)
                    {
                        AddBonusOnlyOnNextRound(new int[] { 0, 0, 0, 1, 0, 10 });
                    }
                    else
                    {
                        AddBonusOnlyOnNextRound(new int[] { 0, 10, 1, 1, 0, 0 });
                    }
                    break;
            }
        }


        /// <summary>
        /// Buy the bonus 
        /// </summary>
        /// <param name="type"></param>
        /// <param name="bonusCost">Bonus cost.</param>
        public void BuyBonus(BonusInfoParam type, int bonusCost)
        {
            // The purchase is silently ignored when there is not enough money.
            if (GameSettings.Instance.Money < bonusCost)
            {
                return;
            }
            GameSettings.Instance.RemoveMoney(bonusCost);
            // Each purchase multiplies the mission's counter by BonusParam.Multiply. With a factor
            // of 2, it goes 1, 2, 4 and so on.
            Mission.Instance.BoughtBonusCount *= BonusParam.Multiply;

            Vector3 pPos = transform.position;
            pPos.y += 2.5f;

            // if a previous icon exist, destroy it
            if (pickedBonusIcon != null)
            {
                pickedBonusIcon.GetComponent<BonusInfo>().Fadeout();
            }

            pickedBonusIcon = Instantiate(BonusManager.GetObjectHasType(type), pPos, Quaternion.identity) as GameObject;
            GetBonusEffect(type);
            pickedBonusIcon.transform.parent = transform;

            // count achivement
            if (Achivement.Instance != null)
            {
                Achivement.Instance.buyPower = 1;
            }

            Effects.Instance.PlayGameEffect(Effects.Instance.bonusPickUp);
        }
        /// <summary>
        /// Adding Bonus, that was used only in next round.
        /// </summary>
        /// <param name="bonusParam"> bonus parameters </param>
        public void AddBonusOnlyOnNextRound(int[] bonusParam)
        {
            // The values are added to pickedBonus at once. The faction's first OnEndTurn applies
            // the stats, and the second one removes them again. Each handler unsubscribes itself,
            // and afterNextRound is declared before either handler so that each can refer to the
            // other.
            isActiveBonus isact = new isActiveBonus(false, bonusParam, false);
            isBonusPicked.Add(isact);
            AddPickedBonuses(bonusParam);
            FactionManager fact = SceneManager.Instance.factions[(int)factionId];
            BaseFactionManager.EndTurnHandler nextRound = null;
            BaseFactionManager.EndTurnHandler afterNextRound = null;
            afterNextRound = delegate
            {
                RemoveBonusEffect(bonusParam);
                isBonusPicked.Remove(isact);
                fact.OnEndTurn -= afterNextRound;
            };
            nextRound = delegate
            {
                isact.isActive = true;
                AddBonusEffect(bonusParam);
                fact.OnEndTurn -= nextRound;
                fact.OnEndTurn += afterNextRound;
            };
            fact.OnEndTurn += nextRound;
        }

        #endregion

        #region On Destroy

        public override void OnDeath()
        {

            // Clears the path so that any movement in progress stops.
            movePathStep = 0;
            movePath = null;

            if (CaptureFlag != null)
            {
                FlagManager flag = CaptureFlag.GetComponent<FlagManager>();
                flag.DeatachFlag(this);
            }

            // remove object from a map
            MapManager.Instance.RemoveObject(this);

            DestroyObject(healthBar);

            // Enemy units leave factions[1] and are destroyed after m_AdditiolalWait, so a
            // back-shot kill waits for the attacker's animation. Player units stay in their list
            // with health and ammo set to zero, are moved to sEndOfWorldPos and are deactivated.
            if (IsEnemy)
            {
                SceneManager.Instance.factions[1].Units.Remove(this);
                gameObject.SetActive(false);
                DestroyObject(gameObject, m_AdditiolalWait);
            }
            else
            {
                curHealth = 0;
                healthBar = null;
                curAmmo = 0;

                // update unit card interface
                UIController.Instance.UpdateHealth(this);
                UIController.Instance.UpdateAmmo(this);

                transform.position = Constants.sEndOfWorldPos;
                gameObject.SetActive(false);
            }
            RiseOnDeath();
        }

        #endregion

        public void AddBonusEffect(int[] bonusParam)
        {
            // Changes both the maximum and the remaining radius, so the bonus can be used in the
            // current turn. It must be paired with RemoveBonusEffect using the same array. Only
            // RemoveBonusEffect also updates pickedBonus.
            damage += bonusParam[1];
            shootRadius += bonusParam[2];
            shootRadiusLeft += bonusParam[2];
            moveRadius += bonusParam[3];
            moveRadiusLeft += bonusParam[3];
            if (unitType == UnitClassType.Support)
            {
                GetComponent<HealUnit>().addHP += bonusParam[5];
            }
        }
        public void RemoveBonusEffect(int[] bonusParam)
        {
            RemovePickedBonus(bonusParam);
            damage -= bonusParam[1];
            shootRadius -= bonusParam[2];
            shootRadiusLeft -= bonusParam[2];
            moveRadius -= bonusParam[3];
            moveRadiusLeft -= bonusParam[3];
            if (unitType == UnitClassType.Support)
            {
                GetComponent<HealUnit>().addHP -= bonusParam[5];
            }
        }

        public void AddPickedBonuses(int[] pBonuses)
        {
            // Arrays must have at least UnitInfoParams.Max entries. The bonus arrays built in this
            // class have six.
            for (int i = 0; i < (int)UnitInfoParams.Max; i++)
            {
                pickedBonus[i] += pBonuses[i];
            }
        }

        public int[] GetPickedBonus()
        {
            // Returns the live array, not a copy, so callers see every later change.
            return pickedBonus;
        }
        public void RemovePickedBonus(int[] pBonuses)
        {
            for (int i = 0; i < (int)UnitInfoParams.Max; i++)
            {
                pickedBonus[i] -= pBonuses[i];
            }
        }

        #region PowerUp methods

        public void AddParamBonuses(int[] pBonuses)
        {
            for (int i = 0; i < (int)UnitInfoParams.Max; i++)
            {
                bonusParams[i] += pBonuses[i];
            }
        }
        public int[] GetParamBonuses()
        {
            return bonusParams;
        }

        public void AddPercentParamBonuses(float[] pPercentBonuses)
        {
            for (int i = 0; i < (int)UnitInfoParams.Max; i++)
            {
                percentBonuses[i] += pPercentBonuses[i];
            }
        }

        /// <summary>
        /// Each stat is (int)(percent * (original + flat bonus)), clamped between 0 and the library
        /// maximum. For example, original 20, bonus 5 and percent 1.1 gives (int)27.5 = 27. With
        /// restoreCurrent, current health and ammo are refilled to the new maximums.
        /// </summary>
        public void ApplyBonuses(bool restoreCurrent)
        {
            for (int i = 0; i < (int)UnitInfoParams.Max; i++)
            {
                switch ((UnitInfoParams)i)
                {
                    case UnitInfoParams.Health:
                        health = correctParamValue((int)(percentBonuses[i] * (originalParams[i] + bonusParams[i])), UnitInfoParams.Health);

                        if (restoreCurrent)
                        {
                            curHealth = health;
                        }
                        break;
                    case UnitInfoParams.Damage:
                        damage = correctParamValue((int)(percentBonuses[i] * (originalParams[i] + bonusParams[i])), UnitInfoParams.Damage);
                        break;
                    case UnitInfoParams.AttackRange:
                        shootRadius = correctParamValue((int)(percentBonuses[i] * (originalParams[i] + bonusParams[i])), UnitInfoParams.AttackRange);
                        break;
                    case UnitInfoParams.MoveRange:
                        moveRadius = correctParamValue((int)(percentBonuses[i] * (originalParams[i] + bonusParams[i])), UnitInfoParams.MoveRange);
                        break;
                    case UnitInfoParams.Ammo:
                        ammo = correctParamValue((int)(percentBonuses[i] * (originalParams[i] + bonusParams[i])), UnitInfoParams.Ammo);
                        if (restoreCurrent)
                        {
                            curAmmo = ammo;
                        }
                        break;
                }
            }
        }

        #endregion
        /// <summary>
        /// Checks if there is bonus in current cell.
        /// </summary>
        /// <returns>Bonuses index or else -1</returns>
        protected int isBonus()
        {
            // loop for numbers of bonusObjects
            for (int i = 0; i < BonusManager.BonusObjects.Count; i++)
            {
                // Compares the cell of the current waypoint with each bonus's cell and returns the
                // first match. Player units vibrate on a match.
                if (MapManager.Instance.GetCellIndexByPosition(movePath[movePathStep]) == BonusManager.BonusObjects[i].MapPosition)
                {
                    if (factionId == Faction.User)
                    {
                        OptionsWindows.TryVibrate();
                    }

                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Check for building on the pass to fly
        /// </summary>
        /// <param name="direction">Direction.</param>
        /// <param name="distance">Distance.</param>
        private float BuildingOnTheWayHeight(Vector3 direction, float distance)
        {
            // Returns 0 (no lift needed) for non-flyers and while a lift is already under way.
            float h = 0;
            if (MoveType != UnitMoveType.Fly || buildingOnWay)
            {
                return h;
            }

            Ray ray;
            Vector3 center = Model.renderer.bounds.center;
            ray = new Ray(center, direction);

            // Two levels below StaticObjects, each object is a building. Its mesh is its own
            // renderer, or else the last child that has a renderer. Buildings farther away than
            // the flight distance are skipped.
            for (int i = 0; i < StaticObjects.transform.childCount; i++)
            {
                for (int j = 0; j < StaticObjects.transform.GetChild(i).childCount; j++)
                {
                    Transform buildingMesh = null;
                    Transform building = StaticObjects.transform.GetChild(i).GetChild(j);
                    buildingMesh = (building.renderer != null) ? building : null;
                    for (int k = 0; k < building.childCount; k++)
                    {
                        if (building.GetChild(k).renderer != null) buildingMesh = building.GetChild(k);
                    }
                    if (buildingMesh != null)
                    {
                        if (Vector3.Distance(transform.position, buildingMesh.transform.position) > distance)
                            continue;

                        Transform _trans = isBuildingOnWay(buildingMesh, ray, distance);
                        if (_trans != null)
                        {
                            Debug.Log(_trans.name);
                            Bounds b = _trans.renderer.bounds;
                            // Keeps the height of the tallest building hit, which is how far
                            // UnitFly lifts the unit.
                            h = b.size.y > h ? _trans.renderer.bounds.size.y : h;
                        }

                    }
                }
            }
            return h;
        }

        /// <summary>
        /// Determines whether a building is on the flight way.
        /// </summary>
        /// <returns>The hit building transform, or null if none.</returns>
        /// <param name="trans">Trans.</param>
        /// <param name="ray">Ray.</param>
        /// <param name="d">D.</param>
        private Transform isBuildingOnWay(Transform trans, Ray ray, float d)
        {
            // Casts four parallel rays: up and down by half the model's scaled height, and left
            // and right by its z extent minus 0.4 times the x scale. Every comparison involves the
            // same transform, so the result is trans if any ray hits and null otherwise.
            Transform hit_tr = null;
            Vector3 origin = ray.origin;

            // top ray
            ray.origin = origin + transform.up * (Model.localBounds.extents.y * transform.localScale.y);
            if (trans.renderer.bounds.IntersectRay(ray))
            {
                hit_tr = trans;
            }

            // bottom ray
            ray.origin = origin - transform.up * (Model.localBounds.extents.y * transform.localScale.y);
            if (trans.renderer.bounds.IntersectRay(ray))
            {
                if (hit_tr != null)
                {
                    hit_tr = (trans.renderer.bounds.size.y > hit_tr.renderer.bounds.size.y) ? trans : hit_tr;
                }
                else
                {
                    hit_tr = trans;
                }
            }

            // left ray
            ray.origin = origin - new Vector3(transform.right.x, transform.right.y, transform.right.z) * (Model.localBounds.extents.z - (0.4f * transform.localScale.x));
            if (trans.renderer.bounds.IntersectRay(ray))
            {
                if (hit_tr != null)
                {
                    hit_tr = (trans.renderer.bounds.size.y > hit_tr.renderer.bounds.size.y) ? trans : hit_tr;
                }
                else
                {
                    hit_tr = trans;
                }
            }
            // right ray

            ray.origin = origin + new Vector3(transform.right.x, transform.right.y, transform.right.z) * (Model.localBounds.extents.z - (0.4f * transform.localScale.x));
            if (trans.renderer.bounds.IntersectRay(ray))
            {
                hit_tr = trans;
            }

            return hit_tr;
        }
        public override void updateHealth()
        {
            base.updateHealth();
            // The UI card is refreshed only when a UIController instance exists.
            if (UIController.Instance != null)
            {
                UIController.Instance.UpdateHealth(this);
            }
        }
        
        public override void RestoreAmmo()
        {
            base.RestoreAmmo();
            if (!IsEnemy)
            {
                UIController.Instance.UpdateAmmo(this);
            }
        }

        protected override void EndUnitMove()
        {
            if (movePath != null)
            {
                // Activates the tile of the start cell (movePath[Length-1]) with the flag set to
                // true, then moves the unit's map entry to the destination cell (movePath[0]).
                Point p = MapManager.Instance.GetCellIndexByPosition(movePath[movePath.Length - 1]);
                Mission.Instance.ActivateTileInCell(p, this, true);
                MapManager.Instance.MoveObject(this,
                                           MapManager.Instance.GetCellIndexByPosition(movePath[0]));
            }
            movePath = null;

            OnMoveEnd();
            
            // While the unit is still flying over a building, the move-end callback and the
            // destination tile are left to OnEndFly.
            if (mthMoveEnd != null && !unitFlyOver)
            {
                mthMoveEndCall();
            }
			
			if(EndMove != null)
			{
				EndMove(this);
			}

            // turn off the moving animation
            aniMgr.EndMoving();

            // Tutorial callback that runs once, when the unit stops on the tutorial's destination
            // point.
            if (Tutorial.Instance != null && EndMovePointTutorial != null && MapPosition == Tutorial.Instance.DestinationPoint)
            {
                EndMovePointTutorial();
                EndMovePointTutorial = null;
            }
            if (!unitFlyOver)
            {
                Mission.Instance.ActivateTileInCell(MapPosition, this);
                Shadow.Instance.enabled = false;
            }
        }

        protected int correctParamValue(int paramValue, UnitInfoParams paramType)
        {
            // Clamps the value between 0 and the library maximum: 14 with a maximum of 10 gives
            // 10, and -3 gives 0. Setting the ammo maximum to 99 for endlessAmmo happens after the
            // clamp, so only later calls see it.
            if (paramValue < 0)
            {
                paramValue = 0;
            }
            else if (paramValue > PrefabsLibrary.Instance.GetMaxParamValue(paramType))
            {
                paramValue = PrefabsLibrary.Instance.GetMaxParamValue(paramType);
            }
            if (endlessAmmo)
            {
                PrefabsLibrary.Instance.SetMaxParamValue((int)UnitInfoParams.Ammo, 99);
            }
            return paramValue;
        }

        protected IEnumerator MoveCameraToUnitEndDestroy(Unit to)
        {
            // Input is blocked throughout. The camera shows the victim, it is destroyed after 1.5
            // s, and 2 s later the camera returns to this unit. Input is unlocked after another 1
            // s, 4.5 s in total.
            InputManager.Instance.EnableMovingInput = false;
            to.MoveCameraToUnit();

            yield return new WaitForSeconds(1.5f);

            to.DestroyTarget();

            StatisticsManager.UnitLost(to.factionId);

            yield return new WaitForSeconds(2f);

            MoveCameraToUnit();

            yield return new WaitForSeconds(1f);

            InputManager.Instance.EnableMovingInput = true;
        }


        protected override void OnMoveEnd()
        {
            // Any living HealUnit on the cells next to this unit restores it, whatever its
            // faction, unlike OnShootEnd, which searches only this unit's own faction list.
            Point[] neighbors = MapManager.Instance.GetCellNeighborsIndexes(MapPosition, 1);
            foreach (Point pt in neighbors)
            {
                BaseObject obj = MapManager.Instance.GetObjectByCellIndex(pt);
                HealUnit u = obj as HealUnit;
                if (u != null && !u.IsDead)
                {
                    u.RestoreUnit(this);
                }
            }
        }

        protected override void InitHealthBar()
        {
            if (SceneManager.Instance != null)
            {
                healthBar = Instantiate(PrefabsLibrary.Instance.healthBarPrefab) as GameObject;
                healthController = healthBar.GetComponent<HealthBarController>();
                healthBar.transform.rotation = Camera.mainCamera.transform.rotation;
                healthYOffset = 0f;
                healthZOffset = 0f;
                // The bar is anchored at the bottom of the model's bounds, offset by half its z
                // extent. Flying units get it 0.5 units lower.
                healthYOffset = Model.renderer.bounds.center.y - Model.renderer.bounds.extents.y;
                healthZOffset = Model.renderer.bounds.extents.z / 2;
                if (MoveType == UnitMoveType.Fly)
                {
                    healthYOffset -= 0.5f;
                }
                ShowHealthBar(true);
            }
        }

        public override void ClearPossibleDmg()
        {
            // Hides the damage previews drawn by ShowPossibleDmg on every unit and building of
            // factions[1].
            for (int i = 0; i < SceneManager.Instance.factions[1].Units.Count; i++)
            {
                Unit card = SceneManager.Instance.factions[1].Units[i];
                card.healthController.HidePossibleDmg();
            }
            for (int i = 0; i < SceneManager.Instance.factions[1].Buildings.Count; i++)
            {
                BaseBuilding card = SceneManager.Instance.factions[1].Buildings[i];
                card.HealthBarCntr.HidePossibleDmg();
            }
        }
    }
    
}
