// Kind of a chest; the server sends a number, no value is named by the game.
namespace Server
{
    public enum ChestType
    {
    }
}
