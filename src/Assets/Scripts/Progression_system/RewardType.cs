/// <summary>
/// Reward kinds; VictoryScreen sums each one's value and lists it.
/// </summary>
public enum RewardType
{
    SolveStack,
    FirstSolve,
    Achievement,
    Challenge,
    NoHintsUsed
}
