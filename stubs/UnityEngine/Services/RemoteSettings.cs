// Stand-in for Unity Remote Settings (UnityEngine.RemoteSettings): nothing comes from a server, so every key gives its default.
using System;
using UnityEngine.Host;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        public static event Action<bool, bool, int> Completed;

        static RemoteSettings()
        {
            Engine.Resetting += () => Completed = null;
        }

        public static void ForceUpdate()
        {
            if (Completed != null)
            {
                Completed(false, false, 0);
            }
        }

        public static bool GetBool(string key, bool defaultValue = false)
        {
            return defaultValue;
        }
    }
}
