/// <summary>
/// Starts the tutorial only when Show takes the screen from hidden to visible.
/// </summary>
public class TutorialScreen : UIScreen
{
    public override void Show()
    {
        bool wasVisible = IsVisible;

        base.Show();

        if (!wasVisible)
            PersistentSingleton<GameManager>.Instance.StartTutorial();
    }
}
