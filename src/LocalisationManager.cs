using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Localised text by key. English (Resources/Localisation/en) is the base; the language chosen in
/// the GameLanguage setting is read over it from its own file when it has one. A key with no text
/// shows the key itself.
/// </summary>
public class LocalisationManager : SingletonMonoBehaviour<LocalisationManager>
{
	private const string kDefaultLanguage = "en";

	private const string kLanguageSetting = "GameLanguage";

	public Action LoadLanguageCallback;

	private Dictionary<string, string> m_Texts;

	private string m_CurrentLanguage;

	public string CurrentLanguage
	{
		get
		{
			Load();
			return m_CurrentLanguage;
		}
	}

	/// <summary>
	/// Loads the chosen language; the choice takes effect on the next Init.
	/// </summary>
	public void Init()
	{
		m_Texts = null;
		Load();
		if (LoadLanguageCallback != null)
		{
			LoadLanguageCallback();
		}
	}

	public string GetLocalisation(string pKey)
	{
		Load();
		string lText;
		if (pKey != null && m_Texts.TryGetValue(pKey, out lText))
		{
			return lText;
		}
		return pKey;
	}

	public string GetLocalisation(LocalisationEnum pKey)
	{
		return GetLocalisation(pKey.ToString());
	}

	public string GetLocalisation(LocalisationEnum pKey, params object[] pArgs)
	{
		return string.Format(GetLocalisation(pKey.ToString()), pArgs);
	}

	/// <summary>
	/// The key's "_Plural" text for any count but one, falling back to the key's own text.
	/// </summary>
	public string GetLocalisationPlural(string pKey, int pCount)
	{
		if (pCount != 1 && HasLocalisation(pKey + "_Plural"))
		{
			return GetLocalisation(pKey + "_Plural");
		}
		return GetLocalisation(pKey);
	}

	public bool HasLocalisation(string pKey)
	{
		Load();
		return pKey != null && m_Texts.ContainsKey(pKey);
	}

	/// <summary>
	/// The two-letter language code, e.g. "pt" for pt_br and "en" for us.
	/// </summary>
	public string GetLocalisationAs2CharCode()
	{
		string lLanguage = CurrentLanguage;
		return lLanguage == "us" ? "en" : lLanguage.Substring(0, 2);
	}

	private void Load()
	{
		if (m_Texts != null)
		{
			return;
		}
		m_CurrentLanguage = PlayerPrefs.GetString(kLanguageSetting, kDefaultLanguage);
		if (!IsLanguage(m_CurrentLanguage))
		{
			m_CurrentLanguage = kDefaultLanguage;
		}
		m_Texts = new Dictionary<string, string>();
		AddTexts(kDefaultLanguage);
		if (m_CurrentLanguage != kDefaultLanguage)
		{
			AddTexts(m_CurrentLanguage);
		}
	}

	// The game's languages are those with a Language_<code> key.
	private static bool IsLanguage(string pCode)
	{
		return !string.IsNullOrEmpty(pCode) && pCode != "Reset" && Enum.IsDefined(typeof(LocalisationEnum), "Language_" + pCode);
	}

	private void AddTexts(string pLanguage)
	{
		TextAsset lFile = Resources.Load<TextAsset>("Localisation/" + pLanguage);
		if (lFile == null || string.IsNullOrEmpty(lFile.text))
		{
			return;
		}
		Dictionary<string, object> lTexts = MiniJSON.Json.Deserialize(lFile.text) as Dictionary<string, object>;
		if (lTexts == null)
		{
			MoonBug.LogError("[Localisation] Unreadable file for " + pLanguage);
			return;
		}
		foreach (KeyValuePair<string, object> lText in lTexts)
		{
			m_Texts[lText.Key] = lText.Value as string;
		}
	}
}
