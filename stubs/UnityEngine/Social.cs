// Stand-in for the game engine's social platform API (Social, UnityEngine.SocialPlatforms) and its
// analytics events (UnityEngine.Analytics.Experimental.AnalyticsEvent). No platform is signed in
// here: leaderboards load nothing. Each analytics event is printed on standard output.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile { }

    public interface IScore
    {
        string userID { get; }
        long value { get; }
        int rank { get; }
    }

    public interface ILeaderboard
    {
        string id { get; set; }
        IScore[] scores { get; }
        IScore localUserScore { get; }
        void LoadScores(Action<bool> callback);
    }

    internal class LocalUser : ILocalUser
    {
        public string userName { get { return string.Empty; } }
        public string id { get { return string.Empty; } }
    }

    internal class Leaderboard : ILeaderboard
    {
        public string id { get; set; }
        public IScore[] scores { get { return new IScore[0]; } }
        public IScore localUserScore { get { return null; } }

        public void LoadScores(Action<bool> callback) { callback(false); }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        public static ILocalUser localUser { get; } = new LocalUser();

        public static ILeaderboard CreateLeaderboard() { return new Leaderboard(); }

        public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { callback(new IUserProfile[0]); }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
    }
}

namespace UnityEngine.Analytics.Experimental
{
    public enum ShareType
    {
        None,
    }

    public enum SocialNetwork
    {
        None,
    }

    public enum StoreType
    {
        Premium,
    }

    public static class AnalyticsEvent
    {
        private static AnalyticsResult Send(string name, object value)
        {
            // Unity's AnalyticsEvent sends the event to its analytics service; this stub only
            // prints the name and value on standard output and always returns Ok, so callers can
            // never see a failed send.
            Console.WriteLine("AnalyticsEvent: " + name + " " + value);
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult LevelStart(string levelName) { return Send("level_start", levelName); }
        public static AnalyticsResult LevelComplete(string levelName) { return Send("level_complete", levelName); }
        public static AnalyticsResult LevelFail(string levelName) { return Send("level_fail", levelName); }
        /// <summary>
        /// Unlike the real call, which reports both values, this stub ignores socialNetwork: only
        /// the share type is printed.
        /// </summary>
        public static AnalyticsResult SocialShare(ShareType shareType, SocialNetwork socialNetwork) { return Send("social_share", shareType); }
        public static AnalyticsResult StoreOpened(StoreType storeType) { return Send("store_opened", storeType); }
    }
}
