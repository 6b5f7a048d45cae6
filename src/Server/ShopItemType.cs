// Kind of a shop product, sent by the server as a number (Medal=0, Star=1, Chest=2, EarlyAccess=3, Special=4).
namespace Server
{
    public enum ShopItemType
    {
        Medal,
        Star,
        Chest,
        EarlyAccess,
        Special
    }
}
