/*
 * A purchasable product with store SKUs, a type, a quantity, a price and a chest ID, usable
 * wherever an IOffer is expected.
 */
using Newtonsoft.Json;
using System;

namespace Server
{
    [System.Serializable]
    public class Product : IOffer
    {
        public uint ID;

        public string sku;

        public string googlePlaySku;

        public ShopItemType type;

        public int number;

        public int price;

        public int chestId { get; set; }
    }
}
