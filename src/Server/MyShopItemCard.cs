/*
 * Pairs a card with a count inside a personal-shop offer's card list.
 */
namespace Server
{
    public class MyShopItemCard
    {
        public long ID { get; set; }

        public Card card { get; set; }

        public int number { get; set; }
    }
}
