// Stand-in for the GoogleMobileAds.Api namespace (Google Mobile Ads SDK): the game only names it in a using, so it holds just a placeholder.
namespace GoogleMobileAds.Api
{
    // Placeholder so the namespace exists; nothing in the game uses it.
    internal static class NamespacePlaceholder
    {
    }
}
