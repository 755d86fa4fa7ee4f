/*
 * Starts a game with one fighter kill saved in PlayerPrefs and opens the achievements screen by a
 * click. It then matches every entry of Achivement.Instance.allAchivements and the total bonus in
 * the show dump, clicks Back to the start scene and expects Engine.Exceptions to be empty.
 */
using Host;
using melritec.unity.cosmo;
using melritec.unity.cosmo.achivements;
using UnityEngine;
using Xunit;

namespace Cosmo.Tests
{
    public class AchievementsScreenTests
    {
        [Fact]
        public void ListsEveryAchievementWithItsProgressAndBackReturnsToTheStart()
        {
            // One fighter kill kept: the bar shows it as its part of the target.
            Session session = Game.Start();
            PlayerPrefs.SetInt("m_killedUnitsWithFighter", 1);
            session.Execute("click Achievements");
            string shown = session.Execute("show");
            Assert.Contains("scene: Achivements", shown);
            Assert.Equal(20, Achivement.Instance.allAchivements.Count);
            foreach (AchivementType a in Achivement.Instance.allAchivements)
            {
                // Only the fourth entry counts the saved kill: if its reachValue were 20, 100/20
                // gives 5%; every other entry expects 0%.
                int percent = a == Achivement.Instance.allAchivements[3] ? Mathf.RoundToInt(100f / a.reachValue) : 0;
                Assert.Contains("achievement " + LocalizationManager.GetText(a.achivementName) + ": progress " + percent + "%, locked", shown);
            }
            Assert.Contains("Achivements/TotalBonus: Bonus [10d919]0% ", shown);
            session.Execute("click Back");
            Assert.Contains("scene: StartScene", session.Execute("show"));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
