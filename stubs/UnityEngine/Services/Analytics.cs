// Stand-in for Unity Analytics (UnityEngine.Analytics): a custom event is printed to the console, never sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        NotInitialized,
        AnalyticsDisabled,
        TooManyItems,
        SizeLimitReached,
        TooManyRequests,
        InvalidData,
        UnsupportedPlatform
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null || eventData.Count == 0 ? string.Empty
                : " {" + string.Join(", ", eventData.Select(p => p.Key + ": " + Convert.ToString(p.Value, CultureInfo.InvariantCulture))) + "}";
            Console.Out.WriteLine("Analytics event: " + customEventName + data);
            // This always returns Ok. Unity can also return results such as AnalyticsDisabled or
            // TooManyItems.
            return AnalyticsResult.Ok;
        }
    }
}
