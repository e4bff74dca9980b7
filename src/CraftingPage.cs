/*
 * Runs the crafting screen as a set of tabbed sub-pages, with at most one current at a time.
 * ShowMenu records the requested or default tab, and ShowMenu_InvokeNextFrame then shows it.
 * HideMenu remembers the open tab so a later open returns to it, calls CraftingClosed on every
 * sub-page, and resets to the default tab once the screen has left the screen stack. Tab buttons
 * go through ShowPage unless SetButtonsLocked has locked them.
 */
using UnityEngine;
using System;

public class CraftingPage : UISingletonScreen<CraftingPage>, ISubMenuInterstitialSpace
{
    #region Data

    #region Pages
    public enum Page
    {
        None,
        Crafting,
        Recipes,
        Store
    }

    /// <summary>
    /// One tab entry. ShowPage matches PageType, and the highlight and localised title follow
    /// whichever entry is current.
    /// </summary>
    [Serializable]
    public class SubPage
    {
        public CraftingPage.Page PageType;
        public CraftingSubPageBase PageObject;
        public GameObject ButtonHighlight;

        [UILocalisation]
        public string PageTitle;
    }

    /// <summary>
    /// Base for each tab's content. Update runs once per frame for the current page only, and
    /// CraftingClosed is called on every page when the whole screen hides.
    /// </summary>
    public abstract class CraftingSubPageBase : MonoBehaviour
    {
        public virtual void Update() { }
        public virtual void Show() { this.gameObject.SetActive(true); }
        public virtual void Hide() { this.gameObject.SetActive(false); }
        public virtual void CraftingClosed() { }
    }
    #endregion
    #endregion

    #region Public Variables

    [SerializeField, UnityEngine.Header("- General -")]
    private MiderelInventoryDisplay m_InventoryDisplay;
    [SerializeField]
    private MiderelCraftingTable m_CraftingDisplay;
    [SerializeField]
    private GameObject m_PrimaryWindow;
    [SerializeField]
    private Page m_DefaultPage;

    [SerializeField, UnityEngine.Header("- Pages -")]
    private SubPage[] m_Pages;

    [SerializeField]
    private UILabel    m_Titlelabel;

    protected override string m_ScreenName
    {
        get { return "Crafting"; }
    }

    /// <summary>
    /// Falls back to a scene search when no reference is serialized. If nothing is found the field
    /// stays null, so the search runs again on the next access.
    /// </summary>
    public MiderelCraftingTable CraftingDisplay
    {
        get
        {
            if(m_CraftingDisplay == null)
            {
                m_CraftingDisplay = FindObjectOfType<MiderelCraftingTable>();
            }
            return m_CraftingDisplay;
        }
    }

    public MiderelInventoryDisplay InventoryDisplay
    {
        get
        {
            if(m_InventoryDisplay == null)
            {
                m_InventoryDisplay = FindObjectOfType<MiderelInventoryDisplay>();
            }
            return m_InventoryDisplay;
        }
    }

    /// <summary>
    /// Sub-menu adverts stay blocked until the crafting tutorial is complete.
    /// </summary>
    public bool BlockSubMenuAdverts
    {
        get
        {
            return !SingletonMonoBehaviour<CraftingTutorial>.Instance.TutorialComplete;
        }
    }

    #endregion

    #region Private Variables

    /// <summary>
    /// Null while the screen is hidden, because HideMenu clears it after hiding the page.
    /// </summary>
    private SubPage m_CurrentPage;
    /// <summary>
    /// Tab to show on the next open. ShowMenu turns None into m_DefaultPage, so passing Page.None
    /// to ShowMenu(Page) opens the default tab.
    /// </summary>
    private Page m_ShowOnOpen;
    private bool m_Locked;

    #endregion

    #region Public Methods

    public void ShowMenu(Page lPage)
    {
        m_ShowOnOpen = lPage;
        ShowMenu();
    }

    public override void ShowMenu()
    {
        if(m_ShowOnOpen == Page.None)
        {
            m_ShowOnOpen = m_DefaultPage;
        }
        base.ShowMenu();
        m_PrimaryWindow.SetActive(true);
    }

    public override void ShowMenu_InvokeNextFrame()
    {
        base.ShowMenu_InvokeNextFrame();
        ShowPage(m_ShowOnOpen);
    }

    public override void HideMenu()
    {
        // Storing the open tab here is what lets a reopen land on the same tab while the screen is
        // still in the stack.
        if(m_CurrentPage != null)
        {
            m_CurrentPage.PageObject.Hide();
            m_CurrentPage.ButtonHighlight.SetActive(false);
            m_ShowOnOpen = m_CurrentPage.PageType;
        }
        m_CurrentPage = null;
        m_PrimaryWindow.SetActive(false);
        // Every page is told, not only the one that was showing, so each can release what it built
        // while the screen was open.
        for(int i = 0; i < m_Pages.Length; i++)
        {
            m_Pages[i].PageObject.CraftingClosed();
        }
        Resources.UnloadUnusedAssets();
        base.HideMenu();

        // If the screen is still stacked after base.HideMenu, the remembered tab is kept.
        // Otherwise the next open starts on m_DefaultPage, for example after leaving on Store.
        if(!UIScreen.IsScreenInStack(this))
        {
            m_ShowOnOpen = m_DefaultPage;
        }
    }

    /// <summary>
    /// Choosing the current tab does nothing, and an unknown page type changes nothing. If several
    /// entries share a type, each is shown in turn and the last one stays current.
    /// </summary>
    private void ShowPage(Page lPage)
    {
        if(m_CurrentPage != null && m_CurrentPage.PageType == lPage)
        {
            return;
        }
        for(int i = 0; i < m_Pages.Length; i++)
        {
            if(m_Pages[i].PageType == lPage)
            {
                if(m_CurrentPage != null)
                {
                    m_CurrentPage.PageObject.Hide();
                    m_CurrentPage.ButtonHighlight.SetActive(false);
                }
                m_CurrentPage = m_Pages[i];
                m_CurrentPage.PageObject.Show();
                m_CurrentPage.ButtonHighlight.SetActive(true);
                m_Titlelabel.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(m_CurrentPage.PageTitle);
            }
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Tab callbacks are ignored while locked. The home tab closes the whole screen instead of
    /// switching page.
    /// </summary>
    public void HomeTab_Callback()
    {
        if(!m_Locked)
        {
            HideMenu();
        }
    }

    public void RecipeTab_Callback()
    {
        if(!m_Locked)
        {
            ShowPage(Page.Recipes);
        }
    }

    public void CraftingTab_Callback()
    {
        if(!m_Locked)
        {
            ShowPage(Page.Crafting);
        }
    }

    public void StoreTab_Callback()
    {
        if(!m_Locked)
        {
            ShowPage(Page.Store);
        }
    }

    public void SetButtonsLocked(bool lLocked)
    {
        m_Locked = lLocked;
    }

    /// <summary>
    /// A sub-page's Update is a public Unity message, so Unity already calls it while the page
    /// object is active and enabled. This call covers only the case where it is not, which keeps
    /// the current page from getting two calls in one frame.
    /// </summary>
    private void Update()
    {
        if(m_CurrentPage != null && !m_CurrentPage.PageObject.isActiveAndEnabled)
        {
            m_CurrentPage.PageObject.Update();
        }
    }

    /// <summary>
    /// Back is ignored until the crafting tutorial is complete.
    /// </summary>
    protected override void BackButton()
    {
        if(SingletonMonoBehaviour<CraftingTutorial>.Instance.TutorialComplete)
        {
            base.BackButton();
        }
    }

    #endregion
}
