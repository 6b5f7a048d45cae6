// Stand-in for Myket.Purchase (Myket in-app billing plugin): a bought product and its token.
namespace Myket
{
    public class Purchase
    {
        public string productId;

        public string purchaseToken;
    }
}
