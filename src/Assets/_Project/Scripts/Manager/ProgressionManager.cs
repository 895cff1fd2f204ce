/*
 * Turns the Experience player stat into levels and progress toward the next level. It also grants
 * experience rewards whose amounts and localized texts come from ProgressionSettings.
 * ProcessReward adds the amount to the stat at once and queues the reward type. DisplayExpValue
 * keeps the older total until UpdateDisplayExpValue copies in the current one, and GameManager
 * does that and clears the queue when returning to the menu.
 */
using System.Collections.Generic;

using UnityEngine;

public class ProgressionManager : SingletonBehaviour<ProgressionManager>
{
    [SerializeField]
    private ProgressionSettings progressionSettings;

    public int ExpPerlevel { get { return progressionSettings.ExpPerLevel; } }

    private PlayerStatsData PlayerStats { get { return SaveManager.Instance.PlayerStats; } }

    [HideInInspector]
    public List<RewardType> RewardQueue = new List<RewardType>();

    public int DisplayExpValue { get; private set; }
    public int CurrentExpValue { get { return PlayerStats.GetValue(PlayerStatType.Experience); } }

    /// <summary>
    /// Levels start at 1: with ExpPerLevel 100 and 250 experience, floor(2.5) + 1 gives level 3.
    /// </summary>
    public int CurrentLevel { get { return Mathf.FloorToInt(CurrentExpValue / (float)ExpPerlevel) + 1; } }
    public int DisplayLevel { get { return Mathf.FloorToInt(DisplayExpValue / (float)ExpPerlevel) + 1; } }

    public float DisplayNextLevelProgress { get { return (DisplayExpValue - (DisplayLevel - 1) * ExpPerlevel) / (float)ExpPerlevel; } }
    /// <summary>
    /// Fraction of the current level already earned; for the same 250 experience at 100 per level,
    /// (250 - 200) / 100 = 0.5.
    /// </summary>
    public float NextLevelProgress { get { return (CurrentExpValue - (CurrentLevel - 1) * ExpPerlevel) / (float)ExpPerlevel; } }

    public void UpdateDisplayExpValue()
    {
        DisplayExpValue = CurrentExpValue;
    }

    public int GetRewardValue(RewardType rewardType)
    {
        switch (rewardType)
        {
            case RewardType.SolveStack:
                return progressionSettings.SolveStackReward;

            case RewardType.FirstSolve:
                return progressionSettings.FirstSolveReward;

            case RewardType.Achievement:
                return progressionSettings.AchievementReward;

            case RewardType.Challenge:
                return progressionSettings.ChallengeReward;

            case RewardType.NoHintsUsed:
                return progressionSettings.NoHintsUsedReward;

            default:
                return 0;
        }
    }

    public string GetRewardText(RewardType rewardType, int rewardValue)
    {
        string text = string.Empty;

        switch (rewardType)
        {
            case RewardType.SolveStack:
                text = progressionSettings.SolveStackString;
                break;

            case RewardType.FirstSolve:
                text = progressionSettings.FirstSolveString;
                break;

            case RewardType.Achievement:
                text = progressionSettings.AchievementString;
                break;

            case RewardType.Challenge:
                text = progressionSettings.ChallengeString;
                break;

            case RewardType.NoHintsUsed:
                text = progressionSettings.NoHintsUsedString;
                break;

            default:
                text = "reward string not found";
                break;
        }

        // The chosen text is a sheet reference formatted with the reward value as its only
        // argument; the default case passes a literal instead of a reference.
        return SheetManager.GetTextFromReference(text, new string[] { rewardValue.ToString() });
    }

    public void ProcessReward(RewardType rewardType)
    {
        var rewardValue = GetRewardValue(rewardType);

        RewardQueue.Add(rewardType);
        // Unknown reward types add 0 experience but are still queued.
        PlayerStats.IncrementValue(PlayerStatType.Experience, rewardValue);
    }

    public void ClearRewards()
    {
        RewardQueue.Clear();
    }
}
