// Stand-in for Myket.Product (Myket in-app billing plugin): a product id and its kind.
namespace Myket
{
    public class Product
    {
        public enum ProductType
        {
            InApp,
            Subscription
        }

        public string productId;

        public ProductType type;
    }
}
