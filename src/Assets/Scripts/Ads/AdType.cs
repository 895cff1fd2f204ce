/// <summary>
/// Ad kinds passed to ad result handlers along with the outcome.
/// </summary>
public enum AdType
{
    Automatic,
    UnlockStack
}
