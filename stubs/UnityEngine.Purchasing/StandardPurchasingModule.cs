// Stands in for Unity IAP: the module of the platform's store (here Google Play).
namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule
    {
        private static StandardPurchasingModule s_Instance;

        public readonly string StoreName = GooglePlay.Name;

        public static StandardPurchasingModule Instance()
        {
            if (s_Instance == null)
            {
                s_Instance = new StandardPurchasingModule();
            }
            return s_Instance;
        }
    }
}
