/*
 * Checks the mission map screen, reached from the start scene with "click Play", through the
 * host's show text. The tests cover the mission info panel, the star counts, locked missions,
 * music carried over into later scenes, and map scrolling. Each test starts a fresh session, so
 * progress begins empty unless a test sets it.
 */
using System.Linq;
using Host;
using melritec.unity.cosmo;
using UnityEngine;
using Xunit;

namespace Cosmo.Tests
{
    public class SelectMissionTests
    {
        /// <summary>
        /// The path prefix of every text entry in the mission info panel; if it is absent from
        /// show, the panel is closed.
        /// </summary>
        const string Panel = "SelectMission/RightAnchor/MissionInfo/";

        /// <summary>
        /// A fresh session with its own progress, moved from the start scene onto the map.
        /// </summary>
        static Session OnMap()
        {
            Session session = Game.Start();
            session.Execute("click Play");
            return session;
        }

        // Back to the start and on to the map again, so that the map reads the progress anew.
        static string Reload(Session session)
        {
            session.Execute("click Back");
            session.Execute("click Play");
            return session.Execute("show");
        }

        /// <summary>
        /// Counts the lines of show output that begin with prefix; the star tests use it to count
        /// the StarOn and StarOff entries under one mission.
        /// </summary>
        static int Lines(string shown, string prefix)
        {
            return shown.Split('\n').Count(line => line.StartsWith(prefix));
        }

        [Fact]
        public void OpensMissionOneAndGoesOnToTheSquadScreen()
        {
            Session session = OnMap();
            Assert.Contains("scene: SelectMission", session.Execute("show"));

            session.Execute("click Mission1");
            string shown = session.Execute("show");
            // The expected name comes from LocalizationManager, so the test does not depend on any
            // one language's text.
            Assert.Contains(Panel + "Name: " + LocalizationManager.GetText("mission1Name"), shown);
            Assert.Contains(Panel + "Easy/Title: Easy", shown);
            Assert.Contains(Panel + "Normal/Title: Normal", shown);
            Assert.Contains(Panel + "Hard/Title: Hard", shown);
            Assert.Contains(Panel + "RewardValue: $ 150", shown);
            Assert.Empty(Engine.Exceptions);

            session.Execute("click Next");
            // Next leads from the map to the squad screen scene.
            Assert.Equal("ChooseUnitsScene", Application.loadedLevelName);
        }

        // The map makes the one music object; it plays on through the squad screen and stops in
        // the battle.
        [Fact]
        public void TheMusicFromTheMapPlaysOnThroughTheSquadScreenAndStopsInTheBattle()
        {
            Session session = Game.Start();
            // The start scene has no Music object yet.
            Assert.Empty(Object.FindObjectsOfType(typeof(Music)));
            Game.ToSquadScreen(session);
            Music music = Music.Instance;
            Assert.True(music.isPlay());

            Game.DoubleTap(session, Game.Model("Airplane"));
            session.Execute("click Play");
            session.Run(3f);
            Assert.Equal("mission1", Application.loadedLevelName);
            // Single checks that the battle scene still holds exactly the one Music object made on
            // the map, now stopped.
            Assert.Same(music, Object.FindObjectsOfType(typeof(Music)).Single());
            Assert.False(music.isPlay());
        }

        [Fact]
        public void ShowsTheStarCountAndLightsEachMissionsStars()
        {
            Session session = OnMap();
            // On fresh progress the second mission starts out locked.
            Assert.Contains("SelectMission/Map/Mission2/Locked/Label: locked", session.Execute("show"));
            GameSettings.Instance.SetMissionState("mission1", MissionState.TwoStar);
            GameSettings.Instance.SetMissionState("mission2", MissionState.ThreeStar);
            // LastWinMissionIndex 1 marks the second mission as the last one won, so the third
            // opens and the fourth stays locked.
            MissionsInfo.LastWinMissionIndex = 1;
            string shown = Reload(session);

            // The star total is 5, from two stars on mission1 and three on mission2.
            Assert.Contains("SelectMission/Top/AllStars: 5", shown);
            Assert.Equal(2, Lines(shown, "SelectMission/Map/Mission1/StarOn"));
            Assert.Equal(1, Lines(shown, "SelectMission/Map/Mission1/StarOff"));
            Assert.Equal(3, Lines(shown, "SelectMission/Map/Mission2/StarOn"));
            // Mission3 is unlocked but unplayed, so all three of its stars are off.
            Assert.Equal(3, Lines(shown, "SelectMission/Map/Mission3/StarOff"));
            Assert.Contains("SelectMission/Map/Mission4/Locked/Label: locked", shown);
        }

        [Fact]
        public void ALockedMissionShowsItsTooltipInsteadOfItsPanel()
        {
            Session session = OnMap();
            // Mission[1] is the second mission, locked on fresh progress; z is set to 0 for the
            // tap.
            Vector3 at = Camera.main.WorldToScreenPoint(SelectMission.Instance.Mission[1].transform.position);
            session.Tap(new Vector3(at.x, at.y, 0));

            string shown = session.Execute("show");
            // A locked mission opens no info panel; its tooltip text appears instead.
            Assert.DoesNotContain(Panel, shown);
            Assert.Contains(LocalizationManager.GetText("TTcmtext 1"), shown);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ATapOnTheMapClosesThePanelAndTheMapScrolls()
        {
            Session session = OnMap();
            session.Execute("click Mission1");
            session.Execute("tap 300 150");
            Assert.DoesNotContain(Panel, session.Execute("show"));

            float start = ScrollMap.Instance.transform.localPosition.x;
            // A 200 px drag to the left has to move the map more than 150 units left.
            session.Execute("drag 300 150 100 150");
            Assert.True(ScrollMap.Instance.transform.localPosition.x < start - 150);
            // A later tap off the map's own surface, on a mission, starts no glide.
            float dragged = ScrollMap.Instance.transform.localPosition.x;
            Vector3 at = Camera.main.WorldToScreenPoint(SelectMission.Instance.Mission[0].transform.position);
            session.Tap(new Vector3(at.x, at.y, 0));
            // Compared to 2 decimal places, since the map's x must not move after a tap on a
            // mission.
            Assert.Equal(dragged, ScrollMap.Instance.transform.localPosition.x, 2);
            session.Execute("key Alpha1");
            // After the Alpha1 key the map's x is back where it was before the drag.
            Assert.Equal(start, ScrollMap.Instance.transform.localPosition.x, 2);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
