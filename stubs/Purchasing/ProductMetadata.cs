// Stand-in for UnityEngine.Purchasing.ProductMetadata (Unity IAP): a product's store listing.
namespace UnityEngine.Purchasing
{
    public class ProductMetadata
    {
        // The store stand-in has no price list: it shows the product id.
        public string localizedPriceString { get; internal set; }
    }
}
