// Damage of a card at one degree (Card.damages, indexed by degree - 1).
namespace Server
{
    public class Damage
    {
        public int degree;
        public int amount;
    }
}
