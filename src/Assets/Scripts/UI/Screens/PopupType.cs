/// <summary>
/// Four popup kinds, numbered zero to three in declaration order.
/// </summary>
public enum PopupType
{
    Undo,
    CannotUndo,
    Shuffle,
    Hint
}
