/*
 * The player's shop state: offered cards, personal-shop items, a renew time and a remaining-time
 * count.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Server
{
    public class UserShop
    {
        public long ID;

        public List<ShopCard> shopCards;

        public DateTime renewTime;

        public long remainingTime;

        public List<MyShopItem> myShopItems;
    }
}
