/*
 * Main store screen built on ShopBase. Callers pass OpenOptions through ShowMenuWithOptions; these
 * are stored until ShowMenu reads the popup flag and the following frame builds the requested tab.
 * SelectTab is wrapped so the sales button shows only while sales exist and empty sales requests
 * go to gems. The title and highlights are updated after the base rebuild. A flag set by
 * SpringToMysteryBox is consumed on the grid's next layout to centre on a mystery box tile after a
 * delay, and HideMenu clears the options and runs the close callback once.
 */
using System;
using System.Collections.Generic;
using EvneDor.Store.Core;
using UnityEngine;
using System.Linq;

public class ShopMain : ShopBaseSingleton<ShopMain>
{
	public delegate void VoidCallback();
    [Serializable]
    private class TabInfo
    {
        public GameObject m_ButtonRoot;
        public string m_TitleSprite;
        public GameObject m_Highlight;
        [UILocalisation]
        public string m_TitleLocalisation;
    }

    /// <summary>
    /// Defaults used when the menu opens without options: the coins tab, shown as a popup.
    /// </summary>
    public class OpenOptions
    {
        public ShopBase.ETabs openTab = ShopBase.ETabs.CurrencyCoins;
        public bool isPopup = true;
    }

    [SerializeField]
    [Header("Shop Main")]
    private UILabel m_TitleLabel;
    [SerializeField]
    private UISprite m_TitleSprite;

    [SerializeField]
    private TabInfo m_TabCoins;
    [SerializeField]
    private TabInfo m_TabGems;
    [SerializeField]
    private TabInfo m_TabBoosts;
    [SerializeField]
    private TabInfo m_TabSales;
    [SerializeField]
    private PromoPopup m_StarterPackPopup;

    /// <summary>
    /// Set by SpringToMysteryBox; cleared once a mystery box tile is found or the menu hides.
    /// </summary>
    private bool springToMysetryBox = false;
    /// <summary>
    /// Options for the next show; read in ShowMenu and ShowMenu_InvokeNextFrame, and reset in
    /// HideMenu.
    /// </summary>
    private OpenOptions m_NextOptions;
	private VoidCallback m_CloseCallback; 

    protected override string m_ScreenName
    {
        get
        {
            return "ShopMain";
        }
    }

    public override void Awake()
    {
        base.Awake();
        // Every grid layout calls OnTableRepositioned, which is where a pending mystery box scroll
        // runs once tiles exist.
        m_storeGrid.onReposition += OnTableRepositioned;
    }

	/// <summary>
	/// When options are given, logs a Screen metric keyed by the tab name. The options and callback
	/// are stored before ShowMenu because the tab is built only on the following frame.
	/// </summary>
	public void ShowMenuWithOptions(OpenOptions lOptions = null, VoidCallback lVoidCallback = null)
    {
        if (lOptions != null) 
        {
            MetricsManager.LogEventWithParameters( "Screen", new Dictionary<string, string> { { lOptions.openTab.ToString(), "1" } } );
        }

        m_NextOptions = lOptions;
		m_CloseCallback = lVoidCallback;
        ShowMenu();
    }

    public override void ShowMenu()
    {
        // Calling ShowMenu directly therefore opens the coins tab as a popup.
        if (m_NextOptions == null)
        {
            m_NextOptions = new OpenOptions();
        }

        m_Popup = m_NextOptions.isPopup;

        base.ShowMenu();
    }
        
    public override void ShowMenu_InvokeNextFrame()
    {
        base.ShowMenu_InvokeNextFrame();

		// Restoring reselects the previously shown tab without forcing and clears the flag.
		if (m_RestorePanel) 
		{
			m_RestorePanel = false;
			SelectTab (m_CurrentTab);
			return;
		}

        // Without store data, an error message is shown and no tab is built; the store location is
        // set either way.
        if (StoreManager.Instance.StoreFrontList == null)
        {
            UISingletonScreen<Message>.Instance.DisplaySimpleMessage(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_Title.ToString()),
                LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Error_NoStoreData.ToString()), null, null);        
        }
        else
        {
            SelectTab(m_NextOptions.openTab, true);
        }

        StoreManager.Instance.ActiveStoreLocation = StoreManager.StoreLocation.Menu_Store;
    }

    public override void HideMenu()
    {
        base.HideMenu();

        springToMysetryBox = false;

        m_NextOptions = null;
        StoreManager.Instance.ActiveStoreLocation = StoreManager.StoreLocation.Unknown;

        // The callback runs once and is then cleared, so a later hide without a new callback calls
        // nothing.
        if (m_CloseCallback != null)
        {
            m_CloseCallback();
            m_CloseCallback = null;
        }
    }

    /// <summary>
    /// Button hooks that switch tabs without forcing, so tapping the current tab does nothing.
    /// </summary>
    public void OpenCurrencyCoinsCallback()
    {
        SelectTab(ETabs.CurrencyCoins);
    }

    public void OpenCurrencyGemsCallback()
    {
        SelectTab(ETabs.CurrencyGems);
    }

    public void OpenBoostsCallback()
    {
        SelectTab(ETabs.Boosts);
    }

    public void OpenSalesCallback()
    {
        SelectTab(ETabs.Sales);
    }

    private TabInfo GetTabInfo(ETabs tab)
    {
        switch (tab)
        {
            case ETabs.CurrencyCoins:
                return m_TabCoins;
            case ETabs.CurrencyGems:
                return m_TabGems;
            case ETabs.Boosts:
                return m_TabBoosts;
            case ETabs.Sales:
                return m_TabSales;
            default:
                return null;
        }
    }

    /// <summary>
    /// Checks for sales before the base rebuild. A request for an empty sales tab falls back to
    /// gems, and the sales button is shown or hidden to match, with its grid re-laid out.
    /// Afterwards the title comes from the tab's TabInfo, or is cleared for tabs without one such
    /// as Info, and only the selected tab's highlight stays on; the boosts highlight is optional.
    /// </summary>
    protected override void SelectTab(ETabs tab, bool forceRebuild = false)
    {
        var lSales = GetStoreItemsSales();
        var lFirst = lSales.FirstOrDefault();
        bool lAnySales = lFirst != null;
        if (tab == ETabs.Sales && !lAnySales)
        {
            tab = ETabs.CurrencyGems;
        }
        GetTabInfo(ETabs.Sales).m_ButtonRoot.SetActive(lAnySales);
        GetTabInfo(ETabs.Sales).m_ButtonRoot.GetComponentInParent<UIGrid>().repositionNow = true;

        base.SelectTab(tab, forceRebuild);

        TabInfo lTabInfo = GetTabInfo(tab);
        if (lTabInfo != null)
        {
            m_TitleLabel.text = LocalisationManager.Instance.GetLocalisation(lTabInfo.m_TitleLocalisation);
            UI.Instance.SetSprite(m_TitleSprite, lTabInfo.m_TitleSprite);
        }
        else
        {
            m_TitleLabel.text = string.Empty;
            m_TitleSprite.atlas = null;
            m_TitleSprite.spriteName = null;
        }


        m_TabGems.m_Highlight.SetActive(tab == ETabs.CurrencyGems);
        m_TabCoins.m_Highlight.SetActive(tab == ETabs.CurrencyCoins);
        if (m_TabBoosts.m_Highlight)
            m_TabBoosts.m_Highlight.SetActive(tab == ETabs.Boosts);
        m_TabSales.m_Highlight.SetActive(tab == ETabs.Sales);
    }

    /// <summary>
    /// Enables the spring panel, centres the scroll view's first child on the tile, and subscribes
    /// SpringToMysteryBoxComplete to run when centring finishes.
    /// </summary>
    public void ScrollToItemDelayed(StoreItemTile data)
    {
        UIScrollView lGridScrollView = m_storeGrid.transform.parent.GetComponent<UIScrollView>();
        SpringPanel lGridSpringPanel = lGridScrollView.GetComponent<SpringPanel>();

        //Apparently SpringPanel's enable is taken into consideration - makes sense!
        lGridSpringPanel.enabled = true;

        UICenterOnChild lCenterOnChild = lGridScrollView.transform.GetChild(0).GetComponent<UICenterOnChild>();
        lCenterOnChild.CenterOn(data.transform);
        lCenterOnChild.onFinished += SpringToMysteryBoxComplete;
    }

    /// <summary>
    /// Removes its own subscription and turns centring off again, matching the base class, which
    /// disables centring when the menu shows.
    /// </summary>
    void SpringToMysteryBoxComplete()
    {
        UIScrollView lGridScrollView = m_storeGrid.transform.parent.GetComponent<UIScrollView>();
        UICenterOnChild lCenterOnChild = lGridScrollView.transform.GetChild(0).GetComponent<UICenterOnChild>();

        //Unregister for future spring stops.
        lCenterOnChild.onFinished -= SpringToMysteryBoxComplete;
        lCenterOnChild.enabled = false;
    }

    public void SpringToMysteryBox()
    {
        springToMysetryBox = true;
    }

    /// <summary>
    /// Acts only while the flag is set. It finds the first tile whose item name starts with
    /// MysteryBox_, turns centring on, schedules ScrollToItemDelayed 0.3 seconds later through
    /// InvokeFF, and clears the flag. With no such tile, the flag stays set for the next layout.
    /// </summary>
    void OnTableRepositioned()
    {
        if (springToMysetryBox == true)
        {
            UIScrollView lGridScrollView = m_storeGrid.transform.parent.GetComponent<UIScrollView>();

            for (int i = 0; i < m_storeGrid.transform.childCount; i++)
            {
                StoreItemTile lTile = m_storeGrid.transform.GetChild(i).GetComponent<StoreItemTile>();
                if (lTile != null && lTile.StoreItem != null && lTile.StoreItem.Name.StartsWith("MysteryBox_"))
                {
                    UICenterOnChild lCenterOnChild = lGridScrollView.transform.GetChild(0).GetComponent<UICenterOnChild>();
                    lCenterOnChild.enabled = true;
                    this.InvokeFF("ScrollToItemDelayed", 0.3f, new object[] { lTile });
                    springToMysetryBox = false;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Returns the first enabled BoostIAP item, in front order, that the user has no purchase
    /// record for. Returns null if the front is missing or every item is disabled or bought. Unlike
    /// GetStoreItemsBoostIAP, it ignores tags, hidden state and consumability.
    /// </summary>
    public StoreItem GetActiveIAPPack()
    {
        var lFront = StoreManager.Instance.GetStoreFront("BoostIAP");
        if (lFront != null)
        {
            for (int i=0; i<lFront.Items.Length; i++)
            {
                if (lFront.Items[i].ItemEnabled)
                {
                    bool lBought = User.Instance.CheckPurchase(lFront.Items[i].ItemId);
                    if (lBought)
                        continue;

                    return lFront.Items[i];
                }
            }
        }
        return null;
    }
}
