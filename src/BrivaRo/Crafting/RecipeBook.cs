using System.Collections.Generic;

namespace BrivaRo.Crafting
{
    /// <summary>
    /// The recipes the crafting manager knows, looked up by ingredients or by Identifier.
    /// </summary>
    public class RecipeBook
    {
        public class RecipeLookupResult
        {
            public CraftingRecipe Recipe;
            /// <summary>
            /// How many times the looked-up ingredients satisfy the recipe.
            /// </summary>
            public int Quantity;
        }

        private CraftingRecipe[] m_Recipes;

        public RecipeBook(CraftingRecipe[] pRecipes)
        {
            m_Recipes = pRecipes;
        }

        public int Count
        {
            get { return m_Recipes.Length; }
        }

        public CraftingRecipe this[int pIndex]
        {
            get { return m_Recipes[pIndex]; }
        }

        /// <summary>
        /// The recipe whose ingredient types are exactly those given, in at least the recipe's
        /// quantities; null when none matches.
        /// </summary>
        public RecipeLookupResult FindRecipeMatch(CraftableInstance[] pIngredients)
        {
            Dictionary<Craftable, int> lGiven = new Dictionary<Craftable, int>();
            for (int i = 0; i < pIngredients.Length; i++)
            {
                if (pIngredients[i] != null && pIngredients[i].Type != null)
                {
                    int lCount;
                    lGiven.TryGetValue(pIngredients[i].Type, out lCount);
                    lGiven[pIngredients[i].Type] = lCount + pIngredients[i].Quantity;
                }
            }

            for (int i = 0; i < m_Recipes.Length; i++)
            {
                Dictionary<Craftable, int> lNeeded = m_Recipes[i].TotalIngredientRequirements();
                if (lNeeded.Count == 0 || lNeeded.Count != lGiven.Count)
                {
                    continue;
                }

                int lTimes = int.MaxValue;
                foreach (KeyValuePair<Craftable, int> lNeed in lNeeded)
                {
                    int lHave;
                    lGiven.TryGetValue(lNeed.Key, out lHave);
                    lTimes = System.Math.Min(lTimes, lNeed.Value > 0 ? lHave / lNeed.Value : 0);
                }

                if (lTimes > 0)
                {
                    return new RecipeLookupResult { Recipe = m_Recipes[i], Quantity = lTimes };
                }
            }
            return null;
        }

        /// <summary>
        /// Never null: an unknown name gives a result whose Recipe is null.
        /// </summary>
        public RecipeLookupResult FindRecipeByName(string pIdentifier)
        {
            for (int i = 0; i < m_Recipes.Length; i++)
            {
                if (m_Recipes[i].Identifier == pIdentifier)
                {
                    return new RecipeLookupResult { Recipe = m_Recipes[i], Quantity = 1 };
                }
            }
            return new RecipeLookupResult();
        }
    }
}
