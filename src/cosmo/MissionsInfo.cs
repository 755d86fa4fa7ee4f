using UnityEngine;

namespace melritec.unity.cosmo
{
    // The table of the game's missions and the current choice.
    public static class MissionsInfo
    {
        // Mission index i brings in unit class i (for i < 6). Squad slot i (i >= 1) opens at
        // mission i + 2, as the squad screen's closed slots say; mission 1 has one slot too.
        public static MissionInfo[] missionsInfo =
        {
            Info("mission1", 0, 1, 1, 0, 0, 0, 0, 0),
            Info("mission2", 1, 1, 1, 1, 0, 0, 0, 0),
            Info("mission3", 2, 2, 2, 1, 1, 0, 0, 0),
            Info("mission4", 3, 3, 2, 2, 1, 1, 0, 0),
            Info("mission5", 4, 4, 2, 2, 2, 1, 1, 0),
            Info("mission6", 6, 5, 2, 2, 2, 2, 1, 1),
            Info("mission7", 8, 5, 2, 2, 2, 2, 2, 2),
            Info("mission8", 10, 5, 2, 2, 2, 2, 2, 2),
            Info("mission9", 12, 5, 2, 2, 2, 2, 2, 2),
            Info("mission10", 14, 5, 3, 3, 3, 3, 3, 3),
            Info("mission11", 16, 5, 3, 3, 3, 3, 3, 3),
            Info("mission12", 18, 5, 3, 3, 3, 3, 3, 3),
            Info("mission13", 20, 5, 3, 3, 3, 3, 3, 3),
        };

        public static string[] missionsLeaderboardIDs =
        {
            "leaderboard_mission1", "leaderboard_mission2", "leaderboard_mission3",
            "leaderboard_mission4", "leaderboard_mission5", "leaderboard_mission6",
            "leaderboard_mission7", "leaderboard_mission8", "leaderboard_mission9",
            "leaderboard_mission10", "leaderboard_mission11", "leaderboard_mission12",
            "leaderboard_mission13",
        };

        // Columns: money per killed enemy, first win bonus, bonus price, special bonus extra (%),
        // win reward on Easy, Normal, Hard.
        public static Reward[] MissionReward =
        {
            new Reward(10, 200, 50, 50, 150, 225, 300),
            new Reward(15, 250, 60, 50, 200, 300, 400),
            new Reward(20, 300, 70, 50, 250, 375, 500),
            new Reward(25, 350, 80, 50, 300, 450, 600),
            new Reward(30, 400, 90, 50, 350, 525, 700),
            new Reward(35, 450, 100, 50, 400, 600, 800),
            new Reward(40, 500, 110, 50, 450, 675, 900),
            new Reward(45, 550, 120, 50, 500, 750, 1000),
            new Reward(50, 600, 130, 50, 550, 825, 1100),
            new Reward(55, 650, 140, 50, 600, 900, 1200),
            new Reward(60, 700, 150, 50, 650, 975, 1300),
            new Reward(65, 750, 160, 50, 700, 1050, 1400),
            new Reward(70, 800, 170, 50, 750, 1125, 1500),
        };

        private static int m_CurMissionIndex;

        // Kept inside the table: "next mission" after the last one stays on the last one.
        public static int CurMissionIndex
        {
            get { return m_CurMissionIndex; }
            set { m_CurMissionIndex = Mathf.Clamp(value, 0, missionsInfo.Length - 1); }
        }

        public static MissionDifficulty CurMissionDifficulty = MissionDifficulty.Easy;

        public static MissionInfo CurMission
        {
            get { return missionsInfo[CurMissionIndex]; }
        }

        // -1 while no mission is won. Kept with the progress; the mission map raises it from the
        // missions' states.
        public static int LastWinMissionIndex
        {
            get { return PlayerPrefs.GetInt("LastWinMissionIndex", -1); }
            set { PlayerPrefs.SetInt("LastWinMissionIndex", value); }
        }

        private static MissionInfo Info(string sceneName, int requireStars, int unitsCount, params int[] awailable)
        {
            return new MissionInfo { sceneName = sceneName, requireStars = requireStars, unitsCount = unitsCount, awailable = awailable };
        }

        public class Reward
        {
            public int MoneyForKillerEnemy;
            public int WinBonus;
            public int BasicBonusCost;
            public int AdditionalBonusCost;
            // Indexed by MissionDifficulty.
            public int[] MissionReward;

            public Reward(int moneyForKillerEnemy, int winBonus, int basicBonusCost, int additionalBonusCost, params int[] missionReward)
            {
                MoneyForKillerEnemy = moneyForKillerEnemy;
                WinBonus = winBonus;
                BasicBonusCost = basicBonusCost;
                AdditionalBonusCost = additionalBonusCost;
                MissionReward = missionReward;
            }
        }
    }
}
