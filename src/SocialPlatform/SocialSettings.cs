/*
 * An asset edited in the inspector and created from the GameData/SocialSettings menu. It holds
 * counts for rating prompts and ads, ad placement names, in-app product IDs and leaderboard IDs.
 * Its properties expose these values read-only. The leaderboard getters return the Android fields,
 * and GetStackLeaderboard maps a stack index to its leaderboard through the rankedStacks list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


[CreateAssetMenu(fileName = "SocialSettings", menuName = "GameData/SocialSettings")]
public class SocialSettings : ScriptableObject
{
    [Space(16)]
    [Header("Apprater")]
    [SerializeField]
    int stacksStartedBetweenRaters;

    [Header("Ads")]
    [SerializeField]
    string adPlacementUnlockStack = "rewardedVideo";

    [SerializeField]
    string adPlacementAutomatic = "video";

    /// <summary>
    /// Field initializers are only defaults; values saved in the asset override them.
    /// </summary>
    [SerializeField]
    int stacksStartedBetweenAds = 2;

    [SerializeField]
    int stacksStartedBeforeFirstAd = 3;

    [SerializeField]
    int stacksStartedBeforeFirstRater = 3;

    [Space(16)]
    [Header("IAP")]
    [SerializeField]
    string unlockAllProductID;
    [SerializeField]
    string removeAdsProductID;
    [SerializeField]
    string[] unlockCategoryProductID;


    [Space(16)]
    [Header("Leaderboard IDs Android")]
    [SerializeField]
    string androidExpLeaderboardID;
    [SerializeField]
    string androidDailySolvedLeaderboardID;
    [SerializeField]
    string androidDailyStreakLeaderboardID;

    [Header("Leaderboard IDs IOS")]
    [SerializeField]
    string iOSExpLeaderboardID;
    [SerializeField]
    string iOSDailySolvedLeaderboardID;
    [SerializeField]
    string iOSDailyStreakLeaderboardID;

    /// <summary>
    /// Entries are matched by their StackIndex, not by list position.
    /// </summary>
    [SerializeField]
    List<RankedStackData> rankedStacks;

    public int StacksStartedBetweenRaters
    {
        get
        {
            return stacksStartedBetweenRaters;
        }
    }

    public int StacksStartedBeforeFirstRater
    {
        get
        {
            return stacksStartedBeforeFirstRater;
        }
    }

    public int StacksStartedBeforeFirstAd
    {
        get
        {
            return stacksStartedBeforeFirstAd;
        }
    }

    public int StacksStartedBetweenAds
    {
        get
        {
            return stacksStartedBetweenAds;
        }
    }

    /// <summary>
    /// Returns the Android field, as the two daily leaderboard getters below also do.
    /// </summary>
    public string ExpLeaderboardID
    {
        get
        {
            return androidExpLeaderboardID;
        }
    }

    public string DailySolvedLeaderboardID
    {
        get
        {
            return androidDailySolvedLeaderboardID;
        }
    }

    public string DailyStreakLeaderboardID
    {
        get
        {
            return androidDailyStreakLeaderboardID;
        }
    }

    public List<RankedStackData> RankedStacks
    {
        get
        {
            return rankedStacks;
        }
    }

    public string UnlockAllProductID
    {
        get
        {
            return unlockAllProductID;
        }
    }

    public string RemoveAdsProductID
    {
        get
        {
            return removeAdsProductID;
        }
    }

    public string AdPlacementUnlockStack
    {
        get
        {
            return adPlacementUnlockStack;
        }
    }

    public string AdPlacementAutomatic
    {
        get
        {
            return adPlacementAutomatic;
        }
    }

    public string[] UnlockCategoryProductID
    {
        get
        {
            return unlockCategoryProductID;
        }
    }

    /// <summary>
    /// Uses the first entry whose StackIndex matches and returns its Android leaderboard ID. With
    /// no match the result is an empty string, for example for stack 4 when only stacks 1 and 2 are
    /// listed.
    /// </summary>
    public string GetStackLeaderboard(int stackIndex)
    {
        RankedStackData stackData = rankedStacks.FirstOrDefault(s => s.StackIndex == stackIndex);
        if (stackData != null)
        {
            return stackData.LeaderboardID;
        }
        return string.Empty;
    }
}
