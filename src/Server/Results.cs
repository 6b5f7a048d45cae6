/*
 * Server response shapes for buying and upgrading cards, the leaderboard, and claiming and
 * updating achievements; User copies these values into its own fields.
 */
using System.Collections.Generic;

namespace Server
{
    public class Results
    {
    }

    public class PurchaseNewCardResult
    {
        public int star;
    }

    public class UpgradeCardResult
    {
        public int star;
        public int degree;
        public int number;
    }

    public class LeaderboardResult
    {
        public List<LeaderboardProp> result;
        /// <summary>
        /// The requesting player's own entry, kept apart from the result list.
        /// </summary>
        public LeaderboardProp self;
    }

    public class ClaimAchievementResult
    {
        public bool has_claimed;
        public int star;
    }

    public class UpdateAchievementResult
    {
        public string key;
        public int value;
    }
}
