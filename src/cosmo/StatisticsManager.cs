using UnityEngine;

namespace melritec.unity.cosmo
{
    // Statistics of the current battle, per faction, shown on the result screen. Mission resets
    // them when a battle scene starts.
    public static class StatisticsManager
    {
        public class FactionStats
        {
            public int UnitsKilled;
            public int UnitsLost;
            public int BuildingsKilled;
            public int BuildingsLost;
            public int DamageGiven;
            public int AmmoShot;
            // Turns begun, the current one included.
            public int TurnsMade;
        }

        // Indexed by (int)Faction.
        public static FactionStats[] FactionData;

        private static float m_StartTime;

        static StatisticsManager()
        {
            Reset();
        }

        // The battle begins with the player's turn.
        public static void Reset()
        {
            FactionData = new FactionStats[] { new FactionStats(), new FactionStats() };
            FactionData[(int)Faction.Player].TurnsMade = 1;
            m_StartTime = Time.time;
        }

        public static int UserTurnsMade
        {
            get { return FactionData[(int)Faction.Player].TurnsMade; }
        }

        // Seconds since the battle began.
        public static float TotalTime
        {
            get { return Time.time - m_StartTime; }
        }

        public static void DamageGiven(Unit attacker, BaseObject target, int damage)
        {
            FactionData[(int)attacker.factionId].DamageGiven += damage;
        }

        public static void UnitKilled(Unit killer, Unit victim)
        {
            FactionData[(int)killer.factionId].UnitsKilled++;
            FactionData[(int)victim.factionId].UnitsLost++;
        }

        public static void BuildingKilled(Unit killer, Building victim)
        {
            FactionData[(int)killer.factionId].BuildingsKilled++;
            FactionData[(int)victim.factionId].BuildingsLost++;
        }

        public static void AmmoShot(Unit unit, int count)
        {
            FactionData[(int)unit.factionId].AmmoShot += count;
        }

        // A loss with no killer (bonus effects, mines).
        public static void UnitLost(Faction faction)
        {
            FactionData[(int)faction].UnitsLost++;
        }

        public static void BuildingLost(Faction faction)
        {
            FactionData[(int)faction].BuildingsLost++;
        }

        public static void StartTurn(Faction faction)
        {
            FactionData[(int)faction].TurnsMade++;
        }

        // Turns are counted when they begin, so a battle that ends mid-turn counts that turn.
        public static void EndTurn(Faction faction)
        {
        }
    }
}
