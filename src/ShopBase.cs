/*
 * Builds the contents of a store screen's single item grid from store fronts that StoreManager
 * looks up by name. SelectTab is the entry point: it clears the grid, fills it with tiles for the
 * chosen tab, lays the grid out again, and records the tab in m_CurrentTab. The tiles come from
 * the filtering queries or from the boosts and info builders. The queries combine static checks
 * for visibility, ownership, meta tags and tutorial gating, so purchased non-consumables and
 * tutorial-only items stay out of the lists. When a non-consumable purchase completes, the current
 * tab is rebuilt with forceRebuild so the bought item disappears.
 */
using System;
using System.Collections.Generic;
using EvneDor.MiderelTrollRace2.StoreItems;
using EvneDor.Store.Core;
using System.Linq;
using UnityEngine;

public abstract class ShopBase : UIScreen
{
    /// <summary>
    /// Meta tag values matched by HasAnyMetaTag; an item appears on the coins, gems or boost IAP
    /// lists only if one of its meta tags equals one of these.
    /// </summary>
    public const string kTag_ShopTag_BoostIAP = "ShopTab_BoostIAP";
    public const string kTag_ShopTag_Coins = "ShopTab_Coins";
    public const string kTag_ShopTag_Gems = "ShopTab_Gems";

    /// <summary>
    /// Tabs handled by SelectTab; None is the starting value of m_CurrentTab, so the first
    /// SelectTab call for any other tab always rebuilds.
    /// </summary>
    public enum ETabs
    {
        Boosts,
        Sales,
        CurrencyCoins,
        CurrencyGems,
        Info,
        None
    }

    /// <summary>
    /// Last tab built by SelectTab, compared with the requested tab to skip rebuilding a tab that
    /// is already shown.
    /// </summary>
    protected ETabs m_CurrentTab = ETabs.None;

    [Header("Global")]
    public UITable m_storeGrid;
    public StoreItemTile m_StoreItemTemplate;
	public ShopBase.Headers[] m_SpecificHeadings;
	public GameObject m_FallbackHeadingPrefab;
    public GameObject m_iapPackTemplate;
	[SerializeField]
    protected UIScrollView m_GridScrollView;
    public string[] m_TieredIAP;

    [Header("China Build")]
    public GameObject m_InfoTabRoot;
    public GameObject m_InfoButton;
    public string[] m_TieredIAPChina;
    public GameObject m_ChinaTelecomButtonsRoot;

    [Header("Sounds")]
    public AudioClip m_coinsSpendSound;
    public AudioClip m_gemsSpendSound;
    public AudioClip m_iapSpendSound;

    public Action<ShopBase> OnHidden;


	/// <summary>
	/// When set, ShowMenu_InvokeNextFrame returns before disabling the centering components, and
	/// ShopMain reselects the current tab instead of the requested one.
	/// </summary>
	protected bool m_RestorePanel;

    public override void ShowMenu()
    {
        base.ShowMenu();
    }

    public override void ShowMenu_InvokeNextFrame()
    {
        base.ShowMenu_InvokeNextFrame();

        if (m_RestorePanel)
	        return;

        // Disable it for better performance.
        UICenterOnChild[] centering = GetComponentsInChildren<UICenterOnChild>(true);
        for (int index = 0; index < centering.Length; ++index)
        {
            centering[index].enabled = false;
        }
    }

    public override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Unparents the object before destroying it because Unity's Destroy only takes effect later in
    /// the frame, so the grid would otherwise still count it when ordering its children.
    /// </summary>
    private void DestroyTabButton(GameObject lRoot)
    {
        if (lRoot)
        {
            lRoot.transform.parent = null; //detach from grid to remove state ordering
            Destroy(lRoot);
        }
    }

    /// <summary>
    /// OnHidden is raised before the grid is emptied, so listeners still see the last tab's tiles;
    /// m_CurrentTab is not reset here.
    /// </summary>
    public override void HideMenu()
    {
        base.HideMenu();

        if (OnHidden != null)
            OnHidden(this);

        if (m_storeGrid)
        {
            Generic.DestroyChildren(m_storeGrid.gameObject);
        }
    }

    /// <summary>
    /// Each time the view becomes active, tiles for non-consumables the user already owns are
    /// removed.
    /// </summary>
    public override void ViewChange(bool lStatus)
    {
        base.ViewChange(lStatus);

        if (lStatus)
            HidePurchasedNonConsumables();
    }

    [ContextMenu("Hide Purchased Non-Consumables")]
    public virtual void HidePurchasedNonConsumables()
    {
        StoreItemTile[] lGridTiles = m_storeGrid.GetComponentsInChildren<StoreItemTile>();
        List<Transform> lChildren = m_storeGrid.GetChildList();
        // Walks the grid's child transforms; children without a StoreItemTile, such as headers,
        // stay in place, and because destroyed tiles vanish at frame end, repositionNow asks the
        // table to lay out again.
        for (int i = 0; i < lChildren.Count; ++i)
        {
            StoreItemTile lTile = lChildren[i].GetComponent<StoreItemTile>();
            if (lTile && !lTile.StoreItem.Consumable && User.Instance.CheckPurchase(lTile.StoreItem.ItemId))
            {
                Destroy(lTile.gameObject);
                m_storeGrid.repositionNow = true;
            }
        }
    }

    /// <summary>
    /// Rebuilds only when the tab differs from m_CurrentTab or forceRebuild is true; for example,
    /// OnPurchaseComplete passes the same tab with true. A tab with no case, such as None, leaves
    /// the grid empty but still becomes m_CurrentTab.
    /// </summary>
    protected virtual void SelectTab(ETabs tab, bool forceRebuild = false)
    {
        if (m_CurrentTab != tab || forceRebuild == true)
        {
            ResetTab();
            switch (tab)
            {
                case ETabs.Boosts:
                    PopulateBoostsTab(m_storeGrid);
                    break;

                case ETabs.Sales:
                    AddStoreItemsToShopTab(m_storeGrid, GetStoreItemsSales());
                    break;

                case ETabs.CurrencyCoins:
                    AddStoreItemsToShopTab(m_storeGrid, GetStoreItemsCurrency(kTag_ShopTag_Coins));
                    break;

                case ETabs.CurrencyGems:
                    AddStoreItemsToShopTab(m_storeGrid, GetStoreItemsCurrency(kTag_ShopTag_Gems));
                    break;

                case ETabs.Info:
                    PopulateInfoTab(m_storeGrid);
                    break;
            }

            ResetList(m_storeGrid);            
            m_CurrentTab = tab;
        }
    }

    /// <summary>
    /// Lazy query over the Currency front that reruns on each enumeration. An item passes if it is
    /// enabled and not hidden, is not an owned non-consumable, carries at least one given tag and
    /// is not gated by the tutorial. With no tags passed, no item passes.
    /// </summary>
    public IEnumerable<StoreItem> GetStoreItemsCurrency(params string[] lAnyShopTag)
    {
        StoreFront lFront = StoreManager.Instance.GetStoreFront("Currency");

        return lFront.Items.Where(lItem => IsItemVisible(lItem) 
                                            && !IsItemPurchased(lItem) 
                                            && HasAnyMetaTag(lItem, lAnyShopTag)
                                            && !IsItemHiddenByTutorial(lItem));
    }

    /// <summary>
    /// Same filter over the BoostIAP front, limited to items tagged kTag_ShopTag_BoostIAP.
    /// </summary>
    public IEnumerable<StoreItem> GetStoreItemsBoostIAP()
    {
        StoreFront lFront = StoreManager.Instance.GetStoreFront("BoostIAP");

        return lFront.Items.Where(lItem => IsItemVisible(lItem) 
                                            && !IsItemPurchased(lItem) 
                                            && HasAnyMetaTag(lItem, kTag_ShopTag_BoostIAP)
                                            && !IsItemHiddenByTutorial(lItem));
    }

    /// <summary>
    /// Sales list: every eligible boost IAP item first, then coin or gem items whose IsDiscounted
    /// is set; ToArray turns the result into a finished array rather than a lazy query.
    /// </summary>
    public IEnumerable<StoreItem> GetStoreItemsSales()
    {
        StoreFront lFront = StoreManager.Instance.GetStoreFront("Currency");

        return GetStoreItemsBoostIAP().
                    Concat(GetStoreItemsCurrency(kTag_ShopTag_Coins, kTag_ShopTag_Gems).Where(lItem => lItem.IsDiscounted)).
                    ToArray();
    }

    /// <summary>
    /// Clears every grid child and hides the info panel; SelectTab calls it before each rebuild,
    /// and the boosts and info builders call it again themselves.
    /// </summary>
    private void ResetTab()
    {
        Generic.DestroyChildren(m_storeGrid.gameObject);
        if (m_InfoTabRoot)
        {
            m_InfoTabRoot.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the info panel instead of tiles; the operator button group is shown only when the SDK
    /// helper reports one specific operator string.
    /// </summary>
    private void PopulateInfoTab(UITable lStoreGrid)
    {
        ResetTab();
        bool isChinaCountryCode = MyGamezSDKHelper.Instance.GetOperator() == "ChinaTelecom";
        m_ChinaTelecomButtonsRoot.SetActive(isChinaCountryCode);

        m_InfoTabRoot.SetActive(true);
    }

    public static bool IsItemVisible(StoreItem lItem)
    {
        return lItem.ItemEnabled && !lItem.IsHidden();
    }

    /// <summary>
    /// Only non-consumables with a purchase record for their id count as purchased, so consumables
    /// can always be bought again.
    /// </summary>
    public static bool IsItemPurchased(StoreItem lItem)
    {
        return !lItem.Consumable && User.Instance.CheckPurchase(lItem.ItemId);
    }

    /// <summary>
    /// Only the first ObjectTagRewardPackage among the rewards is checked. An item tagged Tutorial
    /// is hidden unless a PurchaseTutorial screen exists and reports its tutorial active; items
    /// without such a package are never hidden here.
    /// </summary>
    public static bool IsItemHiddenByTutorial(StoreItem lItem)
    {
        if (lItem.Rewards.Any(i => i.GetType() == typeof(ObjectTagRewardPackage)))
        {
            ObjectTagRewardPackage lPackage = lItem.Rewards.First(i => i.GetType() == typeof(ObjectTagRewardPackage)) as ObjectTagRewardPackage;
            if (lPackage.decryptedTag == "Tutorial")
            {
                if (UISingletonScreen<PurchaseTutorial>.Instance == null || !UISingletonScreen<PurchaseTutorial>.Instance.IsTutorialActive())
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// True when any of the item's meta tags equals any given tag, e.g. an item tagged ShopTab_Gems
    /// passes a filter of ShopTab_Coins and ShopTab_Gems.
    /// </summary>
    public static bool HasAnyMetaTag(StoreItem lItem, params string[] lAnyShopTag)
    {
        return lItem.GetMetaTags().Any(lMetaTag => lAnyShopTag.Contains(lMetaTag));
    }

    /// <summary>
    /// Creates one tile per item in enumeration order, prefixing each name with the item's own
    /// store front, so mixed lists such as sales get distinct prefixes. The tile callback runs
    /// OnPurchaseComplete first, then the optional extra callback.
    /// </summary>
    private void AddStoreItemsToShopTab(UITable lStoreGrid, IEnumerable<StoreItem> lStoreItems, StoreItemTile.PurchaseCallback lPurchasedCallback = null)
    {
        StoreItemTile lLastTile = null;
        foreach (StoreItem lStoreItem in lStoreItems)
        {
            StoreFront lFront = StoreManager.Instance.GetStoreFrontByItemId(lStoreItem.ItemId);
            lLastTile = _CreateTile(m_StoreItemTemplate, lStoreItem, lStoreItem.Name, lFront.Name + "_{0}", lStoreGrid);

            lLastTile.Init(lStoreItem, lFront.Name, (lPurchasedItem) => { OnPurchaseComplete(lPurchasedItem); if (lPurchasedCallback != null) { lPurchasedCallback(lPurchasedItem); } });
        }
    }

    /// <summary>
    /// Adds every enabled item of the Boosts front, then one upgrade tile per pickup; if either
    /// front is missing, its part is skipped.
    /// </summary>
    public void PopulateBoostsTab(UITable lStoreGrid)
    {
        ResetTab();

        StoreItemTile lLastTile = null;
        StoreFront lFront = null;

        lFront = StoreManager.Instance.GetStoreFront("Boosts");
        if (lFront != null)
        {
            for (int i = 0; i < lFront.Items.Length; ++i)
            {
                if (lFront.Items[i].ItemEnabled)
                {
                    lLastTile = _CreateTile(m_StoreItemTemplate, lFront.Items[i], lFront.Items[i].Name, "Boosts_{0}", lStoreGrid);
                    lLastTile.Init(lFront.Items[i], lFront.Name, null);
                }
            }
        }

        lFront = StoreManager.Instance.GetStoreFront("Upgrades");

        if (lFront != null)
        {
            int lCurrentLevel = 0;
            // One tile per pickup, from Miderel up to but not including MAX.
            for (ePickups lPickup = ePickups.Miderel; lPickup < ePickups.MAX; ++lPickup)
            {
                // The pickup's stored level comes from the user setting Upgrade_<pickup>, and the
                // tile first looks for the next level.
                User.Instance.GetSetting(string.Format("Upgrade_{0}", lPickup.ToString()), out lCurrentLevel);

                StoreItem lItem = StoreManager.Instance.FindItemUpgrade(lFront, lPickup.ToString(), lCurrentLevel + 1);

                // If the next level has no item, steps down one level at a time until an item is
                // found or the level drops below zero; e.g. stored level 5 with no level 6 item
                // tries 5, then 4.
                while (lItem == null && lCurrentLevel >= 0)
                {
                    lItem = StoreManager.Instance.FindItemUpgrade(lFront, lPickup.ToString(), lCurrentLevel);
                    --lCurrentLevel;
                }

                if (lItem != null && lItem.ItemEnabled)
                {
                    lLastTile = _CreateTile(m_StoreItemTemplate, lItem, lPickup.ToString(), "Upgrade_{0}", lStoreGrid);
                    lLastTile.Init(lItem, lFront.Name, null);

                    // Overrides the Upgrade_<id> name that _CreateTile gave the tile.
                    lLastTile.gameObject.name = lPickup.ToString();
                }
                else
                {
                    MoonBug.Log(string.Format("[Shop] Failed to find upgrade StoreItem for {0} ", lPickup), false);
                }
            }
        }

        // SelectTab also lays the grid out after this returns, so a Boosts rebuild lays it out
        // twice.
        ResetList(lStoreGrid);
    }

    private void ResetList(UITable lStoreGrid)
    {
        // Reposition runs first so the FFGrid reset works on the new child layout.
        lStoreGrid.Reposition();
		//Force ResetPosition if grid is connected with UI Scrollview
		FFGrid ffGrid = lStoreGrid.GetComponent<FFGrid>();
		if (ffGrid != null)
		{
			ffGrid.ResetPosition();
			//this will reset the scroll view hover effect to the right index.
			ffGrid.NewList();
		}
	}

    /// <summary>
    /// Uses the first heading whose Name equals the localisation key, or m_FallbackHeadingPrefab if
    /// none matches. The instance is attached to the grid on the grid's layer, and its label gets
    /// the localised text.
    /// </summary>
    private void SetupTitle(string lLocalisedName)
    {
		GameObject lHeading = null;
		for (int i = 0; i < m_SpecificHeadings.Length; i++)
		{
			if (m_SpecificHeadings[i].Name == lLocalisedName)
			{
				lHeading = m_SpecificHeadings[i].HeadingPrefab;
				break;
			}
		}

		if (lHeading == null)
			lHeading = m_FallbackHeadingPrefab;
		
		GameObject lTitle = Instantiate(lHeading) as GameObject;
        UIUtil.SetLayerRecursive(lTitle, m_storeGrid.transform.gameObject.layer);
        lTitle.name = string.Format("Header{0}", lLocalisedName);
        Transform lTitleTransform = lTitle.transform;
        Generic.ObjectAttach(lTitleTransform, m_storeGrid.transform);

        lTitle.GetComponentInChildren<UILabel>().text = LocalisationManager.Instance.GetLocalisation(lLocalisedName);
    }

    /// <summary>
    /// Rebinds the button to a single click delegate that carries lStoreItem as its first
    /// parameter. With no existing handlers, it targets PurchaseCallback on this shop. Otherwise it
    /// keeps the first handler's target and method and drops the rest. The target method must take
    /// a parameter, since parameters[0] is written.
    /// </summary>
    public void SetupBuyButtonFull(UIButton lButtonRoot, StoreItem lStoreItem, string lStoreFrontName, PriceRewardLabel lPriceLabel = null)
    {
        if (lButtonRoot == null)
            return;

        EventDelegate lCallback = null; 
        if (lButtonRoot.onClick == null || lButtonRoot.onClick.Count == 0 )
            lCallback = new EventDelegate(this, "PurchaseCallback");
        else
            lCallback = new EventDelegate(lButtonRoot.onClick[0].target, lButtonRoot.onClick[0].methodName);
        lCallback.parameters[0].value = lStoreItem;
        lButtonRoot.onClick = new List<EventDelegate> { lCallback };

        SetupBuyButtonSounds(lButtonRoot, lStoreItem);

        if (lPriceLabel != null)
        {
            lPriceLabel.SetFromItem(lStoreItem);
        }
    }

    /// <summary>
    /// Picks the spend sound from the type of the item's first cost only; other cost types leave
    /// the clip as it is, and the item must have at least one cost.
    /// </summary>
    public void SetupBuyButtonSounds(UIButton lButtonRoot, StoreItem lStoreItem)
    {
        if (lButtonRoot == null)
            return;

        UIPlaySound lPlaySound = lButtonRoot.GetComponentInChildren<UIPlaySound>();
        if (lPlaySound != null)
        {
            if (lStoreItem.Costs[0] is CoinPackage)
            {
                lPlaySound.audioClip = m_coinsSpendSound;
            }
            else if (lStoreItem.Costs[0] is GemPackage)
            {
                lPlaySound.audioClip = m_gemsSpendSound;
            }
            else if (lStoreItem.Costs[0] is InAppPurchaseCost)
            {
                lPlaySound.audioClip = m_iapSpendSound;
            }
        }
    }

    /// <summary>
    /// Starts a purchase through StoreManager, which reports completion to OnPurchaseComplete.
    /// </summary>
    public void PurchaseCallback(StoreItem lItem)
    {
        StoreManager.Instance.Purchase(lItem, OnPurchaseComplete, null);
    }

    public virtual void OnMoreInfo()
    {
        UISingletonScreen<DisclaimerPopup>.Instance.ShowMenu();
    }

    public virtual void OnMoreGamez()
    {

    }

    private void OnPurchaseComplete(StoreItem lItem)
    {
        // Consumables leave the list unchanged.
        if (lItem.Consumable == false)
            SelectTab(m_CurrentTab, true); // Non-consumables are removed from the buy list 
    }

    /// <summary>
    /// With a prefab, instantiates it under the grid on the grid's layer. The name is lNamePrefix
    /// formatted with the item id, or itemName when there is no item; e.g. "Boosts_{0}" with id 12
    /// gives Boosts_12. Without a prefab, it looks up an existing child by that same name. Returns
    /// null when neither step yields an object; any object found or created is activated.
    /// </summary>
    private StoreItemTile _CreateTile(StoreItemTile lPrefab, StoreItem lStoreItem, string itemName, string lNamePrefix, UITable lStoreGrid)
    {
        GameObject lTileInstance = null;
        Transform lTransform = null;
        if (lPrefab != null)
        {
            lTileInstance = Instantiate(lPrefab.gameObject) as GameObject;
            UIUtil.SetLayerRecursive(lTileInstance, lStoreGrid.transform.gameObject.layer);
            if (lStoreItem != null)
            {
                lTileInstance.name = string.Format(lNamePrefix, lStoreItem.ItemId);
            }
            else
            {
                lTileInstance.name = itemName;
            }
            lTransform = lTileInstance.transform;
            Generic.ObjectAttach(lTransform, lStoreGrid.transform);
        }
        else
        {
            if (lStoreItem != null)
            {
                lTransform = lStoreGrid.transform.FindChild(string.Format(lNamePrefix, lStoreItem.ItemId));
            }
            else
            {
                lTransform = lStoreGrid.transform.FindChild(itemName);
            }
            if (lTransform != null)
            {
                lTileInstance = lTransform.gameObject;
            }
        }

        if (lTileInstance != null)
        {
            lTileInstance.SetActive(true);
            return lTileInstance.GetComponent<StoreItemTile>();

        }
        return null;
    }

    /// <summary>
    /// Serialized pairing of a localisation key with the heading prefab that SetupTitle uses for
    /// it.
    /// </summary>
    [Serializable]
    public class Headers
    {
        public string Name;
        public GameObject HeadingPrefab;
    }
}
