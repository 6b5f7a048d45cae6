/*
 * Groups what one opened chest gives: stars, medals, a count per card and a new user card.
 */
using System.Collections.Generic;

namespace Server
{
    public class ChestReward
    {
        public int star;
        public int medal;
        public List<CardEnergyReward> cardEnergies;
        public UserCard newCard;
    }

    /// <summary>
    /// Pairs a card with the count the chest gave for it.
    /// </summary>
    public class CardEnergyReward
    {
        public Card card;
        public int number;
    }
}
