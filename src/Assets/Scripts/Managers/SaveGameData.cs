/*
 * Holds the serializable save record: per-stack stats in an array indexed by stack, the unlocked
 * category list, settings, player stats, achievements, and counters and flags for the rater and
 * ads. After loading, ValidateDefaultUnlocks and ValidateRanked rebuild what the stored data does
 * not carry. Before saving, PrepareSave copies the live player stats and achievements in.
 */
using System;
using System.Collections.Generic;

[Serializable]
public struct Settings
{
	public float BGMVolume;
	public float SFXVolume;
	public float Sensitivity;
    public bool Highlight;
    public bool SnapPointerToSelection;
    public bool ShowHelp;
	public Language Language;

    public int TileTheme;
    public int BGTheme;
    public int UITheme;
    public int MusicTheme;

	/// <summary>
	/// Language is left unchanged by the reset.
	/// </summary>
	public void ResetValues()
	{
		BGMVolume = 1f;
		SFXVolume = 1f;
		Sensitivity = 0.25f;
        Highlight = true;
        SnapPointerToSelection = false;
        ShowHelp = true;

        TileTheme = BGTheme = UITheme = MusicTheme = 0;
	}
}

[Serializable]
public class SaveGameData
{
	/// <summary>
	/// Static, so it is not part of the serialized instance data.
	/// </summary>
	public static readonly int Version = 14;

	public bool FirstRun = true;
	/// <summary>
	/// Starts with room for 1001 stacks. ValidateDefaultUnlocks grows shorter arrays to STACK_COUNT
	/// and never shrinks them.
	/// </summary>
	public StackStats[] StackSaveData = new StackStats[1001];
	public List<int> UnlockedCategories = new List<int>();

	public Settings Settings;
	public PlayerStatsData PlayerStats;

	public List<AchievementSaveData> AchievementsSaveData;
    
    public int LastRaterGameCount;
    public int LastAdGameCount;

    public bool DontAskForRater;
    public bool AdsDisabled;
    public bool UnlockedAll;

    public int RawGameStartedCount;
	public bool AnalyticsEnabled;

	public SaveGameData()
	{
		SetDefaultValues();
    }

	private void SetDefaultValues()
	{
		PlayerStats = new PlayerStatsData();
		Settings.ResetValues();
	}

	/// <summary>
	/// Existing entries are copied across, so stats survive the resize. Re-unlocking each listed
	/// category does not grow the list while it is being iterated, because UnlockCategory adds an
	/// index only if it is absent. Category 0 is unlocked on every call.
	/// </summary>
	public void ValidateDefaultUnlocks()
	{
		if (StackSaveData.Length < ResourceManager.STACK_COUNT)
		{
			var newStackSave = new StackStats[ResourceManager.STACK_COUNT];

			for (int i = 0; i < StackSaveData.Length; i++)
			{
				newStackSave[i] = StackSaveData[i];
			}

			StackSaveData = newStackSave;
		}

		if (UnlockedCategories == null)
		{
			UnlockedCategories = new List<int>();
		}
		else if (UnlockedCategories.Count > 0)
		{
			for (int i = 0; i < UnlockedCategories.Count; i++)
			{
				int index = UnlockedCategories[i];

				UnlockCategory(index);
			}
		}

        UnlockCategory(0);
	}

    public void UnlockAll()
    {
        UnlockCategory(-1);     // Unlock all

        UnlockedAll = true;
        AdsDisabled = true;
    }

	/// <summary>
	/// Ranked is not serialized, so this must run after every load. Stack indexes outside the array
	/// are skipped.
	/// </summary>
	public void ValidateRanked()
	{
		var rankedStacks = SingletonBehaviour<RankedManager>.Instance.SocialSettings.RankedStacks;

		for (int i = 0; i < rankedStacks.Count; i++)
		{
			var index = rankedStacks[i].StackIndex;

			if (index >= 0 && index < StackSaveData.Length)
			{
				StackSaveData[index].Ranked = true;
			}
		}
	}

	/// <summary>
	/// Sets Unlocked on stacks startFrom through startFrom + count - 1. The elements are structs,
	/// and indexing the array writes them in place. For example, start 10 with size 5 unlocks
	/// stacks 10 to 14.
	/// </summary>
	public void UnlockCategory(int index)
	{
		int startFrom = PersistentSingleton<ResourceManager>.Instance.GetCategoryStartIndex(index);
		int count = PersistentSingleton<ResourceManager>.Instance.GetCategorySize(index);

		for (int i = startFrom; i < startFrom + count; i++)
		{
			StackSaveData[i].Unlocked = true;
		}

		if (!UnlockedCategories.Contains(index))
		{
			UnlockedCategories.Add(index);
		}
	}

	/// <summary>
	/// Returns a copy of the struct, so changes persist only through SetStackStats.
	/// </summary>
	public StackStats GetStackStats(int index)
	{
		return StackSaveData[index];
	}

	public void SetStackStats(int index, StackStats stats)
	{
		StackSaveData[index] = stats;
	}

	public void PrepareSave(PlayerStatsData playerStats)
	{
		PlayerStats = playerStats;

		AchievementsSaveData = SingletonBehaviour<AchievementManager>.Instance.GetAchievementsSaveData();
	}

 	public void RemoveAds()
    {
        AdsDisabled = true;
    }
}

[Serializable]
public struct StackStats
{
	public bool Unlocked;
	public ushort TimesFinished;
	public ushort TimesPlayed;
	public float BestTime;
	public bool Favourite;

	[NonSerialized]
	public bool Ranked;

	/// <summary>
	/// Derived from TimesFinished, so it needs no storage of its own.
	/// </summary>
	public bool Finished { get { return TimesFinished > 0; } }
}
