using System;
using System.Collections.Generic;
using System.Globalization;

namespace BrivaRo.Utils
{
    public static class DictionaryUtils
    {
        /// <summary>
        /// False when the dictionary is null, the key is absent or its value does not convert to T
        /// (JSON numbers arrive as long or double).
        /// </summary>
        public static bool TryGetValue<T>(Dictionary<string, object> pDictionary, string pKey, out T pValue)
        {
            pValue = default(T);
            object lValue;
            if (pDictionary == null || !pDictionary.TryGetValue(pKey, out lValue) || lValue == null)
            {
                return false;
            }
            if (lValue is T)
            {
                pValue = (T)lValue;
                return true;
            }
            try
            {
                pValue = (T)Convert.ChangeType(lValue, typeof(T), CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
