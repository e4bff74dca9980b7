/// <summary>
/// Exposes the player-prefs interface on top of the settings store held by User.Instance. Each
/// getter has a one-argument form that forwards to its two-argument form with a type default:
/// false, 0 or string.Empty. The two-argument form returns the caller's default when User.Instance
/// is null or GetSetting reports no value. Setters store through SetSettingCloud, while DeleteKey
/// and Save call User.Instance with no null check, so they need a user to exist.
/// </summary>
public class CraftingPlayerPrefsAdaptor : BrivaRo.IPlayerPrefsAdaptor
    {
        public void DeleteAll()
        {
           
        }

        public void DeleteKey(string key)
        {
            User.Instance.DeleteKey(key);
        }

        public bool GetBool(string key, bool defaultValue)
        {
            if(User.Instance == null)
            {
                return defaultValue;
            }
            bool result = false;
            // The declared type of result picks which GetSetting overload runs, so each getter
            // reads the value with its own type.
            if(!User.Instance.GetSetting(key, out result))
            {
                // A false return discards whatever GetSetting wrote to result, so a missing key
                // yields defaultValue, not the type's zero.
                result = defaultValue;
            }
            return result;
        }

        public bool GetBool(string key)
        {
            return GetBool(key, false);
        }

        public double GetDouble(string key, double defaultValue)
        {
            if (User.Instance == null)
            {
                return defaultValue;
            }
            double result = 0;
            if (!User.Instance.GetSetting(key, out result))
            {
                result = defaultValue;
            }
            return result;
        }

        public double GetDouble(string key)
        {
            return GetDouble(key, 0);
        }

        public float GetFloat(string key, float defaultValue)
        {
            if (User.Instance == null)
            {
                return defaultValue;
            }
            float result = 0;
            if (!User.Instance.GetSetting(key, out result))
            {
                result = defaultValue;
            }
            return result;
        }

        public float GetFloat(string key)
        {
            return GetFloat(key, 0);
        }

        public int GetInt(string key, int defaultValue)
        {
            if (User.Instance == null)
            {
                return defaultValue;
            }
            int result = 0;
            if (!User.Instance.GetSetting(key, out result))
            {
                result = defaultValue;
            }
            return result;
        }

        public int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public long GetLong(string key, long defaultValue)
        {
            if (User.Instance == null)
            {
                return defaultValue;
            }
            long result = 0;
            if (!User.Instance.GetSetting(key, out result))
            {
                result = defaultValue;
            }
            return result;
        }

        public long GetLong(string key)
        {
            return GetLong(key, 0);
        }

        public string GetString(string key, string defaultValue)
        {
            if (User.Instance == null)
            {
                return defaultValue;
            }
            // The initial value is only a placeholder: either GetSetting overwrites it or the
            // default replaces it.
            string result = string.Empty;
            if (!User.Instance.GetSetting(key, out result))
            {
                result = defaultValue;
            }
            return result;
        }

        public string GetString(string key)
        {
            // A missing key returns string.Empty rather than null.
            return GetString(key, string.Empty);
        }

        public bool HasKey(string key)
        {
            // With no user loaded, every key counts as absent. This matches the getters, which
            // then return their defaults.
            if (User.Instance == null)
            {
                return false;
            }
            return User.Instance.HasKey(key);
        }

        public void Save()
        {
            User.Instance.TrySaveChanges(false);
        }

        public void SetBool(string key, bool value)
        {
            User.Instance.SetSettingCloud(key, value);
        }

        public void SetDouble(string key, double value)
        {
            // The object cast makes overload resolution pick a SetSettingCloud taking object. The
            // other setters pass their typed value instead.
            User.Instance.SetSettingCloud(key, (object)value);
        }

        public void SetFloat(string key, float value)
        {
            User.Instance.SetSettingCloud(key, value);
        }

        public void SetInt(string key, int value)
        {
            User.Instance.SetSettingCloud(key, value);
        }

        public void SetLong(string key, long value)
        {
            User.Instance.SetSettingCloud(key, value);
        }

        public void SetString(string key, string value)
        {
            User.Instance.SetSettingCloud(key, value);
        }

    }
