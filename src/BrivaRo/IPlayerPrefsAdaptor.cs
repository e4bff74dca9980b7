/*
 * Declares the key-value store that settings are read and written through, in PlayerPrefs' shape
 * but with long, double and bool added. Each getter comes in a pair: one form takes the value to
 * return when the key is missing, the other leaves it out, and that second form's result is left
 * to each implementation.
 */
namespace BrivaRo
{
    /// <summary>
    /// A key-value store with the shape of PlayerPrefs, plus long, double and bool values.
    /// </summary>
    public interface IPlayerPrefsAdaptor
    {
        void DeleteAll();
        void DeleteKey(string key);
        bool HasKey(string key);
        void Save();

        bool GetBool(string key, bool defaultValue);
        bool GetBool(string key);
        double GetDouble(string key, double defaultValue);
        double GetDouble(string key);
        float GetFloat(string key, float defaultValue);
        float GetFloat(string key);
        int GetInt(string key, int defaultValue);
        int GetInt(string key);
        long GetLong(string key, long defaultValue);
        long GetLong(string key);
        string GetString(string key, string defaultValue);
        string GetString(string key);

        void SetBool(string key, bool value);
        void SetDouble(string key, double value);
        void SetFloat(string key, float value);
        void SetInt(string key, int value);
        void SetLong(string key, long value);
        void SetString(string key, string value);
    }
}
