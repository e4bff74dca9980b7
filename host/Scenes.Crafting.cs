// The race scene's crafting and tokens.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Builds the crafting managers first, since later steps read their data. Then it wires the
    /// crafting page: table, inventory, three sub-pages and tabs, then the tutorial and the popups.
    /// The table must exist before the inventory, which takes it, and the two are linked both ways
    /// only once both exist.
    /// </summary>
    static void BuildCrafting(GameController pGame, UI pUI)
    {
        MiderelCraftingManager lManager = Load(Root<MiderelCraftingManager>(), "Crafting/MiderelCraftingManager");
        Tokens.TokenMgr lTokens = Load(Root<Tokens.TokenMgr>(), "Crafting/TokenMgr");
        // A crafted token counts towards the token manager's type of the same store item
        Tokens.TokenType[] lTokenTypes = (Tokens.TokenType[])Get(lTokens, "m_TokenTypeArray");
        // Each craftable token is given the token manager's type whose RewardStoreItemName matches
        // its own current type's name.
        foreach (MiderelCraftableToken lToken in (MiderelCraftableToken[])Get(lManager, "m_Tokens"))
        {
            // The lambda runs inside Find, before the assignment, so it compares against the
            // token's old type. When no type matches, Find returns null and the token's type
            // becomes null.
            lToken.TokenType = System.Array.Find(lTokenTypes, t => t.RewardStoreItemName == lToken.TokenType.RewardStoreItemName);
        }
        Transform lUI = pUI.transform;

        // The crafting page: a window with the inventory row and three sub-pages; the 3D table sits
        // in front of the cutscene camera, shown by the crafting sub-page
        CraftingPage lPage = Child<CraftingPage>(lUI);
        GameObject lWindow = Part<UIPanel>(lPage.transform, "PrimaryWindow").gameObject;
        Set(lPage, "m_PrimaryWindow", lWindow);
        Set(lPage, "m_Titlelabel", Part<UILabel>(lWindow.transform, "Title"));
        Set(lPage, "m_DefaultPage", CraftingPage.Page.Crafting);
        // Built before the inventory because CraftingInventory stores this table as its crafting
        // display.
        MiderelCraftingTable lTable = CraftingTable(lManager);
        MiderelInventoryDisplay lInventory = CraftingInventory(lWindow.transform, lManager, lTable);
        Set(lPage, "m_CraftingDisplay", lTable);
        Set(lPage, "m_InventoryDisplay", lInventory);
        // Closes the two-way link: the table learns the inventory only now, since the inventory
        // was created after it.
        Set(lTable, "m_InventoryDisplay", lInventory);

        CraftingSubPage lCraftingPage = Part<CraftingSubPage>(lWindow.transform, "CraftingSubPage");
        // The craft button shows once three ingredients are on the table
        UIButton lCraft = Part<UIButton>(lCraftingPage.transform, "CraftButton");
        // The button invokes the sub-page's CraftButtonCallback. The host's press command reaches
        // the same handler by building an equal EventDelegate on the live CraftingSubPage.
        lCraft.onClick.Add(new EventDelegate(lCraftingPage, "CraftButtonCallback"));
        GameObject lCraftButton = lCraft.gameObject;
        // Hidden from the start. The same GameObject is stored as m_CraftButton and, below, as
        // every tutorial stage's highlight target.
        lCraftButton.SetActive(false);
        Set(lCraftingPage, "m_CraftButton", lCraftButton);
        Set(lCraftingPage, "m_TimerGroup", Part<UIWidget>(lCraftingPage.transform, "Timer").gameObject);
        Set(lCraftingPage, "m_SkipGroup", Part<UIButton>(lCraftingPage.transform, "Timer/Skip").gameObject);
        Set(lCraftingPage, "m_TimerValueLabel", Part<UILabel>(lCraftingPage.transform, "Timer/TimeValue"));
        Set(lCraftingPage, "m_TimerUnitLabel", Part<UILabel>(lCraftingPage.transform, "Timer/TimeUnit"));
        Set(lCraftingPage, "m_SkipCostLabel", Part<PriceRewardLabel>(lCraftingPage.transform, "Timer/Skip/Cost"));
        Set(lCraftingPage, "m_CollectButton", Part<UIButton>(lCraftingPage.transform, "CollectButton").gameObject);
        Set(lCraftingPage, "m_AnchorTween", Part<TweenPosition>(lCraftingPage.transform, "Anchor"));
        Set(lCraftingPage, "m_CollectPromptDuration", 2f);
        Set(lCraftingPage, "m_PromptDisplay", CraftingPrompt(lCraftingPage.transform, "Prompt"));
        Set(lCraftingPage, "m_AlternateLinePromptDisplay", CraftingPrompt(lCraftingPage.transform, "CollectedPrompt"));

        RecipeSubPage lRecipePage = Part<RecipeSubPage>(lWindow.transform, "RecipeSubPage");
        // The result is not kept; the next line stores the UITable found at the same Scroll/Table
        // path.
        Part<FFGrid>(lRecipePage.transform, "Scroll/Table");
        Set(lRecipePage, "m_Table", Part<UITable>(lRecipePage.transform, "Scroll/Table"));
        Set(lRecipePage, "m_ScrollView", Part<UIScrollView>(lRecipePage.transform, "Scroll"));
        // Two tile templates from two prefab paths: the plain recipe tile and the promo one.
        Set(lRecipePage, "m_TileTemplate", CraftingRecipeTile("Crafting/RecipeTile"));
        Set(lRecipePage, "m_TileTemplatePromo", CraftingRecipeTile("Crafting/RecipeTilePromo"));

        CraftingStoreSubPage lStorePage = Part<CraftingStoreSubPage>(lWindow.transform, "StoreSubPage");
        Part<FFGrid>(lStorePage.transform, "Scroll/Table");
        Set(lStorePage, "m_Table", Part<UITable>(lStorePage.transform, "Scroll/Table"));
        Set(lStorePage, "m_ScrollView", Part<UIScrollView>(lStorePage.transform, "Scroll"));

        List<CraftingPage.SubPage> lPages = new List<CraftingPage.SubPage>();
        // Order here sets the order of m_Pages: Crafting, Recipes, Store.
        foreach (CraftingPage.CraftingSubPageBase lSubPage in new CraftingPage.CraftingSubPageBase[] { lCraftingPage, lRecipePage, lStorePage })
        {
            // Every sub-page starts inactive.
            lSubPage.gameObject.SetActive(false);
            // The type is picked by object identity, so each of the three objects maps to exactly
            // one page type.
            CraftingPage.Page lType = lSubPage == lCraftingPage ? CraftingPage.Page.Crafting : lSubPage == lRecipePage ? CraftingPage.Page.Recipes : CraftingPage.Page.Store;
            lPages.Add(new CraftingPage.SubPage
            {
                PageType = lType,
                PageObject = lSubPage,
                ButtonHighlight = Part<UISprite>(lWindow.transform, "Tabs/" + lType + "/Highlight").gameObject,
                PageTitle = lType == CraftingPage.Page.Crafting ? "Crafting" : "Crafting_" + lType
            });
        }
        Set(lPage, "m_Pages", lPages.ToArray());

        // The tutorial: its craft stage highlights the craft button
        CraftingTutorial lTutorial = Load(Root<CraftingTutorial>(), "Crafting/CraftingTutorial");
        foreach (CraftingTutorial.TutorialStage lStage in (CraftingTutorial.TutorialStage[])Get(lTutorial, "m_TutorialStages"))
        {
            // All stages share one target, the craft button object kept on the crafting sub-page.
            lStage.BlackoutHighlightTarget = lCraftButton;
        }
        Set(lTutorial, "m_PromptLabel", CraftingPrompt(lTutorial.transform, "Prompt"));

        // The popups
        Child<CraftingFailedPopup>(lUI);
        Child<CraftingCompletePopup>(lUI);
        Child<CraftingTutorialPopup>(lUI, false, "CraftingTutorialStart");
        NewRecipeCraftedPopup lNewRecipe = Child<NewRecipeCraftedPopup>(lUI);
        // CraftingRecipeTile is called again for the same path. Its marker check leaves an
        // already-filled prefab as it is.
        Set(lNewRecipe, "m_RecipeTilePrefab", CraftingRecipeTile("Crafting/RecipeTile"));
        Child<NeedMoreMineralsPopup>(lUI);
        Child<MineralRevealPopup>(lUI);
        // Live from the start: its Start loads the recipes the player has seen, which its message
        // check reads.
        NewRecipeAvailable lAvailable = Child<NewRecipeAvailable>(lUI, true);
        Set(lAvailable, "m_RecipeTilePrefab", CraftingRecipeTile("Crafting/RecipeTile"));
        TokenUnlock lUnlock = Child<TokenUnlock>(lUI);
        lUnlock.m_TokenProgressTile = CraftingTokenProgress(lUnlock.transform);
        CraftedTokenPopup lCrafted = Child<CraftedTokenPopup>(lUI);
        Set(lCrafted, "m_Title", Part<UILabel>(lCrafted.transform, "TokenTitle"));
        Set(lCrafted, "m_ProgressText", Part<UILabel>(lCrafted.transform, "TokenMessage"));
        Set(lCrafted, "m_TokenProgressTile", CraftingTokenProgress(lCrafted.transform));
    }

    /// <summary>
    /// The 3D table: three ingredient slots with colliders and one reward tile, in front of the
    /// cutscene camera; inactive until the crafting sub-page shows it.
    /// </summary>
    static MiderelCraftingTable CraftingTable(MiderelCraftingManager pManager)
    {
        // The object is deactivated before any component is added, so Unity defers the table's
        // Awake until it is activated. By then every field set below is already in place.
        GameObject lObject = new GameObject("CraftingTable");
        lObject.SetActive(false);
        // Ten units ahead on z, where the cutscene camera looks.
        lObject.transform.position = new Vector3(0f, 0f, 10f);
        MiderelCraftingTable lTable = lObject.AddComponent<MiderelCraftingTable>();
        Set(lTable, "m_CraftingManager", pManager);
        Set(lTable, "m_SingleCraftPerClick", true);
        Set(lTable, "m_CollectTime", 2f);
        Set(lTable, "m_TwitchRange", new Vector2(4f, 8f));
        Set(lTable, "m_AnimManager", Part<AnimationManager>(lObject.transform, "Model"));
        // Three ingredient slots. Their x is (i - 1) * 3, giving -3, 0 and 3 at y -2.
        CraftableTileBase[] lSlots = new CraftableTileBase[3];
        for (int i = 0; i < lSlots.Length; i++)
        {
            lSlots[i] = CraftingSlot(lObject.transform, "Slot" + i, new Vector3((i - 1) * 3f, -2f, 0f));
        }
        Set(lTable, "m_Ingredients", lSlots);
        // A single reward slot, centred above the ingredients at (0, 2, 0).
        Set(lTable, "m_Rewards", new CraftableTileBase[] { CraftingSlot(lObject.transform, "Reward", new Vector3(0f, 2f, 0f)) });
        return lTable;
    }

    static MiderelCraftableTile3D CraftingSlot(Transform pTable, string pName, Vector3 pPosition)
    {
        MiderelCraftableTile3D lSlot = Part<MiderelCraftableTile3D>(pTable, pName);
        lSlot.transform.localPosition = pPosition;
        // The 3D collider lets a touch hit the slot. The host's widget press also sends mouse
        // messages only to objects that have a collider.
        lSlot.gameObject.AddComponent<BoxCollider>();
        // Cleared so that every slot starts empty.
        Set(lSlot, "m_Craftable", null);
        // The label's name comes from the slot's, e.g. Slot0Count or RewardCount.
        Set(lSlot, "m_CountLabel", Part<UILabel>(lSlot.transform, pName + "Count"));
        return lSlot;
    }

    /// <summary>
    /// The inventory row: a tile for each ingredient, dragged onto the table's slots.
    /// </summary>
    static MiderelInventoryDisplay CraftingInventory(Transform pWindow, MiderelCraftingManager pManager, MiderelCraftingTable pTable)
    {
        MiderelInventoryDisplay lInventory = Part<MiderelInventoryDisplay>(pWindow, "Inventory");
        Transform lGrid = Part<FFGridWrap>(lInventory.transform, "Scroll/Grid").transform;
        Set(lInventory, "m_FFGrid", lGrid.GetComponent<FFGridWrap>());
        Set(lInventory, "m_TileParent", lGrid);
        Set(lInventory, "m_ScrollView", Part<UIScrollView>(lInventory.transform, "Scroll"));
        Set(lInventory, "m_CraftingManager", pManager);
        Set(lInventory, "m_CraftingDisplay", pTable);
        Set(lInventory, "m_ShowIngredientsOnly", true);

        // The loaded prefab asset itself is configured, then stored as the inventory's template.
        MiderelCraftableTile lTile = Resources.Load<MiderelCraftableTile>("Crafting/InventoryTile");
        Set(lTile, "m_Craftable", null);
        Set(lTile, "m_CountLabel", Part<UILabel>(lTile.transform, "Count"));
        // cloneOnDrag is set true on the added drag component.
        lTile.gameObject.AddComponent<MiderelDragDropCraftableTile>().cloneOnDrag = true;
        // The tile prefab's collider (the one DisableDragging removes): a touch on it sends OnMouseDown
        lTile.gameObject.AddComponent<BoxCollider2D>();
        Set(lInventory, "m_TileTemplate", lTile);
        return lInventory;
    }

    static MiderelRecipeTile CraftingRecipeTile(string pPath)
    {
        MiderelRecipeTile lTile = Resources.Load<MiderelRecipeTile>(pPath);
        // The parts are added only while the marker array is empty. Repeated calls for the same
        // path (the recipe page and two popups) therefore return the prefab unchanged.
        if (((Transform[])Get(lTile, "m_IngredientMarkers")).Length == 0)
        {
            // Three ingredient markers, matching the table's three ingredient slots.
            Transform[] lIngredients = new Transform[3];
            for (int i = 0; i < lIngredients.Length; i++)
            {
                lIngredients[i] = Part<Transform>(lTile.transform, "Ingredient" + i);
            }
            Set(lTile, "m_IngredientMarkers", lIngredients);
            Set(lTile, "m_RewardMarkers", new Transform[] { Part<Transform>(lTile.transform, "Reward") });
            foreach (string lTemplate in new string[] { "m_IngredientTemplate", "m_RewardTemplate" })
            {
                // Both templates load the same RecipeIngredient prefab, so they refer to one asset
                // with its craftable cleared.
                MiderelCraftableTile lCraftable = Resources.Load<MiderelCraftableTile>("Crafting/RecipeIngredient");
                Set(lCraftable, "m_Craftable", null);
                Set(lTile, lTemplate, lCraftable);
            }
            Set(lTile, "m_TimeLabel", Part<UILabel>(lTile.transform, "Time"));
            Set(lTile, "m_DescriptionLabel", Part<UILabel>(lTile.transform, "Description"));
        }
        return lTile;
    }

    static TokenProgressTile CraftingTokenProgress(Transform pScreen)
    {
        TokenProgressTile lTile = Part<TokenProgressTile>(pScreen, "TokenProgress");
        // The progress label is wired the same way for the unlock screen and the crafted token
        // popup.
        Set(lTile, "m_ProgressLabel", Part<UILabel>(lTile.transform, "TokenProgressLabel"));
        return lTile;
    }

    static FancyLabel CraftingPrompt(Transform pParent, string pName)
    {
        FancyLabel lPrompt = Part<FancyLabel>(pParent, pName);
        // The FancyLabel's m_Label is a UILabel added on its own object.
        Set(lPrompt, "m_Label", lPrompt.gameObject.AddComponent<UILabel>());
        // Prompts start hidden.
        lPrompt.gameObject.SetActive(false);
        return lPrompt;
    }
}
