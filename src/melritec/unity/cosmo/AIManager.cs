/*
 * Runs one computer-controlled faction's turn as a coroutine, moving and firing its units one at a
 * time and waiting for each move or shot to finish before starting the next. It first collects
 * opposing units and buildings, then turns the current mission objectives into priority lists held
 * in instance fields, which are reset at the start of every turn. The phases run in a fixed order:
 * objective escorts walk toward their points, combat units shoot or advance and then shoot,
 * support units close on allies, and badly hurt units fall back toward supports. The turn-end
 * callback runs only after all phases. Init must be called before DoTurn.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace melritec.unity.cosmo {

	public class AIManager: MonoBehaviour {
		/// <summary>
		/// Invoked once when the AI turn has finished, or at once when the turn is skipped.
		/// </summary>
		public delegate void TurnEndDelegate();

		/// <summary>
		/// Assigned in Awake, so it points at the most recently awakened component.
		/// </summary>
		public static AIManager Instance;
		private FactionManager _faction;
		private List<Unit> _toKill;
		private List<Unit> _toSave;
		/// <summary>
		/// Unit groups from DontLetReachPoint objectives, index-aligned with _targets.
		/// </summary>
		private List<List<Unit>> _movers;
		/// <summary>
		/// Unit lists from Caravan objectives, index-aligned with _caravanTargets.
		/// </summary>
		private List<List<Unit>> _caravanMovers;
		private List<Point> _targets;
		private List<Point> _caravanTargets;
		/// <summary>
		/// Flat union of every _movers group; these units are left out of the combat and support
		/// movement phases.
		/// </summary>
		private List<Unit> _allMovers;
		private List<BaseBuilding> _bldToKill;
		private List<BaseBuilding> _bldToSave;
		/// <summary>
		/// Static so the static target pickers can read it; refreshed at the start of every
		/// processUnits run.
		/// </summary>
		private static MissionDifficulty _difficulty;

		private void Awake () {
			Instance = this;
		}

		/// <summary>
		/// Without this call DoTurn logs an error and returns without invoking its callback.
		/// </summary>
		public void Init (FactionManager faction) {
			_faction = faction;
		}

		/// <summary>
		/// While BaseUnit.block is set the turn is skipped and the callback runs immediately.
		/// </summary>
		public void DoTurn (TurnEndDelegate mth) {
			if (_faction == null) {
				Log.error("AIManager.DoTurn faction manager is null");
				return;
			}
			if (!BaseUnit.block)
				StartCoroutine(processUnits(mth));
			else if (mth != null)
				mth();
		}

		private IEnumerator processUnits (TurnEndDelegate mth) {
			_difficulty = MissionsInfo.CurMissionDifficulty;
			List<BaseObject> objects;
			// Opposing units are those of any other faction that are not locked; each Unit-type
			// object is cast directly to Unit.
			objects = MapManager.Instance.GetObjectsByType(ObjectType.Unit);
			List<Unit> enemyUnits = new List<Unit>();
			foreach (BaseObject o in objects) {
				if (((Unit)o).FactionId != _faction.FactionId && !((Unit)o).LockUnit)
					enemyUnits.Add((Unit)o);
			}
			objects = MapManager.Instance.GetObjectsByType(ObjectType.Building);
			List<BaseBuilding> enemyBuildings = new List<BaseBuilding>();
			foreach (BaseObject o in objects) {
				if (o.factionId != _faction.FactionId)
					enemyBuildings.Add((BaseBuilding)o);
			}
			// Cleared so objective lists from the previous turn do not carry over; they stay null
			// unless an objective fills them.
			_movers = null;
			_caravanMovers = null;
			_allMovers = null;
			_targets = null;
			_caravanTargets = null;
			_toKill = null;
			_toSave = null;
			_bldToKill = null;
			_bldToSave = null;
			foreach (MissionObjective o in Mission.Instance.CurrentObjectives) {
				switch (o.missionObjectiveType) {
					case MissionObjectiveTypes.KillAll:
						break;
					// Units named by these objectives become priority shooting targets.
					case MissionObjectiveTypes.SaveAllUnits:
					case MissionObjectiveTypes.SaveAtLeastOneUnit:
						if (o.units == null)
							break;
						if (_toKill == null)
							_toKill = new List<Unit>(o.units);
						else
							AddRangeNoDuplicate(_toKill, o.units);
						break;
					case MissionObjectiveTypes.Survive:
						break;
					// Units named by KillUnit objectives become units that others move toward and
					// stay near.
					case MissionObjectiveTypes.KillUnit:
						if (o.units == null)
							break;
						if (_toSave == null)
							_toSave = new List<Unit>(o.units);
						else
							AddRangeNoDuplicate(_toSave, o.units);
						break;
					case MissionObjectiveTypes.ReachPoint:
						if (o.units == null)
							break;
						if (_toKill == null)
							_toKill = new List<Unit>(o.units);
						else
							AddRangeNoDuplicate(_toKill, o.units);
						break;
					// Each objective adds its unit group and one target cell, taken from its first
					// point or Point.Unspecified, so _targets stays aligned with _movers; _toSave
					// is filled from the first such objective only.
					case MissionObjectiveTypes.DontLetReachPoint:
						if (o.units == null)
							break;
						if (_movers == null) {
							_movers = new List<List<Unit>>();
							_allMovers = new List<Unit>();
							_targets = new List<Point>();
						}
						_movers.Add(o.units);
						AddRangeNoDuplicate(_allMovers, o.units);
						if (o.points != null && o.points.Length > 0)
							_targets.Add(MapManager.Instance.GetCellIndexByPosition(o.points[0].transform.position));
						else
							_targets.Add(Point.Unspecified);
						if (_toSave == null)
							_toSave = new List<Unit>(o.units);
						break;
					case MissionObjectiveTypes.DestroyBuilding:
						if (o.buildings == null)
							break;
						if (_bldToSave == null)
							_bldToSave = new List<BaseBuilding>(o.buildings);
						else
							AddRangeNoDuplicate(_bldToSave, o.buildings);
						break;
					// With no buildings listed, all opposing buildings become shooting targets.
					case MissionObjectiveTypes.SaveAllBuildings:
					case MissionObjectiveTypes.SaveAtLeastOneBuilding:
						if (o.buildings != null) {
							if (_bldToKill == null)
								_bldToKill = new List<BaseBuilding>(o.buildings);
							else
								AddRangeNoDuplicate(_bldToKill, o.buildings);
						} else {
							if (_bldToKill == null)
								_bldToKill = enemyBuildings;
							else
								AddRangeNoDuplicate(_bldToKill, enemyBuildings);
						}
						break;
					// Each Caravan objective adds the faction's whole unit list as a group,
					// together with its first point as the destination.
					case MissionObjectiveTypes.Caravan:
						if (o.points == null)
							break;
						if (_caravanMovers == null) {
							_caravanMovers = new List<List<Unit>>();
							_caravanTargets = new List<Point>();
						}
						_caravanMovers.Add(_faction.Units);
						if (o.points.Length > 0)
							_caravanTargets.Add(MapManager.Instance.GetCellIndexByPosition(o.points[0].transform.position));
						else
							_caravanTargets.Add(Point.Unspecified);
						break;
				}
			}
			// Escort phase: every living unit of a group with a known target walks one move's
			// worth toward it; the counter i keeps the group and target lists in step.
			if (_movers != null) {
				int i = 0;
				foreach (List<Unit> friends in _movers) {
					if (_targets[i] != Point.Unspecified) {
						foreach (Unit mover in friends) {
							if (mover != null && !mover.IsDead) {
								if (mover.MapPosition == _targets[i])
									continue;
								Vector3[] path = GetPathToMoveTarget(mover, _targets[i]);
								if (path == null)
									continue;
								path = GetPathFragmentToMove(path, mover);
								mover.Move(path);
								while (mover.IsMoving)
									yield return new WaitForSeconds(0.5f);
							}
						}
					}
					++i;
				}
			}
			// Indexed loop, because the index is stepped back or left unchanged in some cases
			// below so the same slot is handled again.
			int count = 0;
			while (count < _faction.Units.Count) {
				Unit u = _faction.Units[count];
				// When a caravan objective exists, units are taken from last to first.
				if (_caravanMovers != null)
					u = _faction.Units[_faction.Units.Count - 1 - count];
				if (u != null && u.unitType != UnitClassType.Support && !u.IsDead && (_allMovers == null || !_allMovers.Contains(u))) {
					BaseObject target = null;
					bool retreatAndShootAfter = false;
					Vector3[] path = null;
					// Target priority: objective kill units, then objective buildings, then any
					// opposing unit in range.
					if (_toKill != null)
						target = GetShootTarget(u, _toKill);
					if (target == null && _bldToKill != null) {
						target = GetShootTarget(u, _bldToKill);
					}
					if (target == null) {
						target = GetShootTarget(u, enemyUnits);
					}
					// Artillery with an enemy at distance 1 or less first retreats to the farthest
					// reachable cell and then picks a new target among opposing units only; if no
					// retreat cell exists, the unit is skipped.
					if (target != null && u.unitType == UnitClassType.Arta && MapManager.Instance.CellsDistance(u.MapPosition, target.MapPosition) <= 1) {
						Point p = Retreat(u, target.MapPosition);
						if (p == Point.Unspecified) {
							++count;
							continue;
						}
						path = GetPathToMoveTarget(u, p);
						path = GetPathFragmentToMove(path, u);
						u.Move(path);
						while (u.IsMoving)
							yield return new WaitForSeconds(0.5f);
						target = GetShootTarget(u, enemyUnits);
					}
					// With nothing to shoot, a path is chosen by priority: kill units, kill
					// buildings, protected units within 7 cells, protected buildings within 3
					// cells for defenders, caravan movement, then enemies or resupply.
					if (target == null) {
						path = null;
						if (_toKill != null)
							path = GetPathToNearest(u, _toKill);
						if (path == null && _bldToKill != null)
							path = GetPathToNearest(u, _bldToKill);
						if (path == null && _toSave != null)
							path = GetPathToNearest(u, _toSave, 7);
						if (path == null && _bldToSave != null && u.isDefender) {
							path = GetPathToNearest(u, _bldToSave, 3);
							if (path == null) {
								// do not move
								int childDist = GetDistanceToNearest(u, _bldToSave, 3);
								if (childDist != -1) {
									int attcDist = GetDistanceToNearest(u, enemyUnits, u.CurShootRadius + 2);
									if (attcDist != -1) {
										u.CurMoveRadius = 3 - childDist;
									} else {
										u.CurMoveRadius = 0;
									}
								}
							}
						}
						// A transport in a caravan group heads for its destination only when it is
						// within 2 cells of it; every other unit steps CutMoveRadius cells along
						// x.
						if (path == null && _caravanMovers != null) {
							Point dest = Point.Unspecified;
							for (int i = 0; i < _caravanMovers.Count; i++) {
								if (_caravanMovers[i].Contains(u) && u.unitType == UnitClassType.Transport) {
									if (MapManager.Instance.CellsDistance(_caravanTargets[i], u.MapPosition) > 2)
										break;
									dest = _caravanTargets[i];
									break;
								}
							}
							if (dest != Point.Unspecified) {
								path = GetPathToMoveTarget(u, dest);
							} else {
								path = GetPathToMoveTarget(u, u.MapPosition + new Point(Mission.Instance.CutMoveRadius, 0));
							}
						}
						// With ammo left the unit advances on the nearest enemy; with none it
						// heads for the first support unit in the list, or else the nearest bonus.
						bool needToHealFirst = false;
						if (path == null && u.CurAmmo > 0)
							path = GetPathToNearest(u, enemyUnits);
						if (path == null && u.CurAmmo == 0) {
							needToHealFirst = true;
							for (int i = 0; i < _faction.Units.Count; i++) {
								if (_faction.Units[i].unitType == UnitClassType.Support) {
									path = GetPathToMoveTarget(u, _faction.Units[i].MapPosition);
									break;
								}
							}
							if (path == null && BonusManager.BonusObjects.Count > 0)
								path = GetPathToNearest(u, BonusManager.BonusObjects);
						}
						if (path != null) {
							path = GetPathFragmentToMove(path, u);
							retreatAndShootAfter = true;
							u.Move(path);
							while (u.IsMoving)
								yield return new WaitForSeconds(0.5f);
							// The continue skips the index increment, so a unit heading for
							// resupply that moved and still has move radius is handled again in
							// the next pass.
							if (needToHealFirst && u.CurMoveRadius > 0 && path.Length > 1) {
								continue;
							}
							// After moving, targets are searched again in the same priority order.
							if (_toKill != null)
								target = GetShootTarget(u, _toKill);
							if (target == null && _bldToKill != null) {
								target = GetShootTarget(u, _bldToKill);
							}
							if (target == null) {
								target = GetShootTarget(u, enemyUnits);
							}
						}
					}
					if (target != null) {
						Unit backShooter = target as Unit;
						bool shotBack = false;
						bool backShootFirst = false;
						
						// If the target can return fire, it shoots back; when only the target has
						// BackShootFirst, attacker and target swap roles so the defender fires
						// first.
						if (backShooter != null && backShooter.CurAmmo > 0 && backShooter.CanBackShoot(u)) {
							shotBack = true;
							if (backShooter.BackShootFirst && !u.BackShootFirst) {
								Unit s = u;
								u = backShooter;
								target = s;
								backShooter = s;
								u.wasShootFirst = true;
								backShootFirst = true;
							}
						}
						u.Shoot(target, null, true);
						while (u.IsShooting)
							yield return new WaitForSeconds(0.2f);
						// Waits for the return shot as well, unless the unit firing it has died.
						if (shotBack && !backShooter.IsDead) {
							while (backShooter.IsShooting)
								yield return new WaitForSeconds(0.2f);
						}
						// Undoes the swap so u again refers to the unit whose turn this is.
						if (backShootFirst) {
							Unit x = target as Unit;
							backShooter = u;
							u = x;
						}
						// If the acting unit died, count is stepped back so the following
						// increment leaves the same index to be handled again.
						if (u.IsDead) {
							u.RiseOnBackshootKill();
							--count;
							yield return new WaitForSeconds(0.1f);
						} else if (_caravanMovers != null && !retreatAndShootAfter) {
							path = GetPathToMoveTarget (u, u.MapPosition + new Point(Mission.Instance.CutMoveRadius, 0));
							path = GetPathFragmentToMove(path, u);
							u.Move(path);
							while (u.IsMoving)
								yield return new WaitForSeconds(0.5f);
						}
					}
				}
				++count;
			}
			// Support phase: living supports are collected for the next phase, but only those
			// outside the escort groups move here.
			List<Unit> supports = new List<Unit>();
			foreach(Unit u in _faction.Units) {
				if (u == null || u.unitType != UnitClassType.Support || u.IsDead)
					continue;
				supports.Add(u);
				if (_allMovers != null && _allMovers.Contains(u))
					continue;
				BaseObject target = null;
				// From Normal difficulty upward, a support heads for the nearest ally that is hurt
				// or out of ammo; otherwise it simply closes on the nearest ally.
				if (_difficulty >= MissionDifficulty.Normal)
					target = GetHealTarget(u, _faction.Units);
				Vector3[] path = null;
				if (target == null)
					path = GetPathToNearest(u, _faction.Units);
				else if (MapManager.Instance.CellsDistance(u.MapPosition, target.MapPosition) > 1)
					path = GetPathToNearest(u, new Unit[] { (Unit)target });
				if (path != null) {
					path = GetPathFragmentToMove(path, u);
					u.Move(path);
					while (u.IsMoving)
						yield return new WaitForSeconds(0.5f);
				}
			}
			// From Easy difficulty upward, and only if a support exists, non-artillery combat
			// units with movement left and under half health (4 of 10 gives 8 < 10) move toward
			// the nearest support.
			if (supports.Count > 0 && _difficulty >= MissionDifficulty.Easy) {
				foreach (Unit u in _faction.Units) {
					if (u != null && u.unitType != UnitClassType.Support && u.unitType != UnitClassType.Arta && !u.IsDead && u.CurMoveRadius > 0 && u.CurHealth + u.CurHealth < u.health) {
						Vector3[] path = GetPathToNearest(u, supports);
						if (path != null) {
							path = GetPathFragmentToMove(path, u);
							u.Move(path);
						} else {
							continue;
						}
						while (u.IsMoving)
							yield return new WaitForSeconds(0.5f);
					}
				}
			}
			if (mth != null)
				mth();
		}

		/// <summary>
		/// Appends only items not already in the list, using a linear Contains check, so items
		/// repeated in src are added once.
		/// </summary>
		private static void AddRangeNoDuplicate (List<Unit> list, IEnumerable<Unit> src) {
			foreach (Unit u in src)
				if (!list.Contains(u))
					list.Add(u);
		}

		private static void AddRangeNoDuplicate (List<BaseBuilding> list, IEnumerable<BaseBuilding> src) {
			foreach (Building u in src)
				if (!list.Contains(u))
					list.Add(u);
		}

		/// <summary>
		/// Returns null when out of ammo; otherwise returns the living enemy within shoot radius
		/// and line of sight that has the lowest current health, keeping the earlier one on ties;
		/// at Easy or lower the first match is returned.
		/// </summary>
		private static Unit GetShootTarget (Unit u, IEnumerable<Unit> enemies) {
			if (u.CurAmmo == 0)
				return null;
			Unit target = null;
			foreach (Unit enemy in enemies) {
				if (enemy != null && !enemy.IsDead && MapManager.Instance.CellsDistance(u.MapPosition, enemy.MapPosition) <= u.CurShootRadius
					&& MapManager.Instance.CheckLOS(u.MapPosition, enemy.MapPosition, u.ShootType)){
					if (target == null || enemy.CurHealth < target.CurHealth) {
						target = enemy;
						if (_difficulty <= MissionDifficulty.Easy) break;
					}
				}
			}
			return target;
		}

		/// <summary>
		/// Any occupied cell of a building in range and line of sight qualifies it; above Easy the
		/// lowest-health building wins, while at Easy or lower the first match returns at once.
		/// </summary>
		private static BaseBuilding GetShootTarget (Unit u, IEnumerable<BaseBuilding> enemyBlds) {
			if (u.CurAmmo == 0)
				return null;
			BaseBuilding target = null;
			foreach (BaseBuilding bld in enemyBlds) {
				if (bld != null && !bld.IsDead) {
					foreach (Point pos in bld.MapPoints) {
						if (pos != Point.Unspecified && MapManager.Instance.CellsDistance(u.MapPosition, pos) <= u.CurShootRadius
							&& MapManager.Instance.CheckLOS(u.MapPosition, pos, u.ShootType)){
							if (target == null || bld.CurHealth < target.CurHealth) {
								target = bld;
								if (_difficulty > MissionDifficulty.Easy) break;
								return target;
							}
						}
					}
				}
			}
			return target;
		}

		/// <summary>
		/// Picks the nearest other living ally that is below full health or has run out of ammo
		/// while having a nonzero ammo capacity; ties keep the earlier ally.
		/// </summary>
		private static Unit GetHealTarget (Unit u, IEnumerable<Unit> list) {
			Unit target = null;
			int minDist = int.MaxValue;
			foreach (Unit p in list) {
				if (p != null && p != u && !p.IsDead && (p.CurHealth < p.health || (p.CurAmmo == 0 && p.ammo != 0))) {
					int distToP = MapManager.Instance.CellsDistance(u.MapPosition, p.MapPosition);
					if (distToP < minDist) {
						target = p;
						minDist = distToP;
					}
				}
			}
			return target;
		}

		/// <summary>
		/// Treats the last path element as the mover's cell and cuts a suffix of at most
		/// CurMoveRadius+1 cells, stopping before the first impassable cell, then trims the far end
		/// while CheckObstacle holds. For example, radius 3 on a 10-cell path gives elements 6 to 9
		/// when all are clear. The result always keeps at least the start cell.
		/// </summary>
		private static Vector3[] GetPathFragmentToMove (Vector3[] path, Unit mover) {
			if (path == null)
				return null;
			Vector3[] actPath = null;
			int moveCells = Math.Min(mover.CurMoveRadius + 1, path.Length);
			int i = 1;
			for (; i < moveCells; ++i) {
				if (!MapManager.Instance.CanPassCell(MapManager.Instance.GetCellIndexByPosition(path[path.Length - i - 1]), mover.MoveType))
					break;
			}
			for (; i > 1; --i) {
				if (!MapManager.Instance.CheckObstacle(MapManager.Instance.GetCellIndexByPosition(path[path.Length - i])))
					break;
			}
			actPath = new Vector3[i];
			Array.Copy(path, path.Length - i, actPath, 0, i);
			return actPath;
		}

		/// <summary>
		/// Same as the bounded overload, with no distance limit.
		/// </summary>
		private static Vector3[] GetPathToNearest (Unit u, IEnumerable<Unit> list) {
			return GetPathToNearest (u, list, int.MaxValue);
		}

		/// <summary>
		/// Heads for the nearest bonus not on the unit's own cell, using the unit's own move type.
		/// </summary>
		private static Vector3[] GetPathToNearest (Unit u, IEnumerable<Bonus> list) {
			int minDist = int.MaxValue;
			Bonus target = null;
			foreach (Bonus b in list) {
				if (b != null) {
					int distToEnemy = MapManager.Instance.CellsDistance(u.MapPosition, b.MapPosition);
					if (distToEnemy < minDist && distToEnemy != 0) {
						minDist = distToEnemy;
						target = b;
					}
				}
			}
			if (target == null || minDist <= 0)
				return null;
			return MapManager.Instance.GetPathPosition(u.MapPosition, target.MapPosition, u.MoveType);
		}

		/// <summary>
		/// Picks the nearest living other unit within maxDist and returns null if none exists or it
		/// is already adjacent. It then returns the shortest path to a cell next to it, planned
		/// while ignoring units and limited to maxDist steps. If that path cannot move the unit
		/// even one cell, it is planned again with the real move type.
		/// </summary>
		private static Vector3[] GetPathToNearest (Unit u, IEnumerable<Unit> list, int maxDist) {
			Vector3[] target = null;
			int minDist = int.MaxValue;
			Unit uTarget = null;
			foreach (Unit enemy in list) {
				if (enemy != null && enemy != u && !enemy.IsDead) {
					int distToEnemy = MapManager.Instance.CellsDistance(u.MapPosition, enemy.MapPosition);
					if (distToEnemy <= maxDist && distToEnemy < minDist) {
						minDist = distToEnemy;
						uTarget = enemy;
					}
				}
			}
			if (uTarget == null || minDist <= 1) {
				return null;
			}
			Point[] aroundTarget = MapManager.Instance.GetCellNeighborsIndexes(uTarget.MapPosition, 1);
			int minDistPath = int.MaxValue;
			UnitMoveType uMoveType = u.MoveType;
			switch (u.MoveType) {
				case UnitMoveType.Ground:
					uMoveType = UnitMoveType.GroundButIgnoreUnits;
					break;
				case UnitMoveType.Fly:
					uMoveType = UnitMoveType.FlyButIgnoreUnits;
					break;
				default:
					break;
			}

			foreach (Point p in aroundTarget) {
				Vector3[] destPath = MapManager.Instance.GetPathPosition (u.MapPosition, p, uMoveType);
				if (destPath.Length > 0 && destPath.Length < minDistPath && destPath.Length - 1 <= maxDist) {
					target = destPath;
					minDistPath = destPath.Length;
				}
			}
			// check if we there can't be closer
			if (target != null && GetPathFragmentToMove(target, u).Length < 2) {
				target = null;
				minDistPath = int.MaxValue;
				foreach (Point p in aroundTarget) {
					Vector3[] destPath = MapManager.Instance.GetPathPosition (u.MapPosition, p, u.MoveType);
					if (destPath.Length > 0 && destPath.Length < minDistPath && destPath.Length - 1 <= maxDist) {
						target = destPath;
						minDistPath = destPath.Length;
					}
				}
			}
			return target;
		}

		/// <summary>
		/// Returns the reachable cell farthest from target; ties keep the first, and the result is
		/// Unspecified when no cell is farther than distance 0.
		/// </summary>
		private static Point Retreat (Unit u, Point target) {
			Point[] cells = MapManager.Instance.GetCellNeighborsIndexesReachable(u.MapPosition, u.CurMoveRadius, u.MoveType);
			Point returnCell = Point.Unspecified;
			int maxDist = 0;
			for (int i = 0; i < cells.Length; ++i) {
				int dist = MapManager.Instance.CellsDistance(target, cells[i]);
				if (dist > maxDist) {
					maxDist = dist;
					returnCell = cells[i];
				}
			}
			return returnCell;
		}

		/// <summary>
		/// Returns null if already there; otherwise it tries the real move type, then the variant
		/// that ignores units, then the shortest path to a neighbor of target, and returns null if
		/// all of these fail.
		/// </summary>
		private static Vector3[] GetPathToMoveTarget (Unit u, Point target) {
			if (u.MapPosition == target)
				return null;
			Vector3[] actPath = null;
			UnitMoveType uMovType = u.MoveType;
			switch (u.MoveType) {
				case UnitMoveType.Ground:
					uMovType = UnitMoveType.GroundButIgnoreUnits;
					break;
				case UnitMoveType.Fly:
					uMovType = UnitMoveType.FlyButIgnoreUnits;
					break;
				default:
					break;
			}
			actPath = MapManager.Instance.GetPathPosition(u.MapPosition, target, u.MoveType);
			if (actPath != null && actPath.Length > 0) {
			} else {
				actPath = MapManager.Instance.GetPathPosition(u.MapPosition, target, uMovType);
				if (actPath != null && actPath.Length > 0) {
				} else {
					actPath = null;
					Point[] aroundTarget = MapManager.Instance.GetCellNeighborsIndexes(target, 1);
					int minDistPath = int.MaxValue;
					foreach (Point p in aroundTarget) {
						Vector3[] destPath = MapManager.Instance.GetPathPosition(u.MapPosition, p, uMovType);
						if (destPath.Length > 0 && destPath.Length < minDistPath) {
							actPath = destPath;
							minDistPath = destPath.Length;
						}
					}
				}
			}
			return actPath;
		}

		private static Vector3[] GetPathToNearest (Unit u, IEnumerable<BaseBuilding> list) {
			return GetPathToNearest (u, list, int.MaxValue);
		}

		/// <summary>
		/// A building's distance is its closest occupied cell; candidate destinations are the
		/// neighbors of all its cells, under the same maxDist and retry rules as the unit overload.
		/// </summary>
		private static Vector3[] GetPathToNearest (Unit u, IEnumerable<BaseBuilding> list, int maxDist) {
			Vector3[] target = null;
			int minDist = int.MaxValue;
			BaseBuilding uTarget = null;
			foreach (BaseBuilding bld in list) {
				if (bld != null && !bld.IsDead) {
					int distToBld = int.MaxValue;
					foreach (Point pos in bld.MapPoints) {
						if (pos != Point.Unspecified && MapManager.Instance.CellsDistance(u.MapPosition, pos) < distToBld)
							distToBld = MapManager.Instance.CellsDistance(u.MapPosition, pos);
					}
					if (distToBld <= maxDist && distToBld < minDist) {
						minDist = distToBld;
						uTarget = bld;
					}
				}
			}
			if (uTarget == null || minDist <= 1) {
				return null;
			}
			Point[] pAroundTarget = null;
			UnitMoveType uMoveType = u.MoveType;
			switch (u.MoveType) {
				case UnitMoveType.Ground:
					uMoveType = UnitMoveType.GroundButIgnoreUnits;
					break;
				case UnitMoveType.Fly:
					uMoveType = UnitMoveType.FlyButIgnoreUnits;
					break;
				default:
					break;
			}
			int minDistPath = int.MaxValue;
			foreach(Point pBld in uTarget.MapPoints) {
				pAroundTarget = MapManager.Instance.GetCellNeighborsIndexes(pBld, 1);
				foreach (Point p in pAroundTarget) {
					Vector3[] destPath = MapManager.Instance.GetPathPosition(u.MapPosition, p, uMoveType);
					if (destPath.Length > 0 && destPath.Length < minDistPath && destPath.Length - 1 <= maxDist) {
						target = destPath;
						minDistPath = destPath.Length;
					}
				}
			}
			// check if we there can't be closer
			if (target != null && GetPathFragmentToMove(target, u).Length < 2) {
				target = null;
				minDistPath = int.MaxValue;
				foreach(Point pBld in uTarget.MapPoints) {
					pAroundTarget = MapManager.Instance.GetCellNeighborsIndexes(pBld, 1);
					foreach (Point p in pAroundTarget) {
						Vector3[] destPath = MapManager.Instance.GetPathPosition(u.MapPosition, p, u.MoveType);
						if (destPath.Length > 0 && destPath.Length < minDistPath && destPath.Length - 1 <= maxDist) {
							target = destPath;
							minDistPath = destPath.Length;
						}
					}
				}
			}
			return target;
		}

		/// <summary>
		/// Returns the distance to the closest living building within maxDist, or -1 if there is
		/// none.
		/// </summary>
		private static int GetDistanceToNearest (Unit u, IEnumerable<BaseBuilding> list, int maxDist) {
			int target = -1;
			foreach (BaseBuilding bld in list) {
				if (bld != null && !bld.IsDead) {
					int distToBld = int.MaxValue;
					foreach (Point pos in bld.MapPoints) {
						if (pos != Point.Unspecified && MapManager.Instance.CellsDistance(u.MapPosition, pos) < distToBld)
							distToBld = MapManager.Instance.CellsDistance(u.MapPosition, pos);
					}
					if (distToBld <= maxDist && (target < 0 || distToBld < target)) {
						target = distToBld;
					}
				}
			}
			return target;
		}

		/// <summary>
		/// Returns the distance to the closest living other unit within maxDist, or -1 if there is
		/// none.
		/// </summary>
		private static int GetDistanceToNearest (Unit u, IEnumerable<Unit> list, int maxDist) {
			int target = -1;
			foreach (Unit enemy in list) {
				if (enemy != null && enemy != u && !enemy.IsDead) {
					int distToEnemy = MapManager.Instance.CellsDistance(u.MapPosition, enemy.MapPosition);
					if (distToEnemy <= maxDist && (target < 0 || distToEnemy < target)) {
						target = distToEnemy;
					}
				}
			}
			return target;
		}
	}
}
