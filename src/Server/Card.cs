/*
 * Plain data describing one card type with lists of upgrade prices, damages and healths, used by
 * user cards, shop offers and chest rewards.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Server
{
    public class Card
    {
        public uint ID;
        public string name;
        public int max_degree;
        public int limit_number;
        public int order;
        public int price;
        public List<UpgradePrice> upgrade_prices;
        public List<Damage> damages;
        public List<Health> healths;
        public List<int> upgradeNumber { get; set; }
        public CardState cardState;
    }
}
