// Star price of upgrading a card from one degree (Card.upgrade_prices, indexed by degree - 1).
namespace Server
{
    public class UpgradePrice
    {
        public int degree;
        public int price;
    }
}
