/*
 * Loads achievements from the settings asset, indexes them by stat type and by ID, and listens to
 * the save manager's stat changes so each change reaches the achievement tracking that stat.
 * Completed levels grant a reward and wait in CompletedQueue until ClearCompletedQueue empties it.
 * Progress round-trips through AchievementSaveData, which holds each ID with its Achieved level.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AchievementManager : SingletonBehaviour<AchievementManager>
{
    public bool Initialized;
    public List<Achievement> CompletedQueue = new List<Achievement>();
    public List<Achievement> Achievements { get; private set; }

    [SerializeField] private AchievementSettings settings;

    private Dictionary<PlayerStatType, Achievement> achievementsByStatType;
    private Dictionary<string, Achievement> achievementsByID;
    
    private readonly System.Func<Achievement, bool> statAchievementCondition =
        x => x.Type == AchievementType.StatGreaterOrEqual || x.Type == AchievementType.StatLowerOrEqual;

    private void Start()
    {
        Initialize();
    }

    private void Initialize()
    {
        // The guard lets Start and UpdateFromSaveData both call this in either order, so the lists
        // are built and the handler is subscribed only once.
        if (Initialized) return;

        Achievements = new List<Achievement>(settings.Achievements);
        CreateDictionaries();

        SingletonBehaviour<SaveManager>.Instance.PlayerStats.StatsChanged += OnStatChanged;
        Initialized = true;
    }

    public string GetLevelText(int level)
    {
        if (level < settings.LevelTexts.Length)
            return SheetManager.GetTextFromReference(settings.LevelTexts[level]);

        return null;
    }

    private void CreateDictionaries()
    {
        // ToDictionary throws on a repeated key, so IDs must be unique and at most one stat
        // achievement may track each PlayerStatType.
        achievementsByStatType = Achievements
            .Where(statAchievementCondition)
            .ToDictionary(x => x.StatType, x => x);

        achievementsByID = Achievements.ToDictionary(x => x.ID, x => x);
    }

    private void OnStatChanged(PlayerStatType statType, int value)
    {
        if (achievementsByStatType.ContainsKey(statType))
        {
            achievementsByStatType[statType].CheckCompletion(value);
        }
    }

    private void OnDestroy()
    {
        SingletonBehaviour<SaveManager>.Instance.PlayerStats.StatsChanged -= OnStatChanged;
    }

    public List<AchievementSaveData> GetAchievementsSaveData()
    {
        return Achievements.ConvertAll(x => new AchievementSaveData(x));
    }

    public void UpdateFromSaveData(ICollection<AchievementSaveData> achievementSaveDatas)
    {
        if (achievementSaveDatas == null) return;

        Initialize();
        foreach (AchievementSaveData achievementSaveData in achievementSaveDatas)
        {
            // Unknown IDs are skipped. The level is written directly, so loaded progress fires no
            // completion events or rewards.
            if (achievementsByID.ContainsKey(achievementSaveData.ID))
            {
                achievementsByID[achievementSaveData.ID].Achieved = achievementSaveData.Achieved;
            }
        }
    }

    public void AchievementCompleted(Achievement achievement)
    {
        // This is called once per level gained, so a jump of two levels grants two rewards and
        // queues the achievement twice.
        SingletonBehaviour<ProgressionManager>.Instance.ProcessReward(RewardType.Achievement);
        CompletedQueue.Add(achievement);
    }

    public void ClearCompletedQueue()
    {
        CompletedQueue.Clear();
    }
}

[System.Serializable]
public struct AchievementSaveData
{
    public string ID;
    public int Achieved;

    public AchievementSaveData(Achievement achievement)
    {
        ID = achievement.ID;
        Achieved = achievement.Achieved;
    }
}
