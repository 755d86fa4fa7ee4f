// Stand-in for the Google Play plugin's SA_Singleton, GooglePlayManager, GooglePlayConnection and GPConnectionState
// (written for this project): no sign-in or leaderboard service is rebuilt. The connection is never connected, and the
// manager only records the scores and achievements it is given.
using System.Collections.Generic;

public enum GPConnectionState { STATE_UNCONFIGURED, STATE_DISCONNECTED, STATE_CONNECTING, STATE_CONNECTED }

public abstract class SA_Singleton<T> where T : SA_Singleton<T>, new()
{
    static T mInstance;

    public static T instance
    {
        get
        {
            if (mInstance == null) mInstance = new T();
            return mInstance;
        }
    }
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
    public readonly List<KeyValuePair<string, long>> submittedScores = new List<KeyValuePair<string, long>>();
    public readonly List<string> unlockedAchievements = new List<string>();

    public void SubmitScoreById(string leaderboardId, long score)
    {
        submittedScores.Add(new KeyValuePair<string, long>(leaderboardId, score));
    }

    public void UnlockAchievementById(string achievementId)
    {
        unlockedAchievements.Add(achievementId);
    }
}

public static class GooglePlayConnection
{
    public static GPConnectionState state
    {
        get { return GPConnectionState.STATE_DISCONNECTED; }
    }
}
