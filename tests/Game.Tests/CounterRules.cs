/*
 * Tests counters kept in the save and the player stats: when ads and the app rater are due by game
 * counts, the daily challenge streak, times played, and the demo's game limit. Each test boots a
 * returning player and sets the raw counters directly on SaveManager, its SavedGame or
 * PlayerStats. It then reads the derived properties right after each change. Thresholds come from
 * GameManager's SocialSettings rather than fixed numbers, so the tests follow whatever the
 * settings hold.
 */
using System;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

/// <summary>Counters: ads and the app rater by games, the daily streak, games played, the demo's games.</summary>
public class CounterRules
{
    [Fact]
    public void Ads_DueByGamesStarted_UntilRemoved()
    {
        Fixture.BootReturning();
        var save = SaveManager.Instance;
        var social = GameManager.Instance.SocialSettings;
        // between must be above 1 so that "one game short" and "due" are different counts.
        int first = social.StacksStartedBeforeFirstAd, between = social.StacksStartedBetweenAds;
        Assert.True(first > 0 && between > 1);

        // With first = 3 and between = 4, the count goes: 2 games not due, 3 due, then after
        // UpdateAdCounter 6 not due and 7 due.
        save.SavedGame.RawGameStartedCount = first - 1;
        Assert.False(save.AdShouldBeShown);
        save.SavedGame.RawGameStartedCount = first;
        Assert.True(save.AdShouldBeShown);
        // UpdateAdCounter records the current count, so the next ad is measured from here.
        save.UpdateAdCounter();
        Assert.False(save.AdShouldBeShown);
        save.SavedGame.RawGameStartedCount = first + between - 1;
        Assert.False(save.AdShouldBeShown);
        save.SavedGame.RawGameStartedCount = first + between;
        Assert.True(save.AdShouldBeShown);
        // RemoveAds turns the ad off even at a count where one is due.
        save.RemoveAds();
        Assert.False(save.AdShouldBeShown);
    }

    [Fact]
    public void Rater_DueByGamesPlayed_UntilRatedOrNever()
    {
        Fixture.BootReturning();
        var save = SaveManager.Instance;
        var social = GameManager.Instance.SocialSettings;
        int first = social.StacksStartedBeforeFirstRater, between = social.StacksStartedBetweenRaters;
        Assert.True(first > 0 && between > 1);

        // The rater goes by the TotalTimesPlayed stat, not by the raw started count that the ads
        // use.
        save.PlayerStats.SetValue(PlayerStatType.TotalTimesPlayed, first - 1);
        Assert.False(save.RaterShouldBeDisplayed);
        save.PlayerStats.SetValue(PlayerStatType.TotalTimesPlayed, first);
        Assert.True(save.RaterShouldBeDisplayed);
        // false means shown but not rated, so the rater is due again one interval later.
        save.UpdateAppRater(false);
        save.PlayerStats.SetValue(PlayerStatType.TotalTimesPlayed, first + between - 1);
        Assert.False(save.RaterShouldBeDisplayed);
        save.PlayerStats.SetValue(PlayerStatType.TotalTimesPlayed, first + between);
        Assert.True(save.RaterShouldBeDisplayed);
        // true means rated. After that no count makes the rater due, not even three intervals on.
        save.UpdateAppRater(true);
        save.PlayerStats.SetValue(PlayerStatType.TotalTimesPlayed, first + 3 * between);
        Assert.False(save.RaterShouldBeDisplayed);
    }

    /// <summary>
    /// Sets up a returning player whose last daily was the given number of days ago, with a current
    /// streak and a best streak. It also sets the private LastDailyPlayedTime to today, so
    /// FinishDaily takes the game as today's daily.
    /// </summary>
    static PlayerStatsData DailyPlayedToday(int daysSinceLast, int inARow, int best)
    {
        Fixture.BootReturning();
        var stats = SaveManager.Instance.PlayerStats;
        stats.LastDailyTime = DateTime.Today.AddDays(-daysSinceLast);
        stats.SetValue(PlayerStatType.DailyChallengesInARow, inARow);
        stats.SetValue(PlayerStatType.DailyChallengesBestStreak, best);
        Engine.SetField(RankedManager.Instance, "LastDailyPlayedTime", DateTime.Today);
        return stats;
    }

    [Fact]
    public void Daily_StreakKeptTheNextDay_CountedOnce()
    {
        // The last daily was yesterday with streak 2 and best 2. Finishing raises the streak to 3
        // and the best with it, because 3 is above the old best.
        var stats = DailyPlayedToday(1, 2, 2);
        RankedManager.Instance.FinishDaily();
        Assert.True(RankedManager.Instance.DailySolved);
        Assert.Equal(3, stats[PlayerStatType.DailyChallengesInARow]);
        Assert.Equal(3, stats[PlayerStatType.DailyChallengesBestStreak]);
        Assert.Equal(1, stats[PlayerStatType.DailyChallengesCompleted]);

        // A second finish on the same day changes neither the streak nor the completed count.
        RankedManager.Instance.FinishDaily();
        Assert.Equal(3, stats[PlayerStatType.DailyChallengesInARow]);
        Assert.Equal(1, stats[PlayerStatType.DailyChallengesCompleted]);
    }

    [Fact]
    public void Daily_StreakResetAfterAMissedDay()
    {
        // Last played two days ago: the streak starts over at 1, and the best of 6 stays because 1
        // does not beat it.
        var stats = DailyPlayedToday(2, 4, 6);
        RankedManager.Instance.FinishDaily();
        Assert.Equal(1, stats[PlayerStatType.DailyChallengesInARow]);
        Assert.Equal(6, stats[PlayerStatType.DailyChallengesBestStreak]);
    }

    [Fact]
    public void Daily_SolvedFromTheStackListCountsTheDayOnce()
    {
        Fixture.BootReturning();
        // Starts today's daily through the normal stack start, as the stack list does.
        GameManager.Instance.StartStack(RankedManager.Instance.GetDailyStack());
        Fixture.WaitReady();
        Assert.True(GameManager.Instance.IsDaily);
        // UpdateStats runs twice, as if the end of the game were handled twice. The daily must
        // still count only once.
        BoardManager.Instance.UpdateStats();
        BoardManager.Instance.UpdateStats();
        Assert.Equal(1, SaveManager.Instance.PlayerStats[PlayerStatType.DailyChallengesCompleted]);
        Assert.True(RankedManager.Instance.DailySolved);
    }

    [Fact]
    public void TimesPlayed_CountedAtTheFirstMoveOfAGameLeftUnfinished()
    {
        Fixture.Deal(-1);
        // The stack id is kept so the same stack can be started again.
        int stack = GameManager.Instance.CurrentStack;
        // Two moves are made in one game. The game counts as played at its first move, and
        // starting the stack again must not count it a second time.
        Fixture.TakePair();
        Fixture.TakePair();
        GameManager.Instance.StartStack(stack);
        Fixture.WaitReady();
        Assert.Equal(1, Fixture.Stats(stack).TimesPlayed);
    }

    [Fact]
    public void TimesPlayed_AContinuedGameCountedOnceAcrossARestart()
    {
        Fixture.BootReturning();
        // Starts a quick-play game, and the move that follows counts it as played.
        Fixture.Play();
        Fixture.TakePair();
        int played = SaveManager.Instance.PlayerStats[PlayerStatType.TotalTimesPlayed];
        // Restart quits and boots on the same save folder. Continue resumes the same game, so the
        // move after it must not count the game again, either in the player's total or in the
        // stack's own stats.
        Fixture.Restart();
        Fixture.Play("click MenuScreen/Continue");
        Fixture.TakePair();
        Assert.Equal(played, SaveManager.Instance.PlayerStats[PlayerStatType.TotalTimesPlayed]);
        Assert.Equal(1, Fixture.Stats(GameManager.Instance.CurrentStack).TimesPlayed);
    }

    [Fact]
    public void Demo_FiveGamesThenLocked()
    {
        Fixture.BootReturning();
        // A fresh GameSettings is put into GameManager's private field, so IsDemo can be switched
        // without the project's own settings asset.
        var settings = ScriptableObject.CreateInstance<GameSettings>();
        Engine.SetField(GameManager.Instance, "gameSettings", settings);
        var save = SaveManager.Instance;
        // With IsDemo off there is no lock, even after nine games.
        save.PlayerStats.SetValue(PlayerStatType.TotalTimesPlayed, 9);
        Assert.False(save.DemoLocked);

        settings.IsDemo = true;
        // The demo allows five games: 3 played leaves 2, and 5 leaves 0 and locks. At 9 the count
        // stays at 0 and does not go negative.
        save.PlayerStats.SetValue(PlayerStatType.TotalTimesPlayed, 3);
        Assert.Equal(2, save.DemoGamesLeft);
        Assert.False(save.DemoLocked);
        save.PlayerStats.SetValue(PlayerStatType.TotalTimesPlayed, 5);
        Assert.Equal(0, save.DemoGamesLeft);
        Assert.True(save.DemoLocked);
        save.PlayerStats.SetValue(PlayerStatType.TotalTimesPlayed, 9);
        Assert.Equal(0, save.DemoGamesLeft);
    }
}
