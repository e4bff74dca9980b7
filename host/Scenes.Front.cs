// The race scene's front-end screens: outfits, trolleys and boosts, and theme select.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static void BuildFront(GameController pGame, UI pUI)
    {
        BuildCharacter(pUI);
        BuildThemeSelect(pUI);
    }

    /// <summary>
    /// The outfit, trolley and boost screen: an item carousel, the buy panel, the power panel and
    /// the boost table.
    /// </summary>
    static void BuildCharacter(UI pUI)
    {
        Character lScreen = Child<Character>(pUI.transform);
        Transform lRoot = lScreen.transform;
        lScreen.gameObject.AddComponent<BoxCollider2D>();
        Part<UILabel>(lRoot, "ManagedLable GearName");
        Part<UILabel>(lRoot, "ManagedLable GearSubName");
        Part<UIPanel>(lRoot, "DownloadDifficulty");

        Transform lCustomisation = Part<UIPanel>(lRoot, "CustomisationPanel").transform;
        Part<UIPanel>(lCustomisation, "Scroll View");
        Part<UIScrollView>(lCustomisation, "Scroll View");
        lScreen.m_ItemGrid = Part<FFGridWrap>(lCustomisation, "Scroll View/Grid").transform;
        lScreen.m_ItemPenels = new GameObject[] { ItemPanel("Trolley"), ItemPanel("Outfit") };

        Transform lPurchase = Part<UIPanel>(lCustomisation, "Purchase").transform;
        Transform lBuy = Part<UIButton>(lPurchase, "ManagedButton GearBuyUpgrade").transform;
        Part<UILabel>(lBuy, "BuyUpgradeLabel");
        foreach (string lPart in new string[] { "Label Collect", "Label Cost", "Label DiscountCost" })
        {
            Part<UILabel>(lBuy, "PriceInfo/" + lPart);
        }
        Part<UISprite>(lBuy, "PriceInfo/Sprite Icon");
        Part<UILabel>(lPurchase, "Tokens/Label Tokens");
        Part<UISprite>(lPurchase, "Tokens/Sprite Icon");
        Part<UISprite>(lPurchase, "Tokens/Token Icon");
        Part<UILabel>(lPurchase, "FreeItem/Label Free");
        Part<UIButton>(lPurchase, "ManagedButton FacebookItem");
        Part<UIPanel>(lCustomisation, "Download");

        Transform lPower = Part<UIPanel>(lRoot, "Power").transform;
        Part<UISprite>(lPower, "Sprite Power");
        Part<UILabel>(lPower, "Amount/Label Amount");
        Part<UILabel>(lPower, "Label PowerDescription");

        lScreen.m_BoostTable = Part<UITable>(lRoot, "BoostPanel/Table");
        Set(lScreen, "m_TokenTutorialPopup", Child<TokenTutorial>(pUI.transform));
    }

    /// <summary>
    /// A carousel item prefab (a click centres the carousel on it): its thumbnail, owned tick, discount label and daily-event sprite.
    /// </summary>
    static GameObject ItemPanel(string pType)
    {
        GameObject lPanel = Resources.Load<GameObject>("Scene/Character/Panel " + pType);
        lPanel.AddComponent<UICenterOnClick>();
        Part<UITexture>(lPanel.transform, "Thumbnail");
        Part<UISprite>(lPanel.transform, "Tick");
        Part<UILabel>(lPanel.transform, "Label Discount");
        Part<UISprite>(lPanel.transform, "Sprite DailyEvent");
        return lPanel;
    }

    /// <summary>
    /// The theme select screen (a table of theme tiles), the theme loading screen that pays for and
    /// loads the chosen theme, and the download screen.
    /// </summary>
    static void BuildThemeSelect(UI pUI)
    {
        ThemeSelectTile lTile = ThemeTile();
        ThemeSelectScreen lScreen = Child<ThemeSelectScreen>(pUI.transform);
        Set(lScreen, "m_ThemeSelectTilePrefab", lTile);
        Set(lScreen, "m_Table", Part<UITable>(lScreen.transform, "Scroll View/Table"));
        Part<FFGrid>(lScreen.transform, "Scroll View/Table");
        Part<UIButton>(lScreen.transform, "DownloadAll").onClick.Add(new EventDelegate(lScreen, "DownloadAllCallback"));
        Set(lScreen, "m_DownloadAllRoot", lScreen.transform.Find("DownloadAll").gameObject);
        Set(lScreen, "m_DownloadAllLabel", Part<UILabel>(lScreen.transform, "DownloadAll/Label"));

        ThemeLoadingScreen lLoading = Child<ThemeLoadingScreen>(pUI.transform);
        Set(lLoading, "m_ThemeSelectTilePrefab", lTile);

        Child<DownloadScreen>(pUI.transform);
    }

    /// <summary>
    /// The theme tile prefab: one layout each for the selected, available, discounted, download
    /// and random states, with title, banner, mineral, button and price.
    /// </summary>
    static ThemeSelectTile ThemeTile()
    {
        ThemeSelectTile lTile = Resources.Load<ThemeSelectTile>("Scene/ThemeSelect/Tile");
        foreach (string lName in new string[] { "Selected", "Available", "AvailableDiscounted", "Download", "Random" })
        {
            ThemeSelectTileLayout lLayout = Part<ThemeSelectTileLayout>(lTile.transform, lName);
            lLayout.m_Button = Part<UIButton>(lLayout.transform, "Button");
            lLayout.m_PriceLabel = Part<PriceRewardLabel>(lLayout.transform, "Price");
            Set(lTile, "m_Layout" + lName, lLayout);
        }
        return lTile;
    }
}
