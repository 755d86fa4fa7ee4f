/*
 * Sets up a two-sided, turn-based battle scene and runs its turn loop. Start either builds a fresh
 * battle or rebuilds a saved one from GameSettings. A fresh battle comes from the Unit- and
 * Building-tagged scene objects and the respawn points, filtered by mission difficulty. A restore
 * matches scene units by their static index, recreates spawned units from prefabs, and restores
 * buildings, respawn points, bonuses, used active tiles and the flag. After that,
 * EndCurrentFactTurn runs EndOfRound, which checks the mission, picks the next side, runs the
 * ended side's respawns and shows the turn banner; when EndTurnerController hides the banner,
 * StartNextRound hands control to the player's UI or to AIManager, whose callback is
 * EndCurrentFactTurn again. roundID and the respPoints list are the state the whole cycle shares.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using melritec.unity.cosmo;
using melritec.unity.cosmo.tutorial;
using UnityEngine;
using Object = UnityEngine.Object;

namespace melritec.unity.cosmo
{
    /// <summary>
    /// Scene-wide controller reached through the static Instance; factions and factionDir are
    /// indexed by (int)Faction, so the code assumes two sides.
    /// </summary>
    public class SceneManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake; other components and this class's own coroutines reach the scene
        /// through it.
        /// </summary>
        public static SceneManager Instance;
        public delegate void StartNextRoundHandler(Faction fact);
        /// <summary>
        /// Raised at the end of StartNextRound with the side whose turn has just begun, after that
        /// side has been handed control.
        /// </summary>
        public event StartNextRoundHandler OnStartNextRound;
        /// <summary>
        /// Read only on a fresh start. Self respawn points with no prefab take their classes from
        /// this array in list order; with a null array each gets a random class from 0 to 5, since
        /// the int Random.Range excludes its maximum.
        /// </summary>
        public static UnitClassType[] selfUnitsType;
        /// <summary>
        /// Seconds waited after each AI spawn in waitAndSpawn, but only while ShowRespawn is true.
        /// </summary>
        public float spawnDelay = 1.2f;
        /// <summary>
        /// One FactionManager per side, indexed by (int)Faction; every setup and spawn call goes
        /// through this array.
        /// </summary>
        public FactionManager[] factions;
        /// <summary>
        /// Root of the scenery. Start gives its animated children random offsets and collects every
        /// renderer beneath it into StaticObjectsRenderers.
        /// </summary>
        public GameObject ParentOfStaticObjects;
        /// <summary>
        /// Turns on the locked-unit handling in AddSpawnedUnit and InitUI.
        /// </summary>
        public bool hasHostage = false;
        [NonSerialized]
        public int lockUnit;
        /// <summary>
        /// Set once the first Self round-1 setup has run, so the camera return and UI
        /// initialisation in UpdateRespawnPoints happen only once.
        /// </summary>
        private bool isFirst = false;
        private UILabel label;
        /// <summary>
        /// Starts at 1, is replaced by the saved round on restore, and grows only when the turn
        /// passes to Self.
        /// </summary>
        private int roundID = 1;
        /// <summary>
        /// waitAndSpawn resets this to true at the end of each pass, so setting it false mutes the
        /// spawn pauses for one AI pass only.
        /// </summary>
        private bool m_ShowRespawn = true;
        /// <summary>
        /// Camera position saved when the AI spawns in round 1; the Self pass of round 1 tweens the
        /// camera back to it.
        /// </summary>
        private Vector3 startCameraPos = Vector3.zero;
        /// <summary>
        /// Camera position at the moment Self ended its turn, handed to SelectFirstUnit when Self's
        /// next turn starts.
        /// </summary>
        private Vector3 m_PrevStartPos = Vector3.zero;
        private Unit m_PrevUnit;
        /// <summary>
        /// Side whose turn is running; only EndOfRound changes it, setting it to the side chosen by
        /// GetNextFactionTurn.
        /// </summary>
        private Faction m_CurFactTurn;

        /// <summary>
        /// Active respawn points. Start filters them by difficulty; units that carry a RespawnPoint
        /// add theirs; waitAndSpawn drops the useless ones.
        /// </summary>
        private List<RespawnPoint> respPoints;
        private List<Renderer> m_StaticObjectsRenderers = new List<Renderer>();
        /// <summary>
        /// Initial move direction per side: entry 0 is up, entry 1 is down, picked by (int)faction
        /// in AddSpawnedUnit.
        /// </summary>
        private readonly Vector3[] factionDir = { Constants.sUpDirection, Constants.sDownDirection, };
        public Unit PrevUnit
        {
            set { m_PrevUnit = value; }
        }
        public int RoundId
        {
            get { return roundID; }
        }
        public List<RespawnPoint> RespawnPoints
        {
            get { return respPoints; }
        }
        public Faction CurFactionTurn
        {
            get { return m_CurFactTurn; }
        }
        public List<Renderer> StaticObjectsRenderers
        {
            get { return m_StaticObjectsRenderers; }
        }
        public bool ShowRespawn
        {
            set { m_ShowRespawn = value; }
            get { return m_ShowRespawn; }
        }

        #region built_in

        /// <summary>
        /// Awake runs before any Start in the scene, so other objects' Start methods can already
        /// use Instance.
        /// </summary>
        void Awake()
        {
            Instance = this;
        }

        // Use this for initialization
        void Start()
        {
            // The AI manager gets its faction before any unit is set up or spawned.
            AIManager.Instance.Init(factions[(int) Faction.AI]);
            // This subscription closes the turn loop: hiding the end-of-turn banner starts the
            // next side's turn.
            EndTurnerController.Instance.OnEndTurnHide += Instance_OnEndTurnHide;
            if (ParentOfStaticObjects == null)
            {
                Debug.LogError("ParentOfStaticObjects is null");
            }
            else
            {
                AddRandomAnim(ParentOfStaticObjects);
                FillStaticObjectRenderers(ParentOfStaticObjects.transform);
            }

            // Collects every RespawnPoint under the object named "Ground", including inactive
            // children' components only if they are found by GetComponentsInChildren.
            respPoints = new List<RespawnPoint>(GameObject.Find("Ground").GetComponentsInChildren<RespawnPoint>());
            // Walks backwards so RemoveAt does not shift unvisited items. A point of difficulty 3
            // is dropped in a mission of difficulty 2, and kept in one of difficulty 3.
            for (int i = respPoints.Count - 1; i >= 0; i--)
            {
                if (respPoints[i].difficulty > MissionsInfo.CurMissionDifficulty)
                {
                    respPoints.RemoveAt(i);
                }
            }

            // Fresh start when no game is saved or the save belongs to another scene; otherwise
            // the saved state is restored below.
            if (!GameSettings.Instance.IsSavedGameState ||
                GameSettings.Instance.SavedMissionName !=
                MissionsInfo.CurMission.sceneName)
            {
                // Starts at -1 because it is pre-incremented, so the first empty Self point reads
                // entry 0 of selfUnitsType.
                int selfIndex = -1;
                foreach (RespawnPoint respPoint in respPoints)
                {
                    if (respPoint.faction == Faction.Self &&
                        respPoint.unitToSpawn == null)
                    {
                        // With selfUnitsType {2, 0}, the first empty Self point gets the class 2
                        // prefab and the second the class 0 prefab; a third such point would read
                        // past the array.
                        respPoint.unitToSpawn =
                            PrefabsLibrary.Instance.GetUnitPrefab((UnitClassType)(selfUnitsType == null
                                ? UnityEngine.Random.Range(0, 6) : (int)selfUnitsType[++selfIndex]));
                    }
                }

                // Units placed in the scene by hand are registered with their side at the cell
                // under them.
                GameObject[] units = GameObject.FindGameObjectsWithTag("Unit");
                Unit[] unitComps = new Unit[units.Length];
                if (units != null)
                {
                    for (int i = 0; i < units.Length; i++)
                    {
                        unitComps[i] = units[i].GetComponent<Unit>();
                        if (unitComps[i] == null)
                        {
                            Log.error("GameObject with \"Unit\" tag without Unit component detected: {0}", units[i].ToString());
                            continue;
                        }
                        Point position =
                            MapManager.Instance.GetCellIndexByPosition(
                                unitComps[i].transform.position);
                        if (position == Point.Unspecified)
                        {
                            Log.error("Unit outside of the map detected: {0}", units[i].ToString());
                            continue;
                        }
                        // The unit's position in the tag search becomes its static number; a
                        // restore matches saved units by counting the same search the same way.
                        unitComps[i].unitStaticNum = i;
                        factions[(int)unitComps[i].factionId].SetupUnit(unitComps[i], position);
                        // A unit carrying its own RespawnPoint becomes a spawn source. Such points
                        // skip the difficulty filter above.
                        RespawnPoint resp = unitComps[i].GetComponent<RespawnPoint>();
                        if (resp != null)
                        {
                            respPoints.Add(resp);
                        }
                    }
                }
                // Two chained coroutines, for side 1 and then side 0. Each waits for the previous
                // one, so one side's initial spawns finish before the other side's begin.
                Coroutine prev = null;
                for (int i = 1; i >= 0; i--)
                {
                    prev = StartCoroutine(UpdateRespawnPoints((Faction)i, prev));
                }
                
                // Buildings are registered the same way as units; those off the map or without a
                // Building component are logged and skipped.
                GameObject[] buildings = GameObject.FindGameObjectsWithTag("Building");
                Building[] buildingComps = new Building[buildings.Length];
                for (int i = 0; i < buildingComps.Length; i++)
                {
                    buildingComps[i] = buildings[i].GetComponent<Building>();
                    if (buildingComps[i] == null)
                    {
                        Log.error("GameObject with \"Building\" tag without Building component detected: {0}",
                                  buildings[i].ToString());
                        continue;
                    }
                    Point position =
                        MapManager.Instance.GetCellIndexByPosition(
                            buildingComps[i].transform.position);
                    if (position == Point.Unspecified)
                    {
                        Log.error("Building outside of the map detected: {0}", buildings[i].ToString());
                        continue;
                    }
                    factions[(int)buildingComps[i].factionId].SetupBuilding(buildingComps[i],
                                                                            position);
                }
            }
            #region setup previous game's state
            else
            {
                // Restore path: the round number and the bought bonus count come straight from the
                // save.
                roundID = GameSettings.Instance.SavedRoundId;
                Mission.Instance.BoughtBonusCount = GameSettings.Instance.SavedBonusMultiplayer;
                GameObject curObj; Unit addedUnit; bool usedUnit;
                int i = 0;
                // i counts every Unit-tagged object in search order, matching unitStaticNum. The
                // unit's side's saved list is searched for that number, and a unit with no
                // matching record is destroyed.
                foreach (GameObject obj in GameObject.FindGameObjectsWithTag("Unit"))
                {
                    Unit unit = obj.GetComponent<Unit>();
                    usedUnit = false;
                    foreach (GameSettings.UnitSaved unitSaved in GameSettings.Instance.SavedUnits[(int) unit.factionId])
                    {
                        if (unitSaved.unitStaticNum == i)
                        {
                            usedUnit = true;
                            unit.unitStaticNum = i;
                            // Moves the unit to its saved cell, telling the map whether the unit
                            // flies before it is registered there.
                            obj.transform.position =
                                MapManager.Instance.GetPositionByCellIndex(unitSaved.mapPosition,
                                                                           unit.MoveType == UnitMoveType.Fly || unit.MoveType == UnitMoveType.FlyButIgnoreUnits);
                            factions[(int) unit.factionId].SetupUnit(unit, unitSaved.mapPosition);
                            unit.RestoreSavedState(unitSaved.health, unitSaved.ammo, unitSaved.isDefender,
                                                   unitSaved.moveDirection, unitSaved.isOnFire);
                            unit.updateHealth();
                            break;
                        }
                    }
                    if (!usedUnit)
                    {
                        Destroy(obj);
                    }
                    ++i;
                }

                // Counts the recreated units of one side in save order and indexes that side's
                // SavedPickedBonus list; it is reset to 0 after each side.
                int unitStaticNum = 0;
                for (int faction = 0; faction < GameSettings.Instance.SavedUnits.Length; ++faction)
                {
                    foreach (GameSettings.UnitSaved unitSaved in GameSettings.Instance.SavedUnits[faction])
                    {
                        // Records with a negative static number have no scene object and are
                        // rebuilt from the prefab for their class, level and side.
                        if (unitSaved.unitStaticNum < 0)
                        {
                            curObj =
                                PrefabsLibrary.Instance.GetUnitPrefab((UnitClassType)unitSaved.unitType, unitSaved.level,
                                                                      (Faction)faction);

                            // The third argument is whether the saved health is zero or less; such
                            // units are added and then deactivated below.
                            addedUnit = factions[faction].AddUnit(unitSaved.mapPosition, curObj, unitSaved.health <= 0);
                            addedUnit.FactionId = (Faction)faction;
                            addedUnit.RestoreSavedState(unitSaved.health, unitSaved.ammo, unitSaved.isDefender, unitSaved.moveDirection, unitSaved.isOnFire);
                            // Its respawn point, for the objectives: the first of its side still
                            // without a unit that spawns its prefab (given by the saved class, level
                            // and side), or a squad point, whose prefab is chosen on a fresh start
                            // only. Units are saved in the order they spawned, the order of the list.
                            RespawnPoint spawnedBy = respPoints.Find(p => p.faction == addedUnit.factionId && p.UnitInstance == null &&
                                                                         (p.unitToSpawn == curObj || p.unitToSpawn == null));
                            if (spawnedBy != null)
                                spawnedBy.UnitInstance = addedUnit;

                            if (addedUnit.factionId == Faction.Self)
                            {
                                UIController.Instance.AddUnit(addedUnit);
                            }

                            #region set previous bonuses
                            // Each saved bonus entry is applied Count times; an entry with Count 2
                            // calls GetBonusEffect twice with its type.
                            if (GameSettings.Instance.SavedPickedBonus[faction][unitStaticNum] != null)
                            {
                                for (int j = 0; j < GameSettings.Instance.SavedPickedBonus[faction][unitStaticNum].Length; j++)
                                {
                                    var b = GameSettings.Instance.SavedPickedBonus[faction][unitStaticNum][j];
                                    BonusInfoParam type = (BonusInfoParam)b.BonusType;
                                    for (int k = 0; k < b.Count; k++)
                                    {
                                        addedUnit.GetBonusEffect(type);
                                    }
                                }
                            }
                            #endregion

                            // Incremented only for recreated units, so the bonus index lines up
                            // with the order in which those units were saved.
                            ++unitStaticNum;

                            // Dead units stay in the faction list but are hidden.
                            if (unitSaved.health <= 0)
                                addedUnit.gameObject.SetActive(false);
                        }
                    }

                    unitStaticNum = 0;
                }

                // Each building is registered at its cell and then matched to a saved record by
                // that cell. A building with no record is set to zero health and put through
                // OnDeath(false).
                foreach (GameObject obj in GameObject.FindGameObjectsWithTag("Building"))
                {
                    Point point = MapManager.Instance.GetCellIndexByPosition(obj.transform.position);
                    Building building = obj.GetComponent<Building>();
                    factions[(int) building.factionId].SetupBuilding(building, point);

                    usedUnit = false;
                    foreach (GameSettings.BuildingSaved buildSaved in
                        GameSettings.Instance.SavedBuildings[(int) building.factionId])
                    {
                        if (buildSaved.mapPosition == point)
                        {
                            usedUnit = true;
                            building.RestoreSavedState(buildSaved.health, buildSaved.isOnFire);
                            building.updateHealth();
                            break;
                        }
                    }
                    if (!usedUnit)
                    {
                        building.RestoreSavedState(0, 0);
                        building.OnDeath(false);
                    }
                }

                // Walks backwards for RemoveAt. An enabled point with no saved record at its cell
                // is removed, and a matched one gets its saved spawn condition and counter;
                // disabled points are left as they are.
                for (int respIndex = respPoints.Count-1; respIndex >= 0; respIndex --)
                {
                    usedUnit = false;
                    foreach (GameSettings.RespawnSaved respSaved in GameSettings.Instance.SavedRespawns)
                    {
                        if (respPoints[respIndex].enabled && respSaved.mapPosition == respPoints[respIndex].MapPoint)
                        {
                            usedUnit = true;
                            respPoints[respIndex].RestoreSavedState((SpawnCondition)respSaved.spawnCondition,
                                respSaved.nextSpawn);
                            break;
                        }
                    }
                    if (!usedUnit && respPoints[respIndex].enabled)
                        respPoints.RemoveAt(respIndex);
                }

                #region set previous bonuses
                // Bonuses already in the scene are destroyed and their spawn controls cleared,
                // then each saved bonus is rebuilt.
                if (BonusManager.Instance != null)
                {
                    for (int bonusIndex = 0; bonusIndex < BonusManager.BonusObjects.Count; bonusIndex++)
                    {
                        BonusManager.BonusObjects[bonusIndex].Spawn = null;
                        Destroy(BonusManager.BonusObjects[bonusIndex].gameObject);
                    }
                    BonusManager.Instance.SpawnControl.Clear();

                    foreach (GameSettings.BonusSaved bonus in GameSettings.Instance.SavedBonus)
                    {
                        // A record at Point.Zero is a pending spawn control, not a bonus on the
                        // map. It gets a controller whose delay grows by one on each End button
                        // click.
                        if (bonus.MapPosition == Point.Zero)
                        {
                            SpawnController control = new SpawnController();
                            control.Type = (BonusInfoType)bonus.BonusType;
                            control.CurrentDelay = bonus.CurSpawnCounter;
                            control.SpawRoundDelay = bonus.SpawnDelay;
                            BonusManager.Instance.SpawnControl.Add(control);
                            UIButtonClick click = InputManager.Instance.bEnd.GetComponent<UIButtonClick>();
                            UIButtonClick.MouseUpClickHeadler headler = null;
                            // control is declared inside the loop, so each handler advances only
                            // its own controller; the handler is also stored on it as callBackRef.
                            headler = () =>
                                {
                                    ++control.CurrentDelay;
                                };
                            control.callBackRef = headler;
                            click.AddCallback(headler);
                        }
                        else
                        {
                            // A bonus lying on the map is spawned at its cell, and its spawn
                            // counters are set back to the saved values.
                            Bonus curBonus = BonusManager.Instance.Spawn(bonus.MapPosition, (BonusInfoType)bonus.BonusType, BonusInfoParam.Max);
                            curBonus.Spawn.CurrentDelay = bonus.CurSpawnCounter;
                            curBonus.Spawn.SpawRoundDelay = bonus.SpawnDelay;
                        }
                    }
                }
                #endregion

                #region setup active tiles
                // Replays the result of each used active tile without triggering it, but only when
                // the tile at the saved cell is an ActiveButton of the saved type.
                foreach (GameSettings.ActiveTileSaved activeButton in GameSettings.Instance.SavedActiveTile)
                {
                    var bActiveButton = Mission.Instance.GetActiveTileInCell(activeButton.MapPosition);
                    var bButton = bActiveButton as ActiveButton;
                    if (bButton != null)
                    if (bButton.tileType == (ActiveButton.ActiveTileType)activeButton.ButtonType)
                    {
                        Mission.Instance.UsedActiveTiles.Add(bActiveButton);
                        bButton.animation.Play();
                        if (bButton.tileType == ActiveButton.ActiveTileType.explosion)
                        {
                            bButton.exlMine.SetActive(false);
                        }
                        else if (bButton.tileType == ActiveButton.ActiveTileType.turnOnLight)
                        {
                            // Plays the light animation at 100 times speed, so it reaches its end
                            // state almost at once.
                            bButton.light_.animation["vertex_crystal"].speed = 100;
                            bButton.light_.animation.Play();
                        }
                        else if (bButton.tileType == ActiveButton.ActiveTileType.changeTile)
                        {
                            // The old tiles become holes and are hidden; the new tiles are shown
                            // as flyable and are also marked as holes.
                            bButton.tile.ForEach(tile =>
                            {
                                MapManager.Instance.SetCellObstacleType(tile.MapPosition, ObstacleType.Hole);
                                tile.gameObject.SetActive(false);
                            });
                            bButton.tileNew.ForEach(tile =>
                            {
                                tile.gameObject.SetActive(true);
                                tile.tileType = TileType.Flyable;
                                MapManager.Instance.SetCellObstacleType(tile.MapPosition, ObstacleType.Hole);
                            });
                        }
                        else if (bButton.tileType == ActiveButton.ActiveTileType.vulcano)
                        {
                            bButton.vulcanoNew.SetActive(true);
                        }

                        // Explosion and changeTile buttons are removed one by one; the other types
                        // remove every button of the same type.
                        if (bButton.tileType != ActiveButton.ActiveTileType.explosion &&
                            bButton.tileType != ActiveButton.ActiveTileType.changeTile)
                            Mission.Instance.DeleteSameTypeActiveButtons(bButton.tileType);
                        else
                            Mission.Instance.RemoveActiveTile(bButton);
                    }
                }
                #endregion

                // The objectives' lists and the units' status checks, set up in round 1 by
                // UpdateRespawnPoints and AddSpawnedUnit, which do not run on a restore; the flag's
                // capture below reads the lists.
                Mission.Instance.FillArrays();
                Mission.Instance.SetUpStatusCheckHandlers();

                #region setup flag
                if (FlagManager.Instance != null)
                {
                    Point prevPoint = GameSettings.Instance.SavedFlag.MapPosition;
                    Vector3 pos = MapManager.Instance.GetPositionByCellIndex(GameSettings.Instance.SavedFlag.MapPosition);
                    // Keeps the flag at its own height and takes only the map cell's horizontal
                    // position.
                    pos.y = FlagManager.Instance.transform.position.y;

                    // The flag is taken out of the active tiles and the cell it stands on in the
                    // scene is cleared. It is then moved to prevPoint, the saved cell, which is
                    // marked.
                    Mission.Instance.RemoveActiveTile(FlagManager.Instance);
                    MapManager.Instance.SetMiscBusy(MapManager.Instance.GetCellIndexByPosition(FlagManager.Instance.transform.position), MiscType.None);
                    FlagManager.Instance.transform.position = pos;
                    FlagManager.Instance.InitPosition();
                    MapManager.Instance.SetMiscBusy(prevPoint, MiscType.Flag);

                    // If a Self unit stands on the saved flag cell, the capture is replayed, the
                    // flag leaves the active tiles again and its linked respawn points are
                    // disabled.
                    var busyCell = MapManager.Instance.GetObjectByCellIndex(prevPoint);
                    Unit fmUnit = busyCell as Unit;
                    if (fmUnit != null && fmUnit.factionId == Faction.Self)
                    {
                        FlagManager.Instance.DoAction(fmUnit);
                        Mission.Instance.RemoveActiveTile(FlagManager.Instance);
                        foreach (var rPoint in FlagManager.Instance.RespPointToActive)
                        {
                            rPoint.enabled = false;
                        }
                    }

                    // Started through Instance, it turns the shadow off after one second.
                    SceneManager.Instance.StartCoroutine(WaitAndOffShadow());
                }
                #endregion

                // Past round 1, UI setup is deferred half a second by name through Invoke, and the
                // camera goes to the first captain in the Self list, if there is one.
                if (roundID > 1)
                {
                    Invoke("InitUI", 0.5f);
                    for (int unitId = 0; unitId < factions[(int) Faction.Self].Units.Count; unitId++)
                    {
                        if (factions[(int) Faction.Self].Units[unitId].isCaptain)
                        {
                            factions[(int) Faction.Self].Units[unitId].MoveCameraToUnit();
                            break;
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Covers only the children and grandchildren of parent_, not deeper levels.
        /// </summary>
        void AddRandomAnim(GameObject parent_)
        {
            for (int i = 0; i < parent_.transform.childCount; ++i)
            {
                if (parent_.transform.GetChild(i).animation != null &&
                    parent_.transform.GetChild(i).animation.enabled)
                {
                    SetRndAnim(parent_.transform.GetChild(i).animation);
                }
                for (int ii = 0; ii < parent_.transform.GetChild(i).childCount; ++ii)
                {
                    Transform curChild = parent_.transform.GetChild(i).GetChild(ii);
                    if (curChild.animation != null && curChild.animation.enabled)
                    {
                        SetRndAnim(curChild.animation);
                    }
                }
            } 
        }
        /// <summary>
        /// Each enabled state gets a speed from 0.8 to 1 and a random start time within its length.
        /// A roll of 0 to 99 reverses the state when it is 33 or less, which is 34 of the 100
        /// values. A clip 2 s long might start at 1.3 s and play at speed -0.9.
        /// </summary>
        void SetRndAnim(Animation anim)
        {
            foreach(AnimationState anState in anim)
            {
                if (!anState.enabled)
                    continue;
                anState.speed = UnityEngine.Random.Range(0.8f, 1);
                anState.time = UnityEngine.Random.Range(0, anState.length);
                int roll = UnityEngine.Random.Range(0, 100);
                if (roll <= 33)
                {
                    anState.speed *= -1;
                }
            }
        }

        #endregion built_in

        /// <summary>
        /// Registers a respawn point created at runtime and updates it at once with the current
        /// round. It returns early, doing nothing, when the point has no map cell.
        /// </summary>
        public void AddSpawn(RespawnPoint respPoint)
        {
            Point spawnPoint = respPoint.MapPoint;
            if (spawnPoint == Point.Unspecified)
            {
                Log.warning(String.Format("No place to spawn new unit around cell: {0}",
                                          respPoint.MapPoint));
                return;
            }
            else if (MapManager.Instance.CheckObstacle(spawnPoint))
            {
                spawnPoint = MapManager.Instance.GetCellNeighbourReachable(spawnPoint,
                                                                           respPoint.unitToSpawn.
                                                                               GetComponent<Unit>().
                                                                               MoveType);
            }
            if (respPoint != null)
            {
                    respPoints.Add(respPoint);
                    respPoint.UpdateRespawn(roundID);
            }
        }

        /// <summary>
        /// Spawns the point's prefab for its side at the point's cell, or at a reachable neighbour
        /// for the prefab's move type when that cell is blocked. It then wires the new unit into
        /// the point, the objectives and the UI.
        /// </summary>
        void AddSpawnedUnit(RespawnPoint respPoint)
        {
            Point spawnPoint = respPoint.MapPoint;
            if (spawnPoint == Point.Unspecified)
            {
                Log.warning(String.Format("No place to spawn new unit around cell: {0}",
                                          respPoint.MapPoint));
                return;
            }
            else if (MapManager.Instance.CheckObstacle(spawnPoint))
            {
                spawnPoint = MapManager.Instance.GetCellNeighbourReachable(spawnPoint,
                                                                           respPoint.unitToSpawn.
                                                                               GetComponent<Unit>().
                                                                               MoveType);
            }
            // Adds the point's prefab to the point's side at the chosen cell.
            Unit added = factions[(int) respPoint.faction].AddUnit(spawnPoint.X, spawnPoint.Y,
                                                                   respPoint.unitToSpawn);
            // Points flagged to defend the nearest building give the new unit the defender role.
            added.isDefender = respPoint.DefendNearestBuilding;
            if (hasHostage && respPoint.lockUnit)
            {
                added.LockUnit = true;
                // The locked unit's index among the Self units is stored in PlayerPrefs so
                // InitUI can find it again after a restore.
                lockUnit = SceneManager.Instance.factions[(int)Faction.Self].Units.IndexOf(added);
                PlayerPrefs.SetInt("lockUnit", lockUnit);
            }
            // Links the point to its live unit; the restore path rebuilds this link for recreated
            // units.
            respPoint.UnitInstance = added;

            // Sets the side's initial facing from factionDir.
            added.SetMoveDirection(factionDir[(int) respPoint.faction]);
            added.FactionId = respPoint.faction;

            // A spawned unit that carries its own RespawnPoint becomes a spawn source and is
            // updated with the current round at once.
            RespawnPoint resp = added.GetComponent<RespawnPoint>();
            if (resp != null)
            {
                respPoints.Add(resp);
                resp.UpdateRespawn(roundID);
            }

            Mission.Instance.SetUpStatusCheckHandlers(added);

            // AI spawns move the camera to the new unit; Self spawns join the UI list instead.
            if (added.factionId == Faction.AI)
            {
                added.MoveCameraToUnit();
            }
            else
            {
                UIController.Instance.AddUnit(added);
            }
        }

        /// <summary>
        /// True when any of the side's points spawns next round (NextSpawn is 1) or starts spawning
        /// this very round. GetNextFactionTurn uses it so a side with no units but a pending spawn
        /// still gets its turn.
        /// </summary>
        bool willSpawn(Faction fact)
        {
            foreach (RespawnPoint resp in RespawnPoints)
            {
                if (resp.faction == fact)
                {
                    if (resp.NextSpawn == 1 || RoundId == resp.startingFrom)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Runs one side's spawns once waitOtherCoroutine has finished. The AI side spawns through
        /// waitAndSpawn with pauses. The Self side spawns directly, and on the first round-1 pass
        /// it starts either the tutorial or the normal UI.
        /// </summary>
        IEnumerator UpdateRespawnPoints(Faction faction, Coroutine waitOtherCoroutine)
        {
            if (waitOtherCoroutine != null)
            {
                yield return waitOtherCoroutine;
            }
            if (faction == Faction.AI)
            {
                if (roundID == 1)
                {
                    // Player input stays blocked while the AI spawns in round 1; the Self pass
                    // turns it back on.
                    InputManager.Instance.EnableMovingInput = false;
                    startCameraPos = Camera.main.transform.position;
                }
                yield return StartCoroutine(waitAndSpawn(spawnDelay, faction));
            }
            else
            {
                if (roundID == 1 && !isFirst)
                {
                    iTween.MoveTo(Camera.main.gameObject, startCameraPos, 1);
                }
                // Self points are updated with the current round, whereas waitAndSpawn updates AI
                // points with roundID + 1.
                for (int i = 0; i < respPoints.Count; i++)
                {
                    if (!respPoints[i].enabled)
                        continue; 
                    RespawnPoint respPoint = respPoints[i];
                    if (respPoint.unitToSpawn == null || respPoint.faction != faction)
                    {
                        continue;
                    }
                    if (respPoint.UpdateRespawn(roundID))
                    {
                        AddSpawnedUnit(respPoint);
                    }
                }
                // Runs once, on the first Self pass of round 1. With the battle tutorial passed,
                // it initialises the UI, selects a unit, shows the objective and fills the
                // objective lists. Otherwise it only enables input and starts the tutorial.
                if (roundID == 1 && !isFirst)
                {
                    if (Tutorial.Instance.isTutorialBattlePassed)
                    {
                        InitUI();
                        BaseCameraManager.backgroundMove = false;
                        yield return new WaitForSeconds(1.2f);
                        InputManager.Instance.EnableMovingInput = true;
                        UIController.Instance.SelectFirstUnit();
                        isFirst = true;
                        StartCoroutine(showObjectiveText());
                        yield return new WaitForSeconds(0.1f);
                        BaseCameraManager.backgroundMove = true;
                        Mission.Instance.FillArrays();
                        Shadow.Instance.enabled = false;
                    }
                    else
                    {
                        InputManager.Instance.EnableMovingInput = true;
                        Tutorial.Instance.StartBattleTutorial();
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the text by the key "mission" + (Id - 1) + "so", so mission Id 3 reads
        /// "mission2so". The label rises by Offset while fading in over 0.2 s, holds for 1.7 s,
        /// rises again while fading out, and is then destroyed.
        /// </summary>
        IEnumerator showObjectiveText()
        {
            float Offset = 1;
            string text = LocalizationManager.GetText("mission"+ (Mission.Instance.Id - 1) + "so");
            Vector3 pos = UIMenuButtons.Instance.GUICamera.transform.position;
            pos.z += 15f;
            pos.y -= Offset;
            yield return new WaitForSeconds(0.5f);
            GameObject missionObjText =
                Instantiate(PrefabsLibrary.Instance.HitAnimationPrefab, pos, Quaternion.identity)as GameObject;
            missionObjText.transform.parent = UIMenuButtons.Instance.GUICamera.transform;
            // Screens wider than 1.35 get the larger scale: 16:9 is about 1.78 and gives 0.5,
            // while 4:3 is about 1.33 and gives 0.4.
            if ((float)Screen.width / Screen.height > 1.35f)
            {
                missionObjText.transform.localScale = new Vector3(0.5f, 0.5f, 1);
            }
            else
            {
                missionObjText.transform.localScale = new Vector3(0.4f, 0.4f, 1);
            }
            label = missionObjText.transform.GetChild(0).GetComponent<UILabel>();
            label.text = text;
            label.effectStyle = UILabel.Effect.Outline;
            label.effectDistance = new Vector2(2, 2);
            label.alpha = 0;
            iTween.MoveTo(missionObjText, iTween.Hash("position", new Vector3(pos.x, pos.y + Offset, pos.z), "time", 0.2f, "easetype", iTween.EaseType.linear));
            TweenAlpha.Begin(missionObjText, 0.2f, 1);
            yield return new WaitForSeconds(0.2f);
            yield return new WaitForSeconds(1.5f);
            iTween.MoveTo(missionObjText, iTween.Hash("position", new Vector3(pos.x, pos.y + Offset*2, pos.z), "time", 0.2f, "easetype", iTween.EaseType.linear));
            TweenAlpha.Begin(missionObjText, 0.2f, 0);
            yield return new WaitForSeconds(0.2f);
            Destroy(missionObjText);
        }

        /// <summary>
        /// Prepares the Self units' lock state and the UI buttons. With a hostage, it re-locks the
        /// unit whose index PlayerPrefs holds.
        /// </summary>
        private void InitUI()
        {
            for (int i = 0; i < factions[(int)Faction.Self].Units.Count; i++)
            {
                factions[(int)Faction.Self].Units[i].InitLock();
            }

            if (UIMenuButtons.Instance != null)
            {
                UIMenuButtons.Instance.SetUndoAndMaximizePosition(factions[(int)Faction.Self].Units.Count);
            }
            if (hasHostage)
            {
                // -1 is the default when nothing has been stored under the key.
                lockUnit = PlayerPrefs.GetInt("lockUnit", -1);
                for (int i = 0; i < factions[(int)Faction.Self].Units.Count; i++)
                {
                    // The stored index, 0 included, has to be a valid index into the Self unit
                    // list; with none stored (-1) no unit is locked.
                    if (lockUnit >= 0 && SceneManager.Instance.factions[(int)Faction.Self].Units[lockUnit] == SceneManager.Instance.factions[(int)Faction.Self].Units[i])
                    {
                        factions[(int)Faction.Self].Units[i].LockUnit = true;
                    }
                }
                // Passes the cell view of the last Self unit, and that unit, to the UI's
                // locked-unit display.
                UIController.Instance.UnitIsLocked(UIController.Instance.
                    GetCellView(Instance.factions[(int)Faction.Self].Units.Count - 1), factions[(int)Faction.Self].Units[factions[(int)Faction.Self].Units.Count-1]);
            }
            
        }

        /// <summary>
        /// Spawns the side's due units with a pause of time seconds after each one, unless
        /// ShowRespawn is off. Then it drops the points that report IsUseless and turns ShowRespawn
        /// back on.
        /// </summary>
        IEnumerator waitAndSpawn(float time, Faction faction)
        {
            for (int i = 0; i < respPoints.Count; i++)
            {
                RespawnPoint respPoint = respPoints[i];
                if (respPoint.unitToSpawn == null || respPoint.faction != faction || !respPoints[i].enabled)
                {
                    continue;
                }
                // AI points are checked against the next round, one ahead of the roundID the Self
                // pass uses.
                if (respPoint.UpdateRespawn(roundID + 1))
                {
                    AddSpawnedUnit(respPoint);
                    if (ShowRespawn==true)
                        yield return new WaitForSeconds(time);
                }
            }
            respPoints.RemoveAll(pt => pt.IsUseless);
            m_ShowRespawn = true;
        }

        /// <summary>
        /// Shows or hides the health bars of every unit and building of both sides.
        /// </summary>
        public void ShowHealthBars(bool state)
        {
            foreach (FactionManager fact in factions)
            {
                foreach (Unit unit in fact.Units)
                {
                    unit.ShowHealthBar(state);
                }
                foreach (Building building in fact.Buildings)
                {
                    building.ShowHealthBar(state);
                }
            }
        }

        /// <summary>
        /// Remembers the camera position when Self ends its turn, then finishes the current side's
        /// turn.
        /// </summary>
        public void EndCurrentFactTurn()
        {
            if (CurFactionTurn == Faction.Self)
            {
                m_PrevStartPos = CameraManager.Instance.transform.position;
            }
            StartCoroutine(EndOfRound(CurFactionTurn));
        }

        /// <summary>
        /// Does nothing further if CheckMissionStatus returns false, so no next turn is started.
        /// Otherwise it picks the next side, runs the ended side's respawns, starts a new round for
        /// that side's units and buildings, and shows the turn banner.
        /// </summary>
        IEnumerator EndOfRound(Faction faction)
        {
            Instance.factions[(int)faction].RiseOnEndTurn();
            StatisticsManager.EndTurn(faction);

            if (Mission.Instance.CheckMissionStatus())
            {
                Faction nextFaction = GetNextFactionTurn(faction);
                m_CurFactTurn = nextFaction;

                if (nextFaction == Faction.Self)
                {
                    // The round count rises only when the turn returns to Self; an AI turn ending
                    // in round 3 moves the game to round 4.
                    roundID++;
                    UIInfoBar.Instance.TurnNum = roundID;
                }

                InputManager.Instance.SelectUnit((BaseObject)null);
                // Respawns run for the side that just ended, so its new units appear before the
                // other side plays.
                yield return StartCoroutine(UpdateRespawnPoints(faction, null));

                bool wait = false;
                // Any unit or building on fire adds a half-second pause before the banner; burning
                // units also reset Unit.flyTime.
                foreach (Unit unit in factions[(int) faction].Units)
                {
                    if (unit.OnFire)
                    {
                        wait = true;
                        Unit.flyTime = 0;
                    }
                    unit.StartNextRound();
                    unit.RestoreRoundSettings();
                }
                foreach (Building building in factions[(int) faction].Buildings)
                {
                    building.StartNextRound();
                    if (building.OnFire)
                    {
                        wait = true;
                    }
                }
                if (wait)
                {
                    yield return new WaitForSeconds(0.5f);
                }

                EndTurnerController.Instance.ShowTurnInfo(nextFaction, roundID);
            }
        }

        /// <summary>
        /// Called when EndTurnerController hides the banner; it starts the turn of the side set by
        /// EndOfRound.
        /// </summary>
        void Instance_OnEndTurnHide()
        {
                StartCoroutine(StartNextRound(CurFactionTurn));
        }

        /// <summary>
        /// For Self, it first resolves flag damage and picks the unit to select, then enables input
        /// and saves the game. For AI, it starts AIManager with EndCurrentFactTurn as its
        /// completion callback.
        /// </summary>
        public IEnumerator StartNextRound(Faction faction)
        {
            if (faction == Faction.Self)
            {
                Unit unit = CheckCaptureFlag(faction);
                if (unit != null)
                {
                    // A damaged flag hurts the unit holding it. The camera moves to that unit, the
                    // flag animation plays, and the coroutine waits for the animation to end.
                    FlagManager fm = unit.CaptureFlag.GetComponent<FlagManager>();
                    if (fm.isDamaged)
                    {
                        Unit.flyTime = 0;
                        unit.MoveCameraToUnit();
                        yield return new WaitForSeconds(0.5f);
                        fm.PlayAnim();
                        unit.TakeDamage(fm.IncomingDamage);
                        yield return new WaitForSeconds(fm.AnimationLenght);
                    }
                }

                // A unit handed on by End turn that died in the AI's turn gives way to the first
                // unit that can act.
                if (m_PrevUnit != null && m_PrevUnit.IsDead)
                    UIController.Instance.SelectFirstUnit();
                else
                    UIController.Instance.SelectFirstUnit(m_PrevStartPos, m_PrevUnit);
                InputManager.Instance.EnableMovingInput = true;

                // The game is saved at the start of every Self turn, after selection and input are
                // set.
                GameSettings.Instance.SaveCurrentGameState();
            }
            else
            {
                AIManager.Instance.DoTurn(EndCurrentFactTurn);
            }
            StatisticsManager.StartTurn(faction);
            if (OnStartNextRound != null)
            {
                OnStartNextRound(faction);
            }
         
        }

        /// <summary>
        /// Steps to the other side, wrapping from index 1 to 0, and skips a side with no units and
        /// no pending spawn. From side 0, it returns 1 if side 1 can play. If neither side can
        /// play, the loop exits with iterCounter at 3 and the exception is thrown.
        /// </summary>
        Faction GetNextFactionTurn(Faction curFactionTurn)
        {
            int i = (int) curFactionTurn;
            int iterCounter = 0;
            do
            {
                if (i + 1 < 2)
                {
                    i++;
                }
                else
                {
                    i = 0;
                }
            } while (iterCounter++ < 2 &&
                     factions[i].Units.Count <= 0 && !willSpawn((Faction)i));
            if (iterCounter - 1 == 2)
            {
                throw new UnityException("Reach max faction lenght");
            }
            return (Faction) i;
        }

        /// <summary>
        /// Ignores dead and locked units. It is true as soon as one unit has move radius left, or
        /// has ammo and a living enemy unit or building within its shoot radius by cell distance.
        /// </summary>
        public bool IsAnyUnitCanMoveOrShoot(Faction fact)
        {
            foreach (Unit unit in factions[(int) fact].Units)
            {
                if (unit.IsDead || unit.LockUnit == true)
                {
                    continue;
                }
                if (unit.CurMoveRadius > 0)
                {
                    return true;
                }
                if (unit.CurAmmo > 0)
                {
                    foreach (FactionManager factionElem in factions)
                    {
                        if (factionElem.FactionId != fact)
                        {
                            foreach (Unit target in factionElem.Units)
                            {
                                if (!target.IsDead &&
                                    MapManager.Instance.CellsDistance(unit.MapPosition, target.MapPosition) <=
                                    unit.CurShootRadius)
                                {
                                    return true;
                                }
                            }
                            foreach (Building target in factionElem.Buildings)
                            {
                                if (!target.IsDead &&
                                    MapManager.Instance.CellsDistance(unit.MapPosition, target.MapPosition) <=
                                    unit.CurShootRadius)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first active Self unit holding a captured flag; for any other side it
        /// returns null.
        /// </summary>
        Unit CheckCaptureFlag(Faction faction)
        {
            foreach (Unit unit in factions[(int) faction].Units)
            {
                if (faction == Faction.Self && unit.gameObject.activeSelf &&
                    unit.CaptureFlag != null)
                {
                    return unit;
                }
            }
            return null;
        }

        /// <summary>
        /// Recursive, so renderers at every depth under trans are collected, but not trans's own
        /// renderer.
        /// </summary>
        private void FillStaticObjectRenderers(Transform trans)
        {
            foreach (Transform child in trans)
            {
                if (child.renderer != null)
                {
                    m_StaticObjectsRenderers.Add(child.renderer);
                }
                FillStaticObjectRenderers(child);
            }
        }

        /// <summary>
        /// Turns the shadow off one second after it is started, once the flag restore has run.
        /// </summary>
        IEnumerator WaitAndOffShadow()
        {
            yield return new WaitForSeconds(1);
            Shadow.Instance.enabled = false;
        }
    }
}
