/// <summary>
/// Two comparisons for a stat: greater-or-equal and lower-or-equal.
/// </summary>
public enum AchievementType
{
    StatGreaterOrEqual,
    StatLowerOrEqual
}
