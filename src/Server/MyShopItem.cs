/*
 * One offer in the player's personal shop, linking a ShopItem with its own count, price, price
 * type and purchase flag, plus chest, sticker and card list content.
 */
using System.Collections.Generic;

namespace Server
{
    [System.Serializable]
    public class MyShopItem : IOffer
    {
        public long ID;

        public ShopItem shopItem;

        public MyShopItemType myShopItemType;
        public int number;
        public int price;

        public PriceType priceType;

        public bool hasPurchased;
        public Chest chest;
        public StickerDB sticker { get; set; }

        public List<MyShopItemCard> myShopItemCards;
        public Dictionary<string, int> cNRewardFromChest;
    }
}
