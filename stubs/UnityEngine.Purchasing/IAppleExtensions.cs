// Stands in for Unity IAP: the Apple store functions the game uses.
using System;

namespace UnityEngine.Purchasing
{
    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }
}
