using System;
using System.Collections.Generic;

namespace BrivaRo.Crafting
{
    /// <summary>
    /// A craft that has started: its recipe, the ingredients placed for it, and its start and end
    /// (UTC ticks).
    /// </summary>
    [Serializable]
    public class PendingCraftable
    {
        [Serializable]
        public class Ingredient
        {
            public string CraftableName;
        }

        public string RecipeName;
        public List<Ingredient> Ingredients = new List<Ingredient>();
        public long StartTime;
        public long EndTime;
    }
}
