// Stand-in for the AppLovin SDK plugin (AppLovin): remembers its set-up; no ad is ever preloaded.
using UnityEngine.Host;

public static class AppLovin
{
    static AppLovin()
    {
        Engine.Resetting += () =>
        {
            SdkInitialized = false;
            AdListenerName = null;
        };
    }

    public static bool SdkInitialized { get; private set; }

    public static string AdListenerName { get; private set; }

    public static void InitializeSdk()
    {
        SdkInitialized = true;
    }

    public static void SetUnityAdListener(string gameObjectName)
    {
        AdListenerName = gameObjectName;
    }

    public static void PreloadInterstitial(string zoneId = null)
    {
    }

    public static void LoadRewardedInterstitial(string zoneId = null)
    {
    }

    public static bool HasPreloadedInterstitial(string zoneId = null)
    {
        // Always false in this stub, whereas the SDK reports true once an interstitial has loaded.
        return false;
    }

    public static bool IsIncentInterstitialReady(string zoneId = null)
    {
        return false;
    }

    public static void ShowInterstitialForZoneId(string zoneId)
    {
    }

    public static void ShowRewardedInterstitialForZoneId(string zoneId)
    {
    }
}
