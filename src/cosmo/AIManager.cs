/*
 * Runs one turn for a computer-controlled faction as a coroutine. DoTurn first needs Init to have
 * set the faction. The coroutine then sorts the current mission objectives into target lists and
 * walks the faction's units through four phases in order: objective movers, shooters, supports,
 * then a pull-back of badly hurt units. Every move or shot is awaited by polling IsMoving or
 * IsShooting, so units act strictly one after another. The static helpers pick shoot, heal and
 * path targets and read the mission difficulty kept in a static field. When all phases finish, the
 * caller's callback is invoked.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace melritec.unity.cosmo {

	#region METHODS' DELEGATES
	
	#endregion
	/// <summary>
	/// Artificial Intelligence Manager
	/// </summary>
	public class AIManager : MonoBehaviour {
        #region Simple fields and properties

        /// <summary>
        /// Callback handed to DoTurn; it is invoked only after the turn coroutine runs through to
        /// its end.
        /// </summary>
        public delegate void TurnEndDelegate();

		/// <summary>
		/// Set in Awake, so it refers to whichever instance woke most recently.
		/// </summary>
		public static AIManager Instance;
		
		/// <summary>
		/// Set by Init; DoTurn logs an error and does nothing while it is null.
		/// </summary>
		private FactionManager _faction;
		
		#endregion
		/// <summary>
		/// Units this faction shoots first; filled from objectives whose listed units the other
		/// side must protect or bring somewhere.
		/// </summary>
		private List<Unit> _toKill;
		/// <summary>
		/// Units this faction walks toward (within 7 cells) when it has nothing to shoot.
		/// </summary>
		private List<Unit> _toSave;
		
		/// <summary>
		/// One unit group per DontLetReachPoint objective; entry i walks toward _targets[i].
		/// </summary>
		private List<List<Unit>> _movers;
		private List<Point> _targets;
		/// <summary>
		/// Union of all mover groups; these units are skipped in the shooting and support phases.
		/// </summary>
		private List<Unit> _allMovers;

		/// <summary>
		/// This faction's unit list, added once per Caravan objective, paired by index with
		/// _caravanTargets.
		/// </summary>
		private List<List<Unit>> _caravanMovers;
		private List<Point> _caravanTargets;
		
		/// <summary>
		/// Buildings to shoot, and buildings that defender units stay close to.
		/// </summary>
		private List<BaseBuilding> _bldToKill;
		private List<BaseBuilding> _bldToSave;

		/// <summary>
		/// Static so the static target helpers can read it; refreshed at the start of every turn.
		/// </summary>
		private static MissionDifficulty _dfclt;
	    #region MonoBehaviour's callbacks

	    #endregion

		/// <summary>
		/// Only registers the singleton; no other setup happens here.
		/// </summary>
		private void Awake() {
			Instance = this;
		}

		/// <summary>
		/// Initialize the manager
		/// </summary>
		/// <param name="faction">Faction assigned to the manager</param>
		public void Init(FactionManager faction) {
			_faction = faction;
		}
		
		/// <summary>
		/// Start the turn logic by Faction bot
		/// </summary>
		public void DoTurn(TurnEndDelegate mth) {
			// Without a faction the callback is not called either, so the caller's turn chain
			// stops here.
			if (_faction == null) {
				Log.error("AIManager.DoTurn faction manager is null");
				return;
			}

			// While BaseUnit.block is set the coroutine is not started and mth is never called.
			if (!BaseUnit.block) {
				StartCoroutine(processUnits(mth));
			}
		}

		System.Collections.IEnumerator processUnits(TurnEndDelegate mth) {
			_dfclt = MissionsInfo.CurMissionDifficulty;
			
			// Every object of type Unit is cast to Unit; units flagged LockUnit are left out of
			// the enemy list.
			List<BaseObject> all = MapManager.Instance.GetObjectsByType(ObjectType.Unit);
			List<Unit> enemies = new List<Unit>();
			foreach (BaseObject b in all) {
				if (((Unit)b).FactionId != _faction.FactionId && !((Unit)b).LockUnit) {
					enemies.Add((Unit)b);
				}
			}

			all = MapManager.Instance.GetObjectsByType(ObjectType.Building);
			List<BaseBuilding> enemyBlds = new List<BaseBuilding>();
			foreach (BaseObject b in all) {
				if (b.factionId != _faction.FactionId) {
					enemyBlds.Add((BaseBuilding)b);
				}
			}
			
			// All objective lists are rebuilt from scratch each turn; null means that objective
			// kind is absent.
			_movers = null;
			_caravanMovers = null;
			_caravanTargets = null;
			_allMovers = null;
			_targets = null;
			_toKill = null;
			_toSave = null;
			_bldToKill = null;
			_bldToSave = null;
			
			foreach (MissionObjective m in Mission.Instance.CurrentObjectives) {
				switch (m.missionObjectiveType) {
					case MissionObjectiveTypes.KillAll:
					case MissionObjectiveTypes.Survive:
						break;
					// Units the player must keep alive become this faction's kill targets.
					case MissionObjectiveTypes.SaveAllUnits:
					case MissionObjectiveTypes.SaveAtLeastOneUnit:
						if (m.units != null) {
							if (_toKill == null) {
								// A copy of the first matching objective's list, so the later merges
								// leave that objective's own list as it is.
								_toKill = new List<Unit>(m.units);
							} else {
								AddRangeNoDuplicate(_toKill, m.units);
							}
						}
						break;
					// Units the player must kill become units this faction moves toward.
					case MissionObjectiveTypes.KillUnit:
						if (m.units != null) {
							if (_toSave == null) {
								_toSave = new List<Unit>(m.units);
							} else {
								AddRangeNoDuplicate(_toSave, m.units);
							}
						}
						break;
					case MissionObjectiveTypes.ReachPoint:
						if (m.units != null) {
							if (_toKill == null) {
								_toKill = new List<Unit>(m.units);
							} else {
								AddRangeNoDuplicate(_toKill, m.units);
							}
						}
						break;
					// Each such objective adds a mover group and its target cell, taken from the
					// objective's first point, or Point.Unspecified when it has no points.
					case MissionObjectiveTypes.DontLetReachPoint:
						if (m.units != null) {
							if (_movers == null) {
								_movers = new List<List<Unit>>();
								_allMovers = new List<Unit>();
								_targets = new List<Point>();
							}
							_movers.Add(m.units);
							AddRangeNoDuplicate(_allMovers, m.units);
							if (m.points != null && m.points.Length > 0) {
								_targets.Add(MapManager.Instance.GetCellIndexByPosition(m.points[0].transform.position));
							} else {
								_targets.Add(Point.Unspecified);
							}
							// The group also becomes _toSave, but only if no earlier objective
							// created that list.
							if (_toSave == null) {
								_toSave = new List<Unit>(m.units);
							}
						}
						break;
					case MissionObjectiveTypes.DestroyBuilding:
						if (m.buildings != null) {
							if (_bldToSave == null) {
								_bldToSave = new List<BaseBuilding>(m.buildings);
							} else {
								AddRangeNoDuplicate(_bldToSave, m.buildings);
							}
						}
						break;
					case MissionObjectiveTypes.SaveAllBuildings:
					// With no buildings listed, every non-faction building found above counts as a
					// target.
					case MissionObjectiveTypes.SaveAtLeastOneBuilding:
						if (m.buildings != null) {
							if (_bldToKill == null) {
								_bldToKill = new List<BaseBuilding>(m.buildings);
							} else {
								AddRangeNoDuplicate(_bldToKill, m.buildings);
							}
						} else {
							if (_bldToKill == null) {
								_bldToKill = enemyBlds;
							} else {
								AddRangeNoDuplicate(_bldToKill, enemyBlds);
							}
						}
						break;
					// Every own unit is a caravan member here; only Transport units among them are
					// steered to the caravan point below.
					case MissionObjectiveTypes.Caravan:
						if (m.points != null) {
							if (_caravanMovers == null) {
								_caravanMovers = new List<List<Unit>>();
								// Caravan points have their own list, indexed in step with
								// _caravanMovers, apart from the DontLetReachPoint movers' _targets.
								_caravanTargets = new List<Point>();
							}
							_caravanMovers.Add(_faction.Units);
							if (m.points.Length > 0) {
								_caravanTargets.Add(MapManager.Instance.GetCellIndexByPosition(m.points[0].transform.position));
							} else {
								_caravanTargets.Add(Point.Unspecified);
							}
						}
						break;
				}	
			}
			
			// 1. Sending of movers
			if (_movers != null) {
				// n indexes _targets in step with the group being walked.
				int n = 0;
				foreach (List<Unit> ul in _movers) {
					if (_targets[n] != Point.Unspecified) {
						foreach (Unit u in ul) {
							// Dead units, missing units and units already on the target cell are
							// skipped; groups whose target is Unspecified are skipped entirely.
							if (u != null && !u.IsDead && u.MapPosition != _targets[n]) {
								Vector3[] path = GetPathToMoveTarget(u, _targets[n]);
								if (path != null) {
									// Trims the path to what the unit can cover this turn before
									// moving.
									path = GetPathFragmentToMove(path, u);
									u.Move(path);
									while (u.IsMoving) {
										yield return new WaitForSeconds(.5f);
									}
								}
							}
						}
					}
					n++;
				}
			}
			
			// 2. Attack with not supports
			for (int n = 0; n < _faction.Units.Count; n++) {
				// With a Caravan objective the list is walked from its last unit to its first
				// instead.
				Unit u = _faction.Units[n];
				if (_caravanMovers != null) {
					u = _faction.Units[_faction.Units.Count - 1 - n];
				}
				// Supports are handled in phase 3, not here.
				if (u == null || u.unitType == UnitClassType.Support || u.IsDead) {
					continue;
				}
				
				if (_allMovers != null && _allMovers.Contains(u)) {
					continue;
				}
				
				BaseObject target = null;
				bool alreadyMooved = false;
				//select target for kill
				if (_toKill != null) {
					// Target priority: listed kill units, then kill buildings, then any enemy unit
					// in range.
					target = GetShootTarget(u, _toKill);
				}
				if (target == null && _bldToKill != null) {
					target = GetShootTarget(u, _bldToKill);
				}
				if (target == null) {
					target = GetShootTarget(u, enemies);
				}
				
				//artillery retreats when its target is adjacent
				if (target != null && u.unitType == UnitClassType.Arta && MapManager.Instance.CellsDistance(u.MapPosition, target.MapPosition) <= 1) {
					// Artillery with a target 0 or 1 cells away first moves to the reachable cell
					// farthest from that target, then picks a new target among enemy units only.
					Point far = Retreat(u, target.MapPosition);
					// Point.Zero means no reachable cell lay farther away; the unit then ends its
					// action without shooting.
					if (far != Point.Zero) {
						Vector3[] retreatPath = GetPathToMoveTarget(u, far);
						retreatPath = GetPathFragmentToMove(retreatPath, u);
						u.Move(retreatPath);
						while (u.IsMoving) {
							yield return new WaitForSeconds(.5f);
						}
						
						target = GetShootTarget(u, enemies);
					} else { //cannot retreat
						continue;
					}
				}
				
				// With nothing in range, the unit looks for somewhere to move, in the priority
				// order below.
				if (target == null) {
					Vector3[] path = null;
					//select target for movement to shoot
					if (_toKill != null) {
						path = GetPathToNearest(u, _toKill);
					}
					if (path == null && _bldToKill != null) {
						path = GetPathToNearest(u, _bldToKill);
					}
					if (path == null && _toSave != null) {
						// Units to protect attract only units within 7 cells.
						path = GetPathToNearest(u, _toSave, 7);
					}
					if (path == null && _bldToSave != null && u.isDefender) {
						path = GetPathToNearest(u, _bldToSave, 3);
						if (path == null) {
							// When no path to a protected building within 3 cells is found but
							// such a building is within 3 cells, the move radius is capped.
							// Example: building 1 cell away and an enemy within shoot radius plus
							// 2 gives CurMoveRadius 3 - 1 = 2; with no such enemy it becomes 0.
							int nearestBuildDistance = GetDistanceToNearest(u, _bldToSave, 3);
							if (nearestBuildDistance != -1) {
								int nearestUnitDistance = GetDistanceToNearest(u, enemies, u.CurShootRadius + 2);
								if (nearestUnitDistance != -1) {
									u.CurMoveRadius = 3 - nearestBuildDistance;
								} else {
									u.CurMoveRadius = 0;
								}
							}
						}
					}
					if (path == null && _caravanMovers != null) {
						Point movePt = Point.Unspecified;
						for (int a = 0; a < _caravanMovers.Count; a++) {
							// Only the first caravan group containing the unit is checked; a
							// Transport within 2 cells of that group's target heads for the
							// target.
							if (_caravanMovers[a].Contains(u) && u.unitType == UnitClassType.Transport) {
								if (MapManager.Instance.CellsDistance(_caravanTargets[a], u.MapPosition) <= 2) { //  дальше не идет
									movePt = _caravanTargets[a];
								}
								break;
							}
						}
						if (movePt != Point.Unspecified) {
							path = GetPathToMoveTarget(u, movePt);
						} else {
							// Otherwise the unit heads for the cell offset by
							// Mission.Instance.CutMoveRadius along the first coordinate.
							path = GetPathToMoveTarget(u, u.MapPosition + new Point(Mission.Instance.CutMoveRadius, 0));
						}
					}
					// Only armed units fall back to closing on the nearest enemy.
					if (path == null && u.CurAmmo > 0) {
						path = GetPathToNearest(u, enemies);
					}
					bool outOfAmmo = false;
					if (path == null && u.CurAmmo == 0) {
						outOfAmmo = true;
						// An out-of-ammo unit walks toward the first living Support in the list,
						// then to the nearest bonus.
						for (int a = 0; a < _faction.Units.Count; a++) {
							// An out-of-ammo unit heads for the first living Support in the
							// faction's list.
							if (_faction.Units[a] != null && !_faction.Units[a].IsDead && _faction.Units[a].unitType == UnitClassType.Support) {
								path = GetPathToMoveTarget(u, _faction.Units[a].MapPosition);
								break;
							}
						}
						// Without a reachable Support, the unit heads for the nearest bonus object
						// instead.
						if (path == null && BaseBonusManager.BonusObjCount > 0) {
							path = GetPathToNearest(u, BonusManager.BonusObjects);
						}
					}

					//move
					if (path != null) {
						path = GetPathFragmentToMove(path, u);
						alreadyMooved = true;
						u.Move(path);
						while (u.IsMoving) {
							yield return new WaitForSeconds(.5f);
						}
						
						// An out-of-ammo unit that moved along a path longer than one point and
						// still has move radius left is handled again: n is decremented and the
						// loop's increment restores it.
						if (outOfAmmo && u.CurMoveRadius > 0 && path.Length > 1) {
							n--;
							continue;
						}
						//shoot again
						if (_toKill != null) {
							target = GetShootTarget(u, _toKill);
						}
						if (target == null && _bldToKill != null) {
							target = GetShootTarget(u, _bldToKill);
						}
						if (target == null) {
							target = GetShootTarget(u, enemies);
						}
					}
				}
				
				//shoot
				if (target != null) {
					// Waits until both the shooter and, if the target is a unit, the target report
					// they are no longer shooting.
					u.Shoot(target);
                    Unit target_unit = target as Unit;
					while (u.IsShooting ||(target_unit!=null && target_unit.IsShooting)) {
						yield return new WaitForSeconds(.2f);
					}
					// In Caravan missions a unit that shot without having moved this turn then
					// advances by the CutMoveRadius offset.
					if (_caravanMovers != null && !alreadyMooved) { // «Conquest» -- если стоит и не двигалась.
						Vector3[] path = GetPathToMoveTarget(u, u.MapPosition + new Point(Mission.Instance.CutMoveRadius, 0));
						path = GetPathFragmentToMove(path, u);
						if (path != null) {
							u.Move(path);
							while (u.IsMoving) {
								yield return new WaitForSeconds(.5f);
							}
						}
					}
				}
			}

			// 3. valuate supports
			List<Unit> supports = new List<Unit>();
			// Every living Support goes into the supports list, even mover-group members that are
			// then skipped.
			foreach (Unit u in _faction.Units) {
				if (u == null || u.unitType != UnitClassType.Support || u.IsDead) {
					continue;
				}
				supports.Add(u);
				
				if (_allMovers != null && _allMovers.Contains(u)) {
					continue;
				}
				
				BaseObject target = null;
				// Only on Hard or above do supports seek a damaged or out-of-ammo ally; otherwise
				// they just join the nearest ally.
				if (_dfclt >= MissionDifficulty.Hard) {
					target = GetHealTarget(u, _faction.Units);
				}
				Vector3[] path = null;
				// GetPathToNearest returns null when the ally is already adjacent, so the support
				// then stays put.
				if (target == null) { //in the assembly place then heal
					path = GetPathToNearest(u, _faction.Units);
				} else if (MapManager.Instance.CellsDistance(u.MapPosition, target.MapPosition) > 1) { //one cell away then heal
					// Moves next to the chosen heal target when it is more than one cell away.
					path = GetPathToNearest(u, new Unit[]{(Unit)target});
				} //else in the assembly place - do nothing
						
				//move
				if (path != null) {
					path = GetPathFragmentToMove(path, u);
					u.Move(path);
					while (u.IsMoving) {
						yield return new WaitForSeconds(.5f);
					}
				}
			}
			
			// 4. move everyone to NOT full heal
			if (supports.Count > 0 && _dfclt >= MissionDifficulty.Normal) {
				// On Normal or above, when a Support exists, each living non-Support, non-Arta
				// unit with move radius left and below half health walks to the nearest Support.
				// Example: health 10 and CurHealth 4 gives 8 < 10, so it moves; CurHealth 5 gives
				// 10 and it stays.
				foreach (Unit u in _faction.Units) {
					if (u != null && u.unitType != UnitClassType.Support && u.unitType != UnitClassType.Arta && !u.IsDead && u.CurMoveRadius > 0 && (u.CurHealth + u.CurHealth) < u.health) {
						Vector3[] path = GetPathToNearest(u, supports);
						if (path != null){
							path = GetPathFragmentToMove(path, u);
							u.Move(path);
							while (u.IsMoving) {
								yield return new WaitForSeconds(.5f);
							}
						}
					}
				}
			}
			
			// Signals the caller that this faction's turn is over.
			if (mth != null) {
				mth();
			}
		}
		
		/// <summary>
		/// Appends items of src not already in list, keeping list's existing order; Contains makes
		/// this quadratic in list size.
		/// </summary>
		private static void AddRangeNoDuplicate(List<Unit> list, IEnumerable<Unit> src) {
			foreach (Unit a in src) {
				if (!list.Contains(a)) {
					list.Add(a);
				}
			}
		}

		/// <summary>
		/// Same merge for buildings; each item of src is taken as a Building.
		/// </summary>
		private static void AddRangeNoDuplicate(List<BaseBuilding> list, IEnumerable<BaseBuilding> src) {
			foreach (Building a in src) {
				if (!list.Contains(a)) {
					list.Add(a);
				}
			}
		}
		
		/// <summary>
		/// Returns null for a unit with no ammo. Otherwise it picks the living enemy within shoot
		/// radius and line of sight that has the lowest CurHealth.
		/// </summary>
		private static Unit GetShootTarget(Unit u, IEnumerable<Unit> enemies) {
			if (u.CurAmmo == 0) {
				return null;
			}
			Unit target = null;
			foreach (Unit e in enemies) {
				if (e != null && !e.IsDead && MapManager.Instance.CellsDistance(u.MapPosition, e.MapPosition) <= u.CurShootRadius
					&& MapManager.Instance.CheckLOS(u.MapPosition, e.MapPosition, u.ShootType)) {
					if (target == null || e.CurHealth < target.CurHealth) {
						target = e;
						// On Easy or below the first valid enemy found is taken instead of the
						// weakest.
						if (_dfclt <= MissionDifficulty.Easy) {
							return target;
						}
					}
				}
			}
			
			return target;
		}
		
		/// <summary>
		/// A building counts as in range when any of its defined map points is within shoot radius
		/// and line of sight; among those, the lowest CurHealth wins.
		/// </summary>
		private static BaseBuilding GetShootTarget(Unit u, IEnumerable<BaseBuilding> enemyBlds) {
			if (u.CurAmmo == 0) {
				return null;
			}
			BaseBuilding target = null;
			foreach (BaseBuilding bld in enemyBlds) {
				if (bld == null || bld.IsDead) {
					continue;
				}
				// After one point of a building qualifies, its other points are skipped.
				foreach (Point pt in bld.MapPoints) {
					if (pt != Point.Unspecified && MapManager.Instance.CellsDistance(u.MapPosition, pt) <= u.CurShootRadius
						&& MapManager.Instance.CheckLOS(u.MapPosition, pt, u.ShootType)) {
						if (target == null || bld.CurHealth < target.CurHealth) {
							target = bld;
							if (_dfclt <= MissionDifficulty.Easy) {
								return target;
							}
							break;
						}
					}
				}
			}
			
			return target;
		}
		
		/// <summary>
		/// Nearest living ally other than u that is damaged, or out of ammo while its maximum ammo
		/// is nonzero; on equal distance the first one found is kept.
		/// </summary>
		private static Unit GetHealTarget(Unit u, IEnumerable<Unit> list) {
			Unit target = null;
			int minDist = int.MaxValue;
			
			int dist;
			foreach (Unit e in list) {
				if (e != null && e != u && !e.IsDead) {
					if (e.CurHealth < e.health || (e.CurAmmo == 0 && e.ammo != 0)) {
						dist = MapManager.Instance.CellsDistance(u.MapPosition, e.MapPosition);
						if (dist < minDist) {
							target = e;
							minDist = dist;
						}
					}
				}
			}
			
			return target;
		}

		/// <summary>
		/// Cuts a path down to the part the mover can walk this turn. The code treats the end of
		/// the array as the mover's side and returns the last n entries.
		/// </summary>
		private static Vector3[] GetPathFragmentToMove(Vector3[] path, Unit mover) {
			if (path == null) {
				return null;
			}
			Vector3[] result = null;
			// At most CurMoveRadius steps plus the starting point. Example: radius 3 and a path of
			// 10 points gives 4.
			int numCells = Math.Min(mover.CurMoveRadius + 1, path.Length);
			
			// Counts forward from the mover and stops at the first cell that is not passable for
			// the unit's move type.
			int n = 1;
			for (n = 1; n < numCells; n++) {
				if (!MapManager.Instance.CanPassCell(MapManager.Instance.GetCellIndexByPosition(path[path.Length - n - 1]), mover.MoveType)) {
					break;
				}
			}
			
			// Then backs off while the farthest kept cell reports an obstacle, never below 1
			// point. A result of length 1 means the unit does not move.
			for (; n > 1; n--) {
				if (!MapManager.Instance.CheckObstacle(MapManager.Instance.GetCellIndexByPosition(path[path.Length - n]))) {
					break;
				}
			}
			
			result = new Vector3[n];
			Array.Copy(path, path.Length - n, result, 0, n);
			
			return result;
		}

		/// <summary>
		/// Nearest unit at any distance.
		/// </summary>
		private static Vector3[] GetPathToNearest(Unit u, IEnumerable<Unit> list) {
			return GetPathToNearest(u, list, int.MaxValue);
		}
		
		/// <summary>
		/// Picks the nearest bonus not on the unit's own cell and returns a path straight to it;
		/// null when there is none or no path is found.
		/// </summary>
		private static Vector3[] GetPathToNearest(Unit u, IEnumerable<Bonus> list) {
			int dist;
			int minDist = int.MaxValue;
			Bonus toBon = null;
		
			foreach (Bonus e in list) {
				if (e != null) {
					dist = MapManager.Instance.CellsDistance(u.MapPosition, e.MapPosition);
					if (dist < minDist && dist != 0) {
						minDist = dist;
						toBon = e;
					}
				}
			}
			
			if (toBon == null || minDist <= 0) {
				return null;
			}
			
			Vector3[] path = MapManager.Instance.GetPathPosition(u.MapPosition, toBon.MapPosition, u.MoveType);
			if (path == null || path.Length == 0) {
				return null;
			}
			return path;
		}

		/// <summary>
		/// Finds the nearest living unit other than u within maxDist, then the shortest path to a
		/// neighbouring cell of it whose step count (length minus 1) stays within maxDist.
		/// </summary>
		private static Vector3[] GetPathToNearest(Unit u, IEnumerable<Unit> list, int maxDist) {
			Vector3[] result = null;
			int dist;
			int minDist = int.MaxValue;
			Unit toUnit = null;
			
			foreach (Unit e in list) {
				if (e != null && e != u && !e.IsDead) {
						dist = MapManager.Instance.CellsDistance(u.MapPosition, e.MapPosition);
					if (dist <= maxDist && dist < minDist) {
						minDist = dist;
						toUnit = e;
					}
				}
			}
			
			// Null when nothing is in range or the nearest unit is already adjacent.
			if (toUnit == null || minDist <= 1) {
				return null;
			}
			
			Point[] poss = MapManager.Instance.GetCellNeighborsIndexes(toUnit.MapPosition, 1);
			Vector3[] path;
			int minPath = int.MaxValue;
			UnitMoveType mType = u.MoveType;
			// First pass plans with the ignore-units variant of Ground and Fly; other move types
			// plan as they are.
			switch (u.MoveType) {
				case UnitMoveType.Ground:
					mType = UnitMoveType.GroundButIgnoreUnits;
					break;
				case UnitMoveType.Fly:
					mType = UnitMoveType.FlyButIgnoreUnits;
					break;
			}
			foreach (Point pos in poss) {
				path = MapManager.Instance.GetPathPosition(u.MapPosition, pos, mType);
				if (path.Length > 0 && path.Length < minPath && path.Length - 1 <= maxDist) {
					result = path;
					minPath = path.Length;
				}
			}
			
			// If that path would not let the unit advance a single cell this turn, it is replanned
			// with the unit's real move type.
			if (result != null && GetPathFragmentToMove(result, u).Length < 2) {
				result = null;
				minPath = int.MaxValue;
				foreach (Point pos in poss) {
					path = MapManager.Instance.GetPathPosition(u.MapPosition, pos, u.MoveType);
					if (path.Length > 0 && path.Length < minPath && path.Length - 1 <= maxDist) {
						result = path;
						minPath = path.Length;
					}
				}
			}

			return result;
		}
		
		/// <summary>
		/// Among cells reachable with the current move radius, returns the one farthest from
		/// target. It returns Point.Zero when none is farther than 0 cells.
		/// </summary>
		private static Point Retreat(Unit u, Point target) {
			Point[] poss = MapManager.Instance.GetCellNeighborsIndexesReachable(u.MapPosition, u.CurMoveRadius, u.MoveType);
			Point max = Point.Zero;
			int maxDist = 0;
			
			for (int n = 0; n < poss.Length; n++) {
				int c = MapManager.Instance.CellsDistance(target, poss[n]);
				if (c > maxDist) {
					maxDist = c;
					max = poss[n];
				}
			}
			
			return max;
		}
		
		/// <summary>
		/// Null when the unit already stands on target. Otherwise it tries three plans in turn: the
		/// real move type, then the ignore-units variant, then the shortest ignore-units path to
		/// any neighbour of target.
		/// </summary>
		private static Vector3[] GetPathToMoveTarget(Unit u, Point target) {
			if (u.MapPosition == target) {
				return null;
			}
			Vector3[] path = null;
			UnitMoveType mType = u.MoveType;
			switch (u.MoveType) {
				case UnitMoveType.Ground:
					mType = UnitMoveType.GroundButIgnoreUnits;
					break;
				case UnitMoveType.Fly:
					mType = UnitMoveType.FlyButIgnoreUnits;
					break;
			}
			path = MapManager.Instance.GetPathPosition(u.MapPosition, target, u.MoveType);
			if (path != null && path.Length > 0) {
				return path;
			}
			path = MapManager.Instance.GetPathPosition(u.MapPosition, target, mType);
			if (path != null && path.Length > 0) {
				return path;
			}
			path = null;
			
			Point[] poss = MapManager.Instance.GetCellNeighborsIndexes(target, 1);
			int minLen = int.MaxValue;
			
			foreach (Point it in poss) {
				Vector3[] p = MapManager.Instance.GetPathPosition(u.MapPosition, it, mType);
				if (p.Length > 0 && p.Length < minLen) {
					path = p;
					minLen = p.Length;
				}
			}
			return path;
		}

		private static Vector3[] GetPathToNearest(Unit u, IEnumerable<BaseBuilding> list) {
			return GetPathToNearest(u, list, int.MaxValue);
		}
		
		/// <summary>
		/// Like the unit version, but a building's distance is that of its nearest defined map
		/// point, and candidate end cells are the neighbours of all its points.
		/// </summary>
		private static Vector3[] GetPathToNearest(Unit u, IEnumerable<BaseBuilding> list, int maxDist) {
			Vector3[] result = null;
			int innerDist;
			int minDist = int.MaxValue;
			BaseBuilding toBld = null;
			
			foreach (BaseBuilding e in list) {
				if (e == null || e.IsDead) {
					continue;
				}
				innerDist = int.MaxValue;
				foreach (Point pt in e.MapPoints) {
					if (pt != Point.Unspecified && MapManager.Instance.CellsDistance(u.MapPosition, pt) < innerDist) {
						innerDist = MapManager.Instance.CellsDistance(u.MapPosition, pt);
					}
				}
				if (innerDist <= maxDist && innerDist < minDist) {
						minDist = innerDist;
						toBld = e;
					}
			}
			
			// Null when no building is in range or one is already adjacent.
			if (toBld == null || minDist <= 1) {
				return null;
			}
			
			UnitMoveType mType = u.MoveType;
			switch (u.MoveType) {
				case UnitMoveType.Ground:
					mType = UnitMoveType.GroundButIgnoreUnits;
					break;
				case UnitMoveType.Fly:
					mType = UnitMoveType.FlyButIgnoreUnits;
					break;
			}
			
			Vector3[] path;
			int minPath = int.MaxValue;
			Point[] poss;
			foreach (Point pt in toBld.MapPoints) {
				poss = MapManager.Instance.GetCellNeighborsIndexes(pt, 1);
				foreach (Point pos in poss) {
					path = MapManager.Instance.GetPathPosition(u.MapPosition, pos, mType);
					if (path.Length > 0 && path.Length < minPath && path.Length - 1 <= maxDist) {
						result = path;
						minPath = path.Length;
					}
				}
			}
			
			// Replans with the real move type when the ignore-units path yields no usable step
			// this turn.
			if (result != null && GetPathFragmentToMove(result, u).Length < 2) {
				result = null;
				minPath = int.MaxValue;
				foreach (Point pt in toBld.MapPoints) {
					poss = MapManager.Instance.GetCellNeighborsIndexes(pt, 1);
					foreach (Point pos in poss) {
						path = MapManager.Instance.GetPathPosition(u.MapPosition, pos, u.MoveType);
						if (path.Length > 0 && path.Length < minPath && path.Length - 1 <= maxDist) {
							result = path;
							minPath = path.Length;
						}
					}
				}
			}

			return result;
		}
		
		/// <summary>
		/// Returns the distance to the nearest living building's closest point within maxDist, or
		/// -1 when none qualifies.
		/// </summary>
		private static int GetDistanceToNearest(Unit u, IEnumerable<BaseBuilding> list, int maxDist) {
			int innerDist;
			int minDist = -1;
			
			foreach (BaseBuilding e in list) {
				if (e == null || e.IsDead) {
					continue;
				}
				innerDist = int.MaxValue;
				foreach (Point pt in e.MapPoints) {
					if (pt != Point.Unspecified && MapManager.Instance.CellsDistance(u.MapPosition, pt) < innerDist) {
						innerDist = MapManager.Instance.CellsDistance(u.MapPosition, pt);
					}
				}
				if (innerDist <= maxDist && (minDist == -1 || innerDist < minDist)) {
						minDist = innerDist;
				}
			}

			return minDist;
		}
		
		/// <summary>
		/// Returns the distance to the nearest living unit other than u within maxDist, or -1 when
		/// none qualifies.
		/// </summary>
		private static int GetDistanceToNearest(Unit u, IEnumerable<Unit> list, int maxDist) {
			int dist;
			int minDist = -1;
			
			foreach (Unit e in list) {
				if (e != null && e != u && !e.IsDead) {
						dist = MapManager.Instance.CellsDistance(u.MapPosition, e.MapPosition);
					if (dist <= maxDist && (minDist == -1 || dist < minDist)) {
						minDist = dist;
					}
				}
			}
			
			return minDist;
		}
		
		#region Public interface
	    #endregion
	}
}
