// Stands in for UnityEngine.Analytics.Analytics: custom events are recorded here and sent nowhere.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        static readonly List<KeyValuePair<string, IDictionary<string, object>>> s_Events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        internal static void Clear() { s_Events.Clear(); }
    }
}
