using UnityEngine;

public class SocialUtils
{
    /// <summary>
    /// Opens your app rating area.
    /// </summary>
    public static void OpenAppRater()
    {
        // Shows the in-app rating screen rather than going straight to the store.
        OpenRateDialog();
    }

    /// <summary>
    /// Opens store page.
    /// </summary>
    public static void OpenStorePage()
    {
        Application.OpenURL("market://details?id=" + Application.identifier);
        SaveManager.Instance.UpdateAppRater(true);
    }

    private static void OpenRateDialog()
    {
        ScreenManager.ShowScreen<AppRaterScreen>();
    }

    /// <summary>
    /// Shows the TOS.
    /// </summary>
    public static void ShowTOS()
    {
        Application.OpenURL("http://publisher.example/restricted/tos/terms.html");
    }

    /// <summary>
    /// Shows the privacy policy.
    /// </summary>
    public static void ShowPrivacy()
    {
        Application.OpenURL("http://publisher.example/restricted/tos/policy.html");

    }

    /// <summary>
    /// Shows the EULA.
    /// </summary>
    public static void ShowEULA()
    {
        Application.OpenURL("http://publisher.example/restricted/tos/eula.html");
    }
}
