using Host;
using UnityEngine;
using melritec.unity.cosmo;
using Xunit;

namespace Cosmo.Tests
{
    // The squad screen (ChooseUnitsManager, ChooseUnitsModelsManager, UnitPlace).
    public class ChooseUnitsTests
    {
        [Fact]
        public void FillingTheSlotOfMission1TurnsPlayOnAndPlayLoadsTheMissionWithTheSquad()
        {
            Session s = Game.Start();
            s.Execute("click Play");
            s.Execute("click Mission1");
            s.Execute("click Next");
            Assert.Equal("ChooseUnitsScene", Application.loadedLevelName);
            Assert.Contains("ChooseUnitsScene/PlayOff/Label: Play", s.Execute("show"));
            Assert.Contains("no active object named Play", s.Execute("click Play"));

            QuickTaps(s, Model("Airplane"));
            Assert.Contains("ChooseUnitsScene/Play/Label: Play", s.Execute("show"));

            // The battle scene is not this test's: a blank stand-in takes the load.
            Engine.RegisterScene("mission1", () => { });
            s.Execute("click Play");
            Assert.Equal("mission1", Application.loadedLevelName);
            Assert.Equal(new[] { UnitClassType.Airplane }, SceneManager.selfUnitsType);
        }

        [Fact]
        public void UpgradeTakesItsCostFromTheMoneyAndRaisesTheLevelOnlyWhenAffordable()
        {
            Session s = Squad(0);
            int cost = PrefabsLibrary.Instance.GetUnitPrefab(UnitClassType.Airplane).GetComponent<Unit>().nextUpgradeCost;
            int money = GameSettings.Instance.Money;
            Assert.True(cost > 0 && cost <= money);
            s.Execute("click Upgrade");
            Assert.Equal(money - cost, GameSettings.Instance.Money);
            Assert.Equal(1, GameSettings.Instance.GetUnitLevel(UnitClassType.Airplane));

            // Too little money: the button is off and nothing changes.
            GameSettings.Instance.RemoveMoney(GameSettings.Instance.Money);
            s = Squad(0, Game.PrefsFile);
            Assert.Contains("no active object named Upgrade", s.Execute("click Upgrade"));
            Assert.Equal(0, GameSettings.Instance.Money);
            Assert.Equal(1, GameSettings.Instance.GetUnitLevel(UnitClassType.Airplane));
        }

        [Fact]
        public void AddingLowersTheStockOfItsClassAndRemovingGivesItBack()
        {
            // Mission 3: two slots; 2 scouts, 1 heavy tank, 1 range tank.
            Session s = Squad(2);
            ChooseUnitsManager cu = ChooseUnitsManager.Instance;
            QuickTaps(s, Model("Airplane"));
            Assert.Equal(1, cu.EachUnitTypeAvailableCount[(int)UnitClassType.Airplane]);
            Assert.Contains("ChooseUnitsScene/Stock/Airplane: 1", s.Execute("show"));

            QuickTaps(s, Slot(0));
            Assert.Null(cu.EmptyUnitCellsList[0].Unit);
            Assert.Equal(2, cu.EachUnitTypeAvailableCount[(int)UnitClassType.Airplane]);

            // The only heavy tank goes in; a second one can't.
            QuickTaps(s, Model("MeleeTank"));
            Assert.Equal(0, cu.EachUnitTypeAvailableCount[(int)UnitClassType.MeleeTank]);
            cu.AddUnitToBar(ChooseUnitsModelsManager.Instance.SelectedUnit);
            Assert.Null(cu.EmptyUnitCellsList[1].Unit);
            Assert.Equal(0, cu.EachUnitTypeAvailableCount[(int)UnitClassType.MeleeTank]);
        }

        [Fact]
        public void DraggingAModelOntoASlotAddsItSwapsSlotsAndDraggingOffRemoves()
        {
            Session s = Squad(2);
            ChooseUnitsManager cu = ChooseUnitsManager.Instance;
            s.Drag(Model("Airplane"), Slot(0));
            s.Drag(Model("MeleeTank"), Slot(1));
            Assert.Equal(UnitClassType.Airplane, cu.EmptyUnitCellsList[0].Unit.unitType);
            Assert.Equal(UnitClassType.MeleeTank, cu.EmptyUnitCellsList[1].Unit.unitType);

            s.Drag(Slot(1), Slot(0));
            Assert.Equal(UnitClassType.MeleeTank, cu.EmptyUnitCellsList[0].Unit.unitType);
            Assert.Equal(UnitClassType.Airplane, cu.EmptyUnitCellsList[1].Unit.unitType);

            s.Drag(Slot(1), Slot(1) + new Vector3(0, -120, 0));
            Assert.Null(cu.EmptyUnitCellsList[1].Unit);
            Assert.Equal(2, cu.EachUnitTypeAvailableCount[(int)UnitClassType.Airplane]);
        }

        // The squad screen of mission index i, loaded straight after the start.
        static Session Squad(int mission, string prefs = null)
        {
            Session s = Game.Start(prefs);
            MissionsInfo.CurMissionIndex = mission;
            Engine.Load("ChooseUnitsScene");
            s.Run(Session.SettleTime);
            return s;
        }

        static Vector3 Model(string name)
        {
            return Camera.main.WorldToScreenPoint(Session.Find("Models/" + name).transform.position);
        }

        static Vector3 Slot(int i)
        {
            return Camera.main.WorldToScreenPoint(ChooseUnitsManager.Instance.EmptyUnitCellsList[i].transform.position);
        }

        // A double tap: two of the host's taps, inside the game's 0.2 s window.
        static void QuickTaps(Session s, Vector3 pos)
        {
            s.Tap(pos);
            s.Tap(pos);
            s.Run(Session.SettleTime);
        }
    }
}
