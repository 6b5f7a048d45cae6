// Stand-in for UnityEngine.Purchasing.Security.IPurchaseReceipt (Unity IAP): one checked receipt entry.
using System;

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string productID { get; }

        DateTime purchaseDate { get; }

        string transactionID { get; }
    }
}
