using System;
using System.Collections.Generic;
using BrivaRo.Crafting;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// Represents the interaction area for crafting a single recipe
/// <seealso cref="CraftableTileBase"/>
/// </summary>
public class CraftingDisplayBase : MonoBehaviour
{
    #region Public Variables

    #region Base Variables

    [SerializeField]
    [Header("Base Display")]
    protected CraftableTileBase[] m_Ingredients = null;
    [SerializeField]
    protected CraftableTileBase[] m_Rewards = null;
    [SerializeField]
    protected InventoryDisplayBase m_InventoryDisplay = null;
    [SerializeField]
    protected CraftingManager m_CraftingManager = null;
    [SerializeField]
    protected bool m_SingleCraftPerClick = false;

    public int IngredientCount
    {
        get
        {
            // Counts only occupied slots, so empty tiles never reach recipe matching.
            return GetIngredientsArray().Length;
        }
    }

    #endregion Base Variables

    #region Event Variables

    private event Action m_OnCraftingWindowUpdated = null;
    public event Action OnCraftingWindowUpdated
    {
        add
        {
            // Removing first keeps each handler registered at most once, even if a caller
            // subscribes twice.
            m_OnCraftingWindowUpdated -= value;
            m_OnCraftingWindowUpdated += value;
        }
        remove
        {
            m_OnCraftingWindowUpdated -= value;
        }
    }
    #endregion Event Variables REQUIRED FOR CRAFTING DISPLAY

    #endregion Public Variables

    #region Protected Variables

    protected RecipeBook.RecipeLookupResult m_CurrentRecipeLookup = null;

    #endregion Protected Variables

    #region Monobehavior Messages

    public virtual void Start()
    {
        // 2. Add Event to OnClick of each tile
        for (int i = 0; i < m_Ingredients.Length; i++)
        {
            // Empty ingredient slots start with their count hidden; AddIngredient shows it once a
            // craftable is placed.
            m_Ingredients[i].SetCountVisible(false);
            // !!!!!!! THE FOLLOWING IS A SAMPLE USEAGE OF THE SET CALLBACK.  IN YOUR SCRIPT YOU CAN SET IT TO WHICHEVER FUNCTION YOU WANT TO USE
            m_Ingredients[i].SetClickCallback(OnIngredientTileClicked);
            m_Ingredients[i].SetHidden(false);
        }

        for (int i = 0; i < m_Rewards.Length; i++)
        {
            m_Rewards[i].SetCountVisible(false);
            m_Rewards[i].SetClickCallback(OnRewardTileClicked);
            m_Rewards[i].SetHidden(false);
        }
    }

    #endregion Monobehavior Messages

    #region Public Methods

    /// <summary>
    /// Returns an array of the ingredients for this crafting display
    /// </summary>
    /// <returns></returns>
    protected CraftableInstance[] GetIngredientsArray()
    {
        List<CraftableInstance> lIngredients = new List<CraftableInstance>();
        for (int i = 0; i < m_Ingredients.Length; i++)
        {
            if (m_Ingredients[i].Craftable != null)
            {
                lIngredients.Add(m_Ingredients[i].Craftable);
            }
        }
        return lIngredients.ToArray();
    }

    /// <summary>
    /// Adds a craftble ingredient to the crafting window
    /// </summary>
    /// <param name="lType">The type of the craftble being added</param>
    /// <param name="lCount">How many of said ingredient to add</param>
    /// <param name="lIndex">The index in the recipe slot to put it in (Leave empty for first empty slot)</param>
    public virtual void AddIngredient(Craftable lType, int lCount, int lIndex = -1)
    {
        if (lIndex == -1)
        {
            // C. Add or Replace Into Crafting window at a specific index
            // - If the recipe already has one of it in the crafting window we want to stack it
            bool lCountedIngredient = false;
            // An ingredient of the same type already in the window is stacked: with 2 in a slot
            // and 3 added, the slot is re-initialized with 5.
            for (int i = 0; i < m_Ingredients.Length; i++)
            {
                if (m_Ingredients[i].Craftable != null && m_Ingredients[i].Craftable.Type == lType)
                {
                    lIndex = i;
                    lCount = m_Ingredients[i].Craftable.Quantity + lCount;
                    lCountedIngredient = true;
                    break;
                }
            }

            // Find the first open slot
            if (!lCountedIngredient)
            {
                // No stack found, so the first empty slot is used; if every slot is full nothing
                // is added.
                for (int i = 0; i < m_Ingredients.Length; i++)
                {
                    if (m_Ingredients[i].Craftable == null)
                    {
                        lIndex = i;
                        break;
                    }
                }
                if (lIndex == -1)
                {
                    return;
                }
            }
        }
        else if (m_Ingredients[lIndex].Craftable != null && m_Ingredients[lIndex].Craftable.Type == lType)
        {
            // A given index only stacks when the slot holds the same type; a different type is
            // replaced with just lCount.
            lCount = m_Ingredients[lIndex].Craftable.Quantity + lCount;
        }
        m_Ingredients[lIndex].Init(lType, lCount);
        m_Ingredients[lIndex].SetCountVisible(true);
        if (m_OnCraftingWindowUpdated != null)
        {
            m_OnCraftingWindowUpdated();
        }
        // Listeners update first, then the reward tiles are refilled for the new ingredient set.
        TestForRecipe();
    }

    /// <summary>
    /// Gets the index of the provided ingredient tile
    /// </summary>
    /// <param name="lTile">The tile to get an index of</param>
    /// <returns>Returns the index, -1 if not found</returns>
    public int GetIngredientTileIndex(CraftableTileBase lTile)
    {
        for (int i = 0; i < m_Ingredients.Length; i++)
        {
            if (m_Ingredients[i] == lTile)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Gets if we have any of provided craftable type
    /// </summary>
    /// <param name="lType">The type to search for</param>
    /// <returns>0 if none, else returns the count of it</returns>
    public virtual int GetCountOfIngredient(Craftable lType)
    {
        int lCount = 0;
        for (int i = 0; i < m_Ingredients.Length; i++)
        {
            if (m_Ingredients[i].Craftable != null && m_Ingredients[i].Craftable.Type == lType)
            {
                lCount += m_Ingredients[i].Craftable.Quantity;
            }
        }

        return lCount;
    }


    /// <summary>
    /// Attempt the craft the recipe
    /// </summary>
    /// <returns>Returns true if successfully crafted</returns>
    public virtual bool AttemptCraft(bool lClearDisplay=true)
    {
        if (m_CurrentRecipeLookup != null && m_CurrentRecipeLookup.Recipe != null)
        {
            // The lookup's Quantity is how many times the current ingredients satisfy the recipe,
            // so without single-craft mode all of them are attempted at once.
            int lAmountToAttempt = m_SingleCraftPerClick ? 1 : m_CurrentRecipeLookup.Quantity;

            int lCountSuccess = 0;
            RecipeBook.RecipeLookupResult lProcessingRecipeLookup = m_CurrentRecipeLookup;

            // Attempt to craft the number the display says we can, feeding the output of each craft back into the input
            for (int i = 0; i < lAmountToAttempt; i++)
            {
                // Ingredients are read again each pass so the next attempt uses the quantities
                // left after the previous craft.
                CraftableInstance[] lIngredients = GetIngredientsArray();
                bool lSuccess = m_CraftingManager.AttemptCraft(lIngredients);
                if (lSuccess)
                {
                    lCountSuccess++;
                    // Takes one batch of the recipe off the ingredient instances, which are the
                    // tiles' own objects, so the Refresh below shows the reduced counts.
                    lProcessingRecipeLookup.Recipe.SubtractIngredientsFromArray(ref lIngredients, 1);

                    // Seems okay to just set these fields rather than call InitializeIngredient (which would force layer and fade it in)
                    for (int j = 0; j < m_Ingredients.Length; j++)
                    {
                        m_Ingredients[j].Refresh();
                    }
                }
                else
                {
                    // Stops at the first failed craft; earlier successes stay applied.
                    break;
                }
            }

            // Returns true only when at least one craft attempt succeeded.
            if (lCountSuccess > 0)
            {
                // B. Consumption
                if (lClearDisplay)
                {
                    // Clear any not used items
                    for (int i = 0; i < m_Ingredients.Length; i++)
                    {
                        // Only slots used up to zero are emptied; leftover ingredients stay in the
                        // window.
                        if (m_Ingredients[i].Craftable != null && m_Ingredients[i].Craftable.Type != null && m_Ingredients[i].Craftable.Quantity <= 0)
                        {
                            m_Ingredients[i].ClearDisplay();
                            m_Ingredients[i].SetCountVisible(false);
                        }
                    }
                }

                TestForRecipe();

                return true;
            }
            else
            {
                Debug.Log("UNABLE TO CRAFT");
            }
        }
        else
        {
            Debug.Log("UNABLE TO CRAFT" + (m_CurrentRecipeLookup == null ? " NULL RECIPE LOOKUP" : ""));
        }
        return false;
    }

    #endregion Public Methods

    #region Protected Methods

    /// <summary>
    /// Does a test to see if there is a match in the recipe book for the current ingredients
    /// <para>Called after we add to or remove from our craft window</para>
    /// </summary>
    protected virtual void TestForRecipe()
    {
        // 1. Test for recipe, Update view to new recipe for all, Fade in new: F2 State

        m_CurrentRecipeLookup = m_CraftingManager.Recipes.FindRecipeMatch(GetIngredientsArray());
        if (m_CurrentRecipeLookup != null)
        {
            MiderelCraftingRecipe lCraft = m_CurrentRecipeLookup.Recipe as MiderelCraftingRecipe;
            // A matching recipe that is disabled is treated as no match, so no rewards appear and
            // crafting is refused.
            if (lCraft.IsDisabled())
            {
                MoonBug.Log("[Crafting] Ignoring recipe because it is disabled: " + lCraft.Identifier, Application.isEditor);
                m_CurrentRecipeLookup = null;
            }
        }


        if (m_CurrentRecipeLookup == null)
        {
            for (int i = 0; i < m_Rewards.Length; i++)
            {
                m_Rewards[i].ClearDisplay();
            }
        }
        else
        {
            for (int i = 0; i < m_Rewards.Length; i++)
            {
                // Each reward shows its per-craft quantity times the match count: a reward of 2
                // with a match count of 3 shows 6. Tiles beyond the recipe's rewards are cleared.
                if (i < m_CurrentRecipeLookup.Recipe.Rewards.Length)
                {
                    m_Rewards[i].Init(m_CurrentRecipeLookup.Recipe.Rewards[i].Type, m_CurrentRecipeLookup.Recipe.Rewards[i].Quantity * m_CurrentRecipeLookup.Quantity);
                    m_Rewards[i].SetCountVisible(true);
                }
                else
                {
                    m_Rewards[i].ClearDisplay();
                }
            }
        }
    }

    /// <summary>
    /// Clears the current display of this recipe UI
    /// </summary>
    public virtual void ClearDisplay()
    {
        for (int i = 0; i < m_Ingredients.Length; i++)
        {
            m_Ingredients[i].ClearDisplay();
        }
        for (int i = 0; i < m_Rewards.Length; i++)
        {
            m_Rewards[i].ClearDisplay();
        }

        if (m_OnCraftingWindowUpdated != null)
        {
            m_OnCraftingWindowUpdated();
        }
    }

    /// <summary>
    /// Moves an item from the input area to the ingredients for the new recipe
    /// </summary>
    /// <param name="lTile">The ingredient that was clicked</param>
    protected virtual void OnIngredientTileClicked(CraftableTileBase lTile)
    {
        if (lTile.Craftable != null)
        {
            // Clicking an ingredient empties the whole slot whatever its count.
            lTile.ClearDisplay();
            lTile.SetCountVisible(false);

            if (m_OnCraftingWindowUpdated != null)
            {
                m_OnCraftingWindowUpdated();
            }
            TestForRecipe();
        }
    }

    /// <summary>
    /// Called when we click on the result of a crafting endeavor, hopefully you success test worked...
    /// <para>If success is true and our reward gets moved </para>
    /// </summary>
    /// <param name="lTile"></param>
    protected virtual void OnRewardTileClicked(CraftableTileBase lTile)
    {
        // C. Reward into crafting window
        // - Currently we overwrite (but stack if the reward type is the same as a current ingredient)
        if (lTile.Craftable != null && lTile.Craftable.Type != null)
        {
            // The click on a reward performs the craft; listeners are only told when AttemptCraft
            // reports success.
            bool lCraftResult = AttemptCraft();
            if (lCraftResult)
            {
                if (m_OnCraftingWindowUpdated != null)
                {
                    m_OnCraftingWindowUpdated();
                }
                TestForRecipe();
            }
        }
    }

    #endregion Protected Methods
}
