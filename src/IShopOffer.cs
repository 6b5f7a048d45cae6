// A shop offer row (OfferShop and its subclasses): filled from an offer, or shown without a price.
public interface IShopOffer
{
    void Set(IOffer offer);

    void HiddenCost();
}
