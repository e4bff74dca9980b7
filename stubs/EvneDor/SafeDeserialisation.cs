// Stands in for the FuzzNet backend client: reads a typed value out of a deserialised JSON object.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace EvneDor
{
    public static class SafeDeserialisation
    {
        /// <summary>
        /// A missing key, a null or a value that cannot be converted gives default(T).
        /// </summary>
        public static T GetValueOrDefault<T>(Dictionary<string, object> json, string key)
        {
            object lValue;
            if (json == null || !json.TryGetValue(key, out lValue) || lValue == null)
            {
                return default(T);
            }
            if (lValue is T)
            {
                return (T)lValue;
            }
            try
            {
                return (T)Convert.ChangeType(lValue, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
