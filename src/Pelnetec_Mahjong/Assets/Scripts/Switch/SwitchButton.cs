/// <summary>
/// Four face buttons plus an Any value.
/// </summary>
public enum SwitchButton
{
    A,
    B,
    X,
    Y,
    Any
}
