using System.Collections.Generic;
using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;

namespace Host
{
    // Each mission's objectives and rounds limit, from the table below, with what they need on
    // the map, as a mission scene's inspector gives them to Mission: the units through respawn
    // points (Mission.FillArrays takes each point's UnitInstance), the buildings, the points (a
    // marker object's position gives the cell). BattleBuilder calls Give while the scene's roots
    // are inactive: the respawn points go on the ground's tiles, the rest under "Objectives",
    // activated here, as nothing in it reads another object before Start.
    public static class BattleObjectives
    {
        class Row
        {
            public int RoundsLimit;
            public MissionObjectiveTypes[] Types;
            public Row(int roundsLimit, params MissionObjectiveTypes[] types)
            {
                RoundsLimit = roundsLimit;
                Types = types;
            }
        }

        // By mission index; 0 is no rounds limit. The flag and the cube are BattleFeatures'.
        static readonly Row[] Table = {
            new Row(4, MissionObjectiveTypes.Survive),
            new Row(12, MissionObjectiveTypes.KillUnit),
            new Row(0, MissionObjectiveTypes.KillAll, MissionObjectiveTypes.SaveAtLeastOneBuilding),
            new Row(0, MissionObjectiveTypes.CaptureFlag),
            new Row(0, MissionObjectiveTypes.DestroyBuilding),
            new Row(0, MissionObjectiveTypes.KillAll, MissionObjectiveTypes.SaveAllUnits),
            new Row(6, MissionObjectiveTypes.Survive),
            new Row(0, MissionObjectiveTypes.CaptureCube),
            new Row(0, MissionObjectiveTypes.DontLetReachPoint),
            new Row(0, MissionObjectiveTypes.Caravan),
            new Row(6, MissionObjectiveTypes.Survive, MissionObjectiveTypes.SaveAllBuildings),
            new Row(10, MissionObjectiveTypes.ReachPoint),
            new Row(15, MissionObjectiveTypes.KillAll, MissionObjectiveTypes.SaveAtLeastOneUnit),
        };

        // The enemy commander of KillUnit, the AI's guard of DestroyBuilding's building.
        static readonly Point CommanderCell = new Point(4, 0);
        static readonly Point GuardCell = new Point(5, 0);
        // The player's outposts of the Save*Building objectives.
        static readonly Point[] OutpostCells = { new Point(0, 9), new Point(11, 9) };
        // Survive, after mission 1: a scout every other round from the end of the AI's first
        // turn, and from Normal difficulty on one more every round.
        static readonly Point WaveCell = new Point(11, 3);
        static readonly Point NormalWaveCell = new Point(0, 3);
        public static readonly Point ReachCell = new Point(5, 0);
        // DontLetReachPoint: two heavy tanks head for the gate.
        static readonly Point[] RaiderCells = { new Point(3, 0), new Point(8, 0) };
        public static readonly Point GateCell = new Point(5, 9);
        // Caravan: two transports go along x, two cells a turn, to the east edge.
        static readonly Point[] CaravanCells = { new Point(0, 6), new Point(0, 7) };
        public static readonly Point CaravanCell = new Point(11, 7);
        const int CaravanStep = 2;
        // Where the flag's or the cube's carrier takes it; the marker shows once it is picked up.
        public static readonly Point CapturePointCell = new Point(10, 3);

        public static void Give(Mission mission, Tile[,] tiles, GameObject aiBuilding)
        {
            int missionIndex = MissionsInfo.CurMissionIndex;
            int aiLevel = Mathf.Min(Assets.LevelCount - 1, missionIndex / 5);
            Row row = Table[missionIndex];
            GameObject root = new GameObject("Objectives");
            root.SetActive(false);

            mission.roundsLimit = row.RoundsLimit;
            mission.missionObjectives = new List<MissionObjective>();
            foreach (MissionObjectiveTypes type in row.Types)
            {
                MissionObjective objective = new MissionObjective();
                objective.missionObjectiveType = type;
                objective.unitsRespawn = new RespawnPoint[0];
                objective.buildingsObjects = new GameObject[0];
                objective.points = new GameObject[0];
                switch (type)
                {
                    case MissionObjectiveTypes.SaveAllUnits:
                    case MissionObjectiveTypes.SaveAtLeastOneUnit:
                        objective.unitsRespawn = Squad(tiles);
                        break;
                    case MissionObjectiveTypes.KillUnit:
                        objective.unitsRespawn = new[] {
                            BattleBuilder.Respawn(tiles, CommanderCell, Faction.AI, Enemy(UnitClassType.RangeTank, aiLevel), SpawnCondition.Once, 0) };
                        break;
                    case MissionObjectiveTypes.ReachPoint:
                        objective.unitsRespawn = Squad(tiles);
                        objective.points = new[] { Marker(root, tiles, ReachCell, "ReachPoint", true) };
                        break;
                    case MissionObjectiveTypes.DontLetReachPoint:
                        objective.unitsRespawn = new RespawnPoint[RaiderCells.Length];
                        for (int k = 0; k < RaiderCells.Length; k++)
                            objective.unitsRespawn[k] = BattleBuilder.Respawn(tiles, RaiderCells[k], Faction.AI, Enemy(UnitClassType.MeleeTank, aiLevel), SpawnCondition.Once, 0);
                        objective.points = new[] { Marker(root, tiles, GateCell, "Gate", true) };
                        break;
                    case MissionObjectiveTypes.DestroyBuilding:
                        objective.buildingsObjects = new[] { aiBuilding };
                        BattleBuilder.Respawn(tiles, GuardCell, Faction.AI, Enemy(UnitClassType.MeleeTank, aiLevel), SpawnCondition.Once, 0).DefendNearestBuilding = true;
                        break;
                    case MissionObjectiveTypes.SaveAllBuildings:
                    case MissionObjectiveTypes.SaveAtLeastOneBuilding:
                        objective.buildingsObjects = new GameObject[OutpostCells.Length];
                        for (int k = 0; k < OutpostCells.Length; k++)
                            objective.buildingsObjects[k] = Outpost(root, tiles, OutpostCells[k], k);
                        break;
                    case MissionObjectiveTypes.Survive:
                        if (missionIndex == 0)
                            break;
                        BattleBuilder.Respawn(tiles, WaveCell, Faction.AI, Enemy(UnitClassType.Scout, aiLevel), SpawnCondition.TwoRounds, 2);
                        BattleBuilder.Respawn(tiles, NormalWaveCell, Faction.AI, Enemy(UnitClassType.Scout, aiLevel), SpawnCondition.EachRound, 2).difficulty = MissionDifficulty.Normal;
                        break;
                    case MissionObjectiveTypes.Caravan:
                        foreach (Point cell in CaravanCells)
                            BattleBuilder.Respawn(tiles, cell, Faction.AI, Enemy(UnitClassType.Transport, aiLevel), SpawnCondition.Once, 0);
                        mission.CutMoveRadius = CaravanStep;
                        objective.points = new[] { Marker(root, tiles, CaravanCell, "CaravanPoint", true) };
                        break;
                    case MissionObjectiveTypes.CaptureFlag:
                    case MissionObjectiveTypes.CaptureCube:
                        objective.points = new[] { Marker(root, tiles, CapturePointCell, "CapturePoint", false) };
                        break;
                }
                mission.missionObjectives.Add(objective);
            }
            root.SetActive(true);
        }

        static GameObject Enemy(UnitClassType type, int level)
        {
            return Assets.EnemyUnits[(int)type][level];
        }

        // The player's squad points that the builder put on the ground.
        static RespawnPoint[] Squad(Tile[,] tiles)
        {
            List<RespawnPoint> points = new List<RespawnPoint>();
            foreach (Point cell in BattleBuilder.SquadCells)
            {
                RespawnPoint point = tiles[cell.X, cell.Y].GetComponent<RespawnPoint>();
                if (point != null)
                    points.Add(point);
            }
            return points.ToArray();
        }

        // A point's marker on its cell.
        static GameObject Marker(GameObject root, Tile[,] tiles, Point cell, string name, bool visible)
        {
            GameObject marker = new GameObject(name);
            marker.transform.parent = root.transform;
            marker.transform.position = tiles[cell.X, cell.Y].transform.position + new Vector3(0f, 0.03f, 0f);
            marker.AddComponent<MeshFilter>().sharedMesh = BattlePrefabs.Box(Vector3.zero, new Vector3(1.2f, 0.05f, 1.2f));
            marker.AddComponent<MeshRenderer>().sharedMaterial = BattlePrefabs.Mat(name);
            marker.SetActive(visible);
            return marker;
        }

        // A building of the player's on one cell, as the builder makes the AI's.
        static GameObject Outpost(GameObject root, Tile[,] tiles, Point cell, int k)
        {
            GameObject outpost = new GameObject("Outpost" + (k + 1));
            outpost.tag = "Building";
            outpost.transform.parent = root.transform;
            outpost.transform.position = tiles[cell.X, cell.Y].transform.position + new Vector3(0f, 0.02f, 0f);
            GameObject model = new GameObject("model");
            model.transform.parent = outpost.transform;
            model.transform.localPosition = Vector3.zero;
            model.AddComponent<MeshFilter>().sharedMesh = BattlePrefabs.Box(new Vector3(0f, 1f, 0f), new Vector3(1.4f, 2f, 1.4f));
            model.AddComponent<MeshRenderer>().sharedMaterial = BattlePrefabs.Mat("Outpost");
            Building building = outpost.AddComponent<Building>();
            building.factionId = Faction.Self;
            building.health = 100;
            building.ObstacleKind = ObstacleType.Hill;
            building.occupiedTiles = new[] { tiles[cell.X, cell.Y].gameObject };
            return outpost;
        }
    }
}
