/*
 * Modal that blocks the other screens while visible. When Play is pressed it hides and starts the
 * stack whose index was passed to Show(int).
 */
using UnityEngine;

public class ContentUnlockedScreen : UIScreen
{
    private int stackIndex;
    private bool willPlay;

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

    public void Show(int stackIndex)
    {
        // A repeat call while the screen is visible is ignored, so the stored index stays as it
        // was.
        if (IsVisible)
            return;

        this.stackIndex = stackIndex;
        Show();
    }

    public void OnButtonPlay()
    {
        willPlay = true;
        Hide();

        PersistentSingleton<GameManager>.Instance.StartStack(stackIndex, false);
    }

    protected override void OnHidden()
    {
        base.OnHidden();
    }
}
