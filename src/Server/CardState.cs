// Availability of a card definition, sent by the server as a number (AVAILABLE=0 for an ordinary card, the callers name only the other three).
namespace Server
{
    public enum CardState
    {
        AVAILABLE,
        COMING_SOON,
        PURCHASEABLE,
        HIDEEN
    }
}
