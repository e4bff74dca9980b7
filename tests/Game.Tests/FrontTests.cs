/*
 * Presses through the character, trolley, boost and theme screens, then reads screen fields, the
 * store, managers and user settings to check previews, purchases, equipping and theme switching.
 * TextSetting, ThemeTile and Previewed pull values from the screens, and the last two use Field
 * with a member name, so renaming those members breaks these tests. A last test checks that the
 * sprite streamer calls back once per sprite as each arrives.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The outfit, trolley and boost screen, and theme select from the menu.
/// </summary>
public class FrontTests : StartTest
{
    /// <summary>
    /// May return empty when nothing was saved, which the equip test expects.
    /// </summary>
    static string TextSetting(string pKey)
    {
        string lValue;
        User.Instance.GetSetting(pKey, out lValue);
        return lValue;
    }

    static Character Screen_Character
    {
        get { return UISingletonScreen<Character>.Instance; }
    }

    static Transform ThemeTile(string pName)
    {
        return Field<UITable>(UISingletonScreen<ThemeSelectScreen>.Instance, "m_Table").transform.Find(pName);
    }

    /// <summary>
    /// Names the item the character model shows, which changes on a tile press before any purchase.
    /// </summary>
    string Previewed()
    {
        return Field<CharacterHandler>(Screen_Character, "m_Character").ItemName;
    }

    [Fact]
    public void OutfitScreenPreviewsBuysAndEquips()
    {
        Boot();
        User.Instance.SetSettingCloud("Currency_Coins", 6000);
        Run("press Character.ShowOutfitScreen", "wait 2");
        Transform lGrid = Screen_Character.m_ItemGrid;
        // One tile per outfit in store order, each named Outfit_ plus its item id.
        Assert.Equal(StoreManager.Instance.GetStoreFront("Outfit").Items.Select(i => "Outfit_" + i.ItemId), lGrid.Cast<Transform>().Select(t => t.name));
        Assert.Equal("hugocharacter_miderel_outfit", Previewed());
        Assert.Contains("GearName: Miderel", Screen());

        Run("press Outfit_1000802");
        Run("wait 2");
        Assert.Equal("hugocharacter_adventurer_outfit", Previewed());
        Assert.Contains("Label Cost: 5000", Screen());

        Run("press Character.Item_BuyCallback");
        // 6000 coins less the 5000 price leaves 1000.
        Assert.Equal(1000, Setting("Currency_Coins"));
        Assert.True(User.Instance.CheckPurchase(1000802));
        Assert.True(lGrid.Find("Outfit_1000802/Tick").gameObject.activeSelf);

        // Going home equips the previewed outfit because it is owned, and saves it to the
        // Outfit_Outfit setting.
        Run("press Character.Home_TabCallback", "wait 1");
        Assert.Equal("hugocharacter_adventurer_outfit", TextSetting("Outfit_Outfit"));
        Assert.Equal("hugocharacter_adventurer_outfit", CharacterManager.Instance.CurrentCharacterHandler.ItemName);
        Assert.DoesNotContain("CharacterUpdate", Screen());
    }

    [Fact]
    public void TrolleyAndBoostTabsListTheStoreAndEquipTheBoughtTrolley()
    {
        Boot();
        User.Instance.SetSettingCloud("Currency_Gems", 50);
        Run("press Character.ShowTrolleyScreen", "wait 2");
        Assert.Equal(new[] { "Trolley_1000901", "Trolley_1000902", "Trolley_1000903", "Trolley_1000904" }, Screen_Character.m_ItemGrid.Cast<Transform>().Select(t => t.name));
        Assert.Contains("GearName: Basic Cart", Screen());

        Run("press Trolley_1000903");
        Run("wait 2", "press Character.Item_BuyCallback");
        // 50 gems less the price leaves 10, so this trolley costs 40.
        Assert.Equal(10, Setting("Currency_Gems"));
        Assert.Contains("GearName: Hard Rock Cart", Screen());

        Run("press Character.ShowBoost_Callback", "wait 1");
        // Once the boost tab is open, the bought trolley is the current one.
        Assert.Equal("hardrock_cart", TrolleyManager.Instance.CurrentTrolleyName);
        string[] lBoosts = Screen_Character.m_BoostTable.transform.Cast<Transform>().Select(t => t.name).ToArray();
        // Store boosts come first, followed by the four powerups by name.
        Assert.Equal(new[] { "Boosts_1000301", "Boosts_1000302", "Boosts_1000311", "Boosts_1000312", "Boosts_1000313", "Magnet", "DoubleJump", "Trollcopter", "Invincibility" }, lBoosts);
        Assert.Null(Field<object>(Screen_Character, "m_Trolley"));
    }

    [Fact]
    public void OnlyOwnedItemsAreEquippedAndTokenAndFacebookItemsShowTheirWay()
    {
        Boot();
        Run("press Character.ShowOutfitScreen", "wait 2");
        Run("press Outfit_1000803");
        Run("wait 2");
        Assert.Equal("hugocharacter_agent_outfit", Previewed());

        // A token item shows the tokens owned against its cost, and the tokens' tutorial once.
        Run("press Outfit_1000804");
        Run("wait 2");
        Assert.Contains("Label Tokens: 0/20", Screen());
        // The token tutorial opens on top the first time a token item is previewed.
        Assert.Same(Field<TokenTutorial>(Screen_Character, "m_TokenTutorialPopup"), UIScreen.TopScreen);
        Run("press TokenTutorial.CloseMenu");
        Run("press Outfit_1000805");
        Run("wait 2");
        Assert.True(Screen_Character.GetButton("ManagedButton FacebookItem").gameObject.activeSelf);
        Run("press Character.FacebookLoginCallback", "wait 1");
        // Logging in from the Facebook item does not grant it.
        Assert.False(User.Instance.CheckPurchase(1000805));
        Run("press Outfit_1000804");
        Run("wait 2");
        // Previewing the token item again does not reopen its tutorial.
        Assert.Same(Screen_Character, UIScreen.TopScreen);

        // Leaving on an item not owned keeps the outfit worn before.
        Run("press Character.Home_TabCallback", "wait 1");
        // Nothing is saved and the starting outfit is still worn, because the last preview was not
        // owned.
        Assert.True(string.IsNullOrEmpty(TextSetting("Outfit_Outfit")));
        Assert.Equal("hugocharacter_miderel_outfit", CharacterManager.Instance.CurrentOutfit);
    }

    [Fact]
    public void ThemeSelectListsThemesAndPayingSwitchesTheMenuTheme()
    {
        Boot();
        User.Instance.SetSettingCloud("Currency_Coins", 1500);
        Run("press ThemeSelectScreen.ShowMenu", "wait 1");
        string lScreen = Screen();
        Assert.Contains("m_Title: Forest at Dusk", lScreen);
        Assert.Equal(3, lScreen.Split('\n').Count(l => l.Contains("m_SoftCurrencyCostLabel: 1000")));
        Assert.True(ThemeTile("Forest").Find("Selected").gameObject.activeSelf);

        Run("press Desert/Available/Button");
        Assert.Same(ThemeLoadingScreen.Instance, UIScreen.TopScreen);
        Run("press ThemeLoadingScreen.OnOkayPressed", "wait 3");
        // 1500 coins less 1000 leaves 500. After the wait the new theme's assets are loaded and
        // the old theme's are not.
        Assert.Equal(500, Setting("Currency_Coins"));
        Assert.True(ThemeManager.Instance.GetThemeState("Desert").AreAssetsLoaded());
        Assert.False(ThemeManager.Instance.GetThemeState("Forest").AreAssetsLoaded());

        Run("press ThemeLoadingScreen.OnOkayPressed");
        // The second line of the screen text lists the screen stack, here back to the main menu
        // alone.
        Assert.Equal("screens: MainMenuScreen", Screen().Split('\n')[1].Trim());

        // The chosen theme is the one the next start loads and marks.
        Restart();
        Assert.True(ThemeManager.Instance.GetThemeState("Desert").AreAssetsLoaded());
        Run("press ThemeSelectScreen.ShowMenu", "wait 1");
        Assert.True(ThemeTile("Desert").Find("Selected").gameObject.activeSelf);
    }

    [Fact]
    public void PromoThemeTileBackWhileLoadingAndDownloadAll()
    {
        Boot();
        EndlessThemePackage lPackage = GameController.Instance.GetActiveThemePackage().endlessThemePackage;
        // Marking this sub-theme discounted on the loaded package makes the Desert Storm tile show
        // its discounted button.
        lPackage.themes[1].subThemes[1].discountedThemeChange = true;
        User.Instance.SetSettingCloud("Currency_Coins", 500);
        Run("press ThemeSelectScreen.ShowMenu", "wait 1");
        Assert.True(ThemeTile("Desert Storm").Find("AvailableDiscounted").gameObject.activeSelf);

        // Back closes the loading screen before paying, and is ignored while the theme loads.
        Run("press Desert Storm/AvailableDiscounted/Button");
        Run("key Escape");
        Assert.Same(UISingletonScreen<ThemeSelectScreen>.Instance, UIScreen.TopScreen);
        Run("press Desert Storm/AvailableDiscounted/Button");
        Run("press ThemeLoadingScreen.OnOkayPressed", "key Escape");
        // The 500 coins were taken at OK, and the Escape after it leaves the loading screen on
        // top.
        Assert.Equal(0, Setting("Currency_Coins"));
        Assert.Same(ThemeLoadingScreen.Instance, UIScreen.TopScreen);
        Run("wait 3", "press ThemeLoadingScreen.OnOkayPressed");

        // With every theme on the device, download all closes its download screen and rebuilds the list.
        Run("press ThemeSelectScreen.ShowMenu", "wait 1");
        Transform lOldTile = ThemeTile("Forest");
        Run("press ThemeSelectScreen.DownloadAllCallback", "wait 1");
        Assert.Equal("screens: MainMenuScreen > ThemeSelectScreen", Screen().Split('\n')[1].Trim());
        // Unity's overloaded equality makes a destroyed tile compare equal to null, showing the
        // list was rebuilt.
        Assert.True(lOldTile == null);
        Assert.True(ThemeTile("Desert Storm").Find("Selected").gameObject.activeSelf);
    }

    [Fact]
    public void SpriteStreamCallsBackOncePerSpriteOnArrival()
    {
        Boot();
        int lArrived = 0;
        // Ten sprites are created, and the callback counts arrivals.
        SpriteStreamer.Instance.Create("Stars", Vector3.zero, new Vector3(300f, 400f, 0f), 10, () => lArrived++);
        // After two steps all ten are active and none has arrived yet.
        m_Commands.Step(2);
        Assert.Equal(10, SpriteStreamer.Instance.transform.Cast<Transform>().Count(t => t.gameObject.activeSelf));
        Assert.Equal(0, lArrived);
        Run("wait 2");
        Assert.Equal(10, lArrived);
        // Arrived sprites are removed, leaving the streamer with no children.
        Assert.Equal(0, SpriteStreamer.Instance.transform.childCount);
    }
}
