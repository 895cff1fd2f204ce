// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): one local player, leaderboards kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Host;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IScore
    {
        string leaderboardID { get; }
        long value { get; }
        string userID { get; }
        DateTime date { get; }
        int rank { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void LoadScores(string leaderboardID, Action<IScore[]> callback);
        void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
        void ShowLeaderboardUI();
    }

    /// <summary>The platform Social uses until another is activated: everything stays in memory.</summary>
    public class Local : ISocialPlatform
    {
        private class LocalUser : ILocalUser
        {
            public string userName { get { return "Player"; } }
            public string id { get { return "g0000000001"; } }
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                if (callback != null)
                {
                    callback(true);
                }
            }
        }

        private class Score : IScore
        {
            public string leaderboardID { get; set; }
            public long value { get; set; }
            public string userID { get; set; }
            public DateTime date { get; set; }
            public int rank { get; set; }
        }

        private readonly LocalUser user = new LocalUser();
        private readonly SortedDictionary<string, Dictionary<string, Score>> boards = new SortedDictionary<string, Dictionary<string, Score>>(StringComparer.Ordinal);

        public ILocalUser localUser
        {
            get { return user; }
        }

        // A user keeps one score per board: the last reported (the game reports its own bests).
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool reported = user.authenticated && !string.IsNullOrEmpty(board);
            if (reported)
            {
                Dictionary<string, Score> scores;
                if (!boards.TryGetValue(board, out scores))
                {
                    boards[board] = scores = new Dictionary<string, Score>();
                }
                scores[user.id] = new Score { leaderboardID = board, value = score, userID = user.id, date = DateTime.Now };
            }
            if (callback != null)
            {
                callback(reported);
            }
        }

        /// <summary>The board's scores, best first, ranked from 1.</summary>
        protected IScore[] RankedScores(string board)
        {
            Dictionary<string, Score> scores;
            if (board == null || !boards.TryGetValue(board, out scores))
            {
                return new IScore[0];
            }
            Score[] ranked = scores.Values.OrderByDescending(s => s.value).ThenBy(s => s.date).ToArray();
            for (int i = 0; i < ranked.Length; i++)
            {
                ranked[i].rank = i + 1;
            }
            return ranked;
        }

        public void LoadScores(string leaderboardID, Action<IScore[]> callback)
        {
            callback(RankedScores(leaderboardID));
        }

        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            callback(userIDs.Contains(user.id) ? new IUserProfile[] { user } : new IUserProfile[0]);
        }

        public void ShowLeaderboardUI()
        {
            if (boards.Count == 0)
            {
                Console.Out.WriteLine("Leaderboards: none");
                return;
            }
            Console.Out.WriteLine("Leaderboards:");
            foreach (string board in boards.Keys)
            {
                Console.Out.WriteLine("  " + board);
                foreach (IScore score in RankedScores(board))
                {
                    Console.Out.WriteLine("    " + score.rank + ". " + (score.userID == user.id ? user.userName : score.userID) + " " + score.value);
                }
            }
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private static ISocialPlatform active;

        static Social()
        {
            // Each engine reset drops the active platform. The next use then builds a fresh Local
            // with no scores and no signed-in user, which Unity's Social never does within a run.
            Engine.Resetting += () => active = null;
        }

        public static ISocialPlatform Active
        {
            get { return active ?? (active = new Local()); }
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

        public static void LoadScores(string leaderboardID, Action<IScore[]> callback)
        {
            Active.LoadScores(leaderboardID, callback);
        }

        public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            Active.LoadUsers(userIDs, callback);
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }
    }
}
