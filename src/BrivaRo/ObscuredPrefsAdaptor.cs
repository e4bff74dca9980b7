/*
 * Implements the settings store by turning every value into invariant-culture text and keeping it
 * as a string. The text goes to PlayerPrefs or, when the adaptor is built for the editor, to a
 * private dictionary held only in memory. Read and Write choose between the two for values, while
 * DeleteAll, DeleteKey and Save make the same choice themselves. Getters parse the text back and
 * return their default when the key is missing or the text does not parse, so a value written by
 * one typed setter can be read by another type's getter if its text fits.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace BrivaRo
{
    /// <summary>
    /// Keeps every value as text under its own key in PlayerPrefs, as ObscuredPrefs does; in the
    /// editor the values stay in memory so that play sessions leave the prefs alone.
    /// </summary>
    public class ObscuredPrefsAdaptor : IPlayerPrefsAdaptor
    {
        /// <summary>
        /// Non-null exactly when the adaptor was built for the editor; every method checks it,
        /// directly or through Read and Write, to pick the backend.
        /// </summary>
        private readonly Dictionary<string, string> m_EditorValues;

        public ObscuredPrefsAdaptor(bool pIsEditor)
        {
            if (pIsEditor)
            {
                m_EditorValues = new Dictionary<string, string>();
            }
        }

        private string Read(string pKey)
        {
            if (m_EditorValues != null)
            {
                string lValue;
                return m_EditorValues.TryGetValue(pKey, out lValue) ? lValue : null;
            }
            // Null stands for a missing key, which is what HasKey and the getters' defaults rely
            // on; a key that holds an empty string still counts as present.
            return PlayerPrefs.HasKey(pKey) ? PlayerPrefs.GetString(pKey) : null;
        }

        private void Write(string pKey, string pValue)
        {
            if (m_EditorValues != null)
            {
                m_EditorValues[pKey] = pValue;
            }
            else
            {
                PlayerPrefs.SetString(pKey, pValue);
            }
        }

        public void DeleteAll()
        {
            if (m_EditorValues != null)
            {
                m_EditorValues.Clear();
            }
            else
            {
                PlayerPrefs.DeleteAll();
            }
        }

        public void DeleteKey(string key)
        {
            if (m_EditorValues != null)
            {
                m_EditorValues.Remove(key);
            }
            else
            {
                PlayerPrefs.DeleteKey(key);
            }
        }

        public bool HasKey(string key)
        {
            return Read(key) != null;
        }

        public void Save()
        {
            // In the editor there is nothing to flush, so Save does nothing there.
            if (m_EditorValues == null)
            {
                PlayerPrefs.Save();
            }
        }

        public bool GetBool(string key, bool defaultValue)
        {
            string lText = Read(key);
            // Accepts both what SetBool writes ("1") and "True"; any other text that is present,
            // including "0" or lower-case "true", reads as false rather than as the default.
            return lText == null ? defaultValue : lText == "1" || lText == bool.TrueString;
        }

        public bool GetBool(string key)
        {
            return GetBool(key, false);
        }

        public double GetDouble(string key, double defaultValue)
        {
            double lValue;
            // A missing key gives a null string, which TryParse rejects, so the default is
            // returned; the same happens for text such as "abc".
            return double.TryParse(Read(key), NumberStyles.Float, CultureInfo.InvariantCulture, out lValue) ? lValue : defaultValue;
        }

        public double GetDouble(string key)
        {
            return GetDouble(key, 0);
        }

        public float GetFloat(string key, float defaultValue)
        {
            float lValue;
            return float.TryParse(Read(key), NumberStyles.Float, CultureInfo.InvariantCulture, out lValue) ? lValue : defaultValue;
        }

        public float GetFloat(string key)
        {
            return GetFloat(key, 0);
        }

        public int GetInt(string key, int defaultValue)
        {
            int lValue;
            return int.TryParse(Read(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out lValue) ? lValue : defaultValue;
        }

        public int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public long GetLong(string key, long defaultValue)
        {
            long lValue;
            return long.TryParse(Read(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out lValue) ? lValue : defaultValue;
        }

        public long GetLong(string key)
        {
            return GetLong(key, 0);
        }

        public string GetString(string key, string defaultValue)
        {
            string lText = Read(key);
            return lText ?? defaultValue;
        }

        public string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public void SetBool(string key, bool value)
        {
            Write(key, value ? "1" : "0");
        }

        public void SetDouble(string key, double value)
        {
            // The "R" round-trip format writes enough digits for GetDouble to parse back the same
            // value.
            Write(key, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public void SetFloat(string key, float value)
        {
            Write(key, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public void SetInt(string key, int value)
        {
            Write(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public void SetLong(string key, long value)
        {
            Write(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public void SetString(string key, string value)
        {
            // Null is stored as an empty string, so after SetString(k, null) HasKey(k) is true and
            // GetString(k) returns "" rather than the default.
            Write(key, value ?? string.Empty);
        }
    }
}
