// Stand-in for the engine's social API (UnityEngine.Social, UnityEngine.SocialPlatforms): calls go to Social.Active, which
// PlayGamesPlatform.Activate sets; before that a platform with no service, where sign-in fails.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
        string userName { get; }
    }

    /// <summary>
    /// Holds only the members this program calls; the engine's ISocialPlatform also covers
    /// achievements, friends and loading scores.
    /// </summary>
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        static ISocialPlatform active;

        public static ISocialPlatform Active
        {
            get { return active ?? (active = new NoService()); }
            set { active = value; }
        }

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }

        class NoService : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser { get { return this; } }
            public bool authenticated { get { return false; } }
            public string userName { get { return ""; } }

            public void Authenticate(Action<bool> callback)
            {
                AllInOneMainThreadDispatcher.Later(() => callback(false));
            }

            public void ReportScore(long score, string board, Action<bool> callback)
            {
                AllInOneMainThreadDispatcher.Later(() => callback(false));
            }

            public void ShowLeaderboardUI()
            {
                Debug.Log("[leaderboard] no social platform");
            }
        }
    }
}
