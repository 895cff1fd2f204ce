/// <summary>
/// Seven tile suits, numbered zero to six in declaration order.
/// </summary>
public enum TileType
{
    CHARACTER,
    BAMBOO,
    CIRCLE,
    WIND,
    DRAGON,
    SEASON,
    FLOWER
}
