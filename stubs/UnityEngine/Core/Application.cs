// Stand-in for Unity's UnityEngine.Application, Screen, SystemInfo and their enums (engine core).
using System;
using UnityEngine.Host;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, Switch = 32
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Polish = 27, Spanish = 34, Unknown = 42 }

    public static class Application
    {
        internal static string persistentPath = DefaultPersistentPath();

        internal static string DefaultPersistentPath() =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "Mahjong");

        /// <summary>
        /// Platform, language and network values are fixed here, not read from the device as Unity
        /// does.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static string identifier => "com.mahjong.solitaire";
        public static string productName => "Mahjong";
        public static string companyName => "Mahjong";
        public static string version => "1.0";
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string persistentDataPath => persistentPath;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// Only prints the URL, while Unity opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) => Console.Out.WriteLine("[OpenURL] " + url);

        /// <summary>Sends OnApplicationQuit to every object, then asks the host to stop (Engine.QuitRequested).</summary>
        public static void Quit()
        {
            Engine.SendToAll("OnApplicationQuit");
            Engine.QuitRequested = true;
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
        public static float dpi => 96f;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; }
        /// <summary>
        /// The new size applies at once here, while Unity applies it at the end of the frame.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        internal static void Reset() { width = 1920; height = 1080; fullScreen = true; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class SystemInfo
    {
        public static bool supportsGyroscope => false;
        public static bool supportsAccelerometer => false;
        public static string deviceUniqueIdentifier => "local-device";
        public static string deviceModel => "PC";
        public static string operatingSystem => Environment.OSVersion.ToString();
    }
}
