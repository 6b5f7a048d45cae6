/*
 * Catalogue entry for a shop offer: store SKUs, type, linked chest and special card IDs, count,
 * price and price type, plus flags for availability and for whether it goes into the personal
 * shop, and with which item type.
 */
using Newtonsoft.Json;

namespace Server
{
    public class ShopItem : IOffer
    {
        public int ID { get; set; }

        public string sku { get; set; }

        public string googlePlaySku { get; set; }

        public ShopItemType type { get; set; }

        public int chestId { get; set; }

        public int chestSpecialCardId { get; set; }


        public int number { get; set; }

        public int price { get; set; }

        public PriceType priceType { get; set; }

        public bool available { get; set; }

        public bool forMyShop { get; set; }

        public MyShopItemType myShopItemType { get; set; }
    }
}
