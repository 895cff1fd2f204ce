/// <summary>
/// Two button sound kinds: press and hover.
/// </summary>
public enum SoundType
{
    ButtonPress,
    ButtonHover
}
