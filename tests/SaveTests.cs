using System;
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
            Session s = Battle(Game.Start(), 0, UnitClassType.Airplane);
            s.Execute("cell 2 6");
            s.Run(2f);
            s.Execute("cell 2 3");
            s.Run(4f);
            EndTurn(s);
            string before = BattleLines(s.Execute("show"));
            Assert.Contains("round: 2", before);

            // The program started again; no squad is chosen.
            s = Battle(Game.Start(Game.PrefsFile), 0);
            Assert.Equal(before, BattleLines(s.Execute("show")));

            // The restored units' shots are checked by the mission: the last enemy falls, a
            // kill-all mission is won.
            MissionObjective killAll = new MissionObjective();
            killAll.missionObjectiveType = MissionObjectiveTypes.KillAll;
            Mission.Instance.missionObjectives = new List<MissionObjective> { killAll };
            Unit scout = SceneManager.Instance.factions[0].Units[0];
            Unit enemy = SceneManager.Instance.factions[1].Units.First(u => InputManager.CanShoot(scout, u));
            enemy.RestoreSavedState(1, enemy.CurAmmo, 0, enemy.MoveDirection, 0);
            foreach (Unit unit in SceneManager.Instance.factions[1].Units.ToArray())
                if (unit != enemy)
                    unit.TakeDamage(1000);
            s.Run(2f);
            s.Execute("cell " + scout.MapPosition.X + " " + scout.MapPosition.Y);
            s.Execute("cell " + enemy.MapPosition.X + " " + enemy.MapPosition.Y);
            s.Run(4f);
            Assert.Equal(MissionStatus.Win, Mission.Instance.Status);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ADestroyedBuildingStaysDownAndASpawnedUnitKeepsItsPickedBonuses()
        {
            Session s = Battle(Game.Start(), 0, UnitClassType.Airplane);
            Unit scout = SceneManager.Instance.factions[0].Units[0];
            scout.GetBonusEffect(BonusInfoParam.Sniper);
            scout.GetBonusEffect(BonusInfoParam.Sniper);
            scout.GetBonusEffect(BonusInfoParam.DoubleDamage);
            int[] picked = (int[])scout.GetPickedBonus().Clone();
            SceneManager.Instance.factions[1].Buildings[0].TakeDamage(1000);
            s.Run(3f);
            GameSettings.Instance.SaveCurrentGameState();

            s = Battle(Game.Start(Game.PrefsFile), 0);
            scout = SceneManager.Instance.factions[0].Units[0];
            Assert.Equal(2, scout.PickedBonuses[BonusInfoParam.Sniper]);
            Assert.Equal(1, scout.PickedBonuses[BonusInfoParam.DoubleDamage]);
            Assert.Equal(picked, scout.GetPickedBonus());
            Assert.Empty(SceneManager.Instance.factions[1].Buildings);
            Assert.Null(GameObject.FindWithTag("Building"));
            Assert.Null(MapManager.Instance.GetObjectByCellIndex(BattleBuilder.BuildingCell));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ACapturedFlagComesBackOnItsCarrier()
        {
            Session s = Battle(Game.Start(), BattleFeatures.FlagMission, UnitClassType.Airplane, UnitClassType.MeleeTank, UnitClassType.RangeTank);
            Point flag = BattleFeatures.FlagCell;
            s.Execute("cell " + flag.X + " " + flag.Y);
            s.Run(8f);
            EndTurn(s);
            string before = BattleLines(s.Execute("show"));
            Assert.Contains("Scout1(Clone) cell " + flag, before);
            Assert.Contains("carries flag", before);

            s = Battle(Game.Start(Game.PrefsFile), BattleFeatures.FlagMission);
            Assert.Equal(before, BattleLines(s.Execute("show")));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ASavedBattleOfAnotherMissionIsNotUsedAndStaysForItsOwn()
        {
            Session s = Battle(Game.Start(), 0, UnitClassType.Airplane);
            s.Execute("cell 2 6");
            s.Run(2f);
            GameSettings.Instance.SaveCurrentGameState();

            // Mission 3 starts afresh with its squad.
            s = Battle(s, 2, UnitClassType.MeleeTank, UnitClassType.Airplane);
            string show = s.Execute("show");
            Assert.Contains("round: 1", show);
            Assert.Contains("unit Self MeleeTank Heavy1(Clone) cell (2, 8)", show);
            Assert.Contains("unit AI MeleeTank Heavy1_AI cell (4, 2)", show);
            Assert.Equal("mission1", GameSettings.Instance.SavedMissionName);

            s = Battle(s, 0);
            Assert.Contains("unit Self Airplane Scout1(Clone) cell (2, 6)", s.Execute("show"));
            Assert.Empty(Engine.Exceptions);
        }

        static string BattleLines(string show)
        {
            return string.Join("\n", show.Split('\n').Where(l => l.StartsWith("round:") || l.StartsWith("unit ") || l.StartsWith("building ")
                || l.StartsWith("bonus ") || l.StartsWith("tile ") || l.StartsWith("flag ")));
        }

        // The mission loaded as the squad screen's Play does, by a player past the tutorials.
        static Session Battle(Session s, int mission, params UnitClassType[] squad)
        {
            foreach (string key in new[] { "TutorialBattle", "TutorialSelectMission", "TutorialSelectUnits", "TutorialUpgradeUnits" })
                PlayerPrefs.SetInt(key, 1);
            UnityEngine.Random.InitState(4);
            if (Application.loadedLevelName == "StartScene")
                s.Execute("click Play");
            SceneManager.selfUnitsType = squad.Length > 0 ? squad : null;
            MissionsInfo.CurMissionIndex = mission;
            Engine.Load(MissionsInfo.CurMission.sceneName);
            s.Run(3f);
            return s;
        }

        // End turn, then wait through the AI's turn until the player may act again.
        static void EndTurn(Session s)
        {
            s.Execute("click EndTurn");
            for (int i = 0; i < 60; i++)
            {
                s.Run(1f);
                if (SceneManager.Instance.CurFactionTurn == Faction.Self && InputManager.Instance.EnableMovingInput)
                    return;
            }
            throw new Exception("the AI's turn did not end");
        }
    }
}
