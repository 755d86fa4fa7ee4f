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
            Session session = Game.Start();
            session.Execute("click Achievements");
            string shown = session.Execute("show");
            Assert.Contains("scene: Achivements", shown);
            Assert.Equal(20, Achivement.Instance.allAchivements.Count);
            foreach (AchivementType a in Achivement.Instance.allAchivements)
                Assert.Contains("achievement " + LocalizationManager.GetText(a.achivementName) + ": progress 0%, locked", shown);
            Assert.Contains("Achivements/TotalBonus: Bonus [10d919]0% ", shown);
            session.Execute("click Back");
            Assert.Contains("scene: StartScene", session.Execute("show"));
            Assert.Empty(Engine.Exceptions);
        }

        // Achivement's setter keeps the count in PlayerPrefs; the screen shows it as the bar's part
        // of the achievement's target.
        [Fact]
        public void ACounterKeptByAchivementShowsAsProgress()
        {
            Session session = Game.Start();
            session.Execute("click Achievements");
            Achivement.Instance.killedUnitsFighter = 1;
            Assert.Equal(1, PlayerPrefs.GetInt("m_killedUnitsWithFighter"));
            session.Execute("click Back");
            session.Execute("click Achievements");
            AchivementType fighter = Achivement.Instance.allAchivements[3];
            int percent = Mathf.RoundToInt(Mathf.Clamp01(1f / fighter.reachValue) * 100);
            Assert.Contains("achievement " + LocalizationManager.GetText(fighter.achivementName) + ": progress " + percent + "%, locked", session.Execute("show"));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
