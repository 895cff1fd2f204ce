/*
 * An editable asset, created through the GameData/ProgressionSettings menu entry, that holds
 * integer experience rewards and their matching label strings.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "newProgressionSettings", menuName = "GameData/ProgressionSettings")]
public class ProgressionSettings : ScriptableObject
{
	public int ExpPerLevel = 50;
	public int SolveStackReward = 5;
	public int FirstSolveReward = 25;
	public int AchievementReward = 100;
	public int ChallengeReward = 1000;
	public int NoHintsUsedReward = 50;

	/// <summary>
	/// Each label string pairs with the reward field of the same prefix above.
	/// </summary>
	public string SolveStackString = "{summaryXPRewardStack}";
	public string FirstSolveString = "{summaryXPRewardFirstSolve}";
	public string AchievementString = "text here";
	public string ChallengeString = "text here";
	public string NoHintsUsedString = "text here";
}
