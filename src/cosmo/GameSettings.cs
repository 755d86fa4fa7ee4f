using System;
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.cosmo
{
    // Settings and progress, kept in PlayerPrefs: money, each mission's state and each unit
    // class's level. Made from a prefab by Utils.createSingleton("GameSettingsGO", ...).
    public class GameSettings : MonoBehaviour
    {
        public static GameSettings Instance;

        private const int StartMoney = 1000;
        private const string MoneyKey = "Money";
        private const string MissionStateKey = "MissionState_";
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
        }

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
            get { return PlayerPrefs.GetInt(MoneyKey, StartMoney); }
        }

        public void AddMoney(int amount)
        {
            PlayerPrefs.SetInt(MoneyKey, Money + amount);
        }

        public void RemoveMoney(int amount)
        {
            PlayerPrefs.SetInt(MoneyKey, Mathf.Max(0, Money - amount));
        }

        // A mission's state is its number of stars.
        public int Stars
        {
            get
            {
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
            return (MissionState)PlayerPrefs.GetInt(MissionStateKey + sceneName, (int)MissionState.NotPlayd);
        }

        public void SetMissionState(string sceneName, MissionState state)
        {
            PlayerPrefs.SetInt(MissionStateKey + sceneName, (int)state);
        }

        public int GetUnitLevel(UnitClassType type)
        {
            return PlayerPrefs.GetInt(UnitLevelKey + (int)type, 0);
        }

        public void AddUnitLevel(UnitClassType type)
        {
            int level = Mathf.Min(GetUnitLevel(type) + 1, UnitLevelsArray.Length - 1);
            PlayerPrefs.SetInt(UnitLevelKey + (int)type, level);
        }

        #endregion

        #region saved battle

        // The saved battle (autosave at the start of each player turn, restored by SceneManager)
        // comes with issue 7; until then there is never a saved battle.
        public bool IsSavedGameState
        {
            get { return false; }
        }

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
            // Writing the battle comes with issue 7, together with IsSavedGameState.
        }

        // Spawned units are saved with unitStaticNum < 0.
        [Serializable]
        public class UnitSaved
        {
            public int unitStaticNum;
            public Point mapPosition;
            public int health;
            public int ammo;
            public int isDefender;
            public Vector3 moveDirection;
            public int isOnFire;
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
            public int spawnCondition;
            public int nextSpawn;
        }

        // MapPosition == Point.Zero marks a pending spawn timer, not a bonus on the map.
        [Serializable]
        public class BonusSaved
        {
            public Point MapPosition;
            public int BonusType;
            public int CurSpawnCounter;
            public int SpawnDelay;
        }

        [Serializable]
        public class ActiveTileSaved
        {
            public Point MapPosition;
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
