/*
 * A subclass calls Init with the craftables, recipes and prefs store. Init points each recipe
 * entry at the listed craftable of the same Identifier, works out which craftables are
 * ingredients, and starts the craft clock. Init has to run before Start, which reads discovered
 * flags and reloads pending crafts from that store. AttemptCraft checks the stored counts against
 * the matched recipe, deducts them and appends a timed pending record, while
 * CancelPendingCraftable refunds; each of these changes raises OnInventoryModified.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrivaRo.Crafting
{
    /// <summary>
    /// Keeps the crafting inventory, the pending crafts and the discovered and crafted recipes in a
    /// prefs store under "Crafting_" keys. A craft takes its ingredients from the inventory when it
    /// starts; its rewards are handed out when it is collected.
    /// </summary>
    public class CraftingManager : MonoBehaviour
    {
        /// <summary>
        /// These prefixes are joined to a craftable's or recipe's Identifier: a craftable named
        /// Wood keeps its count under Crafting_Inventory_Wood. The pending list has one fixed key.
        /// </summary>
        private const string kInventoryKey = "Crafting_Inventory_";
        private const string kPendingKey = "Crafting_PendingCraftables";
        private const string kDiscoveredKey = "Crafting_Discovered_";
        private const string kCraftedKey = "Crafting_Crafted_";

        /// <summary>
        /// Used only for reading the pending list back; SavePendingCraftables writes each item on
        /// its own rather than through this wrapper.
        /// </summary>
        [Serializable]
        private class PendingList
        {
            public List<PendingCraftable> Items = new List<PendingCraftable>();
        }

        private Craftable[] m_Craftables = new Craftable[0];
        private Craftable[] m_Ingredients = new Craftable[0];
        private RecipeBook m_Recipes = new RecipeBook(new CraftingRecipe[0]);
        private List<PendingCraftable> m_PendingCraftables = new List<PendingCraftable>();
        /// <summary>
        /// Set only by Init; every inventory, pending and recipe-state method reads it, so none of
        /// them work before Init.
        /// </summary>
        private IPlayerPrefsAdaptor m_Prefs;
        /// <summary>
        /// Wall clock and engine real time are captured together in Init, and UtcNow advances from
        /// this pair.
        /// </summary>
        private DateTime m_ClockStart;
        private float m_ClockStartTime;

        public event Action OnInventoryModified;

        public RecipeBook Recipes
        {
            get { return m_Recipes; }
        }

        public Craftable[] AllCraftables
        {
            get { return m_Craftables; }
        }

        /// <summary>
        /// The craftables that some recipe takes, in the order of AllCraftables.
        /// </summary>
        public Craftable[] AllIngredients
        {
            get { return m_Ingredients; }
        }

        public List<PendingCraftable> PendingCraftables
        {
            get { return m_PendingCraftables; }
        }

        /// <summary>
        /// Recipes name their craftables by Identifier; each is pointed at the listed craftable of
        /// that Identifier, so that types compare equal.
        /// </summary>
        protected void Init(Craftable[] pCraftables, CraftingRecipe[] pRecipes, IPlayerPrefsAdaptor pPrefs)
        {
            // Assigned before the recipe loop because _Link resolves through FindCraftable, which
            // searches this array.
            m_Craftables = pCraftables;
            m_Prefs = pPrefs;
            m_ClockStart = DateTime.UtcNow;
            m_ClockStartTime = Time.realtimeSinceStartup;
            List<Craftable> lIngredients = new List<Craftable>();
            for (int i = 0; i < pRecipes.Length; i++)
            {
                pRecipes[i].name = pRecipes[i].Identifier;
                _Link(pRecipes[i].Ingredients);
                _Link(pRecipes[i].Rewards);
            }
            for (int i = 0; i < pCraftables.Length; i++)
            {
                pCraftables[i].name = pCraftables[i].Identifier;
                // Compares by reference, which finds a match only because _Link above swapped
                // recipe entries for the listed objects; a craftable that no recipe takes stays
                // out of AllIngredients.
                if (Array.Exists(pRecipes, r => Array.Exists(r.Ingredients, c => c.Type == pCraftables[i])))
                {
                    lIngredients.Add(pCraftables[i]);
                }
            }
            m_Ingredients = lIngredients.ToArray();
            m_Recipes = new RecipeBook(pRecipes);
        }

        /// <summary>
        /// The clock crafts are timed by: the wall clock when the manager woke plus the engine's
        /// real time since.
        /// </summary>
        protected DateTime UtcNow
        {
            // Example: woken at 12:00:00 UTC with realtimeSinceStartup 5, then read at 95, gives
            // 12:01:30. Device clock changes after Init do not move it.
            get { return m_ClockStart.AddSeconds(Time.realtimeSinceStartup - m_ClockStartTime); }
        }

        protected virtual void Start()
        {
            // Runs after Init and reveals recipes whose discovered flag was saved earlier.
            for (int i = 0; i < m_Recipes.Count; i++)
            {
                if (HasDiscoveredRecipe(m_Recipes[i]))
                {
                    m_Recipes[i].Unhide();
                }
            }
            ReloadPendingCraftables();
        }

        private void _Link(CraftableInstance[] pInstances)
        {
            for (int i = 0; i < pInstances.Length; i++)
            {
                // An entry with no type, or whose Identifier is not listed, keeps its own object,
                // so it will not compare equal to a listed craftable.
                Craftable lListed = pInstances[i].Type != null ? FindCraftable(pInstances[i].Type.Identifier) : null;
                if (lListed != null)
                {
                    pInstances[i].Type = lListed;
                }
            }
        }

        public Craftable FindCraftable(string pIdentifier)
        {
            return Array.Find(m_Craftables, c => c.Identifier == pIdentifier);
        }

        #region Inventory

        public int GetCraftableInventoryCount(Craftable pType)
        {
            return m_Prefs.GetInt(kInventoryKey + pType.Identifier, 0);
        }

        public void AddCraftableInventory(Craftable pType, int pQuantity)
        {
            _SetInventoryCount(pType, GetCraftableInventoryCount(pType) + pQuantity);
            m_Prefs.Save();
            RaiseInventoryModified();
        }

        /// <summary>
        /// Never takes the count below zero.
        /// </summary>
        public void RemoveCraftableInventory(Craftable pType, int pQuantity)
        {
            // Example: holding 3 and removing 5 stores 0, not -2.
            _SetInventoryCount(pType, Mathf.Max(0, GetCraftableInventoryCount(pType) - pQuantity));
            m_Prefs.Save();
            RaiseInventoryModified();
        }

        private void _SetInventoryCount(Craftable pType, int pCount)
        {
            // Writes without saving or notifying; callers do both once, after all their writes.
            m_Prefs.SetInt(kInventoryKey + pType.Identifier, pCount);
        }

        protected void RaiseInventoryModified()
        {
            if (OnInventoryModified != null)
            {
                OnInventoryModified();
            }
        }

        #endregion

        #region Crafting

        /// <summary>
        /// Starts a craft of the recipe the ingredients match when the inventory holds its
        /// ingredients, taking them from it; false when there is no match or too little.
        /// </summary>
        public virtual bool AttemptCraft(CraftableInstance[] pIngredients)
        {
            // The lookup needs the given types to be exactly the recipe's types; extra or missing
            // types give null here.
            RecipeBook.RecipeLookupResult lLookup = m_Recipes.FindRecipeMatch(pIngredients);
            if (lLookup == null)
            {
                return false;
            }

            // Every requirement is checked before any is deducted, so a shortfall returns false
            // with the inventory untouched.
            Dictionary<Craftable, int> lNeeded = lLookup.Recipe.TotalIngredientRequirements();
            foreach (KeyValuePair<Craftable, int> lNeed in lNeeded)
            {
                if (GetCraftableInventoryCount(lNeed.Key) < lNeed.Value)
                {
                    return false;
                }
            }
            foreach (KeyValuePair<Craftable, int> lNeed in lNeeded)
            {
                // Only one batch is taken and lLookup.Quantity is not used, so placing 5 Wood for
                // a recipe of 2 Wood deducts 2.
                _SetInventoryCount(lNeed.Key, GetCraftableInventoryCount(lNeed.Key) - lNeed.Value);
            }

            PendingCraftable lPending = new PendingCraftable();
            lPending.RecipeName = lLookup.Recipe.Identifier;
            // Records the names of the placed ingredients but not their quantities; null entries
            // and entries without a type are skipped.
            for (int i = 0; i < pIngredients.Length; i++)
            {
                if (pIngredients[i] != null && pIngredients[i].Type != null)
                {
                    lPending.Ingredients.Add(new PendingCraftable.Ingredient { CraftableName = pIngredients[i].Type.Identifier });
                }
            }
            DateTime lNow = UtcNow;
            // Times are stored as 100 ns ticks, so a 60 second recipe puts EndTime 600,000,000
            // ticks after StartTime.
            lPending.StartTime = lNow.Ticks;
            lPending.EndTime = lNow.AddSeconds(lLookup.Recipe.CraftingTimeSeconds).Ticks;
            m_PendingCraftables.Add(lPending);

            // The crafted flag is set when the craft starts, not when it is collected, and is
            // written out by the Save inside SavePendingCraftables.
            m_Prefs.SetBool(kCraftedKey + lLookup.Recipe.Identifier, true);
            SavePendingCraftables();
            RaiseInventoryModified();
            return true;
        }

        /// <summary>
        /// Zero once the craft has finished.
        /// </summary>
        public TimeSpan GetPendingTimeRemaining(PendingCraftable pPending)
        {
            // Example: an EndTime 10 s after now gives 10 s; once it has passed, the negative span
            // is clamped to zero.
            TimeSpan lRemaining = TimeSpan.FromTicks(pPending.EndTime - UtcNow.Ticks);
            return lRemaining > TimeSpan.Zero ? lRemaining : TimeSpan.Zero;
        }

        public void CompletePendingTime(PendingCraftable pPending)
        {
            // Moves the end to the current clock, after which GetPendingTimeRemaining gives zero.
            pPending.EndTime = UtcNow.Ticks;
            SavePendingCraftables();
        }

        /// <summary>
        /// Drops the craft and gives its recipe's ingredients back.
        /// </summary>
        public void CancelPendingCraftable(PendingCraftable pPending)
        {
            // Removal is by reference; an object not in PendingCraftables returns with no refund,
            // save or event.
            if (!m_PendingCraftables.Remove(pPending))
            {
                return;
            }
            // FindRecipeByName never returns null, so .Recipe is safe; a recipe name that is no
            // longer in the book drops the craft without a refund.
            CraftingRecipe lRecipe = m_Recipes.FindRecipeByName(pPending.RecipeName).Recipe;
            if (lRecipe != null)
            {
                foreach (KeyValuePair<Craftable, int> lNeed in lRecipe.TotalIngredientRequirements())
                {
                    // Gives back the recipe's full totals, not the quantities recorded in the
                    // pending ingredients.
                    _SetInventoryCount(lNeed.Key, GetCraftableInventoryCount(lNeed.Key) + lNeed.Value);
                }
            }
            SavePendingCraftables();
            RaiseInventoryModified();
        }

        public void ReloadPendingCraftables()
        {
            // A missing or empty stored value becomes an empty list. The list object is replaced,
            // so a list obtained earlier from PendingCraftables is no longer the live one.
            string lJson = m_Prefs.GetString(kPendingKey, "[]");
            // Stored as a JSON array, which JsonUtility reads only as a field of an object.
            m_PendingCraftables = JsonUtility.FromJson<PendingList>("{\"Items\":" + (string.IsNullOrEmpty(lJson) ? "[]" : lJson) + "}").Items;
        }

        protected void SavePendingCraftables()
        {
            // Builds the JSON array by hand, one JsonUtility object per pending craft, in the form
            // ReloadPendingCraftables expects.
            m_Prefs.SetString(kPendingKey, "[" + string.Join(",", m_PendingCraftables.ConvertAll(p => JsonUtility.ToJson(p)).ToArray()) + "]");
            m_Prefs.Save();
        }

        #endregion

        #region Recipe State

        public void MarkAsDiscovered(CraftingRecipe pRecipe)
        {
            // Unhides the recipe's entries now and stores the flag, so Start unhides them again on
            // later runs.
            pRecipe.Unhide();
            m_Prefs.SetBool(kDiscoveredKey + pRecipe.Identifier, true);
            m_Prefs.Save();
        }

        public bool HasDiscoveredRecipe(CraftingRecipe pRecipe)
        {
            return m_Prefs.GetBool(kDiscoveredKey + pRecipe.Identifier, false);
        }

        public bool HasCraftedRecipe(CraftingRecipe pRecipe)
        {
            return m_Prefs.GetBool(kCraftedKey + pRecipe.Identifier, false);
        }

        #endregion
    }
}
