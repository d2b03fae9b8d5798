// Stand-in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi): sign-in succeeds as a local user, the best
// score per leaderboard is kept in leaderboards.txt ("id score" lines) under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;
        static PlayGamesClientConfiguration configuration;
        readonly LocalUser user = new LocalUser();
        readonly ISavedGameClient savedGame = new FileSavedGameClient();

        public static bool DebugLogEnabled;

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform()); }
        }

        internal static void Forget()
        {
            instance = null;
            configuration = null;
            Social.Active = null;
        }

        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
            configuration = config;
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            Note("activated");
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        public ISavedGameClient SavedGame
        {
            get { return configuration != null && configuration.savedGames ? savedGame : null; }
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = user.authenticated;
            if (ok)
            {
                Dictionary<string, long> scores = ReadScores();
                long best;
                // A score replaces the stored one only when it is higher, whatever the board's
                // sort order; the real service also keeps lower-is-better boards.
                if (!scores.TryGetValue(board, out best) || score > best)
                {
                    scores[board] = score;
                    List<string> lines = new List<string>();
                    foreach (var s in scores)
                    {
                        lines.Add(s.Key + " " + s.Value);
                    }
                    File.WriteAllLines(ScoresPath, lines);
                }
                Note("ReportScore " + board + " " + score);
            }
            if (callback != null)
            {
                AllInOneMainThreadDispatcher.Later(() => callback(ok));
            }
        }

        /// <summary>
        /// Writes the stored best scores to the log instead of opening the Play Games leaderboard
        /// screen the real call shows.
        /// </summary>
        public void ShowLeaderboardUI()
        {
            if (!user.authenticated)
            {
                Debug.Log("[leaderboard] not signed in");
                return;
            }
            Dictionary<string, long> scores = ReadScores();
            Debug.Log("[leaderboard] " + (scores.Count == 0 ? "no scores" : scores.Count + " boards"));
            foreach (var s in scores)
            {
                Debug.Log("[leaderboard] " + s.Key + " " + s.Value);
            }
        }

        static string ScoresPath
        {
            get { return Path.Combine(Application.persistentDataPath, "leaderboards.txt"); }
        }

        static Dictionary<string, long> ReadScores()
        {
            Dictionary<string, long> scores = new Dictionary<string, long>();
            if (File.Exists(ScoresPath))
            {
                foreach (string line in File.ReadAllLines(ScoresPath))
                {
                    int space = line.LastIndexOf(' ');
                    long score;
                    if (space > 0 && long.TryParse(line.Substring(space + 1), out score))
                    {
                        scores[line.Substring(0, space)] = score;
                    }
                }
            }
            return scores;
        }

        internal static void Note(string message)
        {
            if (DebugLogEnabled)
            {
                Debug.Log("[gpg] " + message);
            }
        }

        class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public string userName
            {
                get { return authenticated ? "Local Player" : ""; }
            }

            /// <summary>
            /// Signs in on the next frame with no account picker or consent screen, and never
            /// fails.
            /// </summary>
            public void Authenticate(Action<bool> callback)
            {
                AllInOneMainThreadDispatcher.Later(() =>
                {
                    authenticated = true;
                    Note("signed in as " + userName);
                    callback(true);
                });
            }
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        internal bool savedGames;

        public class Builder
        {
            bool savedGames;

            public Builder EnableSavedGames()
            {
                savedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration { savedGames = savedGames };
            }
        }
    }
}
