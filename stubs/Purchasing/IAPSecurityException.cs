// Stand-in for UnityEngine.Purchasing.Security.IAPSecurityException (Unity IAP): a receipt that did not pass the check.
using System;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }
}
