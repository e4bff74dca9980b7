using System.Collections.Generic;
using UnityEngine;

namespace BrivaRo.Crafting.Rewards
{
    /// <summary>
    /// Builds reward lists that hold one entry per craftable.
    /// </summary>
    public static class CraftableRewardList
    {
        public static void Add(List<CraftableInstance> pRewards, Craftable pType, int pQuantity)
        {
            for (int i = 0; i < pRewards.Count; i++)
            {
                if (pRewards[i].Type == pType)
                {
                    pRewards[i].Quantity += pQuantity;
                    return;
                }
            }
            pRewards.Add(new CraftableInstance(pType, pQuantity, false));
        }

        /// <summary>
        /// Adds pCount craftables drawn one at a time from pPool.
        /// </summary>
        public static void AddRandom(List<CraftableInstance> pRewards, Craftable[] pPool, int pCount)
        {
            for (int i = 0; i < pCount && pPool.Length > 0; i++)
            {
                Add(pRewards, pPool[Random.Range(0, pPool.Length)], 1);
            }
        }
    }
}
