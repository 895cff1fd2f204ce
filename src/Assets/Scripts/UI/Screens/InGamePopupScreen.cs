/*
 * Creates a popup element under this screen for a board action. The switch picks the header, text
 * and value, and penalty popups show the board's current penalty for that action.
 */
using UnityEngine;

public class InGamePopupScreen : UIScreen
{
    public PopupElement popupPrefab;

    [SerializeField]
    private string undoString;
    [SerializeField]
    private string cannotUndoString;
    [SerializeField]
    private string shuffleString;
    [SerializeField]
    private string hintString;
    [SerializeField]
    private string penaltyString;
    [SerializeField]
    private string timeUnit;

    public void ShowPopup(PopupType popupType)
    {
        var textStr = string.Empty;
        var headerStr = string.Empty;
        var valueText = string.Empty;

        switch (popupType)
        {
            // Fields not set in a case stay empty, so CannotUndo gives a header-only popup and
            // unhandled types give an empty one.
            case PopupType.Undo:

                headerStr = undoString;
                textStr = penaltyString;
                valueText = BoardManager.Instance.UndoPenalty.ToString();

                break;

            case PopupType.CannotUndo:

                headerStr = cannotUndoString;

                break;

            case PopupType.Shuffle:

                headerStr = shuffleString;
                textStr = penaltyString;
                valueText = BoardManager.Instance.ShufflePenalty.ToString();

                break;

            case PopupType.Hint:

                headerStr = hintString;
                textStr = penaltyString;
                valueText = BoardManager.Instance.HintPenalty.ToString();

                break;
        }

        // A new instance is created for each call and is not tracked here, so several popups can
        // exist at once.
        Instantiate(popupPrefab, transform, false).Set(headerStr, textStr, valueText);
    }

    public override void Hide()
    {
        base.Hide();
    }
}
