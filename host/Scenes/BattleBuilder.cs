using System.Collections.Generic;
using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;

namespace Host
{
    // The mission scenes "mission1".."mission13": one battlefield serves them all. As Unity loads
    // a scene, each root is built inactive with its inspector fields filled, then the roots are
    // activated in an order that puts every Awake and Start after what it reads: the scene window
    // (the singletons), the ground with its tiles and respawn points, the main camera, the
    // managers, the building, the AI's units, the GUI far off at x = 10000.
    //
    // The map is Columns x Rows hexes of MapManager's cell size. MapManager's position is the
    // map's origin (the top-left corner of cell (0,0)'s box), cell (i, j) lies at
    // origin + (Center.x, 0, -Center.y); it is placed so that the map is centred on the world
    // origin. Row 0 is the far side (the AI's), the player's squad stands in rows 8 and 9.
    public static class BattleBuilder
    {
        public const int Columns = 12;
        public const int Rows = 10;
        // As MapManager.Awake builds its HexagonMap.
        public const float CellSize = 1.44f;

        // The camera looks down at atan(1.7), as CameraManager.MoveCamera and
        // BaseUnit.MoveCameraToUnit frame a point: height h, h / 1.7 back along z.
        public const float CameraHeight = 20f;
        static readonly float CameraPitch = (float)System.Math.Atan(1.7) * Mathf.Rad2Deg;

        // The player's respawn points, one for each squad slot (MissionInfo.unitsCount <= 5).
        public static readonly Point[] SquadCells = {
            new Point(2, 8), new Point(5, 8), new Point(8, 8), new Point(3, 9), new Point(7, 9) };

        public static readonly Point[] HillCells = {
            new Point(5, 5), new Point(6, 4), new Point(1, 4), new Point(10, 6), new Point(9, 5) };
        public static readonly Point[] HoleCells = {
            new Point(3, 5), new Point(3, 6), new Point(8, 6) };
        // Rocks (static objects) stand on these hills.
        static readonly Point[] RockCells = { new Point(6, 4), new Point(10, 6) };

        // The AI's building, on two cells.
        public static readonly Point BuildingCell = new Point(6, 1);
        public static readonly Point[] BuildingCells = { new Point(6, 1), new Point(7, 1) };

        // The AI's units placed in the scene: class and cell, from which mission index on.
        class AiSlot
        {
            public UnitClassType Type;
            public Point Cell;
            public int FromMission;
            public AiSlot(UnitClassType type, int i, int j, int fromMission)
            {
                Type = type; Cell = new Point(i, j); FromMission = fromMission;
            }
        }

        static readonly AiSlot[] AiUnits = {
            new AiSlot(UnitClassType.Scout, 2, 3, 0),
            new AiSlot(UnitClassType.GunTuret, 9, 2, 0),
            new AiSlot(UnitClassType.MeleeTank, 4, 2, 2),
            new AiSlot(UnitClassType.RangeTank, 8, 3, 4),
            new AiSlot(UnitClassType.Fighter, 1, 1, 6),
            new AiSlot(UnitClassType.Arta, 10, 0, 8),
        };

        // The AI's respawn points: a transport at the start of the battle, and from the fifth
        // mission on a scout that arrives at the end of the AI's first turn (startingFrom 2).
        public static readonly Point AiRespawnCell = new Point(11, 0);
        public static readonly Point AiLateRespawnCell = new Point(0, 0);

        public static void Build()
        {
            int missionIndex = MissionsInfo.CurMissionIndex;
            int aiLevel = Mathf.Min(Assets.LevelCount - 1, missionIndex / 5);
            HexagonMap geometry = new HexagonMap(Columns, Rows, HexagonOrientation.Flat, CellSize);
            float width = 1.5f * CellSize * (Columns - 1) + 2f * CellSize;
            float depth = Mathf.Sqrt(3f) * CellSize * (Rows + 0.5f);
            Vector3 origin = new Vector3(-width / 2f, 0f, depth / 2f);

            BattlePrefabs.Build();

            // The scene window: the game's singletons before anything reads them.
            GameObject mainObj = Inactive("MainScript");
            MainScript main = mainObj.AddComponent<MainScript>();
            main.settingsPrefab = Assets.GameSettings;
            main.prefabsLibraryPrefab = Assets.PrefabsLibrary;
            main.AchivePrefab = Assets.AchivePrefab;

            // The ground: the grid, a collider for taps, a tile on every cell.
            GameObject ground = Inactive("Ground");
            GroundManager groundManager = ground.AddComponent<GroundManager>();
            groundManager.mapSize = new Vector2(Columns, Rows);
            ground.AddComponent<HexGridController>();
            BoxCollider groundCol = ground.AddComponent<BoxCollider>();
            groundCol.center = new Vector3(0f, -0.5f, 0f);
            groundCol.size = new Vector3(width + 6f, 1f, depth + 6f);

            Tile[,] tiles = new Tile[Columns, Rows];
            for (int i = 0; i < Columns; i++)
            {
                for (int j = 0; j < Rows; j++)
                {
                    Point p = new Point(i, j);
                    GameObject tileObj = Child(ground, "Tile_" + i + "_" + j, CellPosition(geometry, origin, p, 0f));
                    Tile tile = tileObj.AddComponent<Tile>();
                    tile.MapPosition = p;
                    tile.tileType = Contains(HillCells, p) ? TileType.Unpassable
                        : Contains(HoleCells, p) ? TileType.Flyable : TileType.Passable;
                    // A hole is a gap in the ground: no plate there.
                    if (tile.tileType != TileType.Flyable)
                        tileObj.AddComponent<MeshRenderer>().sharedMaterial = BattlePrefabs.Mat(
                            tile.tileType == TileType.Unpassable ? "HillTile" : "GroundTile");
                    tiles[i, j] = tile;
                }
            }

            // The player's respawn points: one for each squad slot; SceneManager gives each the
            // prefab of the chosen class (unitToSpawn stays null here).
            int squad = Mathf.Min(MissionsInfo.CurMission.unitsCount, SquadCells.Length);
            for (int k = 0; k < squad; k++)
                Respawn(tiles, SquadCells[k], Faction.Self, null, SpawnCondition.Once, 0);

            // The AI's respawn points.
            Respawn(tiles, AiRespawnCell, Faction.AI,
                Assets.EnemyUnits[(int)UnitClassType.Transport][aiLevel], SpawnCondition.Once, 0);
            if (missionIndex >= 4)
                Respawn(tiles, AiLateRespawnCell, Faction.AI,
                    Assets.EnemyUnits[(int)UnitClassType.Scout][aiLevel], SpawnCondition.Once, 2);

            // The main camera with the background behind the map.
            GameObject camObj = Inactive("Main Camera");
            camObj.tag = "MainCamera";
            camObj.transform.position = new Vector3(0f, CameraHeight, -3f - CameraHeight / 1.7f);
            camObj.transform.rotation = Quaternion.Euler(CameraPitch, 0f, 0f);
            Camera cam = camObj.AddComponent<Camera>();
            cam.fieldOfView = 60f;
            cam.nearClipPlane = 0.3f;
            cam.farClipPlane = 1000f;
            cam.depth = 0;
            GameObject back = Child(camObj, "Background", Vector3.zero);
            back.transform.localPosition = new Vector3(0f, 0f, 200f);
            back.transform.localScale = new Vector3(400f, 250f, 1f);
            MeshRenderer backRenderer = back.AddComponent<MeshRenderer>();
            backRenderer.sharedMaterial = BattlePrefabs.Mat("InGameBackground");
            CameraManager camManager = camObj.AddComponent<CameraManager>();
            camManager.backObj = backRenderer;
            camManager.xMin = -width / 2f;
            camManager.xMax = width / 2f;
            camManager.zMin = -depth / 2f - CameraHeight / 1.7f - 2f;
            camManager.zMax = depth / 2f - CameraHeight / 1.7f;

            // The scene's light: one directional light, as a new Unity scene has.
            GameObject lightObj = new GameObject("Directional Light");
            lightObj.transform.rotation = Quaternion.Euler(50f, -30f, 0f);
            lightObj.AddComponent<Light>();

            // The map, at the map's origin.
            GameObject mapObj = Inactive("MapManager");
            mapObj.transform.position = origin;
            mapObj.AddComponent<MapManager>();

            // The hit and explosion effects that units and buildings show.
            GameObject fxObj = Inactive("EffectDemage");
            EffectDemage effectDemage = fxObj.AddComponent<EffectDemage>();
            effectDemage.hitEffect = BattlePrefabs.HitEffects;
            effectDemage.explosionEffects = new List<GameObject>(BattlePrefabs.Explosions);

            // Sounds: four effect sources on the object, music and click on children.
            GameObject effectsObj = Inactive("Effects");
            Effects effects = effectsObj.AddComponent<Effects>();
            for (int k = 0; k < 4; k++)
                effectsObj.AddComponent<AudioSource>().playOnAwake = false;
            effects.MainMusic = Child(effectsObj, "MainMusic", Vector3.zero).AddComponent<AudioSource>();
            effects.MainMusic.playOnAwake = false;
            effects.Click = Child(effectsObj, "Click", Vector3.zero).AddComponent<AudioSource>();
            effects.Click.playOnAwake = false;
            effects.bonusPickUp = BattlePrefabs.Clip("BonusPickUp", 0.5f);
            effects.Airplane = BattlePrefabs.Clips("Airplane", 3, 0.6f);
            effects.Heavy = BattlePrefabs.Clips("Heavy", 3, 0.8f);
            effects.Range = BattlePrefabs.Clips("Range", 3, 0.8f);
            effects.Fighter = BattlePrefabs.Clips("Fighter", 3, 0.6f);
            effects.Art = BattlePrefabs.Clips("Art", 3, 0.8f);
            effects.Support = BattlePrefabs.Clips("Support", 3, 0.6f);
            // Indexed by UnitAnimationManager's move sound: 0 fly, 1 heavy, 2 fighter, 3 art.
            effects.MoveUnit = BattlePrefabs.Clips("MoveUnit", 4, 1f);
            effects.DestroyUnit = BattlePrefabs.Clips("DestroyUnit", 2, 1f);
            effects.Music = BattlePrefabs.Clips("BattleMusic", 2, 180f);

            GameObject shadowObj = Inactive("Shadow");
            Shadow shadow = shadowObj.AddComponent<Shadow>();
            shadow.shadowFlyOffset = new Vector3(0f, -0.58f, 0f);
            shadow.shadowGroundOffset = new Vector3(0f, 0.01f, 0f);

            // No bonus spawns and no types yet: BattleFeatures gives them.
            GameObject bonusObj = Inactive("BonusManager");
            BonusManager bonusManager = bonusObj.AddComponent<BonusManager>();
            bonusManager.SpawnControl = new List<SpawnController>();
            bonusManager.Types = new BonusInfo[0];
            bonusManager.Bonuses = new Bonus[0];
            bonusManager.ArmageddonEffect = BattlePrefabs.Explosions[0];

            GameObject aiObj = Inactive("AIManager");
            aiObj.AddComponent<AIManager>();

            // The mission: its objectives are given below, once the building is made.
            GameObject missionObj = Inactive("Mission");
            Mission mission = missionObj.AddComponent<Mission>();

            // The static objects: rocks on some hills.
            GameObject statics = Inactive("StaticObjects");
            foreach (Point p in RockCells)
            {
                GameObject rock = Child(statics, "Rock_" + p.X + "_" + p.Y, CellPosition(geometry, origin, p, 0f));
                rock.AddComponent<MeshFilter>().sharedMesh = BattlePrefabs.Box(new Vector3(0f, 1f, 0f), new Vector3(1.6f, 2f, 1.6f));
                rock.AddComponent<MeshRenderer>().sharedMaterial = BattlePrefabs.Mat("Rock");
            }

            // The building: a generator of the AI on two cells.
            GameObject buildingObj = Inactive("Building");
            buildingObj.tag = "Building";
            buildingObj.transform.position = CellPosition(geometry, origin, BuildingCell, 0.02f);
            GameObject buildingModel = Child(buildingObj, "model", buildingObj.transform.position);
            buildingModel.transform.localPosition = new Vector3(1f, 0f, 0f);
            buildingModel.AddComponent<MeshFilter>().sharedMesh = BattlePrefabs.Box(new Vector3(0f, 1.5f, 0f), new Vector3(3.5f, 3f, 2.4f));
            buildingModel.AddComponent<MeshRenderer>().sharedMaterial = BattlePrefabs.Mat("Building");
            Building building = buildingObj.AddComponent<Building>();
            building.factionId = Faction.AI;
            building.health = 150;
            building.ObstacleKind = ObstacleType.Hill;
            building.occupiedTiles = new GameObject[BuildingCells.Length];
            for (int k = 0; k < BuildingCells.Length; k++)
                building.occupiedTiles[k] = tiles[BuildingCells[k].X, BuildingCells[k].Y].gameObject;
            BattleObjectives.Give(mission, tiles, buildingObj);

            // The scene manager with the two sides.
            GameObject sceneObj = Inactive("SceneManager");
            SceneManager sceneManager = sceneObj.AddComponent<SceneManager>();
            sceneManager.spawnDelay = 1.2f;
            sceneManager.ParentOfStaticObjects = statics;
            sceneManager.hasHostage = false;
            sceneManager.factions = new FactionManager[] {
                Side(Faction.Self, "Player"), Side(Faction.AI, "AI") };

            // Input: reads Camera.main and "Ground" in Awake. camera_ is the GUI camera.
            GameObject inputObj = Inactive("InputManager");
            InputManager input = inputObj.AddComponent<InputManager>();

            // The GUI, far from the battlefield.
            GameObject gui = BattleHud.Build(input);
            BattleFeatures.Build(missionIndex, tiles, bonusManager, sceneManager);

            // Activation, in the order of the scene's dependencies.
            mainObj.SetActive(true);
            ground.SetActive(true);
            camObj.SetActive(true);
            mapObj.SetActive(true);
            fxObj.SetActive(true);
            effectsObj.SetActive(true);
            shadowObj.SetActive(true);
            bonusObj.SetActive(true);
            aiObj.SetActive(true);
            missionObj.SetActive(true);
            statics.SetActive(true);
            // Building.Start fills MapPoints, which SceneManager.Start reads.
            buildingObj.SetActive(true);

            // The AI's units placed in the scene, tagged "Unit": SceneManager.Start finds each
            // one's cell from its position. A copy wakes as it is made; Unit.Awake reads only the
            // unit itself.
            GameObject units = Inactive("Units");
            foreach (AiSlot slot in AiUnits)
            {
                if (missionIndex < slot.FromMission)
                    continue;
                GameObject prefab = Assets.EnemyUnits[(int)slot.Type][aiLevel];
                bool fly = prefab.GetComponent<Unit>().MoveType == UnitMoveType.Fly;
                GameObject unitObj = Object.Instantiate(prefab, CellPosition(geometry, origin, slot.Cell, fly ? 0.6f : 0.02f),
                    Quaternion.LookRotation(melritec.unity.Constants.sDownDirection)) as GameObject;
                unitObj.name = prefab.name;
                unitObj.tag = "Unit";
                unitObj.transform.parent = units.transform;
            }
            units.SetActive(true);

            // UIMenuButtons hands its buttons to InputManager before SceneManager.Start reads
            // them (a restored bonus timer), as a script execution order would; the info bar
            // starts after SceneManager, whose restored round it shows.
            GameObject infoBar = gui.transform.Find("InfoBar").gameObject;
            infoBar.SetActive(false);
            inputObj.SetActive(true);
            gui.SetActive(true);
            sceneObj.SetActive(true);
            infoBar.SetActive(true);
            BattleDebug.Build(gui, statics, ground, back);
        }

        // The world position of a cell's centre at height y, as BaseMapManager computes it.
        static Vector3 CellPosition(HexagonMap geometry, Vector3 origin, Point p, float y)
        {
            Vector2 c = geometry.Cells[p.X, p.Y].Center;
            return new Vector3(origin.x + c.x, y, origin.z - c.y);
        }

        static bool Contains(Point[] cells, Point p)
        {
            foreach (Point c in cells)
                if (c == p)
                    return true;
            return false;
        }

        static GameObject Inactive(string name)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        static GameObject Child(GameObject parent, string name, Vector3 worldPos)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            go.transform.position = worldPos;
            return go;
        }

        public static RespawnPoint Respawn(Tile[,] tiles, Point cell, Faction faction, GameObject unit, SpawnCondition condition, int startingFrom)
        {
            RespawnPoint point = tiles[cell.X, cell.Y].gameObject.AddComponent<RespawnPoint>();
            point.faction = faction;
            point.unitToSpawn = unit;
            point.spawnCondition = condition;
            point.startingFrom = startingFrom;
            point.difficulty = MissionDifficulty.Easy;
            point.unitsToCheckAlive = new GameObject[0];
            return point;
        }

        static FactionManager Side(Faction faction, string name)
        {
            FactionManager side = new FactionManager(faction);
            side.Name = name;
            side.factionMaterial = BattlePrefabs.Mat(name + "Faction");
            side.UnitSpawnAnim = BattlePrefabs.SpawnAnim;
            side.AnimationSpeed = 2;
            return side;
        }
    }
}
