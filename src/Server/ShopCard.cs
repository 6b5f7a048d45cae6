/*
 * A card offered in the user's shop with its count, price, price type, purchase flag and creation
 * time.
 */
using Newtonsoft.Json;
using System;

namespace Server
{
    public class ShopCard : IOffer
    {
        public long ID;
        public Card card;

        public PriceType priceType { get; set; }

        public int number;

        public int price;

        public bool hasPurchased;

        public DateTime createdTime;
    }
}
