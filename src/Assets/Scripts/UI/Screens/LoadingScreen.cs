/// <summary>
/// Adds no behavior: its Show override only calls the base UIScreen Show.
/// </summary>
public class LoadingScreen : UIScreen
{
    public override void Show()
    {
        base.Show();
    }
}
