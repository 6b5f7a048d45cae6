// Stand-in for UnityEngine.Purchasing.Security.CrossPlatformValidator (Unity IAP): checks receipts on the device.
// It cannot check a store's signature here (the key data is absent), so it refuses every receipt.
namespace UnityEngine.Purchasing.Security
{
    public class CrossPlatformValidator
    {
        readonly byte[] _googlePublicKey;

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            _googlePublicKey = googlePublicKey;
        }

        public IPurchaseReceipt[] Validate(string receipt)
        {
            if (_googlePublicKey == null || _googlePublicKey.Length == 0)
            {
                throw new IAPSecurityException("No store key to check the receipt against.");
            }
            throw new IAPSecurityException("Receipt signatures are not checked by this stand-in.");
        }
    }
}
