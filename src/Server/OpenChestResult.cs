/*
 * Result of opening a chest: the reward, the player's new star and medal totals, the new card and
 * chest lists, and which user chest was opened.
 */
using System.Collections.Generic;

namespace Server
{
    public class OpenChestResult
    {
        public ChestReward reward;
        public int newStar;
        public int newMedal;
        public List<UserCard> newUserCards;
        public List<UserChest> newUserChests;
        public long userChestId;
        public Chest chest;
    }
}
