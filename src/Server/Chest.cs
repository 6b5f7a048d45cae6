/*
 * Describes one chest type: its time to open, its price, and the ranges of stars, medals and cards
 * it can award, with separate ranges for rewards tied to a video. Each min/max pair is stored as
 * given, and nothing here checks that min is no larger than max.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Server
{
    public class Chest
    {
        public int ID { get; set; }

        public string name { get; set; }

        public string description { get; set; }

        public float rewardPercentage { get; set; }

        public ChestType type { get; set; }

        public int hourToOpen { get; set; }

        public int price { get; set; }

        public int minStarReward { get; set; }

        public int maxStarReward { get; set; }

        public int medalReward { get; set; }

        public int cardTypeReward { get; set; }

        public int minCardReward { get; set; }

        public int maxCardReward { get; set; }

        public int cardVideoReward { get; set; }

        public int minMedalVideoReward { get; set; }

        public int maxMedalVideoReward { get; set; }

        public int minStarVideoReward { get; set; }

        public int maxStarVideoReward { get; set; }

        public bool available { get; set; }


    }
}
