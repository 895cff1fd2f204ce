/*
 * Wraps Google Play Games sign-in and leaderboards behind Unity's Social API. Construction signs
 * in and reports the result through Initialized or InitializationFailed. Score submissions are
 * serialized: one report is in flight at a time, and later ones wait in a queue drained from each
 * report's callback. Fetching scores is a chain of callbacks: LoadScores stores the raw scores,
 * LoadUsers caches profiles, CreateScoreList builds ScoreData rows, and a one-shot ScoresRecieved
 * hands them to the requester.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections;
using System.Collections.Generic;
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using System.Linq;

public class ScoreSubmissionEntry
{
    public string LeaderboardID;
    public long Value;

    public ScoreSubmissionEntry(string leaderboardID, long value)
    {
        LeaderboardID = leaderboardID;
        Value = value;
    }
}

public class LeaderboardHandler
{
    public event Action Initialized;
    public event Action InitializationFailed;
    public event Action<List<ScoreData>> ScoresRecieved;

    const string LEADERBOARD_ID_EXP = "lb_exp";


    /// <summary>
    /// Raw scores from the last valid load, which CreateScoreList turns into rows.
    /// </summary>
    public IScore[] LeaderboardData;

    /// <summary>
    /// Profile cache keyed by user ID; it persists across loads and is replaced whenever Initialize
    /// runs.
    /// </summary>
    public Dictionary<string, IUserProfile> UserProfiles;
    public List<ScoreData> Scores;

    private Queue<ScoreSubmissionEntry> submissionQueue;

    public SocialStatus SocialStatus { get; private set; }

    /// <summary>
    /// True while a report's callback is pending; new submissions are queued instead of reported.
    /// </summary>
    bool waitingForCallback;

    IScore userScore;

    public LeaderboardHandler()
    {
        submissionQueue = new Queue<ScoreSubmissionEntry>();
        LogIn();
	}

    /// <summary>
    /// When already authenticated, success is raised immediately and again when Authenticate calls
    /// back, so handlers can see Initialized twice. The constructor's call raises the first one
    /// before outside code can subscribe.
    /// </summary>
    public void LogIn()
    {
        if (Social.localUser.authenticated)
        {
            OnInitialized(true);
        }
        Initialize();
        Social.localUser.Authenticate((bool success) =>
        {
            SocialStatus = success ? global::SocialStatus.LoggedIn : global::SocialStatus.LoggedOut;
            OnInitialized(success);
        });
    }

    /// <summary>
    /// Activate makes Play Games the active Social platform, so the Social calls in this class go
    /// to it.
    /// </summary>
    void Initialize()
    {
        UserProfiles = new Dictionary<string, IUserProfile>();

        Debug.Log("Initializing");
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .Build();

        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();

    }

    void OnInitialized(bool success)
    {
        if (success)
        {
            if (Initialized != null)
                Initialized();
        }
        else
        {
            if (InitializationFailed != null)
                InitializationFailed();

        }
    }

    /// <summary>
    /// Only downgrades: LoggedIn becomes LoggedOut if Play Games reports no session, and nothing
    /// here sets LoggedIn.
    /// </summary>
    public void AuthCheck()
    {
        if (SocialStatus == SocialStatus.LoggedIn)
        {
            if (!PlayGamesPlatform.Instance.IsAuthenticated())
            {
                SocialStatus = SocialStatus.LoggedOut;
            }
        }

        
    }

    /// <summary>
    /// Seconds become whole milliseconds, truncated, so 12.3456 s is submitted as 12345.
    /// </summary>
    public void SubmitTime(string leaderboardID, float timeSeconds)
    {
        SubmitToLeaderboard(leaderboardID, (long)(timeSeconds * 1000));
    }

    public void SubmitToLeaderboard(string leaderboardID, long value)
    {
        AuthCheck();

        ScoreSubmissionEntry entry = new ScoreSubmissionEntry(leaderboardID, value);
        if (waitingForCallback) {
            submissionQueue.Enqueue(entry);
        }
        else
        {
            ReportScore(entry);
        }
    }

    void ReportNext()
    {
        if (submissionQueue.Count > 0) {
            ReportScore(submissionQueue.Dequeue());
        }
        else {
            waitingForCallback = false;
        }
    }

    /// <summary>
    /// Without an authenticated user, the entry is dropped and the flag cleared, and entries
    /// already queued wait until a later report's callback drains them. The callback moves on to
    /// the next entry whether or not the report succeeded.
    /// </summary>
    void ReportScore(ScoreSubmissionEntry entry)
    {
        waitingForCallback = true;

        if (Social.localUser.authenticated)
        {
            Social.ReportScore(entry.Value, entry.LeaderboardID, (bool success) => {
                ReportNext();
            });
        }
        else
        {
            waitingForCallback = false;
        }
    }

    /// <summary>
    /// Replaces any earlier pending callback with this one and loads the scores centered on the
    /// player.
    /// </summary>
    public void GetScores(string leaderboardID, Action<List<ScoreData>> onScoresRecieved) {
        ScoresRecieved = null;
        ScoresRecieved += onScoresRecieved;
        GetScores(leaderboardID, true);
    }

    /// <summary>
    /// Clears the subscribers after firing, so each callback runs at most once.
    /// </summary>
    void OnScoresRecieved()
    {
        if (ScoresRecieved != null)
        {
            ScoresRecieved(Scores);
            ScoresRecieved = null;
        }
    }

    /// <summary>
    /// Profiles already cached keep their entries; with no scores the user load is skipped and an
    /// empty list is delivered.
    /// </summary>
    void GetUserDataFromScores(IScore[] scores)
    {
        AuthCheck();

        if (scores.Length > 0)
        {
            Social.LoadUsers(scores.Select(s => s.userID).ToArray(),
            (IUserProfile[] users) =>
            {
                foreach (IUserProfile profile in users)
                {
                    if (!UserProfiles.ContainsKey(profile.id))
                    {
                        Debug.Log("Adding User:" + profile.id + " " + profile.userName);
                        UserProfiles.Add(profile.id, profile);
                    }
                }         
                CreateScoreList();
                OnScoresRecieved();
            });
        }
        else
        {
            CreateScoreList();
            OnScoresRecieved();
        }

    }

    /// <summary>
    /// When the user is not authenticated, this raises InitializationFailed and leaves Scores
    /// empty, and the callers still deliver that empty list. Name stays null for users whose
    /// profile was not loaded.
    /// </summary>
    void CreateScoreList() {

        Scores = new List<ScoreData>();

        if (!Social.localUser.authenticated)
        {
            if (InitializationFailed != null)
                InitializationFailed();
            return;
        }

        for (int i = 0; i < LeaderboardData.Length; i++)
        {
            var iscore = LeaderboardData[i];

            ScoreData score = new ScoreData();
            score.Rank = iscore.rank;
            score.Score = iscore.value;
            score.UserId = iscore.userID;
            score.IsPlayer = score.UserId == Social.localUser.id;

            if (UserProfiles.ContainsKey(iscore.userID))
            {
                score.Name = UserProfiles[iscore.userID].userName;
            }
            Scores.Add(score);
        }
    }


    public void GetUserScore(string leaderboardID, string userID, Action<IScore> onRecievedAction)
    {
    }

    /// <summary>
    /// The callback receives data.PlayerScore even when the load is invalid, after
    /// InitializationFailed has fired.
    /// </summary>
    public void GetPlayerScore(string leaderboardID, Action<IScore> onRecievedAction)
    {
        Action<LeaderboardScoreData> scoresLoaded = (LeaderboardScoreData data) =>
        {
            if (data.Valid)
            {
                Debug.Log("Retrieved player score");
            }
            else
            {
                Debug.Log("Failed to retrieve scores");
                if (InitializationFailed != null)
                    InitializationFailed();
            }

            if (onRecievedAction != null)
                onRecievedAction(data.PlayerScore);
        };

        PlayGamesPlatform.Instance.LoadScores(
            leaderboardID,
            LeaderboardStart.PlayerCentered,
            10,
            LeaderboardCollection.Public,
            LeaderboardTimeSpan.AllTime,
            scoresLoaded);
    }

    /// <summary>
    /// Loads up to ten all-time public scores, either from the top or centered on the player. An
    /// invalid result raises InitializationFailed and never calls ScoresRecieved, so a callback set
    /// by the other overload stays pending.
    /// </summary>
    public void GetScores(string leaderboardID, bool playerCentered = false)
    {
        {
            Action<LeaderboardScoreData> scoresLoaded = (LeaderboardScoreData data) => {

                if (data.Valid)
                {
                    LeaderboardData = data.Scores;

                    GetUserDataFromScores(LeaderboardData);

                }
                else
                {
                    Debug.Log("Failed to retrieve scores");
                    if (InitializationFailed != null)
                        InitializationFailed();

                }
            };



            PlayGamesPlatform.Instance.LoadScores(
                leaderboardID,
                playerCentered ? LeaderboardStart.PlayerCentered : LeaderboardStart.TopScores,
                10,
                LeaderboardCollection.Public,
                LeaderboardTimeSpan.AllTime,
                scoresLoaded);
        }
    }
}

/// <summary>
/// Serialized pairing of a stack index with its per-platform leaderboard IDs; LeaderboardID returns
/// the Android ID, the same value as AndroidLeaderboardID.
/// </summary>
[Serializable]
public class RankedStackData
{
    [SerializeField]
    int stackIndex;
    [SerializeField]
    string androidleaderboardID;
    [SerializeField]
    string iOSleaderboardID;
    
    public int StackIndex
    {
        get
        {
            return stackIndex;
        }
    }

    public string LeaderboardID
    {
        get
        {
            return androidleaderboardID;
        }
    }

    public string AndroidLeaderboardID
    {
        get
        {
            return androidleaderboardID;
        }
    }

    public string IOSLeaderboardID
    {
        get
        {
            return iOSleaderboardID;
        }
    }
}
