/*
 * Checks that a newly started game opens on the start scene and that the scene dump lists its Play
 * and Achievements button labels.
 */
using Xunit;

namespace Cosmo.Tests
{
    public class StartSceneTests
    {
        [Fact]
        public void StartsOnTheStartScreenWithItsButtons()
        {
            string shown = Game.Start().Execute("show");
            Assert.Contains("scene: StartScene", shown);
            // Each label is matched by its full object path under the scene root, followed by its
            // text.
            Assert.Contains("StartScene/Play/Label: Play", shown);
            Assert.Contains("StartScene/Achievements/Label: Achievements", shown);
        }
    }
}
