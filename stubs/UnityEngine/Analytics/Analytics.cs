// Stands in for UnityEngine.Analytics.Analytics: custom events are recorded here and sent nowhere.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok = 0 }

    public static class Analytics
    {
        static readonly List<KeyValuePair<string, IDictionary<string, object>>> s_Events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static IList<KeyValuePair<string, IDictionary<string, object>>> recordedEvents { get { return s_Events; } }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            s_Events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
            return AnalyticsResult.Ok;
        }

        internal static void Clear() { s_Events.Clear(); }
    }
}
