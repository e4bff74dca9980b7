namespace Discounts
{
    /// <summary>
    /// Builds the runtime sale for a sale payload of a promotion.
    /// </summary>
    public interface ISaleFactory
    {
        SaleBase Create(PromotionView lParentPromotion, SaleDataBase lSaleData);
    }
}
