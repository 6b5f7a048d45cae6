// Stand-in for Myket.ProductDetail (Myket in-app billing plugin): a product's store listing (no fields are read).
namespace Myket
{
    public class ProductDetail
    {
    }
}
