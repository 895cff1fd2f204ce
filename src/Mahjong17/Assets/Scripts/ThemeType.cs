/// <summary>
/// Four theme kinds; AnalyticsManager's nested ThemeType uses Background instead of BG.
/// </summary>
public enum ThemeType
{
    Tile,
    UI,
    BG,
    Music
}
