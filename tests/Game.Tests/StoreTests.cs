/*
 * Exercises the store from the player's side: shop tabs, coin and gem purchases, the top-up offer,
 * declined real-money purchases, the launch promotion's A/B groups and its end time, the daily
 * streak and mystery boxes. State is set through User settings, and BootPastTutorial or Restart
 * boots the game again so it reads that state as it would at launch. Prices are read back from
 * StoreManager's items, and results from settings and the screen command's text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BrivaRo.Store;
using Discounts;
using EvneDor.MiderelTrollRace2.StoreItems;
using EvneDor.Store.Core;
using MysteryBox;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Daily reward, shop, real-money purchase, sales, mystery boxes, and the
/// store rules they rest on.
/// </summary>
public class StoreTests : StartTest
{
    static User Player { get { return SingletonMonoBehaviour<User>.Instance; } }

    static StoreItem Item(string pName)
    {
        return StoreManager.Instance.GetStoreItem(pName);
    }

    static string[] TileNames()
    {
        // Gives the item names of the tiles under the shop's grid in child order, so a tab's
        // contents can be compared as a sequence.
        return ShopMain.Instance.m_storeGrid.GetComponentsInChildren<StoreItemTile>().Select(lTile => lTile.StoreItem.Name).ToArray();
    }

    /// <summary>
    /// The buy button of the shop tile of that item, as the player presses it.
    /// </summary>
    void PressBuy(string pItemName)
    {
        // Takes the first tile anywhere in the scene, popups included, whose item has that name,
        // and skips tiles without an item. The button's method runs through an EventDelegate, and
        // one frame then lets the purchase settle.
        StoreItemTile lTile = Object.FindObjectsOfType<StoreItemTile>().First(t => t.StoreItem != null && t.StoreItem.Name == pItemName);
        new EventDelegate(lTile, "BuyButtonPressed").Execute();
        m_Commands.Step(1);
    }

    /// <summary>
    /// A player past the tutorial, whose main menu shows messages; the launch promotion in the
    /// given A/B group (-1: none chosen yet); a daily streak whose last day (0-4) was collected
    /// yesterday (-1: none).
    /// </summary>
    void BootPastTutorial(int pGroup = -1, bool pDiscountPopupSeen = true, int pStreakDay = -1)
    {
        Boot();
        if (pStreakDay >= 0)
        {
            // The streak is stamped yesterday by the game's net time, so today's popup continues
            // it.
            Player.SetSetting("DailyReward.DayOfYear", EvneDor.FuzzNetTime.UtcNow.AddDays(-1).DayOfYear);
            Player.SetSetting("DailyReward.Day", pStreakDay);
        }
        // These settings are written after the first boot, and Restart then boots again on this
        // data. The tutorial flags, the popup record and the promotion group are thus read as at a
        // returning player's launch.
        Player.SetSettingCloud("TutorialComplete", true);
        Player.SetSettingCloud("CraftingTutorialComplete", true);
        Player.SetSetting("DiscountPopup.LastShown", pDiscountPopupSeen ? "LaunchPromotion" : "");
        SaveGroup(pGroup);
        Restart();
    }

    static void SaveGroup(int pGroup)
    {
        // A negative group stores an empty setting, so the game draws a group at boot. Otherwise
        // one selected test is stored; for example, SaveGroup(1) writes TestIndex 1 for
        // LaunchPromotion.
        Player.SetSetting("DiscountMgr.Data", pGroup < 0 ? "" : "{\"SelectedABTests\":[{\"PromotionName\":\"LaunchPromotion\",\"TestIndex\":" + pGroup + "}]}");
    }

    [Fact]
    public void ShopOpensOnEachTabWithTheStoreItemsAndPrices()
    {
        Boot();
        Run("press ShopMain.ShowMenu", "wait 0.1");
        Assert.Same(ShopMain.Instance, UIScreen.TopScreen);
        Assert.Contains("coinspack2", TileNames());
        Assert.Contains("m_TitleLabel: Coins", Screen());
        Run("press ShopMain.OpenCurrencyGemsCallback");
        Assert.Contains("gemspack5", TileNames());
        Assert.DoesNotContain("coinspack2", TileNames());
        Assert.Contains("m_IAPLabel: Buy", Screen());
        Run("press ShopMain.OpenBoostsCallback");
        // The boosts tab lists exactly these nine items, in this order.
        Assert.Equal(new[] { "BoostStart_1", "BoostScore", "MysteryBox1", "MysteryBox2", "MysteryBox3", "Magnet", "DoubleJump", "Trollcopter", "Invincibility" }, TileNames());
        Assert.Contains("m_SoftCurrencyCostLabel: 1500", Screen());
        Run("press ShopMain.OpenSalesCallback");
        Assert.Contains("StarterPack", TileNames());
    }

    [Fact]
    public void BuyingWithCoinsTakesThePriceAndGrantsTheReward()
    {
        Boot();
        Player.SetSettingCloud("Currency_Coins", 2000);
        int lBoosts = Setting("Boost_BoostStart");
        // The bare press hits the first tile on the boosts tab, BoostStart_1. 2000 − 1500 leaves
        // 500, and the tile's description shows the raised count.
        Run("press ShopMain.ShowMenu", "press ShopMain.OpenBoostsCallback", "press StoreItemTile.BuyButtonPressed");
        Assert.Equal(500, Setting("Currency_Coins"));
        Assert.Equal(lBoosts + 1, Setting("Boost_BoostStart"));
        Assert.Contains("m_ShortDescription: You have " + (lBoosts + 1), Screen());
    }

    [Fact]
    public void TooLittleCurrencyOpensTheTopUpWithThePackThatCoversIt()
    {
        Boot();
        // Fresh data holds 0 coins, so the same press cannot pay. The top-up popup opens with
        // coinspack2 for the 1500 short, and nothing is taken.
        Run("press ShopMain.ShowMenu", "press ShopMain.OpenBoostsCallback", "press StoreItemTile.BuyButtonPressed");
        Assert.Same(NeedMoreCurrencyPopup.Instance, UIScreen.TopScreen);
        Assert.Equal(0, Setting("Currency_Coins"));
        Assert.Equal("coinspack2", NeedMoreCurrencyPopup.Instance.m_ProductTileAnchor.GetComponentInChildren<StoreItemTile>().StoreItem.Name);
        Assert.Contains("m_msg: You need 1500 more coins.", Screen());
        Run("press NeedMoreCurrencyPopup.ShowStore_Callback", "wait 0.1");
        Assert.Same(ShopMain.Instance, UIScreen.TopScreen);
        Assert.Contains("coinspack2", TileNames());
    }

    [Fact]
    public void RealMoneyPurchaseIsDeclinedAndTheGameShowsItsFailureMessage()
    {
        Boot();
        // Counts the distinct IAP identifiers over every in-app cost of every item in all store
        // fronts. The initialisation log must report that count.
        int lProducts = StoreManager.Instance.StoreFrontList.SelectMany(f => f.Items).SelectMany(i => i.Costs).OfType<InAppPurchaseCost>()
            .Select(ProductInfo.GetIAPIdentifier).Distinct().Count();
        Assert.Contains("UnityPurchasing Initialised with " + lProducts + " products", m_Out.ToString());
        Assert.True(IAPManager.Provider.IsInitialized());
        int lGems = Setting("Currency_Gems");
        // The first gems tile costs real money. The store declines it, the failure message comes
        // to the top, and the Wait overlay is gone again.
        Run("press ShopMain.ShowMenu", "press ShopMain.OpenCurrencyGemsCallback", "press StoreItemTile.BuyButtonPressed", "wait 0.5");
        Assert.Contains("PaymentDeclined", m_Out.ToString());
        Assert.Same(Message.Instance, UIScreen.TopScreen);
        Assert.Contains("m_MessageLabel: The purchase could not be completed.", Screen());
        Assert.False(UI.Instance.transform.Find("Wait").gameObject.activeSelf);
        Run("key Escape", "press DoubleGemsPopup.ShowMenu");
        // The price tag reads plain "Buy" here. The double gems purchase fails in the same way:
        // the flag stays false and the gem count is unchanged.
        Assert.Equal("Buy", DoubleGemsPopup.Instance.priceTag.text);
        Run("press DoubleGemsPopup.PurchaseProduct", "wait 0.5", "key Escape");
        Assert.False(UI.Instance.DoubleGemIAP);
        Assert.Equal(lGems, Setting("Currency_Gems"));
    }

    [Fact]
    public void DiscountPopupShowsOncePerPromotion()
    {
        // Group A with the popup not yet seen: it shows at launch and offers a handful of coins or
        // gems.
        BootPastTutorial(0, false);
        Assert.Same(Object.FindObjectOfType<DiscountPopup>(), UIScreen.TopScreen);
        string lShown = Screen();
        Assert.True(lShown.Contains("m_ItemName: Handful of Coins") || lShown.Contains("m_ItemName: Handful of Gems"), lShown);
        Run("key Escape");
        Restart();
        // Once it has been closed, a restart shows no popup for the same promotion.
        Assert.Null(Object.FindObjectOfType<DiscountPopup>());

        // Group B's popup sells the score boost at half price: one press buys it once and closes it
        SaveGroup(1);
        // Clearing LastShown lets the popup show again, now for group B. With 1000 coins, the half
        // price of 500 leaves 500.
        Player.SetSetting("DiscountPopup.LastShown", "");
        Player.SetSettingCloud("Currency_Coins", 1000);
        int lBoosts = Setting("Boost_BoostScore");
        Restart();
        Assert.Contains("m_ItemName: Score Boost", Screen());
        PressBuy("BoostScore");
        Assert.Equal(500, Setting("Currency_Coins"));
        Assert.Equal(lBoosts + 1, Setting("Boost_BoostScore"));
        Assert.Null(Object.FindObjectOfType<DiscountPopup>());
    }

    // The group drawn is kept; group A swaps in the hard-discounted twins, group B lowers a price.
    [Fact]
    public void PromotionAppliesItsSavedGroupsHardOrSoftDiscount()
    {
        Boot();
        // A plain Boot draws a group and saves it, so the saved data carries the drawn
        // ABTestIndex. The revive sale's only gem item is gemspack1b.
        PromotionView lPromotion = DiscountManager.Instance.ActivePromotions.Single(p => p.Name == "LaunchPromotion");
        Assert.Equal("gemspack1b", DiscountManager.Instance.GetFirstActiveSale<ReviveSale>().GetReviveGemItems().Single().Name);
        string lSaved;
        Player.GetSetting("DiscountMgr.Data", out lSaved);
        Assert.Contains("\"TestIndex\":" + lPromotion.ABTestIndex, lSaved);

        SaveGroup(0);
        Restart();
        // Group 0 hides coinspack1 and gemspack1 and shows their b twins, which also appear on the
        // sales tab. BoostScore keeps its full 1000 coins.
        Assert.True(Item("coinspack1").IsHidden() && Item("gemspack1").IsHidden());
        Assert.False(Item("coinspack1b").IsHidden() || Item("gemspack1b").IsHidden());
        Assert.Equal(1000, ((CoinPackage)Item("BoostScore").Costs[0]).decryptedCoins);
        Run("press ShopMain.ShowMenu", "press ShopMain.OpenSalesCallback");
        Assert.Contains("coinspack1b", TileNames());

        SaveGroup(1);
        Restart();
        // Group 1 keeps the originals and hides the twins, but halves BoostScore to 500 and marks
        // it discounted.
        Assert.False(Item("coinspack1").IsHidden());
        Assert.True(Item("coinspack1b").IsHidden());
        Assert.True(Item("BoostScore").IsDiscounted);
        Assert.Equal(500, ((CoinPackage)Item("BoostScore").Costs[0]).decryptedCoins);
    }

    [Fact]
    public void PromotionEndsAtItsEndTimeAndItsDiscountIsRemoved()
    {
        Boot();
        // The server's config: the launch promotion, in group B, ends in five seconds, a margin that a
        // slow machine still meets before the first checks.
        DateTime lEnd = DateTime.Now.AddSeconds(5);
        // The private config values are read by reflection, and the first promotion is edited in
        // place before they are applied again.
        Dictionary<string, object> lConfig = Field<Dictionary<string, object>>(HTR2GlobalConfig.Instance, "m_Values");
        Dictionary<string, object> lPromotion = (Dictionary<string, object>)((List<object>)((Dictionary<string, object>)lConfig["DiscountMgr"])["Promotions"])[0];
        lPromotion["Name"] = "ShortPromotion";
        // The local end time is stored as if it were UTC: an Unspecified kind with a zero offset
        // turns the local clock reading into Unix milliseconds.
        lPromotion["EndDateLocal"] = new DateTimeOffset(DateTime.SpecifyKind(lEnd, DateTimeKind.Unspecified), TimeSpan.Zero).ToUnixTimeMilliseconds();
        ((Dictionary<string, object>)((List<object>)lPromotion["ABTests"])[0])["Weight"] = 0L;
        // Invoking the private update handler applies the edited config as an incoming update
        // would. The two frames after it let the promotion start at half price.
        typeof(HTR2GlobalConfig).GetMethod("OnStaticDataUpdated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(HTR2GlobalConfig.Instance, new object[] { null, lConfig });
        m_Commands.Step(2);
        Assert.Contains("ShortPromotion", DiscountManager.Instance.ActivePromotions.Select(p => p.Name));
        Assert.Equal(500, ((CoinPackage)Item("BoostScore").Costs[0]).decryptedCoins);
        // Sleeps only until the end time has passed.
        System.Threading.Thread.Sleep(Math.Max(0, (int)(lEnd - DateTime.Now).TotalMilliseconds) + 1);
        m_Commands.Step(1);
        // One frame past the end time removes the promotion and restores BoostScore's 1000 coins.
        Assert.DoesNotContain("ShortPromotion", DiscountManager.Instance.ActivePromotions.Select(p => p.Name));
        Assert.False(Item("BoostScore").IsDiscounted);
        Assert.Equal(1000, ((CoinPackage)Item("BoostScore").Costs[0]).decryptedCoins);
    }

    [Fact]
    public void DailyRewardShowsTheStreakAndCollectingGrantsTheDaysReward()
    {
        BootPastTutorial();
        // With no streak saved, the popup shows Day 1 of five days and a reward of 250 coins.
        // Collecting pays exactly those 250 onto fresh data's 0 and closes the popup, which is not
        // ready again today.
        Assert.Same(DailyPopup(), UIScreen.TopScreen);
        string lShown = Screen();
        Assert.Contains("m_DayLabel: Day 1", lShown);
        Assert.Contains("Label Day: Day 5", lShown);
        Assert.Contains("m_SoftCurrencyCostLabel: 250", lShown);
        Run("press DailyRewardPopup.CollectRewardCallback");
        Assert.Equal(250, Setting("Currency_Coins"));
        Assert.False(UIScreen.IsScreenInStack(DailyPopup()));
        Assert.False(DailyPopup().ReadyToDisplayMessage());
    }

    static DailyRewardPopup DailyPopup()
    {
        // FindObjectsOfTypeAll also finds the popup while it is inactive, so this works both
        // before and after it shows.
        return (DailyRewardPopup)Resources.FindObjectsOfTypeAll(typeof(DailyRewardPopup)).First();
    }

    // Yesterday's collection continues the streak (up to the fifth day), a gap restarts it.
    [Fact]
    public void DailyStreakContinuesFromYesterdayAndRestartsAfterAGap()
    {
        Boot();
        DailyRewardPopup lPopup = DailyPopup();
        DateTime lToday = EvneDor.FuzzNetTime.UtcNow;
        Player.SetSetting("DailyReward.DayOfYear", lToday.AddDays(-1).DayOfYear);
        Player.SetSetting("DailyReward.Day", 1);
        // Day 1 collected yesterday makes today's m_Day 2. Day 4 stays at 4, the last of days 0 to
        // 4. A collection two days back resets it to 0.
        Assert.True(lPopup.ReadyToDisplayMessage());
        Assert.Equal(2, Field<int>(lPopup, "m_Day"));
        Player.SetSetting("DailyReward.Day", 4);
        lPopup.ReadyToDisplayMessage();
        Assert.Equal(4, Field<int>(lPopup, "m_Day"));
        Player.SetSetting("DailyReward.DayOfYear", lToday.AddDays(-2).DayOfYear);
        lPopup.ReadyToDisplayMessage();
        Assert.Equal(0, Field<int>(lPopup, "m_Day"));
    }

    // The fifth day's reward is a box: drawn, shown closed, opened, and paid when collected.
    [Fact]
    public void EarnedMysteryBoxIsDrawnShownAndPaid()
    {
        // Day 3 collected yesterday makes today the fifth day, whose reward opens the box page.
        BootPastTutorial(pStreakDay: 3);
        Run("press DailyRewardPopup.CollectRewardCallback");
        MysteryBoxRewardsPage lPage = MysteryBoxRewardsPage.Instance;
        Assert.Same(lPage, UIScreen.TopScreen);
        Assert.Contains("m_BoxLabel: Mystery Box", Screen());
        Run("press MysteryBoxRewardsPage.OpenBoxCallback");
        string lPrize = Field<UILabel>(lPage, "m_PrizeLabel").text;
        // Balances are taken after opening and before collecting, so their differences are the
        // prize alone.
        int lCoins = Setting("Currency_Coins"), lGems = Setting("Currency_Gems"), lBoosts = Setting("Boost_BoostStart") + Setting("Boost_BoostScore");
        Run("press MysteryBoxRewardsPage.CollectCallback");
        // The quantity is the label's first word with thousands commas dropped; for example,
        // "1,200 Coins" gives 1200. The sum of all changes must equal it, whichever currency or
        // boost the prize is.
        int lQuantity = int.Parse(lPrize.Split(' ')[0].Replace(",", ""));
        Assert.Equal(lQuantity, Setting("Currency_Coins") - lCoins + Setting("Currency_Gems") - lGems + Setting("Boost_BoostStart") + Setting("Boost_BoostScore") - lBoosts);
        Assert.False(lPage.IsScreenActive);
    }

    // The price check: a box bought with exactly its price in gems.
    [Fact]
    public void BoughtMysteryBoxTakesItsPriceAndShowsItsPrize()
    {
        Boot();
        // With exactly 15 gems, buying the box leaves 0, so its price is 15. The page opens as a
        // popup, and a second buy cannot pay and shows the top-up.
        Player.SetSettingCloud("Currency_Gems", 15);
        Run("press ShopMain.ShowMenu", "press ShopMain.OpenBoostsCallback");
        PressBuy("MysteryBox2");
        Assert.Equal(0, Setting("Currency_Gems"));
        Assert.Same(MysteryBoxRewardsPage.Instance, UIScreen.TopScreen);
        Assert.True(MysteryBoxRewardsPage.Instance.m_Popup);
        Assert.Contains("m_BoxLabel: Super Mystery Box", Screen());
        PressBuy("MysteryBox2");
        Assert.Same(NeedMoreCurrencyPopup.Instance, UIScreen.TopScreen);
    }

    // The weighted draw: a prize comes up in proportion to its weight; a zero weight never.
    [Fact]
    public void PrizeDrawFollowsTheWeights()
    {
        // With weights 0, 1 and 3, "None" must never come up, and "Three" should come three times
        // as often as "One".
        BoxData lBox = new BoxData { prizes = new List<PrizeData> {
            new PrizeData { localisedName = "None", probabilityWeight = 0f },
            new PrizeData { localisedName = "One", probabilityWeight = 1f, quantityMin = 2, quantityMax = 5 },
            new PrizeData { localisedName = "Three", probabilityWeight = 3f } } };
        // A fixed seed makes the 4000 draws repeatable. The ratio must lie within 10% of 3.
        UnityEngine.Random.InitState(7);
        int lOne = 0, lThree = 0;
        for (int i = 0; i < 4000; i++)
        {
            PrizeData lPrize = lBox.RandomPrize();
            Assert.NotEqual("None", lPrize.localisedName);
            if (lPrize.localisedName == "One")
            {
                lOne++;
                // With quantityMin 2 and quantityMax 5, the quantity must stay between 2 and 4, so
                // the maximum itself is not expected.
                int lQuantity = lPrize.RandomQuantity();
                Assert.InRange(lQuantity, 2, 4);
            }
            else
            {
                lThree++;
            }
        }
        Assert.InRange(lThree / (float)lOne, 2.7f, 3.3f);
    }

    // A real-money purchase waits in the queue until the store answers; its caller hears of the
    // failure once the message is closed.
    [Fact]
    public void PurchaseIsQueuedUntilTheStoreAnswers()
    {
        Boot();
        bool? lSuccess = null;
        // The purchase waits in m_PendingPurchases with the Wait overlay shown. After two frames
        // the queue is empty but the callback has not run. Only closing the failure message with
        // back delivers Success false.
        StoreManager.Instance.Purchase(Item("gemspack2"), lResult => lSuccess = lResult.Success);
        Assert.Single((System.Collections.IList)Field<object>(StoreManager.Instance, "m_PendingPurchases"));
        Assert.True(UI.Instance.transform.Find("Wait").gameObject.activeSelf);
        m_Commands.Step(2);
        Assert.Empty((System.Collections.IList)Field<object>(StoreManager.Instance, "m_PendingPurchases"));
        Assert.Null(lSuccess);
        Run("key Escape");
        Assert.False(lSuccess);
    }

    // Restore purchases answers on this platform, where the store needs no explicit restore.
    [Fact]
    public void RestorePurchasesAnswers()
    {
        Boot();
        bool? lRestored = null;
        // The callback has already run with true by the time RestorePurchases returns.
        IAPManager.Provider.RestorePurchases(lResult => lRestored = lResult);
        Assert.True(lRestored);
    }
}
