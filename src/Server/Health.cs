// Health of a card at one degree (Card.healths, indexed by degree - 1).
namespace Server
{
    public class Health
    {
        public int degree;
        public int amount;
    }
}
