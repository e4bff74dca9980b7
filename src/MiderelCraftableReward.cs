using BrivaRo.Crafting;

/// <summary>
/// A base class for any reward custom crafting objects
/// </summary>
public abstract class MiderelCraftableReward : MiderelCraftable
{
    /// <summary>
    /// Adds the the provided quantity of what I am to my inventory
    /// <para>This would be where you do something like specific login to add tokens versus the crafting system</para>
    /// </summary>
    /// <param name="lQuantity"></param>
    public abstract void OnInventoryAdded(int lQuantity);
}
