// What an inbox claim gives; the server sends a number, no value is named by the game.
namespace Server
{
    public enum MessageClaimType
    {
    }
}
