// Stand-in for UnityEngine.Purchasing.ConfigurationBuilder (Unity IAP): the products to set up.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ConfigurationBuilder
    {
        internal readonly List<string> productIds = new List<string>();

        ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// Unlike Unity IAP, which keeps it, this stub ignores the type.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (!productIds.Contains(id))
            {
                productIds.Add(id);
            }
            return this;
        }
    }
}
