// Currency of a shop price; the server sends a number, no value is named by the game.
namespace Server
{
    public enum PriceType
    {
    }
}
