// Stand-in for Google Play Games (GooglePlayGames): Social's platform once activated, with one local player and in-memory leaderboards.
using System;
using System.Linq;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardStart
    {
        TopScores = 1,
        PlayerCentered = 2
    }

    public enum LeaderboardCollection
    {
        Public = 1,
        Social = 2
    }

    public enum LeaderboardTimeSpan
    {
        Daily = 1,
        Weekly = 2,
        AllTime = 3
    }

    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                // This Builder offers no options, unlike the plugin's builder with settings such
                // as EnableSavedGames; Build gives a default configuration.
                return new PlayGamesClientConfiguration();
            }
        }
    }

    public class LeaderboardScoreData
    {
        internal LeaderboardScoreData(bool valid, IScore[] scores, IScore playerScore)
        {
            Valid = valid;
            Scores = scores;
            PlayerScore = playerScore;
        }

        public bool Valid { get; private set; }
        public IScore[] Scores { get; private set; }
        public IScore PlayerScore { get; private set; }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        private static PlayGamesPlatform instance;

        static PlayGamesPlatform()
        {
            Engine.Resetting += () =>
            {
                instance = null;
                DebugLogEnabled = false;
            };
        }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform()); }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            // The configuration is ignored in this stub; the plugin sets up its client with it.
            instance = instance ?? new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public bool IsAuthenticated()
        {
            return localUser.authenticated;
        }

        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
            LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            if (!IsAuthenticated() || string.IsNullOrEmpty(leaderboardId))
            {
                callback(new LeaderboardScoreData(false, new IScore[0], null));
                return;
            }
            IScore[] ranked = RankedScores(leaderboardId);
            IScore player = ranked.FirstOrDefault(s => s.userID == localUser.id);
            int first = start == LeaderboardStart.PlayerCentered && player != null ? Math.Max(0, player.rank - 1 - rowCount / 2) : 0;
            var data = new LeaderboardScoreData(true, ranked.Skip(first).Take(rowCount).ToArray(), player);
            var answer = new GameObject("LoadScores");
            UnityEngine.Object.DontDestroyOnLoad(answer);
            answer.AddComponent<ScoresAnswer>().answer = () => callback(data);
        }
    }

    // The scores arrive on a later frame, as Play Games answers after a request to its server.
    internal class ScoresAnswer : MonoBehaviour
    {
        internal Action answer;

        private void Update()
        {
            Destroy(gameObject);
            answer();
        }
    }
}
