/*
 * Drives the crafting page through scripted UI commands, then checks both the screen text and the
 * manager's state. It covers the one-time tutorial, timed crafts skipped with gems, failed sets
 * paying coins, the recipe book, token rewards, slot stacking, persistence across a restart, taps
 * on tiles and recipe matching. Most tests start from OpenWithMinerals, which marks the tutorial
 * done and fills the inventory before opening the page. They then drag tiles into the three slots
 * and press the craft button. Count reads the manager's stored inventory, while Shown reads a
 * tile's displayed quantity, so tests can tell the two apart.
 */
using BrivaRo.Crafting;
using UnityEngine;
using Xunit;

/// <summary>
/// The crafting page, its tutorial, timed crafts, the recipe book and crafted tokens.
/// </summary>
public class CraftingTests : StartTest
{
    /// <summary>
    /// Read on each use rather than cached, so after Restart the tests reach whatever instance is
    /// current.
    /// </summary>
    static MiderelCraftingManager Manager
    {
        get { return MiderelCraftingManager.Instance; }
    }

    /// <summary>
    /// Looks the craftable up by identifier and reads the manager's inventory rather than a tile
    /// label, so it shows what a craft really consumed.
    /// </summary>
    static int Count(string pCraftable)
    {
        return Manager.GetCraftableInventoryCount(Manager.FindCraftable(pCraftable));
    }

    [Fact]
    public void TutorialCraftsTheMagnetOnce()
    {
        // After the game's own tutorial the main menu invites the player to crafting
        Boot();
        // Setting the cloud flag is what lets the crafting invitation appear once the game starts
        // again.
        User.Instance.SetSettingCloud("TutorialComplete", true);
        // Today's other main-menu messages are already seen
        User.Instance.SetSetting("DailyReward.DayOfYear", EvneDor.FuzzNetTime.UtcNow.DayOfYear);
        User.Instance.SetSetting("DiscountPopup.LastShown", "LaunchPromotion");
        // The invitation is decided at start, so the restart has to come after the settings above.
        Restart();
        Run("wait 1");
        Assert.Contains("CraftingTutorialStart", Screen());
        Run("press CraftingTutorialPopup.OpenCrafting", "wait 1");
        Assert.Contains("Welcome to the crafting table!", Screen());

        // Two ingredients are placed for the player, the third is given to drag
        Run("press Message.OkButtonCallback");
        // After the wait, the placed ingredients are on the table and only one MysticWater is left
        // in the inventory for the player to drag.
        Run("wait 2");
        Assert.Equal(1, Count("MysticWater"));
        Run("drag Tile_MysticWater Slot2");
        Run("press CraftingSubPage.CraftButtonCallback", "wait 2");
        // A range rather than an exact value, because the two seconds just waited have already run
        // down part of the short tutorial craft.
        Assert.InRange(Manager.GetRemainingTime().TotalSeconds, 1, 5);

        // Waiting the tutorial's five seconds completes it
        Run("wait 6");
        Assert.Contains("Magnet Starter is ready!", Screen());
        // Collecting ends the tutorial and stores the result as a setting keyed by the recipe
        // name, here one magnet.
        Run("press CraftingSubPage.CollectButtonCallback", "wait 3");
        Assert.True(CraftingTutorial.Instance.TutorialComplete);
        int lMagnets;
        User.Instance.GetSetting("CraftedPickup_StartMagnet1", out lMagnets);
        Assert.Equal(1, lMagnets);
        Assert.Null(Manager.NextPending);
        // The recipe itself still takes 300 seconds, so the five-second craft above belongs to the
        // tutorial alone.
        Assert.Equal(300, Manager.Recipes.FindRecipeByName("StartMagnet1").Recipe.CraftingTimeSeconds);

        // Once: the next start neither invites nor teaches again
        Restart();
        Run("wait 1");
        // Neither the invitation nor the welcome message comes back, because the tutorial is
        // already marked complete.
        Assert.DoesNotContain("CraftingTutorialStart", Screen());
        Run("press CraftingPage.ShowMenu", "wait 1");
        Assert.DoesNotContain("Welcome", Screen());
    }

    /// <summary>
    /// A player who finished the tutorial and picked minerals up in runs (as CraftingMineralPickup
    /// adds them) opens crafting.
    /// </summary>
    void OpenWithMinerals(params string[] pMinerals)
    {
        Boot();
        // Setting the flag directly skips the tutorial, so the page opens without its welcome
        // message and pre-placed ingredients.
        CraftingTutorial.Instance.TutorialComplete = true;
        foreach (string lMineral in pMinerals)
        {
            // Each argument adds one, so a name passed twice gives a count of two.
            Manager.AddCraftableInventory(Manager.FindCraftable(lMineral), 1);
        }
        Run("press CraftingPage.ShowMenu", "wait 1");
    }

    [Fact]
    public void CraftStartsTimedAndSkipsWithGemsThenCollects()
    {
        // IronChunk is passed twice, hence the Count: 2 label on its tile.
        OpenWithMinerals("IronChunk", "SeaShell", "MysticWater", "IronChunk");
        Assert.Contains("Count: 2", Screen());
        Run("drag Tile_IronChunk Slot0");
        Run("drag Tile_SeaShell Slot1");
        Run("drag Tile_MysticWater Slot2");
        Run("press CraftingSubPage.CraftButtonCallback", "wait 2");
        // The first craft of a recipe opens the discovery popup, which has to be confirmed before
        // the timer is read.
        Assert.Contains("You discovered a new recipe: Invincibility Starter!", Screen());
        Run("press NewRecipeCraftedPopup.Confirm", "wait 1");
        // Between 14 and 15 minutes, because the craft began a few seconds before this read.
        Assert.InRange(Manager.GetRemainingTime().TotalSeconds, 14 * 60, 15 * 60);
        // One of each ingredient is consumed: SeaShell drops to zero and IronChunk drops from two
        // to one.
        Assert.Equal(0, Count("SeaShell"));
        Assert.Equal(1, Count("IronChunk"));
        Assert.Contains("TimeValue: 15", Screen());

        // 15 minutes round up to an hour at 2 gems
        User.Instance.IncrementSettingCloud("Currency_Gems", 5);
        Run("press CraftingSubPage.SkipButtonCallback", "wait 4");
        int lGems;
        User.Instance.GetSetting("Currency_Gems", out lGems);
        Assert.Equal(3, lGems);
        Assert.Contains("Invincibility Starter is ready!", Screen());
        Run("press CraftingSubPage.CollectButtonCallback", "wait 1");
        Assert.Null(Manager.NextPending);
        int lStarters;
        User.Instance.GetSetting("CraftedPickup_StartInvincibility1", out lStarters);
        Assert.Equal(1, lStarters);
    }

    [Fact]
    public void WrongSetFailsAndPaysCoins()
    {
        OpenWithMinerals("GlowingMushroom", "SeaShell", "MysticWater", "MysticWater");
        // The coin balance before the failure is the base for the payout check.
        int lCoins;
        User.Instance.GetSetting("Currency_Coins", out lCoins);
        // The craft button shows only with three ingredients on the table
        Run("press CraftingSubPage/CraftButton");
        Assert.Contains("press: no active CraftingSubPage/CraftButton", m_Out.ToString());
        Run("drag Tile_GlowingMushroom Slot0");
        Run("drag Tile_SeaShell Slot1");
        Run("drag Tile_MysticWater Slot2");
        Run("press CraftingSubPage/CraftButton", "wait 2");
        // GlowingMushroom, SeaShell and MysticWater match no recipe, so the failure popup opens
        // and nothing is pending. The ingredients are still consumed.
        Assert.Contains("CraftingFailedPopup", Screen());
        Assert.Null(Manager.NextPending);
        Assert.Equal(0, Count("SeaShell"));
        Assert.Equal(1, Count("MysticWater"));

        // Sixteen stars, each paying a sixteenth of the failure's coins
        Run("press CraftingFailedPopup.HideMenu", "wait 3");
        int lPaid;
        User.Instance.GetSetting("Currency_Coins", out lPaid);
        // Integer division makes the expected payout a multiple of sixteen: 50 coins, for example,
        // would pay 16 × 3 = 48, and the remainder never reaches the balance.
        Assert.Equal(lCoins + 16 * (Manager.GoldOnCraftingFail / 16), lPaid);
    }

    [Fact]
    public void RecipeBookListsTheRecipes()
    {
        // No minerals are given: the book lists its recipes whatever the inventory holds.
        OpenWithMinerals();
        Run("press CraftingPage.RecipeTab_Callback", "wait 1");
        string lScreen = Screen();
        Assert.Contains("Title: Recipes", lScreen);
        Assert.Contains("Use it in a run to start a magnet.", lScreen);
        Assert.Contains("Use it in a run to become invincible.", lScreen);
    }

    [Fact]
    public void CraftedTokensCountUpToTheUnlock()
    {
        OpenWithMinerals("SeaShell", "GlowingMushroom", "IronChunk", "SeaShell", "GlowingMushroom", "IronChunk");
        // With 18 tokens already held, the two crafts step the label to 19 and then to 20, the
        // count that unlocks the outfit.
        User.Instance.IncrementSettingCloud("Token_hugocharacter_knight_outfit", 18);
        // Ten gems pay for the two skips that CollectToken makes.
        User.Instance.IncrementSettingCloud("Currency_Gems", 10);
        CraftToken();
        Run("press NewRecipeCraftedPopup.Confirm", "wait 1");
        CollectToken();
        string lScreen = Screen();
        Assert.Contains("Crafted Knight Token!", lScreen);
        Assert.Contains("TokenProgressLabel: 19/20", lScreen);
        Run("press CraftedTokenPopup.HideMenu");

        // The recipe now known, a plain message confirms the craft
        CraftToken();
        Assert.Contains("Craft Knight Token? It will take 30m 0s.", Screen());
        Run("press Message.YesButtonCallback");
        CollectToken();
        lScreen = Screen();
        // At 20/20 the unlock screen shows and the outfit counts as purchased.
        Assert.Contains("TokenUnlock", lScreen);
        Assert.Contains("TokenProgressLabel: 20/20", lScreen);
        Assert.True(User.Instance.CheckPurchase(StoreManager.Instance.GetStoreItem("hugocharacter_knight_outfit").ItemId));
    }

    /// <summary>
    /// Puts one SeaShell, GlowingMushroom and IronChunk on the table in that slot order and starts
    /// the craft. Callers answer whichever popup follows.
    /// </summary>
    void CraftToken()
    {
        Run("drag Tile_SeaShell Slot0");
        Run("drag Tile_GlowingMushroom Slot1");
        Run("drag Tile_IronChunk Slot2");
        Run("press CraftingSubPage.CraftButtonCallback", "wait 2");
    }

    /// <summary>
    /// Needs a pending craft and enough gems: it skips the timer, waits for the ready state and
    /// collects.
    /// </summary>
    void CollectToken()
    {
        Run("press CraftingSubPage.SkipButtonCallback", "wait 4", "press CraftingSubPage.CollectButtonCallback", "wait 1");
    }

    [Fact]
    public void IngredientsInAnyOrderMatchOneOfEachPerSlot()
    {
        OpenWithMinerals("IronChunk", "IronChunk", "GlowingMushroom", "SeaShell");
        Run("drag Tile_IronChunk Slot0");
        // A second IronChunk dropped on the same slot stacks there rather than moving to another
        // slot.
        Run("drag Tile_IronChunk Slot0");
        Run("drag Tile_GlowingMushroom Slot1");
        // No reward preview shows until all three slots hold something.
        Assert.DoesNotContain("RewardCount", Screen());
        Run("drag Tile_SeaShell Slot2");
        string lScreen = Screen();
        Assert.Contains("Slot0Count: 2", lScreen);
        // Two in one slot still make one reward, and after the craft one IronChunk is back in the
        // inventory.
        Assert.Contains("RewardCount: 1", lScreen);
        Run("press CraftingSubPage.CraftButtonCallback", "wait 2", "press NewRecipeCraftedPopup.Confirm", "wait 1");
        Assert.Single(Manager.PendingCraftables);
        Assert.Equal("KnightToken", Manager.NextPending.RecipeName);
        Assert.Equal(1, Count("IronChunk"));
        Assert.Equal(0, Count("SeaShell"));
    }

    [Fact]
    public void PendingCraftAndInventoryOutliveARestart()
    {
        // MysticWater is given twice, so one is left to try dropping during the craft.
        OpenWithMinerals("IronChunk", "GlowingMushroom", "MysticWater", "MysticWater");
        Run("drag Tile_IronChunk Slot0");
        Run("drag Tile_GlowingMushroom Slot1");
        Run("drag Tile_MysticWater Slot2");
        Run("press CraftingSubPage.CraftButtonCallback", "wait 2", "press NewRecipeCraftedPopup.Confirm", "wait 1");

        // Restarting before reopening the page means the counts and the pending craft come from
        // saved state.
        Restart();
        Assert.Equal(1, Count("MysticWater"));
        Assert.Equal(0, Count("IronChunk"));
        Assert.Equal("StartMagnet1", Manager.NextPending.RecipeName);
        Run("press CraftingPage.ShowMenu", "wait 1");
        string lScreen = Screen();
        Assert.Contains("TimeUnit: m", lScreen);
        Assert.InRange(Manager.GetRemainingTime().TotalMinutes, 4, 6);

        // The table takes no drop while the craft runs
        Run("drag Tile_MysticWater Slot0");
        Assert.Equal(1, Count("MysticWater"));
        Assert.Equal("IronChunk", ((CraftableTileBase)GameObject.Find("Slot0").GetComponent<MiderelCraftableTile3D>()).Craftable.Type.Identifier);
    }

    /// <summary>
    /// Finds the inventory tile named Tile_ plus the craftable. Its quantity falls when the
    /// craftable moves onto the table and rises when it comes back.
    /// </summary>
    static int Shown(string pCraftable)
    {
        return ((CraftableTileBase)GameObject.Find("Tile_" + pCraftable).GetComponent<MiderelCraftableTile>()).Craftable.Quantity;
    }

    [Fact]
    public void TapsOnTilesAskForMineralsTakeIngredientsBackAndCraft()
    {
        OpenWithMinerals("IronChunk", "GlowingMushroom", "MysticWater");

        // None of a mineral: its pack costs gems, and the top-up's real-money purchase is declined
        Run("press Tile_SeaShell", "wait 1");
        Assert.Contains("m_Msg: Do you want more Sea Shells?", Screen());
        Run("press NeedMoreMineralsPopup.Purchase", "press NeedMoreCurrencyPopup.Purchase", "wait 0.5");
        Assert.Contains("PaymentDeclined", m_Out.ToString());
        Assert.Contains("m_MessageLabel: The purchase could not be completed.", Screen());
        Assert.Equal(0, Count("SeaShell"));
        // Three backs close the error message, the top-up and the need-more popup, leaving the
        // crafting page on top.
        Run("key Escape", "key Escape", "key Escape");
        Assert.Same(CraftingPage.Instance, UIScreen.TopScreen);

        // An ingredient on the table goes back to the inventory
        Run("drag Tile_IronChunk Slot0");
        Assert.Equal(0, Shown("IronChunk"));
        Run("press Slot0");
        Assert.Equal(1, Shown("IronChunk"));
        Assert.DoesNotContain("Slot0Count", Screen());

        // The reward tile crafts what the table holds
        Run("drag Tile_IronChunk Slot0", "drag Tile_GlowingMushroom Slot1", "drag Tile_MysticWater Slot2");
        // Pressing the reward tile starts the craft just as the craft button does.
        Run("press Reward", "wait 2");
        Assert.Contains("You discovered a new recipe: Magnet Starter!", Screen());
        Run("press NewRecipeCraftedPopup.Confirm", "wait 1");
        Assert.Equal("StartMagnet1", Manager.NextPending.RecipeName);
        Assert.Equal(0, Count("IronChunk"));

        // Bought with gems, the pack shows a mineral a tap; back shows the last one before it closes
        User.Instance.IncrementSettingCloud("Currency_Gems", 100);
        Run("press Tile_SeaShell", "wait 1", "press NeedMoreMineralsPopup.Purchase", "wait 2");
        // Each Escape before the last steps the reveal on by one mineral. A pack of three, for
        // example, takes two presses to show the third, and one more closes the reveal.
        CraftableInstance[] lPack = Manager.LastPurchasedIAPRewards;
        for (int i = 1; i < lPack.Length; i++)
        {
            Run("key Escape");
        }
        Assert.Same(MineralRevealPopup.Instance, UIScreen.TopScreen);
        Assert.Contains("m_MineralTitle: " + Manager.GetCraftableNameLocalised(lPack[lPack.Length - 1].Type), Screen());
        Run("key Escape");
        Assert.Same(CraftingPage.Instance, UIScreen.TopScreen);
    }

    /// <summary>
    /// Builds a set from alternating name and count arguments, so ("MysticWater", 2, "IronChunk",
    /// 3) gives two instances. The halving drops an odd trailing name, and the casts throw on wrong
    /// types.
    /// </summary>
    static CraftableInstance[] Ingredients(params object[] pPairs)
    {
        CraftableInstance[] lSet = new CraftableInstance[pPairs.Length / 2];
        for (int i = 0; i < lSet.Length; i++)
        {
            lSet[i] = new CraftableInstance(Manager.FindCraftable((string)pPairs[i * 2]), (int)pPairs[i * 2 + 1], false);
        }
        return lSet;
    }

    [Fact]
    public void RecipeMatchCountsWholeBatchesAndCraftingNeedsTheInventory()
    {
        Boot();
        // Two full sets make two batches; the third IronChunk is left over and does not raise the
        // quantity.
        RecipeBook.RecipeLookupResult lTwice = Manager.Recipes.FindRecipeMatch(Ingredients("MysticWater", 2, "IronChunk", 3, "GlowingMushroom", 2));
        Assert.Equal("StartMagnet1", lTwice.Recipe.Identifier);
        Assert.Equal(2, lTwice.Quantity);
        // A missing ingredient, or an extra kind beyond the recipe, finds no recipe.
        Assert.Null(Manager.Recipes.FindRecipeMatch(Ingredients("MysticWater", 1, "IronChunk", 1)));
        Assert.Null(Manager.Recipes.FindRecipeMatch(Ingredients("MysticWater", 1, "IronChunk", 1, "GlowingMushroom", 1, "SeaShell", 1)));

        // A matching set is refused while the inventory lacks one of its ingredients
        Manager.AddCraftableInventory(Manager.FindCraftable("IronChunk"), 1);
        Manager.AddCraftableInventory(Manager.FindCraftable("GlowingMushroom"), 1);
        // The refused craft starts nothing and takes nothing, so IronChunk stays at one.
        Assert.False(Manager.AttemptCraft(Ingredients("MysticWater", 1, "IronChunk", 1, "GlowingMushroom", 1)));
        Assert.Null(Manager.NextPending);
        Assert.Equal(1, Count("IronChunk"));
    }
}
