/*
 * A single modal dialog reused for error, success, exit and unlock messages. Each public Show
 * method picks localized header and content references, chooses which buttons appear and which
 * starts selected, stores an optional callback and shows the dialog. The other screens are blocked
 * while it is visible. Confirm and Play Now hide the dialog before invoking and clearing their
 * callback, Cancel drops the confirm callback without calling it, and OnHidden clears both
 * callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogPopupScreen : UIScreen
{
    #region Variables

    [Header("Object References")]

    [SerializeField]
    private Text headerText;
    [SerializeField]
    private Text contentText;

    [SerializeField]
    private Button buttonConfirm;
    [SerializeField]
    private Button buttonCancel;
    [SerializeField]
    private Button buttonPlayNow;
    [SerializeField]
    private Button buttonBack;

    [Header("Header Strings")]

    [SerializeField]
    private string errorHeaderString;
    [SerializeField]
    private string successHeaderString;
    [SerializeField]
    private string exitHeaderString;

    [Header("Content Strings")]

    [SerializeField]
    private string connectionErrorString;
    [SerializeField]
    private string iapErrorString;
    [SerializeField]
    private string iapSuccessString;
    [SerializeField]
    private string adErrorString;
    [SerializeField]
    private string unlockSuccessString;
    [SerializeField]
    private string exitString;

    /// <summary>
    /// Callbacks are added with +=, so two Show calls before a hide would leave both handlers
    /// attached until OnHidden clears them.
    /// </summary>
    private event Action onPlayNowPressed;
    private event Action onOkPressed;
    #endregion

    #region Button functions

    public override void Show()
    {
        ScreenManager.SetOtherScreensInteractable(this, false);
        base.Show();
    }

    public override void Hide()
    {
        ScreenManager.SetOtherScreensInteractable(this, true);
        base.Hide();
    }

    protected override void OnHidden()
    {
        base.OnHidden();

        onPlayNowPressed = null;
        onOkPressed = null;
    }

    public void OnButton_Confirm()
    {
        // Hide runs first, so the other screens are interactable again by the time the callback
        // runs.
        Hide();

        if (onOkPressed != null)
        {
            onOkPressed();
            onOkPressed = null;
        }
    }

    public void OnButton_Back()
    {
        // Refreshes the stack selection list behind the dialog if it is visible, so it is current
        // when control returns to it.
        var stackScreen = ScreenManager.GetScreen<StackSelectionScreen>();
        if (stackScreen.IsVisible)
            stackScreen.Refresh();
        Hide();
    }

    public void OnButton_PlayNow()
    {
        Hide();

        if (onPlayNowPressed != null)
        {
            onPlayNowPressed();
            onPlayNowPressed = null;
        }
    }

    public void OnButton_Cancel()
    {
        // The callback is cleared before hiding, so Cancel never runs the confirm action.
        onOkPressed = null;
        Hide();
    }

    #endregion

    #region Set text functions

    public void ShowExit()
    {
        // Application.Quit is the confirm callback, so the game exits only after Confirm is
        // pressed.
        ShowConfirmation(exitHeaderString, exitString, Application.Quit);
    }

    public void ShowIAPError()
    {
        ShowInformation(errorHeaderString, iapErrorString);
    }

    public void ShowConnectionError()
    {
        ShowInformation(errorHeaderString, connectionErrorString);
    }

    public void ShowAdError()
    {
        ShowInformation(errorHeaderString, adErrorString);
    }

    public void ShowIAPSuccess()
    {
        ShowInformation(successHeaderString, iapSuccessString);
    }

    public void ShowUnlockSuccess(Action onPlayNowPressed)
    {
        ShowPlayNow(successHeaderString, unlockSuccessString, onPlayNowPressed);
    }

    /// <summary>
    /// header and content are reference keys that SheetManager resolves, not display text.
    /// </summary>
    private void SetTexts(string header, string content)
    {
        headerText.text = SheetManager.GetTextFromReference(header);
        contentText.text = SheetManager.GetTextFromReference(content);
    }

    private void ShowConfirmation(string header, string content, Action onOkPressed)
    {
        startSelection = buttonConfirm;
        SetTexts(header, content);
        // Shows Confirm and Cancel and hides Play Now and Back.
        SetButtons(false, true);
        this.onOkPressed += onOkPressed;
        Show();
    }

    private void ShowInformation(string header, string content)
    {
        startSelection = buttonConfirm;
        SetTexts(header, content);
        // Shows Confirm only.
        SetButtons(false);
        Show();
    }

    private void ShowPlayNow(string header, string content, Action onPlayNowPressed)
    {
        startSelection = buttonPlayNow;
        this.onPlayNowPressed += onPlayNowPressed;
        SetTexts(header, content);
        // Shows Play Now and Back and hides Confirm and Cancel.
        SetButtons(true);
        Show();
    }

    /// <summary>
    /// Any button reference may be unassigned and is then skipped. Back appears only with Play Now,
    /// Confirm only without it, and Cancel only when showCancel is true.
    /// </summary>
    private void SetButtons(bool playNow, bool showCancel = false)
    {
        if(buttonCancel)
            buttonCancel.gameObject.SetActive(showCancel);
        if (buttonConfirm)
            buttonConfirm.gameObject.SetActive(!playNow);
        if (buttonPlayNow)
            buttonPlayNow.gameObject.SetActive(playNow);
        if (buttonBack)
            buttonBack.gameObject.SetActive(playNow);
    }

    #endregion
}
