/*
 * Runs one battle's objectives and decides when it is won or lost. Awake registers the instance
 * and resets the battle statistics, and Start counts the rounds that the AI's turns finish.
 * FillArrays must run before any result is decided: until then, CheckMissionStatus returns true
 * without looking at the objectives. Each unit's EndShoot and EndMove then call
 * CheckMissionStatus, which re-evaluates the unfinished objectives and, when the outcome is
 * settled, calls EndMission to stop input, report achievements and open the result screen.
 * Separately, active tiles fire once when a player unit steps onto their cell.
 */
using System.Collections.Generic;
using UnityEngine;
using melritec.unity.cosmo.achivements;

namespace melritec.unity.cosmo
{
    // The battle scene's mission: its objectives and status, the active tiles on the map, the
    // bonus price multiplier and the result screen.
    public class Mission : MonoBehaviour
    {
        public static Mission Instance;

        // 1-based mission number; 0 takes it from the current mission index.
        public int Id;
        public List<MissionObjective> missionObjectives = new List<MissionObjective>();
        // Rounds to hold out for a Survive objective.
        public int roundsLimit;
        // Caravan step along x.
        public int CutMoveRadius = 1;

        // Set while an achievement pop-up holds back the result screen.
        [System.NonSerialized]
        public bool achiveScreen;

        // The objectives' lists are filled once the first units have spawned.
        private bool m_ArraysFilled;

        /// <summary>
        /// Tiles that can still fire. A tile leaves this list when it fires or when
        /// DeleteSameTypeActiveButtons removes its type.
        /// </summary>
        private List<BaseActiveTile> m_ActiveTiles = new List<BaseActiveTile>();
        /// <summary>
        /// Grows only: each ActiveButton that fires adds one entry, and no code here removes one.
        /// </summary>
        private List<BaseActiveTile> m_UsedActiveTiles = new List<BaseActiveTile>();

        /// <summary>
        /// Starts as InProgress in Awake and is changed only by EndMission. CheckMissionStatus
        /// returns early once it is not InProgress, so a mission ends at most once.
        /// </summary>
        public MissionStatus Status { get; private set; }
        /// <summary>
        /// Set when an AI transport reaches a Caravan point; nothing here resets it.
        /// </summary>
        public bool LostCaravanOn { get; private set; }
        // Multiplies bonus prices; each purchase multiplies it by BonusParam.Multiply.
        public int BoughtBonusCount { get; set; }

        /// <summary>
        /// Returns the live list rather than a copy, so a change a caller makes to it changes what
        /// gets evaluated.
        /// </summary>
        public List<MissionObjective> CurrentObjectives
        {
            get { return missionObjectives; }
        }

        // Triggered active buttons, for the saved battle.
        public List<BaseActiveTile> UsedActiveTiles
        {
            get { return m_UsedActiveTiles; }
        }

        /// <summary>
        /// Example: CurMissionIndex 2 gives Id 3. BoughtBonusCount starts at 1, so the first bonus
        /// price is not multiplied up.
        /// </summary>
        void Awake()
        {
            Instance = this;
            if (Id == 0)
            {
                Id = MissionsInfo.CurMissionIndex + 1;
            }
            Status = MissionStatus.InProgress;
            BoughtBonusCount = 1;
            StatisticsManager.Reset();
        }

        #region status

        // Rounds played to their end (the AI's turn of them is over).
        private int m_RoundsPlayed;

        /// <summary>
        /// The handler records RoundId when the AI ends its turn, so ending round 3 gives 3 rounds
        /// played. It is an anonymous delegate, so it cannot be unsubscribed.
        /// </summary>
        void Start()
        {
            SceneManager.Instance.factions[(int)Faction.AI].OnEndTurn += delegate
            {
                m_RoundsPlayed = SceneManager.Instance.RoundId;
            };
        }

        // True while the mission goes on; when it ends, this decides the result and shows it.
        // Also the EndShoot/EndMove handler of every unit.
        public bool CheckMissionStatus(object sender = null)
        {
            // A decided mission is never re-evaluated; this guard keeps EndMission from running a
            // second time.
            if (Status != MissionStatus.InProgress)
            {
                return false;
            }
            SceneManager scene = SceneManager.Instance;
            if (scene == null)
            {
                // With no scene, the mission is treated as still going on.
                return true;
            }
            if (!m_ArraysFilled)
            {
                // Round 1 fills them once both sides have spawned, a restore as it sets up.
                return true;
            }
            // A restored battle resumes at a player turn.
            m_RoundsPlayed = Mathf.Max(m_RoundsPlayed, scene.RoundId - 1);
            // A roundsLimit of 0 turns the limit off. Example: with a limit of 5 and RoundId 6 on
            // the player's turn, the Max above gives 5 rounds played, so roundsOut is true.
            bool roundsOut = roundsLimit > 0 && m_RoundsPlayed >= roundsLimit;

            bool failed = false;
            bool goalsLeft = false;
            bool hasGoals = false;
            // Only objectives still InProgress are re-evaluated. A finished objective keeps its
            // status even if its condition later reverses, for example when a unit walks off a
            // ReachPoint cell.
            foreach (MissionObjective objective in missionObjectives)
            {
                if (objective.status == MissionObjectiveStatus.InProgress)
                {
                    objective.status = Evaluate(objective);
                }
                if (objective.status == MissionObjectiveStatus.Failed)
                {
                    failed = true;
                }
                // Kept objectives do not count as goals, but one that has Failed still fails the
                // mission through the check above.
                if (!IsKept(objective.missionObjectiveType))
                {
                    hasGoals = true;
                    goalsLeft |= objective.status != MissionObjectiveStatus.Succeeded;
                }
            }
            FactionManager self = scene.factions[(int)Faction.Self];
            foreach (Unit unit in self.Units)
            {
                // The death of any must-survive unit loses the mission.
                failed |= unit.IsDead && unit.IsMustSurvive;
            }
            // A player faction that never had units does not lose by this line; it loses only when
            // every unit it had is dead.
            failed |= self.Units.Count > 0 && self.AliveUnitsCount == 0;

            // Losing is checked first. If no objective failed, the mission is won when every goal
            // has succeeded. When there are no goals, for example only SaveAllUnits with
            // roundsLimit 10, the mission is won once 10 rounds have been played.
            if (failed || (goalsLeft && roundsOut))
            {
                EndMission(MissionStatus.Lose);
            }
            else if (hasGoals ? !goalsLeft : roundsOut)
            {
                EndMission(MissionStatus.Win);
            }
            return Status == MissionStatus.InProgress;
        }

        // Objectives that are met by keeping something until the other objectives are done.
        private static bool IsKept(MissionObjectiveTypes type)
        {
            // Evaluate can only fail these types or leave them InProgress. EndMission marks them
            // Succeeded on a win.
            return type == MissionObjectiveTypes.SaveAllUnits || type == MissionObjectiveTypes.SaveAtLeastOneUnit
                || type == MissionObjectiveTypes.SaveAllBuildings || type == MissionObjectiveTypes.SaveAtLeastOneBuilding;
        }

        /// <summary>
        /// Gives the new status of an InProgress objective; a type that is not listed stays
        /// InProgress. Reading objective.buildings depends on FillArrays, which the m_ArraysFilled
        /// guard in CheckMissionStatus ensures has run.
        /// </summary>
        private MissionObjectiveStatus Evaluate(MissionObjective objective)
        {
            FactionManager self = SceneManager.Instance.factions[(int)Faction.Self];
            FactionManager ai = SceneManager.Instance.factions[(int)Faction.AI];
            // An empty unit list becomes null, so SaveAllUnits, SaveAtLeastOneUnit and KillUnit
            // with no units never change status.
            List<Unit> units = objective.units != null && objective.units.Count > 0 ? objective.units : null;
            switch (objective.missionObjectiveType)
            {
                case MissionObjectiveTypes.KillAll:
                    return Done(ai.AliveUnitsCount == 0);
                case MissionObjectiveTypes.Survive:
                    return Done(m_RoundsPlayed >= roundsLimit);
                case MissionObjectiveTypes.SaveAllUnits:
                    return Fail(units != null && !BaseUnit.IsAllUnitsAlive(units));
                case MissionObjectiveTypes.SaveAtLeastOneUnit:
                    return Fail(units != null && !BaseUnit.IsAnyUnitsAlive(units));
                case MissionObjectiveTypes.KillUnit:
                    return Done(units != null && !BaseUnit.IsAnyUnitsAlive(units));
                // With no listed units, ReachPoint checks the player's units. It succeeds if any
                // of them stands on a point and fails once none is alive; DontLetReachPoint does
                // the reverse with the AI's units.
                case MissionObjectiveTypes.ReachPoint:
                    if (AnyOnPoint(units ?? self.Units, objective, false))
                        return MissionObjectiveStatus.Succeeded;
                    return Fail(!BaseUnit.IsAnyUnitsAlive(units ?? self.Units));
                case MissionObjectiveTypes.DontLetReachPoint:
                    if (AnyOnPoint(units ?? ai.Units, objective, false))
                        return MissionObjectiveStatus.Failed;
                    return Done(!BaseUnit.IsAnyUnitsAlive(units ?? ai.Units));
                // DestroyBuilding with no buildings never succeeds. The two Save building types
                // fall back to the player's buildings when none are listed.
                case MissionObjectiveTypes.DestroyBuilding:
                    return Done(objective.buildings.Count > 0 && !AnyStanding(objective.buildings));
                case MissionObjectiveTypes.SaveAllBuildings:
                    return Fail(AnyFallen(objective.buildings.Count > 0 ? objective.buildings : self.Buildings));
                case MissionObjectiveTypes.SaveAtLeastOneBuilding:
                    return Fail(!AnyStanding(objective.buildings.Count > 0 ? objective.buildings : self.Buildings));
                // An AI transport on a point fails the Caravan objective. Killing every AI
                // transport makes it succeed.
                case MissionObjectiveTypes.Caravan:
                    if (AnyOnPoint(ai.Units, objective, false, true))
                    {
                        LostCaravanOn = true;
                        return MissionObjectiveStatus.Failed;
                    }
                    return Done(!BaseUnit.IsAnyTransportAlive(ai.Units));
                case MissionObjectiveTypes.CaptureCube:
                case MissionObjectiveTypes.CaptureFlag:
                    return Done(AnyOnPoint(self.Units, objective, true));
            }
            return MissionObjectiveStatus.InProgress;
        }

        /// <summary>
        /// Done never returns Failed and Fail never returns Succeeded, so each objective type can
        /// finish in only one direction.
        /// </summary>
        private static MissionObjectiveStatus Done(bool done)
        {
            return done ? MissionObjectiveStatus.Succeeded : MissionObjectiveStatus.InProgress;
        }

        private static MissionObjectiveStatus Fail(bool failed)
        {
            return failed ? MissionObjectiveStatus.Failed : MissionObjectiveStatus.InProgress;
        }

        // A living unit of the list on a cell of one of the objective's points; a flag carrier or
        // a transport only, when asked.
        private static bool AnyOnPoint(List<Unit> units, MissionObjective objective, bool carryingFlag, bool transport = false)
        {
            // Cells are compared by turning each point's world position into a map cell index. The
            // transport filter accepts only units whose damage is 0.
            if (objective.points == null)
            {
                return false;
            }
            foreach (Unit unit in units)
            {
                if (unit == null || unit.IsDead || (carryingFlag && unit.CaptureFlag == null) || (transport && unit.damage != 0))
                {
                    continue;
                }
                foreach (GameObject point in objective.points)
                {
                    if (point != null && MapManager.Instance.GetCellIndexByPosition(point.transform.position) == unit.MapPosition)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Null entries are ignored here. An empty list gives false, so SaveAtLeastOneBuilding with
        /// no buildings fails on its first check.
        /// </summary>
        private static bool AnyStanding(List<BaseBuilding> buildings)
        {
            foreach (BaseBuilding building in buildings)
            {
                if (building != null && !building.IsDead)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A null entry counts as fallen. An empty list gives false, so SaveAllBuildings with no
        /// buildings never fails.
        /// </summary>
        private static bool AnyFallen(List<BaseBuilding> buildings)
        {
            foreach (BaseBuilding building in buildings)
            {
                if (building == null || building.IsDead)
                {
                    return true;
                }
            }
            return false;
        }

        // The result: kept objectives count as met on a win; the input stops, the achievements of
        // a won mission are reported, and the result screen opens, after the achievement pop-ups
        // when one is showing.
        private void EndMission(MissionStatus status)
        {
            Status = status;
            // Clearing the saved state means a decided battle cannot be resumed.
            GameSettings.Instance.ClearSavedGameState();
            foreach (MissionObjective objective in missionObjectives)
            {
                // Only a win turns kept objectives to Succeeded; on a loss they stay InProgress.
                if (status == MissionStatus.Win && objective.status == MissionObjectiveStatus.InProgress)
                {
                    objective.status = MissionObjectiveStatus.Succeeded;
                }
            }
            InputManager.Instance.EnableMovingInput = false;
            Achivement achivement = Achivement.Instance;
            if (achivement != null)
            {
                if (status == MissionStatus.Win)
                {
                    achivement.completeMissions = 1;
                    // UnitsLost counts from the StatisticsManager.Reset in Awake, so it covers
                    // this battle only.
                    if (StatisticsManager.FactionData[(int)Faction.Self].UnitsLost == 0)
                    {
                        achivement.completeMissionsWithoutLost = 1;
                    }
                    if (missionObjectives.Exists(o => o.missionObjectiveType == MissionObjectiveTypes.Caravan))
                    {
                        achivement.caravan = 1;
                    }
                }
                // With pop-ups queued, the result screen waits; it is opened later by calling
                // ShowResultScreen, which clears achiveScreen.
                if (achivement.achivStack.Count > 0)
                {
                    achiveScreen = true;
                    return;
                }
            }
            ShowResultScreen();
        }

        /// <summary>
        /// Covers only the units present at the time of the call. A unit spawned later needs the
        /// single-unit overload.
        /// </summary>
        public void SetUpStatusCheckHandlers()
        {
            foreach (FactionManager faction in SceneManager.Instance.factions)
            {
                foreach (Unit unit in faction.Units)
                {
                    SetUpStatusCheckHandlers(unit);
                }
            }
        }

        public void SetUpStatusCheckHandlers(Unit unit)
        {
            // Removed first, so that a unit set up twice checks once.
            unit.EndShoot -= CheckMissionStatus;
            unit.EndShoot += CheckMissionStatus;
            unit.EndMove -= CheckMissionStatus;
            unit.EndMove += CheckMissionStatus;
        }

        // Fills the objectives' runtime lists from their inspector arrays once the first units
        // have spawned.
        public void FillArrays()
        {
            // The flag is set first, so the next CheckMissionStatus evaluates the objectives. Each
            // call rebuilds every list, and a respawn point with no unit instance yet is left out.
            m_ArraysFilled = true;
            foreach (MissionObjective objective in missionObjectives)
            {
                objective.units = new List<Unit>();
                if (objective.unitsRespawn != null)
                {
                    foreach (RespawnPoint respawn in objective.unitsRespawn)
                    {
                        if (respawn != null && respawn.UnitInstance != null)
                        {
                            objective.units.Add(respawn.UnitInstance);
                        }
                    }
                }
                objective.buildings = new List<BaseBuilding>();
                if (objective.buildingsObjects != null)
                {
                    foreach (GameObject obj in objective.buildingsObjects)
                    {
                        BaseBuilding building = obj != null ? obj.GetComponent<BaseBuilding>() : null;
                        if (building != null)
                        {
                            objective.buildings.Add(building);
                        }
                    }
                }
                // A separate copy, so changing the markers does not change the points that
                // AnyOnPoint checks.
                objective.effectMarkers = objective.points != null
                    ? new List<GameObject>(objective.points) : new List<GameObject>();
            }
        }

        /// <summary>
        /// Disabling the AIManager component stops it until TurnOnAI enables it again.
        /// </summary>
        public void TurnOffAI()
        {
            AIManager.Instance.enabled = false;
        }

        public void TurnOnAI()
        {
            AIManager.Instance.enabled = true;
        }

        /// <summary>
        /// The flag is cleared before the window opens, so a result screen shown after the pop-ups
        /// leaves no hold behind.
        /// </summary>
        public void ShowResultScreen()
        {
            achiveScreen = false;
            WindowsManager.Instance.ShowResultScreenWindow();
        }

        #endregion

        #region active tiles

        public void AddActiveTile(BaseActiveTile tile)
        {
            // The Contains check keeps each tile in the list once, even if it is registered twice.
            if (!m_ActiveTiles.Contains(tile))
            {
                m_ActiveTiles.Add(tile);
            }
        }

        public void RemoveActiveTile(BaseActiveTile tile)
        {
            // Removing a tile that is not in the list does nothing.
            m_ActiveTiles.Remove(tile);
        }

        public BaseActiveTile GetActiveTileInCell(Point cell)
        {
            foreach (BaseActiveTile tile in m_ActiveTiles)
            {
                // Returns the first match; null entries, such as destroyed tiles, are skipped.
                if (tile != null && tile.MapPosition == cell)
                {
                    return tile;
                }
            }
            return null;
        }

        // A tile acts when one of the player's units arrives in its cell (leaving is false), and
        // then once only: its effects follow the player's selected unit.
        public void ActivateTileInCell(Point cell, Unit unit, bool leaving)
        {
            // Only a player unit arriving in a cell fires a tile; leaving a cell or an enemy unit
            // does nothing.
            if (leaving || unit.IsEnemy)
            {
                return;
            }
            BaseActiveTile tile = GetActiveTileInCell(cell);
            if (tile == null)
            {
                return;
            }
            // The tile is removed before DoAction, so a second arrival finds no tile, even if
            // DoAction does not return normally.
            RemoveActiveTile(tile);
            if (tile is ActiveButton)
            {
                m_UsedActiveTiles.Add(tile);
            }
            tile.DoAction(unit);
        }

        // Takes every button of the type out of play, once one of them has fired.
        public void DeleteSameTypeActiveButtons(ActiveButton.ActiveTileType type)
        {
            // Removes matching buttons from play without adding them to the used list.
            m_ActiveTiles.RemoveAll(tile =>
            {
                ActiveButton button = tile as ActiveButton;
                return button != null && button.tileType == type;
            });
        }

        #endregion
    }
}
