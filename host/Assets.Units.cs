/*
 * Turns the Specs table into unit prefabs. BuildUnits first makes the shared shot effects. It then
 * asks UnitLevels for a three-level chain per spec and side, storing player chains only for
 * classes up to Support and AI chains for every spec. UnitLevels builds the levels from the top
 * down through UnitPrefab, which puts together the model, shadow, fire point, clips, a Unit (or
 * subclass) with that level's stats, and the class's shooting components. Bonuses gives each unit
 * its purchasable bonus list. PlayerUnits and EnemyUnits stay null until BuildUnits has run.
 */
using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;
using melritec.unity.cosmo.units;
using Range = melritec.unity.cosmo.units.Range;

namespace Host
{
    // The unit prefabs: for each UnitClassType, three levels for the player's side and three for
    // the AI's, each chained by nextUpgradeUnit to the next level.
    public static partial class Assets
    {
        // One label in GameSettings.UnitLevelsArray for each level.
        public const int LevelCount = 3;

        // [(int)UnitClassType][level]; PlayerUnits has the six player classes (0..5), EnemyUnits
        // every class (0..8).
        public static GameObject[][] PlayerUnits;
        /// <summary>
        /// A slot in EnemyUnits whose class has no entry in Specs stays null.
        /// </summary>
        public static GameObject[][] EnemyUnits;

        // The six bonuses of the unit info window's cells, in cell order.
        static readonly BonusInfoParam[] BonusCellTypes = {
            BonusInfoParam.Heal, BonusInfoParam.Reload, BonusInfoParam.Nitro,
            BonusInfoParam.Sniper, BonusInfoParam.DoubleDamage, BonusInfoParam.Explosion };

        /// <summary>
        /// One row of the unit table. Every per-level array must hold LevelCount values, and Cost
        /// must hold LevelCount - 1.
        /// </summary>
        class UnitSpec
        {
            /// <summary>
            /// This value picks both the slot in PlayerUnits/EnemyUnits and the component branches
            /// in UnitPrefab.
            /// </summary>
            public UnitClassType Type;
            /// <summary>
            /// The name is the stem of the prefab and material names. For example, "Heavy" gives
            /// "Heavy1" to "Heavy3".
            /// </summary>
            public string Name;
            /// <summary>
            /// Fly changes the model box, the shadow height, UnitMoveType and ObstacleType.
            /// </summary>
            public bool Fly;
            /// <summary>
            /// Artillery sets UnitShootType.Artillery. It is the only ShootType besides None.
            /// </summary>
            public bool Artillery;
            // By level.
            public int[] Health, Damage, Shoot, Move, Ammo, Heal;
            // Cost of the upgrade from level 0 to 1 and from 1 to 2.
            public int[] Cost;
        }

        // Within PrefabsLibrary's limits: health 150, damage 80, range 8, move 8, ammo 8, restore 100.
        static readonly UnitSpec[] Specs = {
            new UnitSpec { Type = UnitClassType.Scout, Name = "Scout", Fly = true,
                Health = new[] { 60, 70, 80 }, Damage = new[] { 20, 25, 30 }, Shoot = new[] { 2, 3, 3 },
                Move = new[] { 6, 7, 8 }, Ammo = new[] { 4, 5, 6 }, Cost = new[] { 300, 600 } },
            new UnitSpec { Type = UnitClassType.MeleeTank, Name = "Heavy",
                Health = new[] { 110, 130, 150 }, Damage = new[] { 40, 45, 50 }, Shoot = new[] { 1, 1, 2 },
                Move = new[] { 3, 3, 4 }, Ammo = new[] { 3, 4, 5 }, Cost = new[] { 400, 800 } },
            new UnitSpec { Type = UnitClassType.RangeTank, Name = "Range",
                Health = new[] { 80, 90, 100 }, Damage = new[] { 30, 35, 40 }, Shoot = new[] { 4, 5, 5 },
                Move = new[] { 3, 4, 4 }, Ammo = new[] { 3, 4, 5 }, Cost = new[] { 350, 700 } },
            new UnitSpec { Type = UnitClassType.Fighter, Name = "Fighter",
                Health = new[] { 90, 100, 110 }, Damage = new[] { 45, 55, 65 }, Shoot = new[] { 2, 2, 3 },
                Move = new[] { 4, 4, 5 }, Ammo = new[] { 3, 3, 4 }, Cost = new[] { 400, 800 } },
            new UnitSpec { Type = UnitClassType.Arta, Name = "Arta", Artillery = true,
                Health = new[] { 60, 70, 80 }, Damage = new[] { 50, 60, 70 }, Shoot = new[] { 6, 7, 8 },
                Move = new[] { 2, 2, 3 }, Ammo = new[] { 2, 3, 3 }, Cost = new[] { 400, 800 } },
            new UnitSpec { Type = UnitClassType.Support, Name = "Support",
                Health = new[] { 70, 80, 90 }, Damage = new[] { 0, 0, 0 }, Shoot = new[] { 0, 0, 0 },
                Move = new[] { 4, 5, 5 }, Ammo = new[] { 0, 0, 0 }, Heal = new[] { 20, 30, 40 }, Cost = new[] { 300, 600 } },
            new UnitSpec { Type = UnitClassType.LaserTuret, Name = "LaserTuret",
                Health = new[] { 100, 120, 140 }, Damage = new[] { 30, 35, 40 }, Shoot = new[] { 4, 5, 5 },
                Move = new[] { 0, 0, 0 }, Ammo = new[] { 5, 6, 7 }, Cost = new[] { 0, 0 } },
            new UnitSpec { Type = UnitClassType.GunTuret, Name = "GunTuret",
                Health = new[] { 90, 110, 130 }, Damage = new[] { 25, 30, 35 }, Shoot = new[] { 3, 4, 4 },
                Move = new[] { 0, 0, 0 }, Ammo = new[] { 6, 7, 8 }, Cost = new[] { 0, 0 } },
            new UnitSpec { Type = UnitClassType.Transport, Name = "Transport",
                Health = new[] { 80, 100, 120 }, Damage = new[] { 0, 0, 0 }, Shoot = new[] { 0, 0, 0 },
                Move = new[] { 3, 3, 4 }, Ammo = new[] { 0, 0, 0 }, Cost = new[] { 0, 0 } },
        };

        // Shot prefabs shared by the units of a class.
        static GameObject s_Muzzle, s_Bullet, s_Shell, s_HeavyBlast, s_Ray, s_Flame, s_FighterPath, s_ArtRocket;

        static void BuildUnits()
        {
            // The second argument is the effect's particle duration in seconds. None of these
            // effects loop.
            s_Muzzle = Effect("Muzzle", 0.3f);
            s_Bullet = Effect("Bullet", 0.2f);
            s_Shell = Effect("HeavyShell", 0.5f);
            s_HeavyBlast = Effect("HeavyBlast", 1f);
            s_Ray = Effect("RangeRay", 0.5f);
            s_Flame = Effect("FighterFlame", 0.5f);
            s_FighterPath = Effect("FighterPath", 0.5f);
            // The artillery rocket flies on its PathGenerator; its child is the trail.
            s_ArtRocket = Engine.CreateAsset("ArtRocket");
            s_ArtRocket.AddComponent<MeshRenderer>();
            s_ArtRocket.AddComponent<PathGenerator>();
            // The trail gets a 3 s non-looping particle system on a child at the rocket's origin.
            AddParticles(Child(s_ArtRocket, "Trail", 0, 0, 0), 3f, false);

            // This relies on the enum order. Support's value sets the size of the player array, so
            // the player classes must come before every AI-only class.
            PlayerUnits = new GameObject[(int)UnitClassType.Support + 1][];
            EnemyUnits = new GameObject[(int)UnitClassType.Max][];
            foreach (UnitSpec spec in Specs)
            {
                // This is an enum comparison. The turrets and the transport fall past Support, so
                // they get only the AI side.
                if (spec.Type <= UnitClassType.Support)
                    PlayerUnits[(int)spec.Type] = UnitLevels(spec, Faction.Player);
                EnemyUnits[(int)spec.Type] = UnitLevels(spec, Faction.AI);
            }
        }

        /// <summary>
        /// Builds the levels from the top down so that levels[level + 1] exists when a lower level
        /// links to it. For the Scout: level 2 is built first with no upgrade; level 1 gets
        /// nextUpgradeUnit = level 2 and cost Cost[1] = 600; level 0 gets level 1 and cost Cost[0]
        /// = 300.
        /// </summary>
        static GameObject[] UnitLevels(UnitSpec spec, Faction side)
        {
            GameObject[] levels = new GameObject[LevelCount];
            for (int level = LevelCount - 1; level >= 0; level--)
            {
                levels[level] = UnitPrefab(spec, level, side);
                Unit unit = levels[level].GetComponent<Unit>();
                // The top level is skipped, so its nextUpgradeUnit and nextUpgradeCost keep their
                // defaults.
                if (level < LevelCount - 1)
                {
                    unit.nextUpgradeUnit = levels[level + 1];
                    unit.nextUpgradeCost = spec.Cost[level];
                }
            }
            return levels;
        }

        // Children: 0 "model" (the SkinnedMeshRenderer that BaseUnit.FindMeshRenderer takes, so
        // it comes first), "shadow_plane" (Unit.Awake takes the child whose name holds "plane"
        // as UnitShadow), "firePos"; a scout's or gun turret's "engine" with four particle
        // systems comes last.
        static GameObject UnitPrefab(UnitSpec spec, int level, Faction side)
        {
            // The brackets make level + 1 a numeric sum. Without them the string would get "0" and
            // then "1" appended, giving "Scout01" instead of "Scout1". Examples: "Scout1",
            // "Arta3_AI".
            string name = spec.Name + (level + 1) + (side == Faction.AI ? "_AI" : "");
            GameObject go = Engine.CreateAsset(name);

            // This is the model's box. Flyers are wider and flatter than ground units.
            Vector3 size = spec.Fly ? new Vector3(2f, 0.8f, 2f) : new Vector3(1.6f, 1.2f, 2f);
            GameObject model = Child(go, "model", 0, 0, 0);
            SkinnedMeshRenderer mesh = model.AddComponent<SkinnedMeshRenderer>();
            // A ground unit's box is centred at half its height, so it spans y 0 to 1.2 above the
            // unit's origin. A flyer's box is centred on the origin.
            mesh.localBounds = new Bounds(new Vector3(0, spec.Fly ? 0f : size.y / 2f, 0), size);
            mesh.sharedMaterial = Mat(name);

            // A flyer hovers, so its shadow sits 1 unit below its origin. A ground unit's shadow
            // sits just above it.
            GameObject shadow = Child(go, "shadow_plane", 0, spec.Fly ? -1f : 0.01f, 0);
            shadow.AddComponent<MeshRenderer>().sharedMaterial = Mat(name + "_shadow");

            // For a ground unit the fire point is at y 0.84 and z 1.0 (70 % of 1.2 high, at the
            // front face). For a flyer it is at y 0.56 and z 1.0.
            GameObject firePos = Child(go, "firePos", 0, size.y * 0.7f, size.z / 2f);

            // A hit must land before the shooter's shoot delay ends (Unit.getShooting orders the return
            // fire then): shots fly at rockSpeed 25, and the laser turret, whose ray adds
            // Range.deltaFlyTime with no extra delay, has a 2 s shoot clip.
            float shoot = spec.Type == UnitClassType.LaserTuret ? 2f : 1f;
            // The arguments are pairs of clip name and length. The lengths must be float literals,
            // because Clips unboxes them as float.
            Animation anim = Clips(go, "passive_idle", 1f, "active_idle", 1f, "move", 1f, "shoot", shoot, "hit", 1f, "got_powerup", 0.5f);
            // The default clip is the looping "passive_idle".
            anim.clip = anim["passive_idle"].clip;

            // The support heals; the fighter's shots may set their target on fire.
            Unit unit = spec.Type == UnitClassType.Support ? go.AddComponent<HealUnit>()
                : spec.Type == UnitClassType.Fighter ? go.AddComponent<LightUnit>() : go.AddComponent<Unit>();
            // Only the Fighter branch above creates a LightUnit, so only fighters get a FireChance
            // of 30.
            if (unit is LightUnit)
                ((LightUnit)unit).FireChance = 30;
            // Only the Support row sets Heal, and only Support gets a HealUnit, so the cast
            // matches. A Heal array on any other row would make this cast throw.
            if (spec.Heal != null)
                ((HealUnit)unit).addHP = spec.Heal[level];
            unit.unitType = spec.Type;
            unit.unitName = spec.Name;
            unit.level = level;
            unit.factionId = side;
            // Every stat is read at this level's index, so each array needs LevelCount entries.
            unit.health = spec.Health[level];
            unit.damage = spec.Damage[level];
            unit.shootRadius = spec.Shoot[level];
            unit.moveRadius = spec.Move[level];
            unit.ammo = spec.Ammo[level];
            unit.MoveType = spec.Fly ? UnitMoveType.Fly : UnitMoveType.Ground;
            unit.ShootType = spec.Artillery ? UnitShootType.Artillery : UnitShootType.None;
            // A unit in a cell: ground units stop at it, the "ButIgnoreUnits" move types pass it.
            unit.ObstacleKind = spec.Fly ? ObstacleType.UnitFly : ObstacleType.Unit;
            unit.moveSpeed = 6f;
            unit.maxRadiansDelta = 10f;
            unit.rockSpeed = 25f;
            // The Support class gets three bonuses; every other class gets the six cell bonuses.
            unit.AvaliableBonuses = Bonuses(spec.Type);

            UnitAnimationManager ani = go.AddComponent<UnitAnimationManager>();
            ani.firePos = firePos;
            ani.shootFrame = 2f;

            // Support and Transport match no case. They get no rocket, no shootExp and no extra
            // shooting component.
            switch (spec.Type)
            {
                case UnitClassType.Scout:
                case UnitClassType.GunTuret:
                    // The Scout and the gun turret share the bullet and the Airplane engine setup.
                    unit.rocket = s_Bullet;
                    ani.shootExp = s_Muzzle;
                    Airplane plane = go.AddComponent<Airplane>();
                    // The engine sits at the back of the model box, z = -1.0, and holds four
                    // looping 1 s particle children.
                    plane.engine = Child(go, "engine", 0, 0, -size.z / 2f);
                    for (int i = 0; i < 4; i++)
                        AddParticles(Child(plane.engine, "engine" + i, 0, 0, 0), 1f, true);
                    plane.TimeMove = 0.5f; plane.SpeedMove = 2f; plane.SizeMove = 0.5f;
                    plane.TimeSmallMove = 0.3f; plane.SpeedSmallMove = 1f; plane.SizeSmallMove = 0.3f;
                    plane.TimeStop = 0.2f; plane.SpeedStop = 0.5f; plane.SizeStop = 0.3f;
                    plane.TimeSmallStop = 0.1f; plane.SpeedSmallStop = 0.3f; plane.SizeSmallStop = 0.2f;
                    break;
                case UnitClassType.MeleeTank:
                    unit.rocket = s_Shell;
                    ani.shootExp = s_Muzzle;
                    // The Heavy component gets the 1 s blast effect. The shell itself is the
                    // unit's rocket.
                    go.AddComponent<Heavy>().heavyShoot = s_HeavyBlast;
                    break;
                case UnitClassType.RangeTank:
                case UnitClassType.LaserTuret:
                    unit.rocket = s_Ray;
                    ani.shootExp = s_Muzzle;
                    // Range is the alias for melritec.unity.cosmo.units.Range declared at the top
                    // of this file.
                    go.AddComponent<Range>();
                    break;
                case UnitClassType.Fighter:
                    unit.rocket = s_Flame;
                    ani.shootExp = s_Muzzle;
                    Fighter fighter = go.AddComponent<Fighter>();
                    fighter.fighterL = s_FighterPath;
                    fighter.deltaFlyTime = 0.3f;
                    break;
                case UnitClassType.Arta:
                    unit.rocket = s_ArtRocket;
                    ani.shootExp = s_Muzzle;
                    Art art = go.AddComponent<Art>();
                    // These are plain values kept as given: 3 to 5 on the Art component.
                    art.minRocketShoot = 3;
                    art.maxRocketShoot = 5;
                    break;
            }
            return go;
        }

        // The bonuses a unit can buy in the info window; Explosion costs extra.
        static BonusParam[] Bonuses(UnitClassType type)
        {
            // The Support class gets Heal, Nitro and Explosion. Every other class gets the six
            // entries of BonusCellTypes in cell order.
            BonusInfoParam[] types = type == UnitClassType.Support
                ? new[] { BonusInfoParam.Heal, BonusInfoParam.Nitro, BonusInfoParam.Explosion }
                : BonusCellTypes;
            // A new BonusParam is made for each entry, so units never share BonusParam objects.
            BonusParam[] bonuses = new BonusParam[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                bonuses[i] = new BonusParam();
                bonuses[i].BonusType = types[i];
                // Explosion is the only bonus flagged with isSpecialCost.
                bonuses[i].isSpecialCost = types[i] == BonusInfoParam.Explosion;
            }
            return bonuses;
        }
    }
}
