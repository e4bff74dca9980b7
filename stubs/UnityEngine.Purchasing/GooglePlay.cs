// Stands in for Unity IAP: the Google Play store's name.
namespace UnityEngine.Purchasing
{
    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }
}
