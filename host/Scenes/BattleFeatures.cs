using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;

namespace Host
{
    // The battlefield's map features, by mission index: bonuses and one trigger tile of each
    // kind in mission 2; the flag and an energy station whose shield holds one of the player's
    // units in mission 4; a hostage building with a locked unit in mission 5; a radio station
    // with the respawn points it calls in mission 6; a damaged flag (the cube) in mission 8.
    // Every mission's BonusManager knows the bonus effects, so that the unit info window sells
    // them everywhere. BattleBuilder calls Build before it activates the scene: the features'
    // root is activated here, as nothing in it reads another object before Start.
    public static class BattleFeatures
    {
        public const int BonusMission = 1;
        public const int FlagMission = 3;
        public const int HostageMission = 4;
        public const int RadioMission = 5;
        public const int CubeMission = 7;

        // Mission 2: the button of each ActiveTileType, in the enum's order, near the squad's
        // cell (2, 8); the collapsing floor; the volcano's crater on a hill.
        public static readonly Point[] TileCells = {
            new Point(4, 8), new Point(3, 9), new Point(5, 8), new Point(1, 8),
            new Point(0, 9), new Point(6, 8), new Point(4, 9) };
        public static readonly Point[] FloorCells = { new Point(5, 9), new Point(6, 9) };
        static readonly Point CraterCell = new Point(5, 5);

        public static readonly Point FlagCell = new Point(6, 6);
        // Mission 4: the respawn point that the flag's capture opens.
        public static readonly Point FlagRespawnCell = new Point(11, 1);
        public static readonly Point EnergyStationCell = new Point(11, 4);
        // The player's units are spawned in the order of the ground's tiles, and SceneManager
        // takes the last one for the locked one: these cells come after every squad cell.
        public static readonly Point ShieldedUnitCell = new Point(10, 8);
        public static readonly Point HostageBuildingCell = new Point(11, 2);
        public static readonly Point HostageCell = new Point(11, 4);
        public static readonly Point RadioStationCell = new Point(4, 0);
        public static readonly Point[] RadioRespawnCells = { new Point(3, 0), new Point(5, 0) };

        static Bonus s_Bonus;
        static BonusInfo[] s_BonusTypes;
        static GameObject s_MineBlast, s_Meteorite, s_VolcanoBlast, s_Collapse, s_PickedFlag;

        public static void Build(int missionIndex, Tile[,] tiles, BonusManager bonuses, SceneManager scene)
        {
            BuildPrefabs();
            bonuses.Types = s_BonusTypes;
            bonuses.Bonuses = new[] { s_Bonus };

            GameObject root = new GameObject("Features");
            root.SetActive(false);
            int aiLevel = Mathf.Min(Assets.LevelCount - 1, missionIndex / 5);
            switch (missionIndex)
            {
                case BonusMission:
                    // Two bonuses; each comes back three turns after it is picked up.
                    bonuses.SpawnControl.Add(new SpawnController());
                    bonuses.SpawnControl.Add(new SpawnController());
                    Tiles(root, tiles);
                    break;
                case FlagMission:
                    // The flag calls an AI scout when it is taken.
                    RespawnPoint reinforcement = BattleBuilder.Respawn(tiles, FlagRespawnCell, Faction.AI,
                        Assets.EnemyUnits[(int)UnitClassType.Scout][aiLevel], SpawnCondition.Once, 0);
                    reinforcement.enabled = false;
                    Flag(root, tiles, false).RespPointToActive = new[] { reinforcement };
                    // The station's shield: hills on the cells around the player's held unit,
                    // until the station falls and frees it.
                    scene.hasHostage = true;
                    Building station = NewBuilding(root, "EnergyStation", tiles, EnergyStationCell, 60);
                    station.isHostage = true;
                    EnergyStation shield = station.gameObject.AddComponent<EnergyStation>();
                    for (int i = 0; i < BattleBuilder.Columns; i++)
                    {
                        for (int j = 0; j < BattleBuilder.Rows; j++)
                        {
                            if (HexagonMap.HexMapDistance(i, j, ShieldedUnitCell.X, ShieldedUnitCell.Y) != 1)
                                continue;
                            shield.stopTiles.Add(tiles[i, j]);
                            GameObject field = Node(station.gameObject, "Shield_" + i + "_" + j, Pos(tiles, new Point(i, j)), "Shield");
                            Anim(field, "force_field_fade", 0.5f);
                            field.SetActive(false);
                            shield.shield.Add(field);
                        }
                    }
                    BattleBuilder.Respawn(tiles, ShieldedUnitCell, Faction.Self,
                        Assets.PlayerUnits[(int)UnitClassType.RangeTank][0], SpawnCondition.Once, 0).lockUnit = true;
                    break;
                case HostageMission:
                    scene.hasHostage = true;
                    NewBuilding(root, "Prison", tiles, HostageBuildingCell, 60).isHostage = true;
                    BattleBuilder.Respawn(tiles, HostageCell, Faction.Self,
                        Assets.PlayerUnits[(int)UnitClassType.MeleeTank][0], SpawnCondition.Once, 0).lockUnit = true;
                    break;
                case RadioMission:
                    Building radio = NewBuilding(root, "RadioStation", tiles, RadioStationCell, 80);
                    radio.radiostation = true;
                    // Reinforcements every other round from the end of the AI's first turn.
                    foreach (Point p in RadioRespawnCells)
                        radio.respownPoints.Add(BattleBuilder.Respawn(tiles, p, Faction.AI,
                            Assets.EnemyUnits[(int)UnitClassType.Scout][aiLevel], SpawnCondition.TwoRounds, 2));
                    break;
                case CubeMission:
                    Flag(root, tiles, true);
                    break;
            }
            root.SetActive(true);
        }

        // Mission 2's buttons with what each sets off.
        static void Tiles(GameObject root, Tile[,] tiles)
        {
            for (int k = 0; k < TileCells.Length; k++)
            {
                ActiveButton.ActiveTileType type = (ActiveButton.ActiveTileType)k;
                Vector3 pos = Pos(tiles, TileCells[k]);
                GameObject go = Node(root, "Tile_" + type, pos + new Vector3(0f, 0.01f, 0f), "ActiveTile");
                Anim(go, "button_press", 0.5f);
                ActiveButton button = go.AddComponent<ActiveButton>();
                button.tileType = type;
                // Beside the map, where nothing stands.
                Vector3 aside = Pos(tiles, new Point(0, 9)) + new Vector3(-3f - 2f * k, 0f, -2f);
                switch (type)
                {
                    case ActiveButton.ActiveTileType.explosion:
                        button.exlMine = Node(go, "Mine", pos, "Mine");
                        button.explosion = s_MineBlast;
                        button.damageCenter = 40;
                        button.damageRange = 25;
                        break;
                    case ActiveButton.ActiveTileType.meteorite:
                        button.meteorite = s_Meteorite;
                        button.meteoriteCount = 6;
                        break;
                    case ActiveButton.ActiveTileType.vulcano:
                        button.positionObject = Node(root, "Crater", Pos(tiles, CraterCell), "Crater");
                        button.vulcanoExlp = s_VolcanoBlast;
                        button.vulcanoNew = Node(button.positionObject, "Lava", Pos(tiles, CraterCell), "Lava");
                        button.vulcanoNew.SetActive(false);
                        break;
                    case ActiveButton.ActiveTileType.robotAnimation:
                        for (int r = 0; r < 2; r++)
                        {
                            GameObject robot = Node(root, "Robot" + (r + 1), aside + new Vector3(0f, 0f, -1.5f * r), "Robot");
                            Anim(robot, "robot_dance", 3f);
                            robot.SetActive(false);
                            button.robotAnimations.Add(robot);
                        }
                        break;
                    case ActiveButton.ActiveTileType.playAnimation:
                        button.mushroom = Node(root, "Mushroom", aside, "Mushroom");
                        Anim(button.mushroom, "mushroom_grow", 2f);
                        Node(button.mushroom, "Cap", aside, "MushroomCap");
                        Node(button.mushroom, "Spores", aside, "Spores").SetActive(false);
                        break;
                    case ActiveButton.ActiveTileType.turnOnLight:
                        button.light_ = Node(root, "Crystal", aside, "Crystal");
                        Anim(button.light_, "vertex_crystal", 2f);
                        break;
                    case ActiveButton.ActiveTileType.changeTile:
                        button.anim = s_Collapse;
                        // The ground's tiles fall; a hole's rim takes each one's place.
                        foreach (Point p in FloorCells)
                        {
                            button.tile.Add(tiles[p.X, p.Y]);
                            GameObject rim = Node(go, "Rim_" + p.X + "_" + p.Y, Pos(tiles, p), "HoleRim");
                            Tile rimTile = rim.AddComponent<Tile>();
                            rimTile.MapPosition = p;
                            rim.SetActive(false);
                            button.tileNew.Add(rimTile);
                        }
                        break;
                }
            }
        }

        // The flag, or the damaged cube that hurts its carrier: carried as a copy of the flag on
        // the carrier, the cube itself on top of the carrier.
        static FlagManager Flag(GameObject root, Tile[,] tiles, bool damaged)
        {
            Vector3 pos = Pos(tiles, FlagCell);
            GameObject go = Node(root, damaged ? "Cube" : "Flag", pos, null);
            if (damaged)
            {
                // The first child with an animation is the cube's.
                GameObject cube = Node(go, "Tesseract", pos, "Tesseract");
                Anim(cube, "Tesseract_dissect", 1.5f);
                cube.AddComponent<RandomAnimPlayer>();
                GameObject sparks = Node(cube, "Sparks", pos, null);
                sparks.AddComponent<ParticleSystem>().loop = true;
            }
            else
            {
                Node(go, "Pole", pos, "Flag");
            }
            GameObject shadow = Node(go, "Shadow", pos, null);
            shadow.AddComponent<MeshRenderer>().sharedMaterial = BattlePrefabs.Mat("FlagShadow");
            FlagManager flag = go.AddComponent<FlagManager>();
            flag.isDamaged = damaged;
            flag.PickedFlagPrefab = damaged ? null : s_PickedFlag;
            flag.ShadowFromObj = shadow;
            flag.YOffset = damaged ? 2.5f : 0f;
            flag.RespPointToActive = new RespawnPoint[0];
            return flag;
        }

        // An AI building on one cell, with the skinned model that the hostage's and the energy
        // station's fall hide.
        static Building NewBuilding(GameObject root, string name, Tile[,] tiles, Point cell, int health)
        {
            Vector3 pos = Pos(tiles, cell) + new Vector3(0f, 0.02f, 0f);
            GameObject go = Node(root, name, pos, null);
            go.tag = "Building";
            GameObject model = Node(go, "model", pos, null);
            SkinnedMeshRenderer mesh = model.AddComponent<SkinnedMeshRenderer>();
            mesh.localBounds = new Bounds(new Vector3(0f, 1.2f, 0f), new Vector3(1.6f, 2.4f, 1.6f));
            mesh.sharedMaterial = BattlePrefabs.Mat(name);
            Building building = go.AddComponent<Building>();
            building.factionId = Faction.AI;
            building.health = health;
            building.ObstacleKind = ObstacleType.Hill;
            building.occupiedTiles = new[] { tiles[cell.X, cell.Y].gameObject };
            return building;
        }

        // The prefabs, once for the session: the bonus on the map, an icon of each effect, the
        // tiles' effects and the flag as it is carried.
        static void BuildPrefabs()
        {
            if (s_Bonus != null)
                return;
            GameObject bonus = Engine.CreateAsset("Bonus");
            Mesh(bonus, "Bonus");
            Anim(bonus, "Pickup_pickup", 0.6f);
            s_Bonus = bonus.AddComponent<Bonus>();
            s_Bonus.BonusType = BonusInfoType.Atention;

            // Weights of the random draw within the positive and within the negative effects.
            BonusInfoParam[] types = {
                BonusInfoParam.Heal, BonusInfoParam.Reload, BonusInfoParam.Nitro, BonusInfoParam.Sniper,
                BonusInfoParam.DoubleDamage, BonusInfoParam.Explosion, BonusInfoParam.Damage, BonusInfoParam.Armageddon,
                BonusInfoParam.Haste, BonusInfoParam.Recharge, BonusInfoParam.Repair, BonusInfoParam.Suicide,
                BonusInfoParam.Disarm };
            int[] chances = { 15, 15, 15, 10, 10, 5, 40, 10, 10, 10, 10, 10, 40 };
            s_BonusTypes = new BonusInfo[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                GameObject icon = Engine.CreateAsset("BonusInfo" + types[i]);
                Mesh(icon, "BonusInfo" + types[i]);
                Anim(icon, "powerup_pickup", 0.5f, "powerup_idle", 1f, "powerup_fade", 0.5f).playAutomatically = true;
                BonusInfo info = icon.AddComponent<BonusInfo>();
                info.Type = types[i];
                info.DropChance = chances[i];
                info.isPositive = types[i] != BonusInfoParam.Damage && types[i] != BonusInfoParam.Armageddon
                    && types[i] != BonusInfoParam.Suicide && types[i] != BonusInfoParam.Disarm;
                info.IdleAnimationRotateCount = 2f;
                s_BonusTypes[i] = info;
            }

            s_MineBlast = Assets.Effect("MineBlast", 1.5f);
            s_MineBlast.GetComponent<ParticleSystem>().startDelay = 0.2f;
            s_Meteorite = Engine.CreateAsset("Meteorite");
            Mesh(s_Meteorite, "Meteorite");
            Anim(s_Meteorite, "asteroid", 1.2f).playAutomatically = true;
            AudioSource fall = s_Meteorite.AddComponent<AudioSource>();
            fall.clip = AudioClip.Create("MeteoriteFall", 1f);
            fall.playOnAwake = false;
            s_VolcanoBlast = Assets.Effect("VolcanoBlast", 2f);
            s_VolcanoBlast.GetComponent<ParticleSystem>().startDelay = 0.5f;
            s_Collapse = Assets.Effect("FloorCollapse", 1f);
            s_Collapse.GetComponent<ParticleSystem>().startDelay = 0.3f;
            s_PickedFlag = Engine.CreateAsset("PickedFlag");
            Mesh(s_PickedFlag, "Flag");
        }

        static Vector3 Pos(Tile[,] tiles, Point cell)
        {
            return tiles[cell.X, cell.Y].transform.position;
        }

        // A child at a world position; with a model when a material name is given.
        static GameObject Node(GameObject parent, string name, Vector3 pos, string material)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            go.transform.position = pos;
            if (material != null)
                Mesh(go, material);
            return go;
        }

        static void Mesh(GameObject go, string material)
        {
            go.AddComponent<MeshFilter>().sharedMesh = BattlePrefabs.Box(new Vector3(0f, 0.4f, 0f), new Vector3(0.8f, 0.8f, 0.8f));
            go.AddComponent<MeshRenderer>().sharedMaterial = BattlePrefabs.Mat(material);
        }

        // Clips of these names and lengths, the first the default, played when asked unless
        // set to play automatically; "*idle" loops.
        static Animation Anim(GameObject go, params object[] nameAndLength)
        {
            Animation anim = go.AddComponent<Animation>();
            anim.playAutomatically = false;
            for (int i = 0; i < nameAndLength.Length; i += 2)
            {
                string name = (string)nameAndLength[i];
                AnimationClip clip = new AnimationClip(name, (float)nameAndLength[i + 1]);
                if (name.EndsWith("idle"))
                    clip.wrapMode = WrapMode.Loop;
                anim.AddClip(clip, name);
                if (i == 0)
                    anim.clip = clip;
            }
            return anim;
        }
    }
}
