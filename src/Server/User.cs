/*
 * Holds the player's profile, currencies, cards, deck grid, chests and achievements as a lazily
 * created singleton, and applies server results to it. The setter methods overwrite fields with
 * the totals the server returned rather than adding deltas. Most then refresh the menu currency
 * display through MainManager and fire OnUserUpdated so listeners can redraw. Instance creates the
 * object on first use and can also be replaced through its setter, and every constructor call
 * makes the new object the current instance.
 */
using System.Collections.Generic;
using EasyMobile;
using MainMenuUI;
using UnityEngine;
using Newtonsoft.Json;

namespace Server
{
    public class User
    {
        /// <summary>
        /// Starts as an empty lambda so the methods below can invoke it without a null check;
        /// listeners add handlers with +=, and assigning null would make every invoking method
        /// throw.
        /// </summary>
        public static System.Action OnUserUpdated = () =>
        {
        };

        public const int CLIENT_VERSION = 45;

        private static User _instance;
        public long ID;

        public string name;
        public string email;
        public int star;
        public int wins;
        public int trophy;
        public bool is_premium;
        public List<UserChest> chests { get; set; }
        public List<UserCard> cards;
        public List<Deck> grids;
        public List<UserAchievement> achievements;
        public int loses { get; set; }
        public int chestOpened { get; set; }
        public long remainingTimeToFreeChest;
        public long remainingTimeToWarChest;
        public long unOpenedBoughtChestId { get; set; }
        public UserTour tour;
        public int medal { get; set; }
        public int warChest { get; set; }

        public List<Sticker> stickers;

        public int tut { get; set; }

        /// <summary>
        /// The getter relies on the private constructor storing itself in _instance, so the result
        /// of the new expression needs no assignment.
        /// </summary>
        public static User Instance
        {
            get
            {
                if (_instance == null)
                    new User();
                return _instance;
            }
            set => _instance = value;
        }

        public string googleId { get; set; }
        public string country;

        /// <summary>
        /// Private, so outside code gets a user through Instance; each construction replaces the
        /// current singleton.
        /// </summary>
        private User()
        {
            _instance = this;
        }

        /// <summary>
        /// Takes the server's new total, not an increase.
        /// </summary>
        public void SetStar(int newStar)
        {
            star = newStar;
            MainManager.Instance.UpdateCurrency();
            OnUserUpdated();
        }

        public void SetMedal(int newMedal)
        {
            medal = newMedal;
            MainManager.Instance.UpdateCurrency();
            OnUserUpdated();
        }

        /// <summary>
        /// Use when both currencies change together, so the display and listeners update once
        /// instead of twice.
        /// </summary>
        public void SetMedalAndStar(int newStar, int newMedal)
        {
            star = newStar;
            medal = newMedal;
            MainManager.Instance.UpdateCurrency();
            OnUserUpdated();
        }

        /// <summary>
        /// cardId is a UserCard ID, not a Card ID. The first loop matches it against UserCard.ID to
        /// set the degree. The second loop copies newTotalNumber to every user card of the same
        /// Card. For example, if user cards 5 and 9 both hold card 3, SetCards(5, ...) sets the
        /// degree on 5 only and the number on both. If no user card matches, findedCard stays null
        /// and the second loop throws NullReferenceException. Unlike SetStar, this does not refresh
        /// the currency display.
        /// </summary>
        public void SetCards(uint cardId, int newStar, int newDegree, int newTotalNumber)
        {
            UserCard findedCard = null;

            // Raise Card Degree
            for (var i = 0; i < cards.Count; i++)
            {
                if (cards[i].ID == cardId)
                {
                    findedCard = cards[i];
                    cards[i].degree = newDegree;
                }
            }

            // Raise Number of every user card of the same card
            foreach (var userCard in cards)
            {
                // Compares Card IDs, so the new count reaches every user card of that card.
                if (userCard.card.ID == findedCard.card.ID)
                {
                    userCard.number = newTotalNumber;
                }
            }

            // Sets star
            star = newStar;

            OnUserUpdated();
        }

        public void ClaimAchievement(string key, ClaimAchievementResult result)
        {
            var diffStar = 0;

            // Must be worked out before star is overwritten below; otherwise the logged gain would
            // always be zero.
            diffStar = result.star - User.Instance.star;

            foreach (var achievement in achievements)
            {
                // Every achievement with a matching key gets the flag; if none matches, nothing
                // changes here, but star is still updated.
                if (achievement.achievement.key == key)
                {
                    achievement.has_claimed = result.has_claimed;
                }
            }
            star = result.star;


            MainManager.Instance.UpdateCurrency();

            OnUserUpdated();
            // Logs the star gain as an analytics event, e.g. an old star of 100 and a result of
            // 150 log a change of 50.
            GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                   new EventHitBuilder()
                       .SetEventCategory("Finance")
                       .SetEventAction("Source Star Claim Achievemenet: " + diffStar));
        }

        /// <summary>
        /// Sets the progress value on every achievement whose definition key matches, then fires
        /// OnUserUpdated without refreshing the currency display.
        /// </summary>
        public void UpdateAchievement(UpdateAchievementResult result)
        {
            foreach (var achievement in achievements)
            {
                if (achievement.achievement.key == result.key)
                {
                    achievement.value = result.value;
                }
            }

            OnUserUpdated();
        }

        public void BuyCard(uint cardId, PurchaseNewCardResult result)
        {
            star = result.star;
            var newCard = new UserCard();

            newCard.degree = 1;
        }
        /// <summary>
        /// Sets star and trophy to the server's totals and notifies listeners without refreshing
        /// the currency display.
        /// </summary>
        public void SetTrophy(int newStar, int newTrophy)
        {
            star = newStar;
            trophy = newTrophy;

            OnUserUpdated();
        }

        /// <summary>
        /// Stores the list by reference, so later changes to newDeck show up here; no OnUserUpdated
        /// is fired.
        /// </summary>
        public void ChangeDeck(List<Deck> newDeck)
        {
            grids = newDeck;
        }

    }
}
