/*
 * Each test opens the squad screen, through Game.ToSquadScreen from the start or Game.Squad with a
 * mission index, and works it with double taps and drags on the positions that Game.Model and
 * Game.Slot give. Results are read from ChooseUnitsManager's slot list and from its per-class
 * stock, indexed by the UnitClassType value, as well as from the show dump. A button that is off
 * is detected by the reply of click, which names no active object.
 */
using System.Linq;
using Host;
using UnityEngine;
using melritec.unity.cosmo;
using melritec.unity.cosmo.chooseUnitsScene;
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
            Game.ToSquadScreen(s);
            Assert.Equal("ChooseUnitsScene", Application.loadedLevelName);
            Assert.Contains("ChooseUnitsScene/PlayOff/Label: Play", s.Execute("show"));
            // Until a slot is filled, only the PlayOff object shows, and the click's reply says
            // there is no active Play object.
            Assert.Contains("no active object named Play", s.Execute("click Play"));

            // A double tap on a model puts it into the next empty slot, which brings up the active
            // Play button.
            Game.DoubleTap(s, Game.Model("Airplane"));
            Assert.Contains("ChooseUnitsScene/Play/Label: Play", s.Execute("show"));

            // The battle scene is not this test's: a blank stand-in takes the load.
            Engine.RegisterScene("mission1", () => { });
            s.Execute("click Play");
            Assert.Equal("mission1", Application.loadedLevelName);
            // The squad's classes reach the battle through the static SceneManager.selfUnitsType.
            Assert.Equal(new[] { UnitClassType.Airplane }, SceneManager.selfUnitsType);
        }

        [Fact]
        public void UpgradeTakesItsCostFromTheMoneyAndRaisesTheLevelOnlyWhenAffordable()
        {
            Session s = Game.Squad(0);
            Game.DoubleTap(s, Game.Model("Airplane"));
            // Health 60 of the most 150 fills 3 of the 8 boxes; the next level's 70 one more.
            UnitInfoLine health = Session.Find("Stats/UnitInfoLine(Clone)").GetComponent<UnitInfoLine>();
            Assert.Equal("Health", health.paramName.text);
            // With 8 boxes standing for 150, 60 gives 3.2 and 70 about 3.7: 3 blue boxes, and one
            // green box for the step to 4.
            Assert.Equal(3, health.paramBox.Count(box => box.spriteName == "PowerBar - Blue"));
            Assert.Equal(1, health.paramBox.Count(box => box.spriteName == "PowerBar - Green"));
            int cost = PrefabsLibrary.Instance.GetUnitPrefab(UnitClassType.Airplane).GetComponent<Unit>().nextUpgradeCost;
            int money = GameSettings.Instance.Money;
            // The starting money must cover one upgrade for the rest of the checks to hold.
            Assert.True(cost > 0 && cost <= money);
            s.Execute("click Upgrade");
            Assert.Equal(money - cost, GameSettings.Instance.Money);
            Assert.Equal(1, GameSettings.Instance.GetUnitLevel(UnitClassType.Airplane));
            // Level 1, reached by the first upgrade, shows as II on the captain's cell.
            Assert.Contains("Squad/CaptainCell(Clone)/Level: II\n", s.Execute("show"));

            // Too little money: the button is off and nothing changes.
            GameSettings.Instance.RemoveMoney(GameSettings.Instance.Money);
            // A new session on the same prefs file builds the screen again with the saved 0 money
            // and level 1.
            s = Game.Squad(0, Game.PrefsFile);
            Assert.Contains("no active object named Upgrade", s.Execute("click Upgrade"));
            Assert.Equal(0, GameSettings.Instance.Money);
            Assert.Equal(1, GameSettings.Instance.GetUnitLevel(UnitClassType.Airplane));
        }

        [Fact]
        public void AddingLowersTheStockOfItsClassAndRemovingGivesItBack()
        {
            // Mission 3: two slots; 2 scouts, 1 heavy tank, 1 range tank.
            Session s = Game.Squad(2);
            ChooseUnitsManager cu = ChooseUnitsManager.Instance;
            Game.DoubleTap(s, Game.Model("Airplane"));
            // Mission 3's two scouts become one left in stock.
            Assert.Equal(1, cu.EachUnitTypeAvailableCount[(int)UnitClassType.Airplane]);
            Assert.Contains("ChooseUnitsScene/Stock/Airplane: 1", s.Execute("show"));

            // A double tap on a filled slot empties it and returns its unit to the stock.
            Game.DoubleTap(s, Game.Slot(0));
            Assert.Null(cu.EmptyUnitCellsList[0].Unit);
            Assert.Equal(2, cu.EachUnitTypeAvailableCount[(int)UnitClassType.Airplane]);

            // The only heavy tank goes in; a second one can't.
            Game.DoubleTap(s, Game.Model("MeleeTank"));
            Assert.Equal(0, cu.EachUnitTypeAvailableCount[(int)UnitClassType.MeleeTank]);
            // AddUnitToBar is called directly with the tank still selected; with its stock at 0,
            // the second slot stays empty and the count stays 0.
            cu.AddUnitToBar(ChooseUnitsModelsManager.Instance.SelectedUnit);
            Assert.Null(cu.EmptyUnitCellsList[1].Unit);
            Assert.Equal(0, cu.EachUnitTypeAvailableCount[(int)UnitClassType.MeleeTank]);
        }

        [Fact]
        public void DraggingAModelOntoASlotAddsItSwapsSlotsAndDraggingOffRemoves()
        {
            Session s = Game.Squad(2);
            ChooseUnitsManager cu = ChooseUnitsManager.Instance;
            s.Drag(Game.Model("Airplane"), Game.Slot(0));
            s.Drag(Game.Model("MeleeTank"), Game.Slot(1));
            Assert.Equal(UnitClassType.Airplane, cu.EmptyUnitCellsList[0].Unit.unitType);
            Assert.Equal(UnitClassType.MeleeTank, cu.EmptyUnitCellsList[1].Unit.unitType);

            // Dragging one filled slot onto another swaps their units.
            s.Drag(Game.Slot(1), Game.Slot(0));
            Assert.Equal(UnitClassType.MeleeTank, cu.EmptyUnitCellsList[0].Unit.unitType);
            Assert.Equal(UnitClassType.Airplane, cu.EmptyUnitCellsList[1].Unit.unitType);

            // A drop 120 lower on y lands off every slot, which removes the unit and gives the
            // scout back to the stock.
            s.Drag(Game.Slot(1), Game.Slot(1) + new Vector3(0, -120, 0));
            Assert.Null(cu.EmptyUnitCellsList[1].Unit);
            Assert.Equal(2, cu.EachUnitTypeAvailableCount[(int)UnitClassType.Airplane]);

            // A model dropped on a filled slot takes its place, and its drag ends as it began.
            int starts = 0, ends = 0;
            // The handlers count the drag events; each must fire exactly once for the drop onto
            // the filled slot.
            ChooseUnitsModelsManager.Instance.OnStartUnitDrag += sender => starts++;
            ChooseUnitsModelsManager.Instance.OnEndUnitDrag += sender => ends++;
            s.Drag(Game.Model("RangeTank"), Game.Slot(0));
            Assert.Equal(UnitClassType.RangeTank, cu.EmptyUnitCellsList[0].Unit.unitType);
            Assert.Equal(1, starts);
            Assert.Equal(1, ends);
        }
    }
}
