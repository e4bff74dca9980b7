// The race scene's shop: store, app store, sales, mystery boxes and daily rewards.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Adds the store's managers at the root, then the shop screen and the popups that draw the
    /// same store tile.
    /// </summary>
    static void BuildStore(GameController pGame, UI pUI)
    {
        Root<BrivaRo.Store.IAPManager>();
        Root<Discounts.DiscountManager>();
        Load(Root<MysteryBox.MysteryBoxManager>(), "Scene/MysteryBoxManager");

        Transform lUI = pUI.transform;

        ShopMain lShop = Child<ShopMain>(lUI);
        Load(lShop, "Scene/ShopMain");
        Transform lTabs = Part<UIGrid>(lShop.transform, "Tabs").transform;
        // Each tab's field name is also the name of its button under the Tabs grid, and the tab
        // object read from that field gets the button as its m_ButtonRoot.
        foreach (string lTab in new[] { "m_TabCoins", "m_TabGems", "m_TabBoosts", "m_TabSales" })
        {
            Set(Get(lShop, lTab), "m_ButtonRoot", Part<UIButton>(lTabs, lTab).gameObject);
        }
        lShop.m_storeGrid.gameObject.AddComponent<TableRefresher>();
        // A single tile prefab is built once and handed to the shop, the need-more-currency popup
        // and the discount popup, so wiring done in StoreTile reaches all three.
        StoreItemTile lTile = StoreTile();
        lShop.m_StoreItemTemplate = lTile;

        NeedMoreCurrencyPopup lNeedMore = Child<NeedMoreCurrencyPopup>(lUI);
        lNeedMore.m_ProductTilePrefab = lTile;

        DiscountPopup lDiscount = Child<DiscountPopup>(lUI);
        Set(lDiscount, "m_StoreItemTilePrefab", lTile);

        // The mystery box rewards page's prize label is put under its prize root, so showing or
        // hiding the root carries the label with it.
        Group(Child<MysteryBoxRewardsPage>(lUI), "m_PrizeRoot", "m_PrizeLabel");
        Child<DoubleGemsPopup>(lUI);

        // The daily reward popup: one tile a day of the streak, each with its day label, state
        // marks and reward label.
        DailyRewardPopup lDaily = Child<DailyRewardPopup>(lUI);
        GameObject lGrid = (GameObject)Get(lDaily, "m_Grid");
        // Five days, Day1 to Day5; the offset turns the zero-based i into the one-based child
        // name.
        for (int i = 0; i < 5; i++)
        {
            Transform lDay = Part<Transform>(lGrid.transform, "Day" + (i + 1));
            Part<UILabel>(lDay, "Label Day");
            Part<Transform>(lDay, "Collected");
            Part<Transform>(lDay, "Active");
            Part<Transform>(lDay, "Inactive");
            Part<PriceRewardLabel>(lDay, "Reward");
        }
    }

    /// <summary>
    /// The shop tile prefab: the expandable (boosts, upgrades), non-expandable (normal, sale, boost
    /// IAP) and stretching layouts, each buy button wired to the tile's BuyButtonPressed.
    /// </summary>
    static StoreItemTile StoreTile()
    {
        StoreItemTile lTile = Resources.Load<StoreItemTile>("Shop/StoreItemTile");

        ExpandableLayout lExpandable = Part<ExpandableLayout>(lTile.transform, "Expandable");
        Set(lExpandable, "m_Cost", Part<PriceRewardLabel>(lExpandable.transform, "Cost"));
        BuyButton(lTile, (GameObject)Get(lExpandable, "m_PrimaryButton"));
        Set(lTile, "m_ExpandableGroup", lExpandable);

        // Each name is used twice: as the child's name under the tile and as the tile field that
        // receives the layout.
        foreach (string lName in new[] { "m_NonExpandableGroupNormal", "m_NonExpandableGroupSale", "m_NonExpandableBoostIAP" })
        {
            NonExpandableLayout lLayout = Part<NonExpandableLayout>(lTile.transform, lName);
            Set(lLayout, "m_PriceRewardLabel", Part<PriceRewardLabel>(lLayout.transform, "Price"));
            // The titled and untitled widget sets each go under their own group, so a layout
            // switches between them by toggling one object.
            Group(lLayout, "m_TitledGroup", "m_TitledStoreIcon", "m_TitleLabel", "m_TitledDescriptionLabel", "m_TitledBonusLabel");
            Group(lLayout, "m_UntitledGroup", "m_StoreIcon", "m_DescriptionLabel");
            BuyButton(lTile, (GameObject)Get(lLayout, "m_SingleButton"));
            Set(lTile, lName, lLayout);
        }

        StretchingLayout lStretching = Part<StretchingLayout>(lTile.transform, "Stretching");
        Set(lStretching, "m_PriceLabel", Part<PriceRewardLabel>(lStretching.transform, "Price"));
        BuyButton(lTile, ((UIButton)Get(lStretching, "m_BuyButton")).gameObject);
        Set(lTile, "m_StretchingLayout", lStretching);
        return lTile;
    }

    /// <summary>
    /// Puts the widgets of the named fields under the group object that shows or hides them.
    /// </summary>
    static void Group(Component pOwner, string pGroup, params string[] pWidgets)
    {
        // The group field holds a GameObject, while the widget fields hold Components whose
        // transforms are moved; passing false to SetParent keeps each widget's local position
        // under the group.
        Transform lGroup = ((GameObject)Get(pOwner, pGroup)).transform;
        foreach (string lWidget in pWidgets)
        {
            ((Component)Get(pOwner, lWidget)).transform.SetParent(lGroup, false);
        }
    }

    static void BuyButton(StoreItemTile pTile, GameObject pButtonRoot)
    {
        // Uses the root's own UIButton, or else the UIButton on its child named Button.
        UIButton lButton = pButtonRoot.GetComponent<UIButton>() ?? Part<UIButton>(pButtonRoot.transform, "Button");
        // A new list replaces onClick, so BuyButtonPressed ends up as the button's only handler.
        lButton.onClick = new List<EventDelegate> { new EventDelegate(pTile, "BuyButtonPressed") };
    }
}
