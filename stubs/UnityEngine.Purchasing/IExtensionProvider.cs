// Stands in for Unity IAP: access to a store's platform-specific functions.
namespace UnityEngine.Purchasing
{
    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }
}
