using System;

namespace BrivaRo.Crafting
{
    /// <summary>
    /// A quantity of one craftable, as held by a tile, a recipe or a reward list.
    /// </summary>
    [Serializable]
    public class CraftableInstance
    {
        public Craftable Type;
        public int Quantity;
        public bool Hidden;

        public CraftableInstance(Craftable pType, int pQuantity, bool pHidden)
        {
            Type = pType;
            Quantity = pQuantity;
            Hidden = pHidden;
        }
    }
}
