using System.Collections.Generic;
using UnityEngine;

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

        private List<BaseActiveTile> m_ActiveTiles = new List<BaseActiveTile>();
        private List<BaseActiveTile> m_UsedActiveTiles = new List<BaseActiveTile>();

        public MissionStatus Status { get; private set; }
        public bool LostCaravanOn { get; private set; }
        // Multiplies bonus prices; each purchase multiplies it by BonusParam.Multiply.
        public int BoughtBonusCount { get; set; }

        public List<MissionObjective> CurrentObjectives
        {
            get { return missionObjectives; }
        }

        // Triggered active buttons, for the saved battle.
        public List<BaseActiveTile> UsedActiveTiles
        {
            get { return m_UsedActiveTiles; }
        }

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

        // True while the mission goes on. Also the EndShoot/EndMove handler of every unit.
        public bool CheckMissionStatus(object sender = null)
        {
            // Evaluating the objectives comes with issue 5.
            return Status == MissionStatus.InProgress;
        }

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
                objective.effectMarkers = objective.points != null
                    ? new List<GameObject>(objective.points) : new List<GameObject>();
            }
        }

        public void TurnOffAI()
        {
            // Pausing the AI turn comes with issue 5.
        }

        public void TurnOnAI()
        {
            // Pausing the AI turn comes with issue 5.
        }

        public void ShowResultScreen()
        {
            achiveScreen = false;
            WindowsManager.Instance.ShowResultScreenWindow();
        }

        #endregion

        #region active tiles

        public void AddActiveTile(BaseActiveTile tile)
        {
            if (!m_ActiveTiles.Contains(tile))
            {
                m_ActiveTiles.Add(tile);
            }
        }

        public void RemoveActiveTile(BaseActiveTile tile)
        {
            m_ActiveTiles.Remove(tile);
        }

        public BaseActiveTile GetActiveTileInCell(Point cell)
        {
            foreach (BaseActiveTile tile in m_ActiveTiles)
            {
                if (tile != null && tile.MapPosition == cell)
                {
                    return tile;
                }
            }
            return null;
        }

        // A tile acts when a unit arrives in its cell (leaving is false), and then once only.
        public void ActivateTileInCell(Point cell, Unit unit, bool leaving)
        {
            if (leaving)
            {
                return;
            }
            BaseActiveTile tile = GetActiveTileInCell(cell);
            if (tile == null)
            {
                return;
            }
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
            m_ActiveTiles.RemoveAll(tile =>
            {
                ActiveButton button = tile as ActiveButton;
                return button != null && button.tileType == type;
            });
        }

        #endregion
    }
}
