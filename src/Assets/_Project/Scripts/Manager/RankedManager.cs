/*
 * Handles the daily challenge and leaderboard submissions. The daily stack id is derived from the
 * current date, so every call on the same day returns the same id, and the start of the next local
 * day is kept for the countdown. Finishing a daily updates the streak, the completed count and the
 * best streak at most once per calendar day, by comparing the date-only values stored in
 * LastDailyTime. Score submission and lookup go through LeaderboardHandler, using ids from the
 * social settings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class RankedManager : SingletonBehaviour<RankedManager>
{
    [SerializeField]
    private SocialSettings socialSettings;

    private int todaysStack;
    private DateTime nextStackTime;

    public SocialSettings SocialSettings { get { return socialSettings; } }

    public bool DailySolved
    {
        get
        {
            // A date-only value matching the midnight value FinishDaily stores, so equality means
            // a daily was finished today.
            DateTime currentDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            return SaveManager.Instance.PlayerStats.LastDailyTime == currentDate;
        }
    }

    private DateTime LastDailyPlayedTime;

    LeaderboardHandler leaderboards;

    public override void Awake()
    {
        base.Awake();

        leaderboards = new LeaderboardHandler();

        SaveManager.Instance.ValidateRankedStacks();
        GetDailyStack();
    }

    public void StartDaily()
    {
        LastDailyPlayedTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
        GameManager.Instance.StartStack(GetDailyStack());
    }

    public void UpdateStreakReset()
    {
        DateTime currentDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
        var span = currentDate.Subtract(SaveManager.Instance.PlayerStats.LastDailyTime);
        var daysElapsed = span.TotalDays;

        // Resets the streak when more than one whole day has passed: a last daily two days ago
        // gives 2 and resets, while yesterday gives 1 and keeps the streak.
        if (Mathf.FloorToInt((float)daysElapsed) > 1)
        {
            SaveManager.Instance.PlayerStats.SetValue(PlayerStatType.DailyChallengesInARow, 0);
        }
    }

    public void FinishDaily()
    {
        var saveManager = SaveManager.Instance;

        // A second finish on the same day changes nothing.
        if (DailySolved)
            return;

        // Runs before the increment, so a broken streak restarts at 1.
        UpdateStreakReset();

        saveManager.PlayerStats.IncrementValue(PlayerStatType.DailyChallengesInARow, 1);
        saveManager.PlayerStats.IncrementValue(PlayerStatType.DailyChallengesCompleted, 1);

        //Check if this weeks streak is higher than previous
        if (saveManager.PlayerStats.GetValue(PlayerStatType.DailyChallengesInARow) > saveManager.PlayerStats.GetValue(PlayerStatType.DailyChallengesBestStreak))
        {
            saveManager.PlayerStats.SetValue(PlayerStatType.DailyChallengesBestStreak, saveManager.PlayerStats.GetValue(PlayerStatType.DailyChallengesInARow));
        }

        saveManager.PlayerStats.LastDailyTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
    }

    public int GetDailyStack()
    {
        var savedState = UnityEngine.Random.state;
        // Seeds with a value unique to each day, since DayOfYear never exceeds 366, which makes
        // the id deterministic for the whole day.
        UnityEngine.Random.InitState(DateTime.Now.Year * 366 + DateTime.Now.DayOfYear);
        // The int overload excludes the upper bound, giving ids 0 to 999.
        todaysStack = UnityEngine.Random.Range(0, 1000);
        // Restores the previous random state so other users of Unity Random see no change.
        UnityEngine.Random.state = savedState;

        nextStackTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
        nextStackTime = nextStackTime.AddDays(1);

        return todaysStack;
    }

    public TimeSpan GetTimeLeft()
    {
        // Depends on the nextStackTime set by the last GetDailyStack call; after midnight it goes
        // negative until that method is called again.
        return nextStackTime.Subtract(DateTime.Now);
    }

    public void SubmitStackTime(int stackIndex)
    {
        leaderboards.SubmitTime(socialSettings.GetStackLeaderboard(stackIndex), SaveManager.Instance.GetSavedStackStats(stackIndex).BestTime);
    }

    public void SubmitDailyStreak()
    {
        leaderboards.SubmitToLeaderboard(socialSettings.DailyStreakLeaderboardID, SaveManager.Instance.PlayerStats[PlayerStatType.DailyChallengesBestStreak]);
    }

    public void SubmitDailySolved()
    {
        leaderboards.SubmitToLeaderboard(socialSettings.DailySolvedLeaderboardID, SaveManager.Instance.PlayerStats[PlayerStatType.DailyChallengesCompleted]);
    }

    public void SubmitExp()
    {
        // Submits the level, not the raw experience.
        leaderboards.SubmitToLeaderboard(socialSettings.ExpLeaderboardID, ProgressionManager.Instance.CurrentLevel);
    }

    public void SubmitAllScores(int stackIndex)
    {
        // The streak is not included here; SubmitDailyStreak sends it separately.
        SubmitExp();
        SubmitDailySolved();
        SubmitStackTime(stackIndex);
    }

    public void ShowLeaderboardUI()
    {
        Social.ShowLeaderboardUI();
    }

    public void GetStackScores(int stackIndex, Action<List<ScoreData>> onScoresRecieved)
    {
        leaderboards.GetScores(socialSettings.GetStackLeaderboard(stackIndex), onScoresRecieved);
    }

    public void GetPlayerRank(Action<IScore> onRecievedAction)
    {
        leaderboards.GetPlayerScore(socialSettings.ExpLeaderboardID, onRecievedAction);
    }

    #region TESTING PURPOSES ONLY
    internal void SubmitTestScore(int value)
    {
        leaderboards.SubmitToLeaderboard(socialSettings.DailySolvedLeaderboardID, value);
    }

    internal void SubmitTestTime(int value)
    {
        leaderboards.SubmitTime(socialSettings.GetStackLeaderboard(0), value);
    }

    internal void SubmitTestExp(int value)
    {
        leaderboards.SubmitToLeaderboard(socialSettings.ExpLeaderboardID, value);
    }
    #endregion
}
