/*
 * Checks how experience rewards, the level derived from experience and multi-level achievements
 * behave against ProgressionManager, AchievementManager and SaveManager's PlayerStats. Each test
 * first calls Fixture.BootReturning and then drives the stats directly. Changing a stat value is
 * expected to update the level and trigger achievement checks without any other call. Awarded
 * achievement levels are expected to appear in CompletedQueue and to add achievement experience,
 * and a Fixture.Restart must not grant them again.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Progression and achievements: rewards, levels, achievement levels.</summary>
public class ProgressionRules
{
    [Fact]
    public void Reward_EachTypeGivesItsOwnSetting()
    {
        Fixture.BootReturning();
        var pm = ProgressionManager.Instance;
        // A new ProgressionSettings instance supplies the default values that each reward type is
        // compared against.
        var defaults = ScriptableObject.CreateInstance<ProgressionSettings>();
        Assert.Equal(defaults.SolveStackReward, pm.GetRewardValue(RewardType.SolveStack));
        Assert.Equal(defaults.FirstSolveReward, pm.GetRewardValue(RewardType.FirstSolve));
        Assert.Equal(defaults.AchievementReward, pm.GetRewardValue(RewardType.Achievement));
        Assert.Equal(defaults.ChallengeReward, pm.GetRewardValue(RewardType.Challenge));
        Assert.Equal(defaults.NoHintsUsedReward, pm.GetRewardValue(RewardType.NoHintsUsed));
    }

    [Fact]
    public void Reward_AddsExperienceQueuesAndReadsWithItsValue()
    {
        Fixture.BootReturning();
        var pm = ProgressionManager.Instance;
        int exp = pm.CurrentExpValue;
        pm.ProcessReward(RewardType.FirstSolve);
        Assert.Equal(exp + pm.GetRewardValue(RewardType.FirstSolve), pm.CurrentExpValue);
        // Processing a reward is expected to queue it as well as add its experience.
        Assert.Equal(new[] { RewardType.FirstSolve }, pm.RewardQueue);

        // The text must have its value filled in, with no placeholder braces or percent signs left
        // over.
        string text = pm.GetRewardText(RewardType.FirstSolve, 25);
        Assert.Contains("25", text);
        Assert.DoesNotContain("{", text);
        Assert.DoesNotContain("%", text);
    }

    [Fact]
    public void Level_FollowsExperience()
    {
        Fixture.BootReturning();
        var pm = ProgressionManager.Instance;
        var stats = SaveManager.Instance.PlayerStats;
        int per = pm.ExpPerlevel;
        stats.SetValue(PlayerStatType.Experience, per - 1);
        Assert.Equal(1, pm.CurrentLevel);
        stats.SetValue(PlayerStatType.Experience, per);
        Assert.Equal(2, pm.CurrentLevel);
        // With 100 per level this gives 250, which is level 3 with 50 of the next 100 earned, so
        // the progress is 0.5.
        stats.SetValue(PlayerStatType.Experience, per * 5 / 2);
        Assert.Equal(3, pm.CurrentLevel);
        Assert.Equal(0.5f, pm.NextLevelProgress, 2);
        // The displayed level lags behind the real level until UpdateDisplayExpValue is called.
        Assert.Equal(1, pm.DisplayLevel);
        pm.UpdateDisplayExpValue();
        Assert.Equal(3, pm.DisplayLevel);
    }

    static Achievement TwoLevelAchievement()
    {
        // Picks an achievement whose stat is still below its first target and whose second target
        // is more than one above the first, so a single increment past the first target cannot
        // reach the second.
        return AchievementManager.Instance.Achievements.First(a => a.Type == AchievementType.StatGreaterOrEqual && a.TargetValues.Length >= 2
            && a.TargetValues[1] > a.TargetValues[0] + 1 && SaveManager.Instance.PlayerStats[a.StatType] < a.TargetValues[0]);
    }

    [Fact]
    public void Achievement_EachLevelReachedOnce()
    {
        Fixture.BootReturning();
        var a = TwoLevelAchievement();
        var stats = SaveManager.Instance.PlayerStats;
        var queue = AchievementManager.Instance.CompletedQueue;
        int exp = ProgressionManager.Instance.CurrentExpValue;

        stats.SetValue(a.StatType, a.TargetValues[0]);
        // Achieved is 0 once the first level is reached, so it counts levels from zero.
        Assert.Equal(0, a.Achieved);
        Assert.Single(queue);
        stats.IncrementValue(a.StatType);
        // Staying above an already reached target must not queue that level again.
        Assert.Single(queue);

        stats.SetValue(a.StatType, a.TargetValues[1] + 1);
        Assert.Equal(1, a.Achieved);
        Assert.Equal(2, queue.Count);
        stats.IncrementValue(a.StatType);
        Assert.Equal(2, queue.Count);
        // Each of the two levels reached adds one achievement reward.
        Assert.Equal(exp + 2 * ProgressionManager.Instance.GetRewardValue(RewardType.Achievement), ProgressionManager.Instance.CurrentExpValue);
    }

    [Fact]
    public void Achievement_TwoLevelsAtOnceBothCount_AndNotAgainAfterARestart()
    {
        Fixture.BootReturning();
        var a = TwoLevelAchievement();
        // Jumping straight to the second target passes both levels in one change, and both must be
        // queued.
        SaveManager.Instance.PlayerStats.SetValue(a.StatType, a.TargetValues[1]);
        Assert.Equal(2, AchievementManager.Instance.CompletedQueue.Count(x => x == a));
        Fixture.Restart();

        // The achievement is looked up again by ID instead of reusing the reference taken before
        // the restart.
        a = AchievementManager.Instance.Achievements.First(x => x.ID == a.ID);
        Assert.Equal(1, a.Achieved);
        SaveManager.Instance.PlayerStats.IncrementValue(a.StatType);
        Assert.Empty(AchievementManager.Instance.CompletedQueue);
    }
}
