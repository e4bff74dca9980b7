/*
 * Lists the supported languages as buttons. Picking one hides the popup, shows a message that a
 * reset is needed, and stores the code under the "GameLanguage" player preference.
 */
using UnityEngine;

public class LanguagePopup : UISingletonScreen<UIScreen>
{
    public UITable m_table;
    public GameObject m_languageRowPrefab;
    /// <summary>
    /// Language codes: each is looked up as "Language_" plus the code for its display name, and
    /// passed to SwitchLanguage when its row is clicked.
    /// </summary>
    readonly string[] _allLanguages = 
        { 
           "en",
           "us",
           "fr",
           "it",
           "de",
           "es",
           "no",
           "sv",
           "fi",
           "da",
           "pt",
           "pt_br",
           "ru",
           "tr",
           "th",
           "pl",
           "vi",
           "zh_cn",
        };

    protected override string m_ScreenName
    {
        get {  return "Language"; }
    }

    public override void ShowMenu_InvokeNextFrame()
    {
        base.ShowMenu_InvokeNextFrame();

        CreateLanguageList();
    }

    /// <summary>
    /// Old rows are destroyed first, so reopening doesn't duplicate them. The loop runs from the
    /// last code to the first, so rows are attached in reverse array order before the table
    /// repositions and the grid is reset.
    /// </summary>
    void CreateLanguageList()
    {
        Generic.DestroyChildren(m_table.transform);

        int lLanguageCount = _allLanguages.Length;

        while(--lLanguageCount >= 0)
        {
            GameObject lLanguageRow = Instantiate(m_languageRowPrefab) as GameObject;

            UILabel lLanguageName = lLanguageRow.transform.GetComponentInChildren<UILabel>();
            lLanguageName.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation("Language_" + _allLanguages[lLanguageCount]);

            UIButton lLanguageSelectButton = lLanguageRow.transform.GetComponentInChildren<UIButton>();

            // The delegate finds SwitchLanguage by name and binds this row's code as its single
            // parameter.
            EventDelegate lLanguageButtonClicked = new EventDelegate(this, "SwitchLanguage");
            lLanguageButtonClicked.parameters[0] = new EventDelegate.Parameter(_allLanguages[lLanguageCount]);
            lLanguageSelectButton.onClick.Add(lLanguageButtonClicked);

            Generic.ObjectAttach(lLanguageRow.transform, m_table.transform);
        }

        m_table.Reposition();
        m_table.GetComponent<FFGrid>().ResetPosition();
    }

    // Store the chosen game language and tell the player that a reset is needed
    void SwitchLanguage(string lang)
    {
        HideMenu();

        UISingletonScreen<Message>.Instance.DisplaySimpleMessage(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Language.ToString()),
            SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Language_Reset.ToString()), null, null);

        // Only the preference is written here; nothing in this method reloads the localisation.
        PlayerPrefs.SetString("GameLanguage", lang);
    }
}
