// Stand-in for the Chartboost Unity SDK (written for this project): no ad service is rebuilt. Each call is recorded in
// Chartboost.calls (as "method(location)") and answered as by a service that has no ad to show.
using System.Collections.Generic;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");

        readonly string name;

        public CBLocation(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public static class Chartboost
    {
        public static readonly List<string> calls = new List<string>();

        public static void cacheRewardedVideo(CBLocation location) { Record("cacheRewardedVideo", location); }

        public static void showRewardedVideo(CBLocation location) { Record("showRewardedVideo", location); }

        public static void showInterstitial(CBLocation location) { Record("showInterstitial", location); }

        static void Record(string method, CBLocation location)
        {
            lock (calls) calls.Add(method + "(" + location + ")");
        }
    }
}
