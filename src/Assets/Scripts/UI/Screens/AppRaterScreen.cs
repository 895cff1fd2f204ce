/*
 * Modal prompt that blocks the other screens while shown and closes after any choice. Rate opens
 * the store page; Later and Never each record the answer through SaveManager.
 */
using UnityEngine;

public class AppRaterScreen : UIScreen
{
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

    public void RateApp()
    {
        SocialUtils.OpenStorePage();
        Hide();
    }

    public void OnButton_Later()
    {
        SaveManager.Instance.UpdateAppRater(false);
        Hide();
    }

    public void OnButton_Never()
    {
        SaveManager.Instance.UpdateAppRater(true);
        Hide();
    }
}
