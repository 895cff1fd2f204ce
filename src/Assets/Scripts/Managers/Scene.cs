/// <summary>
/// Scene indexes; Program registers each under its name and opens LOAD first.
/// </summary>
public enum Scene
{
    LOAD = 0,
    MAIN = 1,
    STACK = 2,
    SOUND = 3
}
