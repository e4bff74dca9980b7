using System.Collections.Generic;
using UnityEngine;

namespace BrivaRo.Crafting
{
    /// <summary>
    /// The ingredients that make the rewards, and how long one craft takes.
    /// </summary>
    public class CraftingRecipe : ScriptableObject
    {
        public string Identifier;
        public CraftableInstance[] Ingredients = new CraftableInstance[0];
        public CraftableInstance[] Rewards = new CraftableInstance[0];
        public int CraftingTimeSeconds;

        /// <summary>
        /// Takes pTimes batches of the ingredients off the matching entries of pArray, entry by entry.
        /// </summary>
        public void SubtractIngredientsFromArray(ref CraftableInstance[] pArray, int pTimes)
        {
            for (int i = 0; i < Ingredients.Length; i++)
            {
                int lRemaining = Ingredients[i].Quantity * pTimes;
                for (int j = 0; j < pArray.Length && lRemaining > 0; j++)
                {
                    if (pArray[j].Type == Ingredients[i].Type)
                    {
                        int lTaken = Mathf.Min(lRemaining, pArray[j].Quantity);
                        pArray[j].Quantity -= lTaken;
                        lRemaining -= lTaken;
                    }
                }
            }
        }

        /// <summary>
        /// The quantity needed of each craftable, an ingredient listed twice counting both entries.
        /// </summary>
        public Dictionary<Craftable, int> TotalIngredientRequirements()
        {
            Dictionary<Craftable, int> lTotals = new Dictionary<Craftable, int>();
            for (int i = 0; i < Ingredients.Length; i++)
            {
                int lCount;
                lTotals.TryGetValue(Ingredients[i].Type, out lCount);
                lTotals[Ingredients[i].Type] = lCount + Ingredients[i].Quantity;
            }
            return lTotals;
        }

        public void Unhide()
        {
            for (int i = 0; i < Ingredients.Length; i++)
            {
                Ingredients[i].Hidden = false;
            }
            for (int i = 0; i < Rewards.Length; i++)
            {
                Rewards[i].Hidden = false;
            }
        }
    }
}
