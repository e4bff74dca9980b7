// Stands in for Unity IAP: why the store could not initialise.
namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }
}
