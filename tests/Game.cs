using System;
using System.IO;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cosmo.Tests
{
    // The engine stand-in is one per process, so tests run one after another, each on a new
    // session with progress of its own.
    public static class Game
    {
        // A new game with fresh progress, or with the progress file of an earlier session.
        public static Session Start(string prefsFile = null)
        {
            if (prefsFile == null)
                prefsFile = Path.Combine(Path.GetTempPath(), "cosmo-test-" + Guid.NewGuid().ToString("N") + ".prefs");
            Environment.SetEnvironmentVariable("COSMO_PREFS", prefsFile);
            return new Session();
        }

        public static string PrefsFile
        {
            get { return Environment.GetEnvironmentVariable("COSMO_PREFS"); }
        }
    }
}
