/*
 * Loads the global settings synchronously in Awake, from CacheManager with an
 * ObscuredPrefsAdaptor, so other components can read them from Start onwards. Start then asks the
 * server for a newer copy of the same sector using the same prefs. When data arrives, the whole
 * dictionary is swapped and OnValuesUpdated fires. Every accessor reads the current dictionary, so
 * a value can change after an update. Missing or malformed keys give empty or default results
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BrivaRo;
using BrivaRo.Utils;
using MysteryBox;

/// <summary>
/// The game's global configuration: the "GenericConfiguration" static data sector, loaded through
/// CacheManager (saved copy or bundled copy) and refreshed from the server when it answers.
/// </summary>
public class HTR2GlobalConfig : SingletonMonoBehaviour<HTR2GlobalConfig>
{
    const string kSectorName = "GenericConfiguration";

    Dictionary<string, object> m_Values;
    IPlayerPrefsAdaptor m_Prefs;

    public event Action OnValuesUpdated;

    public bool IsLoaded
    {
        get
        {
            // False when LoadStaticData produced no dictionary; it turns true after a successful
            // server update.
            return m_Values != null;
        }
    }

    public string[] DailyWordFallbacks
    {
        get
        {
            return GetStringArray("DailyWordFallbacks");
        }
    }

    public override void Awake()
    {
        base.Awake();

        m_Prefs = new ObscuredPrefsAdaptor(Application.isEditor);
        Dictionary<string, object> lData;
        CacheManager.Instance.LoadStaticData(m_Prefs, kSectorName, out lData);
        m_Values = lData;
    }

    void Start()
    {
        CacheManager.Instance.UpdateStaticData(EvneDor.FuzzNetterManager.Instance["Default"], m_Prefs, kSectorName, OnStaticDataUpdated);
    }

    /// <summary>
    /// Null data means the copy in use is still the newest.
    /// </summary>
    void OnStaticDataUpdated(CacheMetaData pMetaData, Dictionary<string, object> pData)
    {
        if (pData == null)
        {
            return;
        }
        // The dictionary is replaced, not merged, so keys absent from the new data vanish.
        m_Values = pData;
        if (OnValuesUpdated != null)
        {
            OnValuesUpdated();
        }
    }

    public bool TryGetValue(string pKey, out object pValue)
    {
        pValue = null;
        // Returns false with pValue null before loading finishes or when the key is missing.
        return m_Values != null && m_Values.TryGetValue(pKey, out pValue);
    }

    public int MaxSaveMeVideos()
    {
        int lValue;
        // The success flag is ignored, so an absent key returns whatever DictionaryUtils leaves in
        // lValue.
        DictionaryUtils.TryGetValue(m_Values, "MaxSaveMeVideos", out lValue);
        return lValue;
    }

    public int MaxFreeVideos()
    {
        int lValue;
        DictionaryUtils.TryGetValue(m_Values, "MaxFreeVideos", out lValue);
        return lValue;
    }

    /// <summary>
    /// Store item names of the daily login rewards, one a day of the streak.
    /// </summary>
    public string[] DailyRewardList()
    {
        return GetStringArray("DailyRewardList");
    }

    /// <summary>
    /// A new list on every call, so callers may change the weights they get.
    /// </summary>
    public List<BoxData> GetMysteryBoxRewards()
    {
        List<BoxData> lBoxes = new List<BoxData>();
        object lValue;
        // A missing key or a value that is not a list yields an empty list, never null.
        if (!TryGetValue("MysteryBoxRewards", out lValue) || !(lValue is List<object>))
        {
            return lBoxes;
        }
        foreach (object lBoxJson in (List<object>)lValue)
        {
            Dictionary<string, object> lBoxDict = lBoxJson as Dictionary<string, object>;
            string lTypeName;
            EMysteryBoxType lType;
            // A box is skipped if it is not an object, has no type string, or its type is not an
            // EMysteryBoxType name. Enum.TryParse here is case-sensitive.
            if (lBoxDict == null || !DictionaryUtils.TryGetValue(lBoxDict, "type", out lTypeName) || !Enum.TryParse(lTypeName, out lType))
            {
                Debug.LogError("[HTR2GlobalConfig] Skipped a mystery box without a known type");
                continue;
            }
            BoxData lBox = new BoxData { type = lType, prizes = new List<PrizeData>() };
            object lPrizes;
            // A box without a prizes list is still added, with an empty prizes list.
            if (lBoxDict.TryGetValue("prizes", out lPrizes) && lPrizes is List<object>)
            {
                foreach (object lPrizeJson in (List<object>)lPrizes)
                {
                    // Each prize is serialised back to JSON and parsed by JsonUtility, so only the
                    // fields PrizeData exposes to JsonUtility are filled.
                    lBox.prizes.Add(JsonUtility.FromJson<PrizeData>(MiniJSON.Json.Serialize(lPrizeJson)));
                }
            }
            lBoxes.Add(lBox);
        }
        return lBoxes;
    }

    string[] GetStringArray(string pKey)
    {
        object lValue;
        if (!TryGetValue(pKey, out lValue) || !(lValue is List<object>))
        {
            // Never null: a missing key or a value that is not a list gives an empty array.
            return new string[0];
        }
        List<object> lList = (List<object>)lValue;
        string[] lResult = new string[lList.Count];
        for (int i = 0; i < lList.Count; i++)
        {
            // Entries that are not strings become null, which keeps the length and positions. For
            // example, ["a", 3] gives ["a", null].
            lResult[i] = lList[i] as string;
        }
        return lResult;
    }
}
