using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Values fixed when the client is built, read from the BuildConfig resource.
/// </summary>
public static class BuildConfig
{
    static Dictionary<string, object> s_Data;

    /// <summary>
    /// Null when the build does not define the key.
    /// </summary>
    public static string GetData(string pKey)
    {
        if (s_Data == null)
        {
            TextAsset lAsset = Resources.Load<TextAsset>("BuildConfig");
            s_Data = (lAsset != null ? MiniJSON.Json.Deserialize(lAsset.text) as Dictionary<string, object> : null) ?? new Dictionary<string, object>();
        }
        object lValue;
        return s_Data.TryGetValue(pKey, out lValue) && lValue != null ? lValue.ToString() : null;
    }
}
