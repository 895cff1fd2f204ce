/// <summary>
/// Six language values, numbered from zero in declaration order.
/// </summary>
public enum Language
{
    English,
    French,
    German,
    Spanish,
    Italian,
    Polish
}
