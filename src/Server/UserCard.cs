/*
 * One card the player owns: its user-card ID, the card type, its degree and its count.
 */
namespace Server
{
    public class UserCard
    {
        public uint ID;
        public Card card;
        public int degree;
        public int number { get; set; }
    }
}
