/*
 * Marks a map point where a faction's units can spawn, and decides once per round whether a spawn
 * is due. Start caches the Tile or Unit on the same object and registers the spot with MapManager.
 * It also resolves the optional list of units to watch. UpdateRespawn is then called with the
 * round number and returns true when a spawn is due, counting rounds in nextSpawn.
 */
using UnityEngine;
using System;

namespace melritec.unity.cosmo
{
    public class RespawnPoint : MonoBehaviour
    {
        public Faction faction;
        public GameObject unitToSpawn;
        public SpawnCondition spawnCondition;
        public int startingFrom = 0;
        public int unitsToBalance;
        public GameObject[] unitsToCheckAlive;
        public MissionDifficulty difficulty;
        public bool DefendNearestBuilding;

        private int nextSpawn;
        private Unit unitInstance;
        private Unit unit;
        private Tile tileInstance;
        private Unit[] unitsToCheck;
        public bool lockUnit = false;

        public Point MapPoint
        {
            get
            {
                if (this.unit != null)
                {
                    return unit.MapPosition;
                }
                // If read before Start, this calls UpdateStart to fetch the Tile, which also
                // resets nextSpawn to 0.
                if (this.tileInstance == null)
                {
                    UpdateStart();
                }
                return this.tileInstance.MapPosition;
            }
        }

        public Unit UnitInstance
        {
            get { return unitInstance; }
            set { unitInstance = value; }
        }

        public bool IsUseless { get { return this.spawnCondition == SpawnCondition.Never; } }
        public int NextSpawn { get { return this.nextSpawn; } }

        // Use this for initialization
        void Start()
        {
            this.tileInstance = GetComponent<Tile>();
            this.unit = GetComponent<Unit>();

            this.nextSpawn = 0;
            // MapPoint relies on the Tile or Unit cached just above.
            MapManager.Instance.SetMiscBusy(this.MapPoint, MiscType.RespawnPoint);

            if (unitsToCheckAlive != null && unitsToCheckAlive.Length > 0)
            {
                // Null entries are logged and leave null slots at the end of the array, because i
                // advances only on valid items.
                unitsToCheck = new Unit[unitsToCheckAlive.Length];
                int i = 0;
                foreach (var item in unitsToCheckAlive)
                {
                    if (item != null)
                    {
                        unitsToCheck[i++] = item.GetComponent<Unit>();
                    }
                    else
                    {
                        Log.error("Unspecified unit in respawn point: {0}", this.MapPoint);
                    }
                }
            }
        }

        public void UpdateStart()
        {
            this.tileInstance = GetComponent<Tile>();
            this.unit = GetComponent<Unit>();

            this.nextSpawn = 0;
        }

        public bool UpdateRespawn(int currentRound)
        {
            // Nothing spawns until the round number is strictly greater than startingFrom.
            if (currentRound > startingFrom)
            {
                if (unitsToCheck != null && unitsToCheck.Length > 0)
                {
                    // When a watch list exists, the spawn is skipped whenever
                    // BaseUnit.IsAnyUnitsAlive returns false for it.
                    if (!BaseUnit.IsAnyUnitsAlive(unitsToCheck))
                        return false;
                }
                switch (this.spawnCondition)
                {
                    case SpawnCondition.Once:
                    case SpawnCondition.EachRound:
                    case SpawnCondition.OneRound:
                    case SpawnCondition.TwoRounds:
                    case SpawnCondition.ThreeRounds:
                        // Pre-decrement: starting from 0, the first eligible round spawns. The
                        // counter is then reloaded with the condition's integer value, the number
                        // of calls until the next spawn. A Once point switches to Never before the
                        // reload, so Never's value is loaded.
                        if (--this.nextSpawn <= 0)
                        {
                            if (this.spawnCondition == SpawnCondition.Once)
                                this.spawnCondition = SpawnCondition.Never;
                            this.nextSpawn = (int)this.spawnCondition;
                            return true;
                        }
                        break;
                    case SpawnCondition.BalanceThreeRounds:
                    case SpawnCondition.BalanceTwoRounds:
                    case SpawnCondition.BalanceOneRound:
                    case SpawnCondition.BalanceEachRound:
                        // Balance conditions count down only while the faction's alive units are
                        // at or below unitsToBalance; rounds above that leave the counter
                        // unchanged.
                        if (SceneManager.Instance.factions[(int)this.faction].AliveUnitsCount <= this.unitsToBalance)
                        {
                            // Post-decrement tests the old value. After a reload to 2, the
                            // qualifying rounds see 2, then 1, then 0, so the spawn comes on the
                            // third.
                            if (nextSpawn-- <= 0)
                            {
                                // The reload value is the absolute integer value of the condition
                                // minus 3.
                                this.nextSpawn = Math.Abs((int)this.spawnCondition) - Math.Abs(-3);
                                return true;
                            }
                        }
                        break;
                    case SpawnCondition.Damaged:
                        // Damaged returns true every round that the linked unit is below full
                        // health and alive. Once it is dead, the point switches to Never.
                        if (this.unit != null && this.unit.CurHealth < this.unit.health)
                        {
                            if (!this.unit.IsDead)
                                return true;
                            spawnCondition = SpawnCondition.Never;
                        }
                        break;
                    case SpawnCondition.Never:
                        // Do nothing
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Sets both values without checks; call it after Start, because Start resets nextSpawn to
        /// 0.
        /// </summary>
        public void RestoreSavedState(SpawnCondition pSpawnCondition, int pNextSpawn)
        {
            this.spawnCondition = pSpawnCondition;
            this.nextSpawn = pNextSpawn;
        }
    }
}
