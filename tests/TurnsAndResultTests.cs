using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using melritec.unity;
using melritec.unity.cosmo;
using Xunit;

namespace Cosmo.Tests
{
    // The turn loop (SceneManager, EndTurnerController, AIManager), the missions' objectives
    // (host/Scenes/BattleObjectives.cs, Mission), the statistics and the result screen.
    public class TurnsAndResultTests
    {
        [Fact]
        public void EndTurnLetsTheAIMoveAndShootThenRoundTwoIsThePlayersTurn()
        {
            Session s = Game.Battle(0, UnitClassType.Airplane);
            Unit scout = Game.Self(0);
            Unit enemy = Game.Enemy("Scout1_AI");
            Unit transport = SceneManager.Instance.factions[1].Units.First(u => u.unitType == UnitClassType.Transport);
            transport.GetFire();
            // Weak enough to fall to the scout's return fire.
            enemy.RestoreSavedState(5, enemy.CurAmmo, 0, enemy.MoveDirection, 0);

            s.Execute("click EndTurn");
            string show = s.Execute("show");
            Assert.Contains("EndTurnBanner(Clone)/Content/Text: Enemy turn / Round 1", show);
            Assert.Contains("round: 1   turn: AI", show);
            for (int i = 0; i < 120 && SceneManager.Instance.CurFactionTurn != Faction.Self; i++)
                s.Run(0.5f);
            s.Run(1f);
            Assert.Contains("EndTurnBanner(Clone)/Content/Text: Your turn / Round 2", s.Execute("show"));
            Game.WaitForPlayer(s);

            show = s.Execute("show");
            Assert.Contains("round: 2   turn: Self", show);
            Assert.Contains("GUI/InfoBar/Round: 2", show);
            // The AI's scout came closer and shot; the scout fired back with one of its six shots
            // and destroyed it.
            Assert.NotEqual(new Point(2, 3), enemy.MapPosition);
            Assert.True(scout.CurHealth < 71);
            Assert.Contains("selected: Self Airplane Scout1(Clone) cell (2, 8) health " + scout.CurHealth + "/71 ammo 5", show);
            Assert.DoesNotContain("Scout1_AI", show);
            // Fire burns 4 or 5 at the end of its side's turn.
            Assert.InRange(transport.CurHealth, 75, 76);
            Assert.Empty(Engine.Exceptions);
        }

        // Mission 3 with an AI laser turret five cells from the player's weak artillery, which
        // could fire back: the turret's hit lands before the return fire would be ordered, so the
        // AI's turn ends. The AI's scout has no ammo, so the turret's is the shot.
        [Fact]
        public void ALethalShotOnAUnitThatCouldFireBackEndsTheAIsTurn()
        {
            Session s = Game.Battle(2, UnitClassType.Airplane, UnitClassType.Arta);
            Unit arta = Game.Self(1);
            arta.RestoreSavedState(5, arta.CurAmmo, 0, arta.MoveDirection, 0);
            Unit scout = Game.Enemy("Scout1_AI");
            scout.RestoreSavedState(scout.CurHealth, 0, 0, scout.MoveDirection, 0);
            Unit turret = SceneManager.Instance.factions[1].AddUnit(new Point(7, 4), Assets.EnemyUnits[(int)UnitClassType.LaserTuret][1]);
            s.Run(2f);
            Assert.True(arta.CanBackShoot(turret));

            Game.EndTurn(s);
            Assert.True(arta.IsDead);
            Assert.Equal(turret.health, turret.CurHealth);
            Assert.Contains("round: 2   turn: Self", s.Execute("show"));
            Assert.Empty(Engine.Exceptions);
        }

        // Mission 7: a scout at (0, 0) from the AI's first turn's end, one at (11, 3) every other
        // round, and from Normal on one at (0, 3) every round; spawnDelay apart.
        [Theory]
        [InlineData(MissionDifficulty.Easy, 2, 0)]
        [InlineData(MissionDifficulty.Normal, 3, 1)]
        public void ReinforcementsComeByTheirConditionsAndTheDifficulty(MissionDifficulty difficulty, int first, int second)
        {
            MissionsInfo.CurMissionDifficulty = difficulty;
            try
            {
                Session s = Game.Battle(6, UnitClassType.Airplane, UnitClassType.Airplane, UnitClassType.Airplane, UnitClassType.Airplane, UnitClassType.Airplane);
                List<Unit> ai = SceneManager.Instance.factions[1].Units;
                int count = ai.Count;
                List<float> arrivals = new List<float>();
                s.Execute("click EndTurn");
                for (int i = 0; i < 1800 && !Game.PlayersTurn(); i++)
                {
                    Engine.Step(Session.FrameStep);
                    if (ai.Count > count + arrivals.Count)
                        arrivals.Add(Time.time);
                }
                Assert.Equal(first, arrivals.Count);
                Assert.InRange(arrivals[1] - arrivals[0], SceneManager.Instance.spawnDelay, SceneManager.Instance.spawnDelay + 0.1f);
                count = ai.Count;
                Game.EndTurn(s);
                Assert.Equal(count + second, ai.Count);
                Assert.Empty(Engine.Exceptions);
            }
            finally
            {
                MissionsInfo.CurMissionDifficulty = MissionDifficulty.Easy;
            }
        }

        [Fact]
        public void WinningMissionOneShowsTheResultStoresItAndNextOpensMissionTwoOnTheMap()
        {
            Session s = Game.Start();
            Game.PlayMission1(s);
            for (int round = 0; round < 4; round++)
                Game.EndTurn(s, round < 3);
            s.Run(4f);

            string show = s.Execute("show");
            Assert.Equal(MissionStatus.Win, Mission.Instance.Status);
            Assert.Contains("ResultScreen(Clone)/TitleLabel: Mission complete", show);
            Assert.Contains("ResultScreen(Clone)/Objective0: Survive 4 rounds", show);
            Assert.Equal("Confirm", Session.Find("ResultScreen(Clone)/ObjectiveStatus0").GetComponent<UISprite>().spriteName);
            Assert.Contains("ResultScreen(Clone)/InfoValue0: 4", show);
            Assert.NotNull(Session.Find("ResultScreen(Clone)/Star1"));
            Assert.Null(Session.Find("ResultScreen(Clone)/Star2"));
            // Easy's 150 and the first win's 200.
            Assert.Contains("ResultScreen(Clone)/InfoValue7: 1350", show);
            Assert.Equal(1350, GameSettings.Instance.Money);
            Assert.Equal(MissionState.OneStar, GameSettings.Instance.GetMissionState("mission1"));
            Assert.Equal(0, MissionsInfo.LastWinMissionIndex);
            Assert.Equal(new KeyValuePair<string, long>("leaderboard_mission1", 350),
                SA_Singleton<GooglePlayManager>.instance.submittedScores.Last());

            s.Execute("click Next");
            s.Run(2f);
            show = s.Execute("show");
            Assert.Equal("SelectMission", Application.loadedLevelName);
            Assert.Contains("SelectMission/Map/Mission1/StarOn(Clone)", show);
            Assert.DoesNotContain("Mission2/Locked", show);
            Assert.Contains("MissionInfo/Name: Heavy metal", show);
            Assert.Empty(Engine.Exceptions);
        }

        // Missions 1-4 won with a star each: the win of mission 5 brings the fifth, and mission 6
        // needs six, so Next stays off.
        [Fact]
        public void NextIsOffWhileTheNextMissionNeedsMoreStarsThanTheWinBrings()
        {
            Session s = Game.Start();
            Game.PassTutorials();
            for (int i = 1; i <= 4; i++)
                GameSettings.Instance.SetMissionState("mission" + i, MissionState.OneStar);
            Game.Battle(s, 4, UnitClassType.Airplane, UnitClassType.Airplane, UnitClassType.Airplane, UnitClassType.Airplane);
            Game.Kill(Mission.Instance.missionObjectives[0].buildings[0]);
            s.Run(3f);
            Mission.Instance.CheckMissionStatus(null);
            s.Run(4f);

            Assert.Equal(MissionStatus.Win, Mission.Instance.Status);
            Assert.Equal(5, GameSettings.Instance.Stars);
            Assert.Equal("Next takes no taps\n", s.Execute("click Next"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ALostMissionCannotGoNextAndReplayStartsItAgain()
        {
            Session s = Game.Battle(1, UnitClassType.Airplane);
            Game.Kill(Game.Self(0));
            s.Run(3f);
            Mission.Instance.CheckMissionStatus(null);
            s.Run(4f);

            string show = s.Execute("show");
            Assert.Equal(MissionStatus.Lose, Mission.Instance.Status);
            Assert.Contains("ResultScreen(Clone)/TitleLabel: Mission failed", show);
            Assert.Contains("ResultScreen(Clone)/EndReason: Your captain is dead", show);
            Assert.Equal("Not Confirm", Session.Find("ResultScreen(Clone)/ObjectiveStatus0").GetComponent<UISprite>().spriteName);
            Assert.Equal("Next takes no taps\n", s.Execute("click Next"));
            Assert.Equal(1000, GameSettings.Instance.Money);
            Assert.Equal(MissionState.NotPlayd, GameSettings.Instance.GetMissionState("mission2"));

            s.Execute("click Replay");
            Game.WaitForSquad(s);
            show = s.Execute("show");
            Assert.Equal("mission2", Application.loadedLevelName);
            Assert.Equal(MissionStatus.InProgress, Mission.Instance.Status);
            Assert.Contains("round: 1   turn: Self", show);
            Assert.Contains("unit Self Airplane Scout1(Clone) cell (2, 8) health 71/71", show);
            Assert.DoesNotContain("ResultScreen", show);
            Game.EndTurn(s);
            Assert.Equal(2, SceneManager.Instance.RoundId);
            Assert.Empty(Engine.Exceptions);
        }

        // The start scene holds the gate, so the first map visit already keeps mission 4 locked
        // with missions 1-3 won.
        [Fact]
        public void InATestBuildNextShowsTheInterstitialFirstAndCloseGoesToTheMap()
        {
            Session s = Game.Start();
            Game.PassTutorials();
            Versions.Instance.TestVesrion = true;
            Versions.Instance.MissionsOpen = 3;
            for (int i = 1; i <= 3; i++)
                PlayerPrefs.SetInt("MissionState_mission" + i, (int)MissionState.OneStar);
            s.Execute("click Play");
            Assert.Contains("SelectMission/Map/Mission4/Locked/Label: locked", s.Execute("show"));
            Game.Battle(s, 1, UnitClassType.Airplane);
            ChartboostSDK.Chartboost.calls.Clear();
            WinByKillingTheCommander(s);

            s.Execute("click Next");
            Assert.Equal(new[] { "showInterstitial(Default)" }, ChartboostSDK.Chartboost.calls);
            Assert.Equal("mission2", Application.loadedLevelName);
            s.Execute("click Close");
            s.Run(2f);
            Assert.Equal("SelectMission", Application.loadedLevelName);
            Assert.Empty(Engine.Exceptions);
        }

        // The objective under test is the mission's last; met or failed as a player would make
        // it (a unit or building destroyed, a unit walking to a cell), then checked as a unit's
        // shot or move checks it.
        [Theory]
        [InlineData(1, true)]   // KillUnit: the commander falls
        [InlineData(2, true)]   // SaveAtLeastOneBuilding, with KillAll: one outpost stands
        [InlineData(2, false)]  //   both fall
        [InlineData(3, true)]   // CaptureFlag: its carrier reaches the point
        [InlineData(4, true)]   // DestroyBuilding
        [InlineData(5, true)]   // SaveAllUnits, with KillAll
        [InlineData(5, false)]  //   a unit is lost
        [InlineData(8, true)]   // DontLetReachPoint: the raiders fall
        [InlineData(8, false)]  //   one reaches the gate
        [InlineData(9, true)]   // Caravan: the transports fall
        [InlineData(9, false)]  //   one reaches its point
        [InlineData(10, true)]  // SaveAllBuildings, with Survive: the rounds pass
        [InlineData(10, false)] //   an outpost falls
        [InlineData(11, true)]  // ReachPoint
        [InlineData(11, false)] //   no unit is left to reach it
        [InlineData(12, true)]  // SaveAtLeastOneUnit, with KillAll: the captain is left
        [InlineData(12, false)] //   all are lost
        public void EachObjectiveIsMetOrFailedAsTheMissionGoes(int mission, bool met)
        {
            Session s = Game.Battle(mission, UnitClassType.Airplane, UnitClassType.Airplane, UnitClassType.Airplane, UnitClassType.Airplane, UnitClassType.Airplane);
            MissionObjective objective = Mission.Instance.missionObjectives.Last();
            List<Unit> squad = SceneManager.Instance.factions[0].Units.Where(u => !u.LockUnit).ToList();
            List<Unit> ai = SceneManager.Instance.factions[1].Units;
            List<BaseBuilding> buildings = objective.buildings;
            switch (objective.missionObjectiveType)
            {
                case MissionObjectiveTypes.KillUnit:
                case MissionObjectiveTypes.DontLetReachPoint when met:
                    Game.Kill(objective.units.ToArray());
                    break;
                case MissionObjectiveTypes.DontLetReachPoint:
                    Walk(s, objective.units[0], BattleObjectives.GateCell);
                    break;
                case MissionObjectiveTypes.DestroyBuilding:
                    Game.Kill(buildings[0]);
                    break;
                case MissionObjectiveTypes.SaveAtLeastOneBuilding:
                    Game.Kill(met ? buildings.Take(1).ToArray() : buildings.ToArray());
                    if (met)
                        Game.Kill(ai.ToArray());
                    break;
                case MissionObjectiveTypes.SaveAllUnits:
                    Game.Kill(met ? ai.ToArray() : new BaseObject[] { squad[1] });
                    break;
                case MissionObjectiveTypes.SaveAtLeastOneUnit:
                    Game.Kill(met ? squad.Skip(1).Concat(ai).ToArray() : squad.ToArray());
                    break;
                case MissionObjectiveTypes.SaveAllBuildings when met:
                    Mission.Instance.roundsLimit = 1;
                    Game.EndTurn(s, false);
                    break;
                case MissionObjectiveTypes.SaveAllBuildings:
                    Game.Kill(buildings[1]);
                    break;
                case MissionObjectiveTypes.Caravan when met:
                    Game.Kill(ai.Where(u => u.unitType == UnitClassType.Transport).ToArray());
                    break;
                case MissionObjectiveTypes.Caravan:
                    Walk(s, ai.First(u => u.unitType == UnitClassType.Transport), BattleObjectives.CaravanCell);
                    break;
                case MissionObjectiveTypes.ReachPoint when met:
                    Walk(s, squad[0], BattleObjectives.ReachCell);
                    break;
                case MissionObjectiveTypes.ReachPoint:
                    Game.Kill(squad.ToArray());
                    break;
                case MissionObjectiveTypes.CaptureFlag:
                case MissionObjectiveTypes.CaptureCube:
                    Walk(s, squad[0], BattleFeatures.FlagCell);
                    Walk(s, squad[0], BattleObjectives.CapturePointCell);
                    break;
            }
            s.Run(3f);
            Mission.Instance.CheckMissionStatus(null);

            Assert.Equal(met ? MissionObjectiveStatus.Succeeded : MissionObjectiveStatus.Failed, objective.status);
            Assert.Equal(met ? MissionStatus.Win : MissionStatus.Lose, Mission.Instance.Status);
            Assert.Equal(objective.missionObjectiveType == MissionObjectiveTypes.Caravan && !met, Mission.Instance.LostCaravanOn);
            Assert.Empty(Engine.Exceptions);
        }

        // Goals of one kind from two objectives: the AI's turn leaves each objective's list as it
        // was, and raiders head for their own gate in a caravan mission.
        [Fact]
        public void TheAIsTurnKeepsEachObjectivesUnitsAndPoints()
        {
            UnitClassType[] squad = { UnitClassType.Airplane, UnitClassType.Airplane, UnitClassType.Airplane, UnitClassType.Airplane, UnitClassType.Airplane };
            Session s = Game.Battle(12, squad);
            MissionObjective captain = new MissionObjective();
            captain.missionObjectiveType = MissionObjectiveTypes.SaveAllUnits;
            captain.units = new List<Unit> { Game.Self(0) };
            Mission.Instance.missionObjectives.Insert(0, captain);
            Game.EndTurn(s, false);
            Assert.Equal(new[] { Game.Self(0) }, captain.units);

            s = Game.Battle(s, 9, squad);
            Unit heavy = SceneManager.Instance.factions[1].Units.First(u => u.unitType == UnitClassType.MeleeTank);
            MissionObjective raid = new MissionObjective();
            raid.missionObjectiveType = MissionObjectiveTypes.DontLetReachPoint;
            raid.units = new List<Unit> { heavy };
            raid.points = new[] { new GameObject("Gate") };
            raid.points[0].transform.position = MapManager.Instance.GetPositionByCellIndex(BattleObjectives.GateCell);
            Mission.Instance.missionObjectives.Insert(0, raid);
            int distance = MapManager.Instance.CellsDistance(heavy.MapPosition, BattleObjectives.GateCell);
            Game.EndTurn(s);
            Assert.Equal(distance - heavy.moveRadius, MapManager.Instance.CellsDistance(heavy.MapPosition, BattleObjectives.GateCell));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void WhenTheRoundsRunOutTheMissionIsLost()
        {
            Session s = Game.Battle(12, UnitClassType.Airplane, UnitClassType.Airplane, UnitClassType.Airplane, UnitClassType.Airplane, UnitClassType.Airplane);
            Mission.Instance.roundsLimit = 1;
            Game.EndTurn(s, false);
            Assert.Equal(MissionStatus.Lose, Mission.Instance.Status);
            Assert.Equal(MissionObjectiveStatus.InProgress, Mission.Instance.missionObjectives[0].status);
            Assert.False(Game.Self(0).IsDead);
            Assert.Empty(Engine.Exceptions);
        }

        // Mission 2 on Normal: 300, the first win's 250, with a 25 % achievement bonus; a second
        // win has no first win's bonus and keeps the stars.
        [Fact]
        public void TheRewardIsTheDifficultysWithTheFirstWinsBonusRaisedByTheAchievementBonus()
        {
            MissionsInfo.CurMissionDifficulty = MissionDifficulty.Normal;
            try
            {
                Session s = Game.Battle(1, UnitClassType.Airplane);
                PlayerPrefs.SetFloat("achivementBonus", 25);
                int money = WinByKillingTheCommander(s);
                Assert.Equal(money + 687, GameSettings.Instance.Money);
                Assert.Equal(MissionState.TwoStar, GameSettings.Instance.GetMissionState("mission2"));

                MissionsInfo.CurMissionDifficulty = MissionDifficulty.Easy;
                s.Execute("click Replay");
                Game.WaitForSquad(s);
                money = WinByKillingTheCommander(s);
                Assert.Equal(money + 250, GameSettings.Instance.Money);
                Assert.Equal(MissionState.TwoStar, GameSettings.Instance.GetMissionState("mission2"));
                Assert.Empty(Engine.Exceptions);
            }
            finally
            {
                MissionsInfo.CurMissionDifficulty = MissionDifficulty.Easy;
            }
        }

        // Mission 4: two scouts in the gun turret's reach, the second hurt and selected at End
        // turn. On Normal the turret shoots the weakest in range, and kills it; on Easy the first
        // it finds. The next turn starts with a unit that can act.
        [Theory]
        [InlineData(MissionDifficulty.Normal, 2)]
        [InlineData(MissionDifficulty.Easy, 1)]
        public void TheAIShootsTheWeakestUnitInRange(MissionDifficulty difficulty, int shot)
        {
            MissionsInfo.CurMissionDifficulty = difficulty;
            try
            {
                Session s = Game.Battle(3, UnitClassType.Airplane, UnitClassType.Airplane, UnitClassType.Airplane);
                List<Unit> squad = SceneManager.Instance.factions[0].Units;
                s.Execute("cell 5 8");
                s.Execute("cell 8 5");
                s.Run(3f);
                s.Execute("cell 8 8");
                s.Execute("cell 9 4");
                s.Run(3f);
                squad[2].RestoreSavedState(20, squad[2].CurAmmo, 0, squad[2].MoveDirection, 0);
                Game.EndTurn(s);
                Assert.True(squad[shot].CurHealth < (shot == 2 ? 20 : 60));
                Assert.Equal(shot == 2 ? 60 : 20, squad[3 - shot].CurHealth);
                Assert.False(((Unit)InputManager.Instance.GetSelectedUnit()).IsDead);
                Assert.Empty(Engine.Exceptions);
            }
            finally
            {
                MissionsInfo.CurMissionDifficulty = MissionDifficulty.Easy;
            }
        }

        // Mission 1 on Hard with a support of the AI's: its scout, hurt and out of ammo, goes to
        // the support, which heals it, and the transport, always dry, too; the turns still end.
        [Fact]
        public void AnAIUnitOutOfAmmoGoesToItsSupportToBeHealed()
        {
            MissionsInfo.CurMissionDifficulty = MissionDifficulty.Hard;
            try
            {
                Session s = Game.Battle(0, UnitClassType.Airplane);
                Unit support = SceneManager.Instance.factions[1].AddUnit(new Point(5, 0), Assets.EnemyUnits[(int)UnitClassType.Support][0]);
                Unit scout = Game.Enemy("Scout1_AI");
                scout.RestoreSavedState(20, 0, 0, scout.MoveDirection, 0);
                s.Run(0.5f);
                Game.EndTurn(s);
                Game.EndTurn(s);
                Unit transport = SceneManager.Instance.factions[1].Units.First(u => u.unitType == UnitClassType.Transport);
                Assert.Equal(1, MapManager.Instance.CellsDistance(scout.MapPosition, support.MapPosition));
                Assert.Equal(1, MapManager.Instance.CellsDistance(transport.MapPosition, support.MapPosition));
                Assert.Equal(40, scout.CurHealth);
                Assert.Empty(Engine.Exceptions);
            }
            finally
            {
                MissionsInfo.CurMissionDifficulty = MissionDifficulty.Easy;
            }
        }

        // Mission 3: the AI's scout, out of ammo next to the player's outpost that it is to
        // destroy, leaves it for its support.
        [Fact]
        public void AnAIUnitOutOfAmmoNextToItsTargetBuildingGoesToItsSupport()
        {
            Session s = Game.Battle(2, UnitClassType.Airplane, UnitClassType.Airplane);
            Unit support = SceneManager.Instance.factions[1].AddUnit(new Point(5, 0), Assets.EnemyUnits[(int)UnitClassType.Support][0]);
            Unit scout = Game.Enemy("Scout1_AI");
            scout.RestoreSavedState(scout.CurHealth, 0, 0, scout.MoveDirection, 0);
            scout.transform.position = MapManager.Instance.GetPositionByCellIndex(new Point(0, 8), true);
            MapManager.Instance.MoveObject(scout);
            s.Run(0.5f);
            Game.EndTurn(s);
            Assert.Equal(1, MapManager.Instance.CellsDistance(scout.MapPosition, support.MapPosition));
            Assert.Empty(Engine.Exceptions);
        }

        // Mission 2 won by destroying the enemy commander; the money before the result screen.
        static int WinByKillingTheCommander(Session s)
        {
            Game.Kill(Mission.Instance.missionObjectives[0].units[0]);
            s.Run(3f);
            int money = GameSettings.Instance.Money;
            Mission.Instance.CheckMissionStatus(null);
            // The result screen comes after the pop-up of an achievement the kill brings.
            for (int i = 0; i < 30 && ResultScreen.Instance == null; i++)
                s.Run(1f);
            s.Run(4f);
            Assert.Equal(MissionStatus.Win, Mission.Instance.Status);
            return money;
        }

        // The unit's own move along the whole path, as the AI moves its units.
        static void Walk(Session s, Unit unit, Point cell)
        {
            unit.Move(MapManager.Instance.GetPathPosition(unit.MapPosition, cell, unit.MoveType));
            s.Run(8f);
        }
    }
}
