/*
 * Tiered achievement asset: each TargetValues entry is a level, and Achieved holds the highest
 * level index reached, or -1 before any. CheckCompletion tests a stat value against every target,
 * raises the level, and tells the manager once per level gained. Achieved is not serialized with
 * the asset, so its runtime value comes from save data.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "newAchievement", menuName = "GameData/Achievement")]
public class Achievement : ScriptableObject
{
    public const int UNCOMPLETED = -1;

    public string ID;
    public string DisplayName;
    public string Descritpion;
    public AchievementType Type;
    public PlayerStatType StatType;
    public int[] TargetValues;
    public Sprite[] Sprites;

    private bool completionTriggered;

    [NonSerialized] public int Achieved = UNCOMPLETED;

    public void CheckCompletion(int currentValue)
    {
        if (PersistentSingleton<GameManager>.Instance.DemoVersion)
            return;

        int progress = Achieved;
        int start = progress;
        switch (Type)
        {
            case AchievementType.StatGreaterOrEqual:
                progress = CheckValues(target => currentValue >= target);
                break;
            case AchievementType.StatLowerOrEqual:
                progress = CheckValues(target => currentValue <= target);
                break;
        }

        Achieved = progress;
        if (completionTriggered)
        {
            // This sends one notification per level gained. With start -1 and progress 1, i runs
            // over -1 and 0, giving two calls. The flag is cleared on the first pass but is only
            // read before the loop.
            for (int i = start; i < progress; ++i)
            {
                completionTriggered = false;
                SingletonBehaviour<AchievementManager>.Instance.AchievementCompleted(this);
            }
        }
    }

    public void CheckCompletion(PlayerStatsData playerStatsData)
    {
        CheckCompletion(playerStatsData.GetValue(StatType));
    }

    public int CheckValues(Func<int, bool> condition)
    {
        int progress = Achieved;
        for (int i = 0; i < TargetValues.Length; ++i)
        {
            if (!condition(TargetValues[i]))
                continue;

            // Achieved does not change during this loop, so progress ends at the highest passing
            // index above it. For example, targets {10, 50, 100} with value 60 under >= give 1.
            if (Achieved < i)
            {
                Debug.Log($"Achievement completed: <color=green>{name}</color>");
                completionTriggered = true;
                progress = i;
            }
        }

        return progress;
    }

    public string GetDisplayName(int level)
    {
        return SheetManager.GetTextFromReference(DisplayName);
    }

    public string GetDisplayDescription(int level)
    {
        // Clamping lets level -1 (not completed) show the first target, and lets levels past the
        // end show the last one.
        int index = Mathf.Clamp(level, 0, TargetValues.Length - 1);
        int targetValue = TargetValues[index];

        return SheetManager.GetTextFromReference(Descritpion, new string[] { targetValue.ToString() });
    }
}
