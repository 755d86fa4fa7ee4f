/*
 * Checks that a battle saved in PlayerPrefs comes back when the same mission is loaded again. Each
 * test sets up a battle through Game.Battle and saves it, either by ending a turn or by calling
 * SaveCurrentGameState directly. It then starts a new session on the same prefs file with
 * Game.Start(Game.PrefsFile) and loads the mission with no squad, so Game.Battle takes the saved
 * battle's. Restored state is compared through BattleLines, which keeps only the state lines of
 * the host's show output. Every test ends by asserting that the engine recorded no exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;
using Xunit;

namespace Cosmo.Tests
{
    // The saved battle: GameSettings.SaveCurrentGameState at the start of each player turn, kept in
    // PlayerPrefs, and SceneManager's restore when the same mission is loaded again.
    public class SaveTests
    {
        [Fact]
        public void AfterATurnAndARestartTheSameMissionComesBackAsItWasAndGoesOn()
        {
            // Two cell taps with settling time between change the battle from its fresh start, and
            // ending the turn saves it at the start of the player's next turn, in round 2.
            Session s = Game.Battle(0, UnitClassType.Airplane);
            s.Execute("cell 2 6");
            s.Run(2f);
            s.Execute("cell 2 3");
            s.Run(4f);
            Game.EndTurn(s);
            // The snapshot is taken after the save, so the restored battle must match it line for
            // line.
            string before = BattleLines(s.Execute("show"));
            Assert.Contains("round: 2", before);

            // The program started again; no squad is chosen.
            s = Game.Battle(Game.Start(Game.PrefsFile), 0);
            // The restored battle must match the snapshot taken before the restart exactly.
            Assert.Equal(before, BattleLines(s.Execute("show")));

            // The restored units' shots are checked by the mission: the last enemy falls, a
            // kill-all mission is won.
            MissionObjective killAll = new MissionObjective();
            // The objectives are replaced by a single kill-all objective, so a win depends only on
            // every AI unit being gone.
            killAll.missionObjectiveType = MissionObjectiveTypes.KillAll;
            Mission.Instance.missionObjectives = new List<MissionObjective> { killAll };
            Unit scout = Game.Self(0);
            // The target is the first AI unit the restored scout can shoot from where it stands,
            // so one tap on it is a real shot.
            Unit enemy = SceneManager.Instance.factions[1].Units.First(u => InputManager.CanShoot(scout, u));
            // WeakEnemyScout uses 5 here for an enemy that falls to one shot, so 1 leaves this
            // target on a single hit.
            enemy.RestoreSavedState(1, enemy.CurAmmo, 0, enemy.MoveDirection, 0);
            // Every other AI unit is destroyed, so the target is the last enemy and its fall
            // decides the mission.
            Game.Kill(SceneManager.Instance.factions[1].Units.Where(u => u != enemy).ToArray());
            s.Run(2f);
            // Tapping the scout's cell and then the enemy's cell is the shot; the win shows that
            // the mission counts kills by restored units.
            Game.TapCell(s, scout.MapPosition);
            Game.TapCell(s, enemy.MapPosition);
            s.Run(4f);
            Assert.Equal(MissionStatus.Win, Mission.Instance.Status);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ARestoredBattleIsWonByDestroyingItsTargetUnit()
        {
            // Mission index 1 with one scout; ending a turn is enough to leave a saved battle
            // behind.
            Session s = Game.Battle(1, UnitClassType.Airplane);
            Game.EndTurn(s);

            s = Game.Battle(Game.Start(Game.PrefsFile), 1);
            // Destroying this unit in the restored battle must be enough to win.
            Game.Kill(Game.Enemy("Range1_AI(Clone)"));
            // With false, EndTurn waits a fixed 30 s instead of waiting for the player's next
            // turn, because the mission is expected to end on it.
            Game.EndTurn(s, false);
            Assert.Equal(MissionStatus.Win, Mission.Instance.Status);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ADestroyedBuildingStaysDownAndASpawnedUnitKeepsItsPickedBonuses()
        {
            Session s = Game.Battle(0, UnitClassType.Airplane);
            Unit scout = Game.Self(0);
            // Sniper is picked twice, so the restored count must be 2 and not 1.
            scout.GetBonusEffect(BonusInfoParam.Sniper);
            scout.GetBonusEffect(BonusInfoParam.Sniper);
            scout.GetBonusEffect(BonusInfoParam.DoubleDamage);
            // A copy is taken, so the later comparison is made against the values as they were at
            // the save.
            int[] picked = (int[])scout.GetPickedBonus().Clone();
            Game.Kill(SceneManager.Instance.factions[1].Buildings[0]);
            s.Run(3f);
            // This save is made directly, without ending a turn.
            GameSettings.Instance.SaveCurrentGameState();

            s = Game.Battle(Game.Start(Game.PrefsFile), 0);
            scout = Game.Self(0);
            // Both the per-bonus counts and the raw array must survive the restore.
            Assert.Equal(2, scout.PickedBonuses[BonusInfoParam.Sniper]);
            Assert.Equal(1, scout.PickedBonuses[BonusInfoParam.DoubleDamage]);
            Assert.Equal(picked, scout.GetPickedBonus());
            // The building has to be gone from the AI faction's list, from the scene's tagged
            // objects and from its map cell.
            Assert.Empty(SceneManager.Instance.factions[1].Buildings);
            Assert.Empty(GameObject.FindGameObjectsWithTag("Building"));
            Assert.Null(MapManager.Instance.GetObjectByCellIndex(BattleBuilder.BuildingCell));
            Assert.Empty(Engine.Exceptions);
        }

        // A building saved at zero health comes back dead, whatever the spread of the damage that
        // replays its fall.
        [Fact]
        public void ABuildingSavedAtZeroHealthIsRestoredDead()
        {
            Session s = Game.Battle(0, UnitClassType.Airplane);
            BaseBuilding building = SceneManager.Instance.factions[1].Buildings[0];
            // A seed whose spread falls below full health.
            UnityEngine.Random.InitState(1);
            // RestoreSavedState with zero values must end with the building dead.
            building.RestoreSavedState(0, 0);
            s.Run(2f);
            Assert.True(building.IsDead);
            Assert.Empty(SceneManager.Instance.factions[1].Buildings);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ACapturedFlagComesBackOnItsCarrier()
        {
            // The flag mission is loaded with three units; tapping the flag cell and waiting 8 s
            // leaves Scout1 on that cell, carrying the flag.
            Session s = Game.Battle(BattleFeatures.FlagMission, UnitClassType.Airplane, UnitClassType.MeleeTank, UnitClassType.RangeTank);
            Point flag = BattleFeatures.FlagCell;
            Game.TapCell(s, flag);
            s.Run(8f);
            Game.EndTurn(s);
            string before = BattleLines(s.Execute("show"));
            Assert.Contains("Scout1(Clone) cell " + flag, before);
            Assert.Contains("carries flag", before);

            s = Game.Battle(Game.Start(Game.PrefsFile), BattleFeatures.FlagMission);
            // The restored battle must show the carrier on the flag cell, carrying the flag,
            // exactly as before.
            Assert.Equal(before, BattleLines(s.Execute("show")));

            // Carried to another cell and restored again: the flag's first cell is free.
            Game.TapCell(s, flag);
            // The carrier is moved on to (7, 7) and saved again at the next turn.
            Game.TapCell(s, new Point(7, 7));
            s.Run(4f);
            Game.EndTurn(s);
            s = Game.Battle(Game.Start(Game.PrefsFile), BattleFeatures.FlagMission);
            Assert.Contains("Scout1(Clone) cell (7, 7)", s.Execute("show"));
            // After this second restore no flag may remain on the cell it was first picked up
            // from.
            Assert.Equal(MiscType.None, MapManager.Instance.GetMiscType(flag));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ASavedBattleOfAnotherMissionIsNotUsedAndStaysForItsOwn()
        {
            // Mission index 0 is saved with the scout at (2, 6); Game.Battle is then called on the
            // same session, so the prefs file stays the same.
            Session s = Game.Battle(0, UnitClassType.Airplane);
            s.Execute("cell 2 6");
            s.Run(2f);
            GameSettings.Instance.SaveCurrentGameState();

            // Mission 3 starts afresh with its squad.
            s = Game.Battle(s, 2, UnitClassType.MeleeTank, UnitClassType.Airplane);
            // Mission index 2 must start afresh in round 1 with its own squad and AI units at
            // their starting cells.
            string show = s.Execute("show");
            Assert.Contains("round: 1", show);
            Assert.Contains("unit Self MeleeTank Heavy1(Clone) cell (2, 8)", show);
            Assert.Contains("unit AI MeleeTank Heavy1_AI cell (4, 2)", show);
            // Loading another mission leaves the saved battle of mission1 in place.
            Assert.Equal("mission1", GameSettings.Instance.SavedMissionName);

            // Loaded again with no squad, mission index 0 still gets its saved battle, with the
            // scout at (2, 6).
            s = Game.Battle(s, 0);
            Assert.Contains("unit Self Airplane Scout1(Clone) cell (2, 6)", s.Execute("show"));
            Assert.Empty(Engine.Exceptions);
        }

        // A hostage freed before the save is not held again in the restored battle.
        [Fact]
        public void AFreedHostageStaysFreeInTheRestoredBattle()
        {
            // The hostage mission is loaded with four units.
            Session s = Game.Battle(BattleFeatures.HostageMission, UnitClassType.Airplane, UnitClassType.MeleeTank,
                UnitClassType.RangeTank, UnitClassType.Fighter);
            BaseUnit.flyTime = 0f;
            // The Prison building takes 100 damage before the turn ends and the battle is saved.
            SceneManager.Instance.factions[(int)Faction.AI].Buildings.First(b => b.name == "Prison").TakeDamage(100);
            s.Run(4f);
            Game.EndTurn(s);

            s = Game.Battle(Game.Start(Game.PrefsFile), BattleFeatures.HostageMission);
            string show = s.Execute("show");
            // In the restored battle the MeleeTank stands at (11, 4), and no line of the show
            // output may contain " locked".
            Assert.Contains("unit Self MeleeTank Heavy1(Clone) cell (11, 4)", show);
            Assert.DoesNotContain(" locked", show);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Keeps only the show lines that start with round:, unit, building, bonus, tile or flag,
        /// joined with newlines, so that two battles compare on state alone.
        /// </summary>
        static string BattleLines(string show)
        {
            return string.Join("\n", show.Split('\n').Where(l => l.StartsWith("round:") || l.StartsWith("unit ") || l.StartsWith("building ")
                || l.StartsWith("bonus ") || l.StartsWith("tile ") || l.StartsWith("flag ")));
        }
    }
}
