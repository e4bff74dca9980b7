using EvneDor.Store.Core;

/// <summary>
/// A store tile for a crafting pack from the "Crafting" store front.
/// </summary>
public class MiderelCraftingStoreTile : StoreItemTile
{
    public void Init(StoreItem pStoreItem, PurchaseCallback pPurchaseCallback)
    {
        Init(pStoreItem, "Crafting", pPurchaseCallback);
    }

    public void BuyButtonPressed()
    {
        BuyButtonPressed(StoreItem);
    }
}
