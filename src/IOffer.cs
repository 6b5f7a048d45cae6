// Marker for anything a shop offer row can show: Product, ShopItem, MyShopItem, ShopCard.
public interface IOffer
{
}
