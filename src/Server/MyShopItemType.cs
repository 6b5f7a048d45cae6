// Kind of a personal shop offer, sent by the server as a number (StarFree=0, VideoMedal=1, MedalOffer=2, StarOffer=3, Sticker=4).
namespace Server
{
    public enum MyShopItemType
    {
        StarFree,
        VideoMedal,
        MedalOffer,
        StarOffer,
        Sticker
    }
}
