/// <summary>
/// Two music contexts: main menu and in game.
/// </summary>
public enum MusicType
{
    MainMenu,
    InGame
}
