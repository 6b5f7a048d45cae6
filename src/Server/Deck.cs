/*
 * Places one of the player's user cards at an x/y grid cell and resolves its card name by matching
 * user_card_id against a list of user cards.
 */
using JetBrains.Annotations;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Server
{
    public class Deck
    {
        public uint user_card_id;
        public int x;
        public int y;

        /// <summary>
        /// Searches the global User.Instance card list and returns the first match's name, or an
        /// empty string, never null, when no ID matches.
        /// </summary>
        [NotNull]
        public string CardName
        {
            get
            {
                foreach (var userCard in User.Instance.cards)
                {
                    if (user_card_id == userCard.ID)
                    {
                        return userCard.card.name;
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// Same lookup as CardName, but over the list the caller passes in; the first match wins
        /// and a miss gives an empty string.
        /// </summary>
        public string CardNameByUserCard(List<UserCard> userCards)
        {
            foreach (var userCard in userCards)
            {
                if (user_card_id == userCard.ID)
                {
                    return userCard.card.name;
                }
            }
            return "";
        }

    }
}
