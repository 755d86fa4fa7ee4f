/*
 * Keeps money, mission stars, unit class levels and one saved battle in PlayerPrefs, reached
 * through Instance, which Awake sets. Awake also loads the saved battle into the Saved*
 * properties. SaveCurrentGameState reads SceneManager, Mission, BonusManager and FlagManager,
 * writes each list as text, then reloads so the properties match what was written.
 * ClearSavedGameState deletes only the mission key and reloads, which turns IsSavedGameState false
 * while the other lists stay stored but unread. Every list holds records split by ';' and fields
 * split by ','. AppendRecord and Field write them in invariant culture, and ReadList, Int and
 * Float read them back in the same field order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace melritec.unity.cosmo
{
    // Settings and progress, kept in PlayerPrefs: money, each mission's state and each unit
    // class's level. Made from a prefab by Utils.createSingleton("GameSettingsGO", ...).
    public class GameSettings : MonoBehaviour
    {
        /// <summary>
        /// Points to the last GameSettings whose Awake ran; callers reach settings through it.
        /// </summary>
        public static GameSettings Instance;

        /// <summary>
        /// Returned by Money while the key has never been written, so a first start reads 1000.
        /// </summary>
        private const int StartMoney = 1000;
        private const string MoneyKey = "Money";
        /// <summary>
        /// The key is this prefix plus the scene name, giving one int per mission.
        /// </summary>
        private const string MissionStateKey = "MissionState_";
        /// <summary>
        /// The key is this prefix plus the UnitClassType's integer value, so a stored level follows
        /// the enum number, not its name.
        /// </summary>
        private const string UnitLevelKey = "UnitLevel_";

        // Level labels, indexed by Unit.level; one per prefab of a class in PrefabsLibrary.
        public string[] UnitLevelsArray = { "I", "II", "III" };

        // Flags between scenes; they live as long as the program.
        public bool ChooseUnitsBackSelect { get; set; }
        public bool ResultScreenNextMissionSelect { get; set; }
        public bool StartSceneFirstMissionSelect { get; set; }
        public bool ShowCB { get; set; }
        public bool ExternalPluginIsShowing { get; set; }

        void Awake()
        {
            Instance = this;
            // Because Awake runs here, the Saved* properties are filled by the time the prefab's
            // instance exists.
            LoadSavedGameState();
        }

        /// <summary>
        /// Read on every access with 1 as the default when unset; nothing in this class writes
        /// these keys.
        /// </summary>
        public static float SoundVolume
        {
            get { return PlayerPrefs.GetFloat("SoundVolume", 1f); }
        }

        public static float MusicVolume
        {
            get { return PlayerPrefs.GetFloat("MusicVolume", 1f); }
        }

        #region money and progress

        public int Money
        {
            // Read from PlayerPrefs on each access with no cached copy, so every write below shows
            // at once.
            get { return PlayerPrefs.GetInt(MoneyKey, StartMoney); }
        }

        public void AddMoney(int amount)
        {
            // Reads the current total and then writes the sum, so a negative amount lowers the
            // total.
            PlayerPrefs.SetInt(MoneyKey, Money + amount);
        }

        public void RemoveMoney(int amount)
        {
            // Writes the difference; for example, Money 1000 followed by RemoveMoney(250) stores
            // 750.
            PlayerPrefs.SetInt(MoneyKey, Money - amount);
        }

        // A mission's state is its number of stars.
        public int Stars
        {
            get
            {
                // A mission with no stored key counts as (int)MissionState.NotPlayd.
                int stars = 0;
                foreach (MissionInfo mission in MissionsInfo.missionsInfo)
                {
                    stars += (int)GetMissionState(mission.sceneName);
                }
                return stars;
            }
        }

        public MissionState GetMissionState(string sceneName)
        {
            // An unplayed scene has no key and reads as NotPlayd.
            return (MissionState)PlayerPrefs.GetInt(MissionStateKey + sceneName, (int)MissionState.NotPlayd);
        }

        public void SetMissionState(string sceneName, MissionState state)
        {
            PlayerPrefs.SetInt(MissionStateKey + sceneName, (int)state);
        }

        public int GetUnitLevel(UnitClassType type)
        {
            // A class never upgraded reads level 0, which labels as UnitLevelsArray[0].
            return PlayerPrefs.GetInt(UnitLevelKey + (int)type, 0);
        }

        public void AddUnitLevel(UnitClassType type)
        {
            // Clamped to the last label index: with three labels, level 2 + 1 = 3 becomes min(3,
            // 2) = 2, so extra upgrades change nothing.
            int level = Mathf.Min(GetUnitLevel(type) + 1, UnitLevelsArray.Length - 1);
            PlayerPrefs.SetInt(UnitLevelKey + (int)type, level);
        }

        #endregion

        #region saved battle

        // The saved battle: written at the start of each player turn, restored by SceneManager
        // when the same mission is loaded again, dropped when the mission ends. Kept in
        // PlayerPrefs under SavedKey: one string per list, records split by ';', fields by ','.
        private const string SavedKey = "SavedGame_";
        // As SceneManager.factions: Self and AI.
        private const int SavedFactions = 2;
        // A unit record's fields before its picked bonuses (type, count pairs).
        private const int UnitFields = 12;

        public bool IsSavedGameState
        {
            // True only if the mission key existed at the last LoadSavedGameState; the other lists
            // are not checked.
            get { return SavedMissionName != null; }
        }

        /// <summary>
        /// The scene name of the saved battle, or null when there is none.
        /// </summary>
        public string SavedMissionName { get; private set; }
        public int SavedRoundId { get; private set; }
        public int SavedBonusMultiplayer { get; private set; }
        // The arrays are indexed by (int)Faction.
        public List<UnitSaved>[] SavedUnits { get; private set; }
        // [faction][spawned unit], null for a unit without picked bonuses.
        public PickedBonusSaved[][][] SavedPickedBonus { get; private set; }
        public List<BuildingSaved>[] SavedBuildings { get; private set; }
        public List<RespawnSaved> SavedRespawns { get; private set; }
        public List<BonusSaved> SavedBonus { get; private set; }
        public List<ActiveTileSaved> SavedActiveTile { get; private set; }
        public FlagSaved SavedFlag { get; private set; }

        public void SaveCurrentGameState()
        {
            SceneManager scene = SceneManager.Instance;
            // Read back as SavedRoundId.
            PlayerPrefs.SetInt(SavedKey + "Round", scene.RoundId);
            // Mission.BoughtBonusCount is stored under this key and comes back as
            // SavedBonusMultiplayer.
            PlayerPrefs.SetInt(SavedKey + "BonusMultiplayer", Mission.Instance.BoughtBonusCount);
            // Faction indexes 0 and 1 become key suffixes, for example "Units0" and "Buildings1".
            for (int faction = 0; faction < SavedFactions; faction++)
            {
                StringBuilder units = new StringBuilder();
                foreach (Unit unit in scene.factions[faction].Units)
                {
                    Vector3 dir = unit.MoveDirection;
                    // The order of these twelve fields (UnitFields) must match indices 0 to 11 in
                    // LoadSavedGameState; moving one shifts every later field on reading.
                    AppendRecord(units, unit.unitStaticNum, unit.MapPosition.X, unit.MapPosition.Y, unit.CurHealth,
                                 unit.CurAmmo, unit.isDefender ? 1 : 0, dir.x, dir.y, dir.z, unit.OnFire ? 1 : 0,
                                 (int)unit.unitType, unit.level);
                    // Each picked bonus adds a type,count pair to the same record, so a unit with
                    // two bonuses has 16 fields.
                    foreach (KeyValuePair<BonusInfoParam, int> bonus in unit.PickedBonuses)
                    {
                        units.Append(',').Append(Field((int)bonus.Key)).Append(',').Append(Field(bonus.Value));
                    }
                }
                // A faction with no units writes "", and ReadList turns that into no records.
                PlayerPrefs.SetString(SavedKey + "Units" + faction, units.ToString());

                StringBuilder buildings = new StringBuilder();
                foreach (BaseBuilding building in scene.factions[faction].Buildings)
                {
                    AppendRecord(buildings, building.MapPosition.X, building.MapPosition.Y, building.CurHealth,
                                 building.OnFire ? 1 : 0);
                }
                PlayerPrefs.SetString(SavedKey + "Buildings" + faction, buildings.ToString());
            }

            StringBuilder respawns = new StringBuilder();
            foreach (RespawnPoint point in scene.RespawnPoints)
            {
                // Fields are x, y, spawn condition and next spawn, read back in that order.
                AppendRecord(respawns, point.MapPoint.X, point.MapPoint.Y, (int)point.spawnCondition, point.NextSpawn);
            }
            PlayerPrefs.SetString(SavedKey + "Respawns", respawns.ToString());

            // The bonuses on the map, then the spawn timers of those picked up, at Point.Zero.
            StringBuilder bonuses = new StringBuilder();
            // Without a BonusManager the bonus list is stored empty.
            if (BonusManager.Instance != null)
            {
                foreach (Bonus bonus in BonusManager.BonusObjects)
                {
                    // Five fields: x, y, bonus type, the spawn's current delay and its round
                    // delay.
                    AppendRecord(bonuses, bonus.MapPosition.X, bonus.MapPosition.Y, (int)bonus.BonusType,
                                 bonus.Spawn.CurrentDelay, bonus.Spawn.SpawRoundDelay);
                }
                foreach (SpawnController control in BonusManager.Instance.SpawnControl)
                {
                    // A controller whose bonus is not on the map is saved as a pending timer at
                    // Point.Zero, the mark that BonusSaved documents.
                    if (!BonusManager.BonusObjects.Contains(control.ControlledBonus as Bonus))
                    {
                        AppendRecord(bonuses, Point.Zero.X, Point.Zero.Y, (int)control.Type, control.CurrentDelay,
                                     control.SpawRoundDelay);
                    }
                }
            }
            PlayerPrefs.SetString(SavedKey + "Bonus", bonuses.ToString());

            StringBuilder tiles = new StringBuilder();
            foreach (BaseActiveTile tile in Mission.Instance.UsedActiveTiles)
            {
                // Each used active tile must be an ActiveButton; the cast throws otherwise.
                AppendRecord(tiles, tile.MapPosition.X, tile.MapPosition.Y, (int)((ActiveButton)tile).tileType);
            }
            PlayerPrefs.SetString(SavedKey + "ActiveTiles", tiles.ToString());

            // A carried flag is where its carrier is.
            StringBuilder flag = new StringBuilder();
            if (FlagManager.Instance != null)
            {
                // The flag record takes the carrier's cell while a unit holds the flag, otherwise
                // the flag's own cell.
                Point cell = FlagManager.Instance.UnitWhoPicked != null
                    ? FlagManager.Instance.UnitWhoPicked.MapPosition : FlagManager.Instance.MapPosition;
                AppendRecord(flag, cell.X, cell.Y);
            }
            PlayerPrefs.SetString(SavedKey + "Flag", flag.ToString());

            // This key marks a save as present; the reload then replaces every Saved* property
            // with the lists just written.
            PlayerPrefs.SetString(SavedKey + "Mission", MissionsInfo.CurMission.sceneName);
            LoadSavedGameState();
        }

        // The mission has ended: its battle is not resumed.
        public void ClearSavedGameState()
        {
            // The other keys stay in PlayerPrefs; the reload stops at the missing mission key, so
            // IsSavedGameState turns false.
            PlayerPrefs.DeleteKey(SavedKey + "Mission");
            LoadSavedGameState();
        }

        private void LoadSavedGameState()
        {
            // HasKey is needed because GetString returns "" rather than null for a missing key; a
            // stored empty name still counts as a save.
            SavedMissionName = PlayerPrefs.HasKey(SavedKey + "Mission") ? PlayerPrefs.GetString(SavedKey + "Mission") : null;
            if (SavedMissionName == null)
            {
                return;
            }
            SavedRoundId = PlayerPrefs.GetInt(SavedKey + "Round");
            SavedBonusMultiplayer = PlayerPrefs.GetInt(SavedKey + "BonusMultiplayer");

            // New arrays are made on each load, so references taken from an earlier load keep the
            // old data.
            SavedUnits = new List<UnitSaved>[SavedFactions];
            SavedPickedBonus = new PickedBonusSaved[SavedFactions][][];
            SavedBuildings = new List<BuildingSaved>[SavedFactions];
            for (int faction = 0; faction < SavedFactions; faction++)
            {
                SavedUnits[faction] = new List<UnitSaved>();
                List<PickedBonusSaved[]> picked = new List<PickedBonusSaved[]>();
                foreach (string[] r in ReadList("Units" + faction))
                {
                    UnitSaved unit = new UnitSaved();
                    // Indices 0 to 11 follow the write order in SaveCurrentGameState; a record
                    // with fewer fields throws IndexOutOfRangeException.
                    unit.unitStaticNum = Int(r[0]);
                    unit.mapPosition = new Point(Int(r[1]), Int(r[2]));
                    unit.health = Int(r[3]);
                    unit.ammo = Int(r[4]);
                    unit.isDefender = Int(r[5]);
                    unit.moveDirection = new Vector3(Float(r[6]), Float(r[7]), Float(r[8]));
                    unit.isOnFire = Int(r[9]);
                    unit.unitType = Int(r[10]);
                    unit.level = Int(r[11]);
                    SavedUnits[faction].Add(unit);
                    // Only spawned units (negative unitStaticNum) add an entry to picked. For
                    // units numbered 3, -1, 5, -2, entry 0 belongs to -1 and entry 1 to -2, so the
                    // entries do not match positions in SavedUnits.
                    if (unit.unitStaticNum < 0)
                    {
                        PickedBonusSaved[] bonuses = null;
                        if (r.Length > UnitFields)
                        {
                            // The pair count is (fields - 12) / 2; for example, 16 fields give 2
                            // bonuses.
                            bonuses = new PickedBonusSaved[(r.Length - UnitFields) / 2];
                            for (int i = 0; i < bonuses.Length; i++)
                            {
                                bonuses[i] = new PickedBonusSaved();
                                bonuses[i].BonusType = Int(r[UnitFields + 2 * i]);
                                bonuses[i].Count = Int(r[UnitFields + 2 * i + 1]);
                            }
                        }
                        // A null entry is added for a spawned unit without bonuses, so the order
                        // of later spawned units stays aligned.
                        picked.Add(bonuses);
                    }
                }
                SavedPickedBonus[faction] = picked.ToArray();

                SavedBuildings[faction] = new List<BuildingSaved>();
                foreach (string[] r in ReadList("Buildings" + faction))
                {
                    BuildingSaved building = new BuildingSaved();
                    building.mapPosition = new Point(Int(r[0]), Int(r[1]));
                    building.health = Int(r[2]);
                    building.isOnFire = Int(r[3]);
                    SavedBuildings[faction].Add(building);
                }
            }

            SavedRespawns = new List<RespawnSaved>();
            foreach (string[] r in ReadList("Respawns"))
            {
                RespawnSaved respawn = new RespawnSaved();
                respawn.mapPosition = new Point(Int(r[0]), Int(r[1]));
                respawn.spawnCondition = Int(r[2]);
                respawn.nextSpawn = Int(r[3]);
                SavedRespawns.Add(respawn);
            }

            SavedBonus = new List<BonusSaved>();
            foreach (string[] r in ReadList("Bonus"))
            {
                BonusSaved bonus = new BonusSaved();
                bonus.MapPosition = new Point(Int(r[0]), Int(r[1]));
                bonus.BonusType = Int(r[2]);
                bonus.CurSpawnCounter = Int(r[3]);
                bonus.SpawnDelay = Int(r[4]);
                SavedBonus.Add(bonus);
            }

            SavedActiveTile = new List<ActiveTileSaved>();
            foreach (string[] r in ReadList("ActiveTiles"))
            {
                ActiveTileSaved tile = new ActiveTileSaved();
                tile.MapPosition = new Point(Int(r[0]), Int(r[1]));
                tile.ButtonType = Int(r[2]);
                SavedActiveTile.Add(tile);
            }

            // Stays null when the flag list is empty; with several records only the last one is
            // kept.
            SavedFlag = null;
            foreach (string[] r in ReadList("Flag"))
            {
                SavedFlag = new FlagSaved();
                SavedFlag.MapPosition = new Point(Int(r[0]), Int(r[1]));
            }
        }

        /// <summary>
        /// The params array boxes each value, which lets Field tell a float apart from other
        /// values.
        /// </summary>
        private static void AppendRecord(StringBuilder list, params object[] fields)
        {
            // The separator goes only between records, so the stored string never starts or ends
            // with ';'.
            if (list.Length > 0)
            {
                list.Append(';');
            }
            for (int i = 0; i < fields.Length; i++)
            {
                if (i > 0)
                {
                    list.Append(',');
                }
                list.Append(Field(fields[i]));
            }
        }

        // "R" keeps a float exact.
        private static string Field(object value)
        {
            // Invariant culture writes '.' as the decimal mark; a culture writing ',' would split
            // one float into two fields on reading.
            return value is float ? ((float)value).ToString("R", CultureInfo.InvariantCulture)
                : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static List<string[]> ReadList(string key)
        {
            List<string[]> records = new List<string[]>();
            // A missing key reads as "", which yields an empty list.
            string list = PlayerPrefs.GetString(SavedKey + key);
            if (list.Length > 0)
            {
                foreach (string record in list.Split(';'))
                {
                    records.Add(record.Split(','));
                }
            }
            return records;
        }

        private static int Int(string field)
        {
            // A malformed field throws FormatException, which LoadSavedGameState does not catch,
            // so it escapes from Awake.
            return int.Parse(field, CultureInfo.InvariantCulture);
        }

        private static float Float(string field)
        {
            return float.Parse(field, CultureInfo.InvariantCulture);
        }

        // Spawned units are saved with unitStaticNum < 0.
        [Serializable]
        public class UnitSaved
        {
            public int unitStaticNum;
            public Point mapPosition;
            public int health;
            public int ammo;
            /// <summary>
            /// Holds 0 or 1, from the unit's isDefender flag.
            /// </summary>
            public int isDefender;
            public Vector3 moveDirection;
            public int isOnFire;
            /// <summary>
            /// The unit's unitType cast to int.
            /// </summary>
            public int unitType;
            public int level;
        }

        [Serializable]
        public class PickedBonusSaved
        {
            public int BonusType;
            public int Count;
        }

        [Serializable]
        public class BuildingSaved
        {
            public Point mapPosition;
            public int health;
            public int isOnFire;
        }

        [Serializable]
        public class RespawnSaved
        {
            public Point mapPosition;
            /// <summary>
            /// The RespawnPoint's spawnCondition cast to int.
            /// </summary>
            public int spawnCondition;
            public int nextSpawn;
        }

        // MapPosition == Point.Zero marks a pending spawn timer, not a bonus on the map.
        [Serializable]
        public class BonusSaved
        {
            public Point MapPosition;
            public int BonusType;
            /// <summary>
            /// Comes from the spawn's SpawRoundDelay, while CurSpawnCounter holds its CurrentDelay.
            /// </summary>
            public int CurSpawnCounter;
            public int SpawnDelay;
        }

        [Serializable]
        public class ActiveTileSaved
        {
            public Point MapPosition;
            /// <summary>
            /// The ActiveButton's tileType cast to int.
            /// </summary>
            public int ButtonType;
        }

        [Serializable]
        public class FlagSaved
        {
            public Point MapPosition;
        }

        #endregion
    }
}
