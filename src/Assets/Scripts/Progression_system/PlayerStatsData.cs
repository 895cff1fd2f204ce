/*
 * Keeps an integer for every PlayerStatType value in a dictionary and raises StatsChanged only
 * when a value actually changes. Validate is for loaded data: it rebuilds a missing dictionary and
 * adds zero entries for enum values not yet stored.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PlayerStatsData
{
	public Dictionary<PlayerStatType, int> Statistics;
	public DateTime LastDailyTime = new DateTime();

	public PlayerStatsData()
	{
		ResetValues();
	}

	public int this[PlayerStatType statType] { get { return GetValue(statType); } }

	public void Validate()
	{
		if (Statistics == null)
		{
			ResetValues();
		}

		foreach (PlayerStatType type in Enum.GetValues(typeof(PlayerStatType)))
		{
			if (!Statistics.ContainsKey(type))
			{
				Statistics.Add(type, 0);
			}
		}
	}

	public void ResetValues()
	{
		Statistics = new Dictionary<PlayerStatType, int>();

		foreach (PlayerStatType type in Enum.GetValues(typeof(PlayerStatType)))
		{
			Statistics.Add(type, 0);
		}
	}

	public int GetValue(PlayerStatType statType)
	{
		// The dictionary indexer throws KeyNotFoundException for a stat type missing from
		// Statistics, which Validate prevents.
		return Statistics[statType];
	}

	public void SetValue(PlayerStatType statType, int value)
	{
		if (Statistics == null)
		{
			ResetValues();
		}

		// Setting the same value raises no event. For example, IncrementValue on a stat of 3 sets
		// 4 and raises StatsChanged with 4.
		if (value != Statistics[statType])
		{
			Statistics[statType] = value;

			if (StatsChanged != null)
			{
				StatsChanged(statType, value);
			}
		}
	}

	public void IncrementValue(PlayerStatType statType, int amount = 1)
	{
		SetValue(statType, Statistics[statType] + amount);
	}

	public void DecrementValue(PlayerStatType statType, int amount = 1)
	{
		SetValue(statType, Statistics[statType] - amount);
	}

	/// <summary>
	/// The delegate field is excluded from serialization, so subscribers are never saved with the
	/// data.
	/// </summary>
	[field: NonSerialized]
	public event Action<PlayerStatType, int> StatsChanged;
}
