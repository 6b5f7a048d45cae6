// Stand-in for UnityEngine.Purchasing.Product (Unity IAP): a store product and, once bought, its receipt.
namespace UnityEngine.Purchasing
{
    public class Product
    {
        internal readonly string id;

        internal Product(string id)
        {
            this.id = id;
            metadata = new ProductMetadata { localizedPriceString = id };
        }

        public ProductMetadata metadata { get; }

        public string receipt { get; internal set; }
    }
}
