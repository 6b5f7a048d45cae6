// Stand-in for UnityEngine.Purchasing.ProductCollection (Unity IAP): the configured products by id.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ProductCollection
    {
        internal readonly Dictionary<string, Product> byId = new Dictionary<string, Product>();

        // Null for an id that was not configured.
        public Product WithID(string id)
        {
            byId.TryGetValue(id ?? "", out Product product);
            return product;
        }
    }
}
