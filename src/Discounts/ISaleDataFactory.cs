namespace Discounts
{
    /// <summary>
    /// Builds a sale payload from its type name and its JSON data (MiniJSON objects).
    /// </summary>
    public interface ISaleDataFactory
    {
        SaleDataBase Create(string lType, object lData);
    }
}
