/*
 * Asset listing the achievements the manager loads, plus the text shown for each level index.
 */
using SubjectNerd.Utilities;
using UnityEngine;

[CreateAssetMenu(fileName = "newAchievementSettings", menuName = "GameData/Achievement Settings")]
public class AchievementSettings : ScriptableObject
{
    public string[] LevelTexts;
    [Reorderable("Achievements", true, false)] public Achievement[] Achievements;
}
