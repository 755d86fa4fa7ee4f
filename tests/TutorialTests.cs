using Host;
using UnityEngine;
using melritec.unity.cosmo;
using melritec.unity.cosmo.tutorial;
using Xunit;

namespace Cosmo.Tests
{
    // The tutorials (Tutorial, TutorialManager): each shows on fresh progress, is passed by doing
    // what it shows and is not shown again.
    public class TutorialTests
    {
        static string Text(string key)
        {
            return "/Text: " + LocalizationManager.GetText(key).Replace("\n", " / ");
        }

        [Fact]
        public void TheMapPointsAtTheFirstMissionThenAtNextAndATapOnTheMissionPassesIt()
        {
            Session s = Game.Start();
            s.Execute("click Play");
            Assert.Contains("SelectMission/Map/TutorialWndTop(Clone)" + Text("TutorialSelectMission"), s.Execute("show"));
            Assert.Equal("Map", Session.Find("TutorialArrow(Clone)").transform.parent.name);
            Assert.False(Tutorial.Instance.isTutorialSelectMissionPassed);

            s.Execute("click Mission1");
            Assert.True(Tutorial.Instance.isTutorialSelectMissionPassed);
            string shown = s.Execute("show");
            Assert.Contains("MissionInfo/TutorialWndTop(Clone)" + Text("TutorialSelectMissionNext"), shown);
            Assert.DoesNotContain(Text("TutorialSelectMission") + "\n", shown);
            Assert.Equal("MissionInfo", Session.Find("TutorialArrow(Clone)").transform.parent.name);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void APassedTutorialIsNotShownAgain()
        {
            Session s = Game.Start();
            s.Execute("click Play");
            s.Execute("click Mission1");

            s = Game.Start(Game.PrefsFile);
            s.Execute("click Play");
            Assert.DoesNotContain("Tutorial", s.Execute("show"));
            Assert.Null(Session.Find("TutorialArrow(Clone)"));
        }

        [Fact]
        public void TheSquadScreenShowsTheDragThenUpgradeThenTheNewUnitEachPassedByDoingIt()
        {
            // Select units: the drag hint from the model to the slot; a unit in the slot passes it.
            Session s = Game.Squad(0);
            Assert.Contains(Text("TutorialSelectUnits"), s.Execute("show"));
            Assert.NotNull(Session.Find("TutorialDrag(Clone)"));
            s.Drag(Game.Model("Airplane"), Game.Slot(0));
            Assert.True(Tutorial.Instance.isTutorialSelectUnitsPassed);
            Assert.Contains(Text("TutorialSelectUnitsPlay"), s.Execute("show"));
            Assert.Null(Session.Find("TutorialDrag(Clone)"));

            // Mission 1 won and Next: the map points at Next of mission 2, with the panel closed at
            // the mission, and at Next again when the mission is tapped.
            s = Game.Start();
            Game.PlayMission1(s);
            for (int round = 0; round < 4; round++)
                Game.EndTurn(s, round < 3);
            s.Run(4f);
            s.Execute("click Next");
            s.Run(2f);
            Assert.Contains("MissionInfo/TutorialWndTop(Clone)" + Text("TutorialSelectMissionNext"), s.Execute("show"));
            s.Execute("tap 300 150");
            Assert.Contains("Map/TutorialWndTop(Clone)" + Text("TutorialSecondMission"), s.Execute("show"));
            s.Execute("click Mission2");
            Assert.Contains("MissionInfo/TutorialWndTop(Clone)" + Text("TutorialSelectMissionNext"), s.Execute("show"));

            // Upgrade, from the second mission on: an arrow to Upgrade; an upgrade passes it.
            s.Execute("click Next");
            Assert.Contains(Text("TutorialUpgradeUnits"), s.Execute("show"));
            s.Execute("click Upgrade");
            Assert.True(Tutorial.Instance.isTutorialUpgradeUnitsPassed);
            Assert.DoesNotContain("Tutorial", s.Execute("show"));

            // The new class of mission 3: selected and told about; the models wait for the tap.
            s = Game.Squad(2, Game.PrefsFile);
            string info = string.Format(LocalizationManager.GetText("TutorialNewUnit"),
                LocalizationManager.GetText("RangeTankUnit"), LocalizationManager.GetText("RangeTank"));
            Assert.Contains("/Text: " + info.Replace("\n", " / "), s.Execute("show"));
            Assert.Equal(UnitClassType.RangeTank, ChooseUnitsModelsManager.Instance.SelectedUnit.unitType);
            Assert.False(ChooseUnitsModelsManager.Instance.EnableSelectUnits);
            s.Execute("click Frame");
            Assert.True(Tutorial.Instance.IsTutorialShowUnitInfo(UnitClassType.RangeTank));
            Assert.True(ChooseUnitsModelsManager.Instance.EnableSelectUnits);
            Assert.DoesNotContain("Tutorial", s.Execute("show"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheFirstBattleShowsMoveThenEndTurnAndIsPassedWhenTheNextTurnStarts()
        {
            Session s = Game.Start();
            UnityEngine.Random.InitState(4);
            Game.ToSquadScreen(s);
            s.Drag(Game.Model("Airplane"), Game.Slot(0));
            s.Execute("click Play");
            s.Run(3f);
            string shown = s.Execute("show");
            // The battle's own start was skipped: the tutorial set it up.
            Assert.Contains("selected: Self Airplane", shown);
            Assert.Contains(Text("TutorialBattleMove"), shown);
            // The red arrow stands on top of the enemy nearest the squad.
            GameObject enemy = Game.Enemy("Scout1_AI").gameObject;
            Renderer arrow = Session.Find("Arrow3DRed(Clone)").GetComponent<Renderer>();
            Assert.Equal(melritec.unity.Utils.GetRendererRecursively(enemy.transform).bounds.max.y, arrow.bounds.min.y, 3);

            s.Execute("cell 2 6");
            s.Run(2f);
            Assert.Contains(Text("TutorialBattleEndTurn"), s.Execute("show"));
            Assert.False(Tutorial.Instance.isTutorialBattlePassed);

            s.Execute("click EndTurn");
            Assert.DoesNotContain("Tutorial", s.Execute("show"));
            for (int i = 0; i < 30 && SceneManager.Instance.RoundId < 2; i++)
                s.Run(1f);
            Assert.True(Tutorial.Instance.isTutorialBattlePassed);
            Assert.Contains("turn: Self", s.Execute("show"));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
