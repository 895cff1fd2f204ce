/*
 * Shows a finished stack's results and plays out its rewards. Show copies the reward queue and the
 * completed achievements, clears both, works out the experience held before this stack's rewards,
 * and sets up the times, leaderboard and favourite buttons. When the opening animation ends,
 * OnShown starts ShowResults. ShowResults reveals one reward line per stepDelay and moves the
 * experience display to its current values. It then shows the level-up screen once per queued
 * message, waiting for each to close, and finally shows the app rater if the save asks for it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VictoryScreen : UIScreen
{
    [SerializeField]
    private Text timeText;
    [SerializeField]
    private Text bestTimeText;
    [SerializeField]
    private Text experienceText;
    [SerializeField]
    private Text levelText;
    [SerializeField]
    private RadialProgress levelProgress;
    [SerializeField]
    private Text rewardTextTemplate;
    [SerializeField]
    private LeaderboardsUI leaderboards;
    [SerializeField]
    private GameObject buttonAddFavourite;
    [SerializeField]
    private GameObject buttonRemoveFavourite;
    [SerializeField]
    private float stepDelay = 0.5f;

    /// <summary>
    /// Created on the first Show under the template's parent and kept for later shows.
    /// </summary>
    private PooledList<Text> rewardTexts;
    private List<RewardType> rewards = new List<RewardType>();
    private List<Achievement> achievements = new List<Achievement>();
    private int startLevel;
    private float startProgress;
    private bool categoryCompleted;

    public override void Show()
    {
        int stack = PersistentSingleton<GameManager>.Instance.CurrentStack;
        StackStats stats = SaveManager.Instance.GetSavedStackStats(stack);
        ProgressionManager progression = ProgressionManager.Instance;

        timeText.text = BoardManager.Instance.CompletionTimeString;
        bestTimeText.text = Utils.SecondsToTimeString(stats.BestTime);

        // The copies are taken before the queues are cleared below, because ShowResults reads them
        // after Show returns.
        rewards = new List<RewardType>(progression.RewardQueue);
        achievements = new List<Achievement>(AchievementManager.Instance.CompletedQueue);
        progression.ClearRewards();
        AchievementManager.Instance.ClearCompletedQueue();
        // True only when TimesFinished is exactly 1, so the category message is not repeated on
        // later finishes of the same stack.
        categoryCompleted = stats.TimesFinished == 1 && PersistentSingleton<ResourceManager>.Instance.IsStacksCategoryComplete(stack);

        int earned = 0;
        foreach (RewardType reward in rewards)
            earned += progression.GetRewardValue(reward);
        // Experience before this stack's rewards, clamped at 0. Example with ExpPerlevel 100,
        // current 250 and earned 80: startExp is 170, startLevel is 170/100+1 = 2, and
        // startProgress is (170-100)/100 = 0.7.
        int startExp = Mathf.Max(0, progression.CurrentExpValue - earned);
        startLevel = startExp / progression.ExpPerlevel + 1;
        startProgress = (startExp - (startLevel - 1) * progression.ExpPerlevel) / (float)progression.ExpPerlevel;
        SetExperience(startExp, startLevel, startProgress);

        if (rewardTexts == null)
            rewardTexts = new PooledList<Text>(rewardTextTemplate, rewardTextTemplate.transform.parent);
        // All reward lines start hidden; ShowResults reveals them one at a time.
        rewardTexts.SetCount(0);

        if (leaderboards)
        {
            // Unranked stacks hide the leaderboard; ranked ones show loading until GetStackScores
            // hands the result to leaderboards.Set.
            leaderboards.gameObject.SetActive(stats.Ranked);
            if (stats.Ranked)
            {
                leaderboards.SetLoading();
                RankedManager.Instance.GetStackScores(stack, leaderboards.Set);
            }
        }

        UpdateFavouriteButtons();
        // Called last because, when no opening animation runs, base.Show reaches OnShown and
        // ShowResults at once, and both need the fields set above.
        base.Show();
    }

    protected override void OnShown()
    {
        base.OnShown();
        StartCoroutine(ShowResults());
    }

    private IEnumerator ShowResults()
    {
        ProgressionManager progression = ProgressionManager.Instance;

        for (int i = 0; i < rewards.Count; i++)
        {
            // The delay comes before each line, so even the first line appears only after
            // stepDelay.
            yield return new WaitForSecondsRealtime(stepDelay);
            rewardTexts.SetCount(i + 1);
            rewardTexts[i].text = progression.GetRewardText(rewards[i], progression.GetRewardValue(rewards[i]));
        }

        // The experience text jumps from the start values to the display values only after the
        // last reward line.
        progression.UpdateDisplayExpValue();
        SetExperience(progression.DisplayExpValue, progression.DisplayLevel, progression.DisplayNextLevelProgress);

        LevelUpScreen levelUpScreen = ScreenManager.GetScreen<LevelUpScreen>();
        List<System.Action> messages = new List<System.Action>();

        // Messages are closures that run in this order: level up, each achievement, category
        // completion, then daily challenge.
        if (progression.DisplayLevel > startLevel)
            messages.Add(() => levelUpScreen.SetLevel(startLevel, progression.DisplayLevel));
        foreach (Achievement achievement in achievements)
            messages.Add(() => levelUpScreen.SetAchievement(achievement));
        if (categoryCompleted)
            messages.Add(() => levelUpScreen.SetCategoryCompleted(PersistentSingleton<ResourceManager>.Instance.GetCategoryIndex(PersistentSingleton<GameManager>.Instance.CurrentStack)));
        if (rewards.Contains(RewardType.Challenge))
            messages.Add(() => levelUpScreen.SetDailyCompleted());

        // One level-up screen is reused: each message configures it and shows it, then the loop
        // waits a frame at a time until it is hidden.
        foreach (System.Action message in messages)
        {
            message();
            levelUpScreen.Show();

            while (levelUpScreen.IsVisible)
                yield return null;
        }

        if (SaveManager.Instance.RaterShouldBeDisplayed)
            PersistentSingleton<GameManager>.Instance.ShowAppRater();
    }

    private void SetExperience(int experience, int level, float progress)
    {
        if (experienceText)
            experienceText.text = experience.ToString();
        if (levelText)
            levelText.text = level.ToString();
        if (levelProgress)
            levelProgress.Value = progress;
    }

    private void UpdateFavouriteButtons()
    {
        bool favourite = SaveManager.Instance.GetCurrentStackStats().Favourite;

        if (buttonAddFavourite)
            buttonAddFavourite.SetActive(!favourite);
        if (buttonRemoveFavourite)
            buttonRemoveFavourite.SetActive(favourite);
    }

    /// <summary>
    /// Returns true when the demo is locked, after saving the current selection and showing demo
    /// information; the caller then stops.
    /// </summary>
    private bool ShowDemoIfLocked()
    {
        if (!SaveManager.Instance.DemoLocked)
            return false;
        SaveLastSelection();
        PersistentSingleton<GameManager>.Instance.ShowDemoInformation(LastSelection);
        return true;
    }

    public void OnButton_NextStack()
    {
        if (ShowDemoIfLocked())
            return;
        Hide();
        PersistentSingleton<GameManager>.Instance.NextStack();
    }

    public void OnButton_Replay()
    {
        if (ShowDemoIfLocked())
            return;
        Hide();
        PersistentSingleton<GameManager>.Instance.StartStack(PersistentSingleton<GameManager>.Instance.CurrentStack, false);
    }

    public void OnButton_Favourite()
    {
        BoardManager.Instance.ToggleFavouriteStack();
        UpdateFavouriteButtons();
    }

    public void OnButton_MainMenu()
    {
        Hide();
        PersistentSingleton<GameManager>.Instance.BackToMainMenu();
    }
}
